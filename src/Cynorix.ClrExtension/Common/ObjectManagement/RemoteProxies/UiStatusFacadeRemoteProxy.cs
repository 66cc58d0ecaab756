/*
 * Implements IUiStatusFacade for a remote object. Properties and the device-status read are
 * forwarded by name through RemoteProxyBase helpers, while the eight events are stored locally in
 * delegate fields. Subscribing to any event calls CheckKeepAlive; unsubscribing calls
 * CheckAllowCollection once that event has no handlers left. EventsIsRegisted reports whether any
 * of the eight still has a handler. RaiseEvent maps an event name to its field and passes that
 * field, with the parameters, to DoRaiseEvent. One lock serializes all subscription changes.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.DataAccess;
using Cynorix.Dtm.Ui;
using OEMFDTContainer.Runtime.Callbacks;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class UiStatusFacadeRemoteProxy : RemoteProxyBase, IUiStatusFacade
    {
        /// <summary>
        /// Each field backs the event with the matching name; null means no subscribers.
        /// </summary>
        private OnlineStateChangedEventHandler _onlineStateChanged;
        private CommunicationInProgressChangedEventHandler _communicationInProgressChanged;
        private ModifiedInDtmChangedEventHandler _modifiedInDtmChanged;
        private ModifiedInDeviceChangedEventHandler _modifiedInDeviceChanged;
        private DataSourceChangedHandler _dataSourceChanged;
        private ParametersSummaryStateChangedHandler _parametersSummaryStateChanged;
        private ServiceModeActiveChangedHandler _serviceModeActiveChanged;
        private DeviceStatusChangedEventHandler _deviceStatusChanged;
        /// <summary>
        /// Shared by all eight add and remove accessors, so a subscription change and its
        /// CheckKeepAlive or CheckAllowCollection call happen as one step.
        /// </summary>
        private readonly object _eventHandlerLock = new object();

        public UiStatusFacadeRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation) { }

        #region Events

        event OnlineStateChangedEventHandler IUiStatusFacade.OnlineStateChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _onlineStateChanged += value;
                    // Called on every add, including repeated subscriptions of the same handler.
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _onlineStateChanged -= value;
                    // Runs only when this event's last handler is gone; other events may still
                    // hold handlers. Removing a handler that was never added leaves the field
                    // unchanged, and if the field was already null the check runs again.
                    if (_onlineStateChanged == null) CheckAllowCollection();
                }
            }
        }
        /// <summary>
        /// Same add/remove pattern as OnlineStateChanged, repeated for each event below.
        /// </summary>
        event CommunicationInProgressChangedEventHandler IUiStatusFacade.CommunicationInProgressChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _communicationInProgressChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _communicationInProgressChanged -= value;
                    if (_communicationInProgressChanged == null) CheckAllowCollection();
                }
            }
        }
        event ModifiedInDtmChangedEventHandler IUiStatusFacade.ModifiedInDtmChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _modifiedInDtmChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _modifiedInDtmChanged -= value;
                    if (_modifiedInDtmChanged == null) CheckAllowCollection();
                }
            }
        }

        event ModifiedInDeviceChangedEventHandler IUiStatusFacade.ModifiedInDeviceChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _modifiedInDeviceChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _modifiedInDeviceChanged -= value;
                    if (_modifiedInDeviceChanged == null) CheckAllowCollection();
                }
            }
        }

        event DataSourceChangedHandler IUiStatusFacade.DataSourceChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _dataSourceChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _dataSourceChanged -= value;
                    if (_dataSourceChanged == null) CheckAllowCollection();
                }
            }
        }
        event ParametersSummaryStateChangedHandler IUiStatusFacade.ParametersSummaryStateChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _parametersSummaryStateChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _parametersSummaryStateChanged -= value;
                    if (_parametersSummaryStateChanged == null) CheckAllowCollection();
                }
            }
        }
        event ServiceModeActiveChangedHandler IUiStatusFacade.ServiceModeActiveChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _serviceModeActiveChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _serviceModeActiveChanged -= value;
                    if (_serviceModeActiveChanged == null) CheckAllowCollection();
                }
            }
        }

        event DeviceStatusChangedEventHandler IUiStatusFacade.DeviceStatusChanged
        {
            add
            {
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
                    if (_deviceStatusChanged == null) CheckAllowCollection();
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Each read is a synchronous remote property get named by the string; this class holds no
        /// value of its own.
        /// </summary>
        bool IUiStatusFacade.IsCommunicationAllowed => InvokePropertyGet<bool>("IsCommunicationAllowed");

        OnlineState IUiStatusFacade.OnlineState => InvokePropertyGet<OnlineState>("OnlineState");

        bool IUiStatusFacade.CommunicationInProgress => InvokePropertyGet<bool>("CommunicationInProgress");

        DataSource IUiStatusFacade.DataSource => InvokePropertyGet<DataSource>("DataSource");

        ModificationInDtm IUiStatusFacade.ModifiedInDtm => InvokePropertyGet<ModificationInDtm>("ModifiedInDtm");

        /// <summary>
        /// Public, so it can be read through the class type as well; the nullable type is the
        /// result type requested.
        /// </summary>
        public Cynorix.Dtm.DataAccess.ModificationInDevice? ModifiedInDevice => InvokePropertyGet<Cynorix.Dtm.DataAccess.ModificationInDevice?>("ModifiedInDevice");

        ParametersSummaryState IUiStatusFacade.ParameterSummaryState => InvokePropertyGet<ParametersSummaryState>("ParameterSummaryState");

        bool IUiStatusFacade.ServiceModeIsActive => InvokePropertyGet<bool>("ServiceModeIsActive");
        
        public string ServiceModeDescriptor => InvokePropertyGet<string>("ServiceModeDescriptor");
        
        public bool SupportsOnlineOperation => InvokePropertyGet<bool>("SupportsOnlineOperation");
        
        public Cynorix.Dtm.DeviceStatus CachedDeviceStatus => InvokePropertyGet<Cynorix.Dtm.DeviceStatus>("CachedDeviceStatus");

        #endregion

        #region Methods

        /// <summary>
        /// Begin/End pair that forwards the ProgressCallback with the callback and state;
        /// EndReadDeviceStatus is typed to return a DeviceStatus.
        /// </summary>
        public IAsyncResult BeginReadDeviceStatus(ProgressCallback progress, AsyncCallback callback, object asyncState) => InvokeBeginAsyncMethod("BeginReadDeviceStatus", progress, callback, asyncState);

        public Cynorix.Dtm.DeviceStatus EndReadDeviceStatus(IAsyncResult asyncResult) => InvokeEndAsyncMethod<Cynorix.Dtm.DeviceStatus>("EndReadDeviceStatus", asyncResult);

        #endregion

        /// <summary>
        /// Matching is exact and case-sensitive, so "onlineStateChanged" falls through to default.
        /// </summary>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            // Declared as MulticastDelegate so it can hold any of the eight handler types.
            MulticastDelegate handler;
            switch (eventName)
            {
                case "OnlineStateChanged":
                    // Read without the lock. Delegates are immutable, so a handler removed after
                    // this line is still in the copy passed to DoRaiseEvent.
                    handler = _onlineStateChanged;
                    break;
                case "CommunicationInProgressChanged":
                    handler = _communicationInProgressChanged;
                    break;
                case "ModifiedInDtmChanged":
                    handler = _modifiedInDtmChanged;
                    break;
                case "ModifiedInDeviceChanged":
                    handler = _modifiedInDeviceChanged;
                    break;
                case "DataSourceChanged":
                    handler = _dataSourceChanged;
                    break;
                case "ParametersSummaryStateChanged":
                    handler = _parametersSummaryStateChanged;
                    break;
                case "ServiceModeActiveChanged":
                    handler = _serviceModeActiveChanged;
                    break;
                case "DeviceStatusChanged":
                    handler = _deviceStatusChanged;
                    break;
                default:
                    // Unknown names return null without calling DoRaiseEvent.
                    return null;
            }
            // handler is null when the event has no subscribers, and it is passed on as is.
            return DoRaiseEvent(handler, parameters);
        }

        /// <summary>
        /// True while at least one of the eight events has a handler; the fields are read without
        /// taking _eventHandlerLock.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _onlineStateChanged != null || _communicationInProgressChanged != null || _modifiedInDtmChanged != null || _modifiedInDeviceChanged != null
                || _dataSourceChanged != null || _parametersSummaryStateChanged != null || _serviceModeActiveChanged != null || _deviceStatusChanged != null;
        }
    }
}
