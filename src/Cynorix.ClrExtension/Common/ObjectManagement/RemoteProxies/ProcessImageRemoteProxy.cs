/*
 * Forwards each IProcessImage member to a remote object through the RemoteProxyBase helpers,
 * identifying the member by its name string. Process image info is read with Begin/Cancel/End
 * calls and written with Begin/End calls. In each case the IAsyncResult returned by Begin must be
 * passed to the matching Cancel or End call. The BusMasterInfo property and SetIOSignalInfo are
 * forwarded as direct property and synchronous calls. Handlers for ProcessImageChanged live in a
 * local delegate field under a per-instance lock, and RaiseEvent routes incoming remote events to
 * them by name.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using System.Runtime.Remoting;
using Cynorix.Dtm.ProcessImage;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// This proxy can be called to interact with a remote ProcessImage object,
    /// any calls will invoke an appropriate request to the object.
    /// </summary>
    class ProcessImageRemoteProxy : RemoteProxyBase, IProcessImage
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="objectReference"> contains the used remoting domain, and remote object id.</param>
        /// <param name="managedObjectTable"> used to registerd Remote Proxies.</param>
        /// <param name="remoteInvocation"> used to interact with the remote objects.</param>
        public ProcessImageRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable /* must be not null */,
                                       IGenericInvocation remoteInvocation /* must be not null */)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// Explicit accessors keep handlers in the private field that RaiseEvent and
        /// EventsIsRegisted read.
        /// </summary>
        event Cynorix.Dtm.ProcessImage.ProcessImageChangedEventHandler IProcessImage.ProcessImageChanged
        {
            add
            {
                // Holding the lock keeps the delegate update and the CheckKeepAlive call together
                // when several threads subscribe at once.
                lock (_eventHandlerLock)
                {
                    _processImageChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {

                lock (_eventHandlerLock)
                {
                    _processImageChanged -= value;
                    // The field is null only after the last handler has been removed, so
                    // CheckAllowCollection is not called while other subscribers remain.
                    if (_processImageChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        Cynorix.CynorixList<Cynorix.Dtm.ProcessImage.BusMasterInfo> IProcessImage.BusMasterInfo
        {
            get
            {
                // Getter and setter both send the literal name "BusMasterInfo", which a rename of
                // the interface property would not update.
                return InvokePropertyGet<Cynorix.CynorixList<Cynorix.Dtm.ProcessImage.BusMasterInfo>>("BusMasterInfo");
            }
            set
            {
                InvokePropertySet<Cynorix.CynorixList<Cynorix.Dtm.ProcessImage.BusMasterInfo>>("BusMasterInfo", value);
            }
        }

        /// <summary>
        /// masterId and the progress callback are passed on unchanged, in the order the interface
        /// declares them.
        /// </summary>
        System.IAsyncResult IProcessImage.BeginGetProcessImageInfo(string masterId, Cynorix.ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(IProcessImage.BeginGetProcessImageInfo), masterId, progress, callback, asyncState);
        }

        void IProcessImage.CancelGetProcessImageInfo(System.IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod(nameof(IProcessImage.CancelGetProcessImageInfo), asyncResult);
        }

        Cynorix.Dtm.ProcessImage.ProcessImageInfo IProcessImage.EndGetProcessImageInfo(System.IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<Cynorix.Dtm.ProcessImage.ProcessImageInfo>(nameof(IProcessImage.EndGetProcessImageInfo), asyncResult);
        }

        /// <summary>
        /// Writing the image has no Cancel counterpart here, so once started it can only be
        /// completed through EndSetProcessImageInfo.
        /// </summary>
        System.IAsyncResult IProcessImage.BeginSetProcessImageInfo(string masterId, Cynorix.Dtm.ProcessImage.ProcessImageInfo processImageDescription, Cynorix.ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(IProcessImage.BeginSetProcessImageInfo), masterId, processImageDescription, progress, callback, asyncState);
        }

        void IProcessImage.EndSetProcessImageInfo(System.IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid(nameof(IProcessImage.EndSetProcessImageInfo), asyncResult);
        }
        void IProcessImage.SetIOSignalInfo(string id, string frameApplicationTag, bool isLocked)
        {
            // Unlike the Begin/End calls, this one goes through the synchronous helper and returns
            // nothing.
            InvokeSynchroneousMethodVoid(nameof(IProcessImage.SetIOSignalInfo), id, frameApplicationTag, isLocked);
        }
        internal override InvokeResult RaiseEvent(String eventName, /* may be null */
                                                   object[] parameters) /* may be null */
        {
            // A null or unknown eventName reaches default and returns null, so DoRaiseEvent only
            // runs for "ProcessImageChanged".
            MulticastDelegate multicastDelegate;
            switch (eventName)
            {
                case "ProcessImageChanged":
                    // The delegate is copied into a local, so subscriptions that change during the
                    // raise do not affect this invocation.
                    multicastDelegate = _processImageChanged;
                    break;
                default:
                    return null;
            }
            return DoRaiseEvent(multicastDelegate, parameters);
        }
        protected override bool EventsIsRegisted()
        {
            // Reports whether any ProcessImageChanged handler is currently subscribed.
            return _processImageChanged != null;
        }
        private Cynorix.Dtm.ProcessImage.ProcessImageChangedEventHandler _processImageChanged;
        private readonly Object _eventHandlerLock = new System.Object();
    }
}
