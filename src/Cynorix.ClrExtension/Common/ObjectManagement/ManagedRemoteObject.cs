/*
 * Tracks a remote proxy in the managed object table through a weak reference, so the table entry
 * alone does not keep the proxy alive. The base class holds the object reference and table id.
 * This subclass adds a liveness check and a display string fixed at construction. It limits
 * release to DTM, DTM UI function and DTM info builder proxies, and it can reattach a new proxy
 * with the same reference after the old one has been collected.
 */
using System;
using System.Globalization;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
    internal class ManagedRemoteObject : ManagedObject
    {
        /// <summary>
        /// Weak, so the table entry does not prevent collection; RestoreRemoteProxy retargets this
        /// same instance rather than creating a new one.
        /// </summary>
        private readonly WeakReference _remoteProxyRef;
        private readonly string _toString;

        public ManagedRemoteObject ( ObjectReference objectReference, object remoteProxy, string tableId ) : base ( objectReference, tableId )
        {
            _remoteProxyRef = new WeakReference ( remoteProxy );
            // Built once while the proxy is still reachable, so ToString stays meaningful after
            // collection, e.g. "Remote Object of type A.B (#42)"; a null remoteProxy throws here
            // at GetType.
            _toString = string.Format ( CultureInfo.InvariantCulture, "Remote Object of type {0} (#{1})", remoteProxy.GetType().FullName, remoteProxy.GetHashCode() );
            TraceOperation ( "Add" );
        }

        public object RemoteProxy
        {
            get
            {
                // Null once the proxy has been collected.
                return _remoteProxyRef.Target;
            }
        }

        public bool IsAlive
        {
            get
            {
                return _remoteProxyRef.IsAlive;
            }
        }

        public override string ToString ()
        {
            return _toString;
        }

#region ManagedObject Overriden Methods

        /// <summary>
        /// retrieves the inner object from the managed by this ManagedObject
        /// </summary>
        public override object GetObject ()
        {
            return RemoteProxy;
        }

        public override bool Release(out WeakReference target)
        {
            object obj = RemoteProxy;
            // A collected proxy reads as null, and null matches none of the three types, so it is
            // reported as not releasable with a null target.
            bool releasable = obj is IDtm || obj is IDtmUiFunction || obj is IDtmInfoBuilder;
            target = releasable ? new WeakReference(obj) : null;
            return releasable;
        }
#endregion

        public void RestoreRemoteProxy(ObjectReference objectReference, object remoteProxy)
        {
            // Both checks throw instead of overwriting: a live proxy is never replaced, and the
            // new proxy must carry a reference equal to the stored one.
            if (_remoteProxyRef.IsAlive)
            {
                throw new InvalidOperationException("Restore is allow only when the inner object was lost.");
            }

            if (!objectReference.Equals ( Reference ))
            {
                throw new InvalidOperationException("The new remoteProxy has different Reference than the original one.");
            }

            _remoteProxyRef.Target = remoteProxy;
            TraceOperation ( "RestoreRemoteProxy" );
        }
    }
}
