/*
 * Forwards each IOnlineOperation member to a remote object through the RemoteProxyBase helpers,
 * passing the member name as a string along with the call's arguments. Reading and writing device
 * data follow the Begin/Cancel/End pattern: the IAsyncResult returned by a Begin call is what the
 * matching Cancel or End call must receive. Handlers for DeviceStatusChanged are kept locally in a
 * delegate field guarded by a per-instance lock. Subscribing and unsubscribing call base hooks,
 * and remote events arriving by name are routed to that field by RaiseEvent.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// This proxy can be called to interact with a remote OnlineOperation object,
    /// any calls will invoke an appropriate request to the object.
    /// </summary>
    class OnlineOperationRemoteProxy : RemoteProxyBase, IOnlineOperation
    {
        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="objectReference"> contains the used remoting domain, and remote object id.</param>
        /// <param name="managedObjectTable"> used to registerd Remote Proxies.</param> 
        /// <param name="remoteInvocation"> used to interact with the remote objects.</param>
        public OnlineOperationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, /* must be not null */
                                          IGenericInvocation remoteInvocation) /* must be not null */
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// Explicit accessors store handlers in the private field, so RaiseEvent and
        /// EventsIsRegisted can see them.
        /// </summary>
        event Cynorix.Dtm.DeviceStatusChangedEventHandler IOnlineOperation.DeviceStatusChanged
        {
            add
            {
                // The lock makes the field update and the CheckKeepAlive call one step against a
                // concurrent add or remove on this proxy.
                lock (_eventHandlerLock)
                {
                    _deviceStatusChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {

                lock (_eventHandlerLock)
                {
                    _deviceStatusChanged -= value;
                    // The delegate only becomes null once the last handler is gone, so
                    // CheckAllowCollection runs then and not on every removal. Removing a handler
                    // from an already empty field also reaches this branch again.
                    if (_deviceStatusChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }
        Cynorix.Dtm.SupportedTransfer IOnlineOperation.SupportedTransfers
        {
            get
            {
                // Uses a literal name rather than nameof, so renaming the interface property does
                // not change the string that is sent.
                return InvokePropertyGet<Cynorix.Dtm.SupportedTransfer>("SupportedTransfers");
            }
        }

        System.IAsyncResult IOnlineOperation.BeginReadDataFromDevice(Cynorix.ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            // nameof yields the bare member name, here "BeginReadDataFromDevice", without the
            // interface prefix.
            return InvokeBeginAsyncMethod(nameof(IOnlineOperation.BeginReadDataFromDevice), progress, callback, asyncState);
        }

        void IOnlineOperation.CancelReadDataFromDevice(System.IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod(nameof(IOnlineOperation.CancelReadDataFromDevice), asyncResult);
        }

        void IOnlineOperation.EndReadDataFromDevice(System.IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid(nameof(IOnlineOperation.EndReadDataFromDevice), asyncResult);
        }

        System.IAsyncResult IOnlineOperation.BeginWriteDataToDevice(Cynorix.ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(IOnlineOperation.BeginWriteDataToDevice), progress, callback, asyncState);
        }

        void IOnlineOperation.CancelWriteDataToDevice(System.IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod(nameof(IOnlineOperation.CancelWriteDataToDevice), asyncResult);
        }

        void IOnlineOperation.EndWriteDataToDevice(System.IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid(nameof(IOnlineOperation.EndWriteDataToDevice), asyncResult);
        }


        /// <summary>
        /// Device status is read with a Begin and End pair only; this proxy offers no Cancel call
        /// for it.
        /// </summary>
        System.IAsyncResult IOnlineOperation.BeginReadDeviceStatus(Cynorix.ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(IOnlineOperation.BeginReadDeviceStatus), progress, callback, asyncState);
        }
        Cynorix.Dtm.DeviceStatus IOnlineOperation.EndReadDeviceStatus(System.IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<Cynorix.Dtm.DeviceStatus>(nameof(IOnlineOperation.EndReadDeviceStatus), asyncResult);
        }
        /// <summary>
        /// Picks the local delegate by event name. A null or unrecognised name falls to default and
        /// returns null without calling DoRaiseEvent.
        /// </summary>
        internal override InvokeResult RaiseEvent(String eventName, /* may be null */
                                                   object[] parameters) /* may be null */
        {
            MulticastDelegate multicastDelegate;
            switch (eventName)
            {
                case "DeviceStatusChanged":
                    // Reading the field copies the current delegate reference, so handlers added
                    // or removed while the event is being raised do not change this call.
                    multicastDelegate = _deviceStatusChanged;
                    break;
                default:
                    return null;
            }
            return DoRaiseEvent(multicastDelegate, parameters);
        }
        protected override bool EventsIsRegisted()
        {
            // True while at least one DeviceStatusChanged handler is subscribed.
            return _deviceStatusChanged != null;
        }
        private Cynorix.Dtm.DeviceStatusChangedEventHandler _deviceStatusChanged;
        private readonly Object _eventHandlerLock = new System.Object();
    }
}
