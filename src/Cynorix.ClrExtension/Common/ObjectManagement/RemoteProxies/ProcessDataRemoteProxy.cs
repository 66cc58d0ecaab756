using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using System.Runtime.Remoting;
using Cynorix.Dtm.IO;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// This proxy can be called to interact with a remote ProcessData object,
    /// any calls will invoke an appropriate request to the object.
    /// </summary>
    internal class ProcessDataRemoteProxy : RemoteProxyBase, IProcessData
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="objectReference"> contains the used remoting domain, and remote object id.</param>
        /// <param name="managedObjectTable"> used to registerd Remote Proxies.</param>
        /// <param name="remoteInvocation"> used to interact with the remote objects.</param>
        public ProcessDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable /* must be not null */,
                                      IGenericInvocation remoteInvocation /* must be not null */)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// The event is backed by a single field under one lock. The first add also connects the
        /// remote events, and that is done only once per proxy.
        /// </summary>
        event Cynorix.Dtm.IO.ProcessDataChangedEventHandler IProcessData.ProcessDataChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _processDataChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {

                lock (_eventHandlerLock)
                {
                    _processDataChanged -= value;
                    // Collection is allowed only when no handler remains. Removing a handler that
                    // was never added leaves the field unchanged.
                    if (_processDataChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        /// <summary>
        /// protocolId is sent as the single argument, before callback and asyncState. The result
        /// comes back through EndGetProcessData.
        /// </summary>
        System.IAsyncResult IProcessData.BeginGetProcessData(System.Guid protocolId, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(IProcessData.BeginGetProcessData), protocolId, callback, asyncState);
        }

        Cynorix.Dtm.IO.ProcessDataInfo IProcessData.EndGetProcessData(System.IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<Cynorix.Dtm.IO.ProcessDataInfo>(nameof(IProcessData.EndGetProcessData), asyncResult);
        }


        void IProcessData.SetIOSignalInfo(System.Guid protocolId, string id, string frameApplicationTag, bool isLocked)
        {
            // This is synchronous, so the caller blocks for the round trip. The four arguments are
            // sent in exactly this order.
            InvokeSynchroneousMethodVoid(nameof(IProcessData.SetIOSignalInfo), protocolId, id, frameApplicationTag, isLocked);
        }


        internal override InvokeResult RaiseEvent(String eventName, /* may be null */
                                                   object[] parameters) /* may be null */
        {
            // The field is read without the lock. Delegates are immutable, so this snapshot cannot
            // change while it is raised.
            MulticastDelegate multicastDelegate;
            switch (eventName)
            {
                case "ProcessDataChanged":
                    multicastDelegate = _processDataChanged;
                    break;
                default:
                    // An event name other than ProcessDataChanged, including null, returns null.
                    return null;
            }
            return DoRaiseEvent(multicastDelegate, parameters);
        }
        protected override bool EventsIsRegisted()
        {
            return _processDataChanged != null;
        }
        private Cynorix.Dtm.IO.ProcessDataChangedEventHandler _processDataChanged;
        private readonly Object _eventHandlerLock = new System.Object();
    }
}
