/*
 * Stands in for an IDtm object by forwarding every interface member as a named call. Property
 * reads go through InvokePropertyGet and setters through InvokePropertySet. Plain methods go
 * through InvokeSynchroneousMethod(Void), and Begin/End pairs go through the async helpers. Every
 * member is an explicit IDtm implementation, so callers reach it only through an IDtm reference.
 * Four events are held locally as delegate fields: subscribing calls CheckKeepAlive, and emptying
 * a list calls CheckAllowCollection. Incoming notifications arrive at RaiseEvent, which picks the
 * matching field by name and hands it to DoRaiseEvent, while EventsIsRegisted reports whether any
 * field still holds handlers.
 */
using System;

using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.AccessControl;
using Cynorix.Dtm.Channels;
using Cynorix.Dtm.DataAccess;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Network;
using Cynorix.Dtm.ProcessImage;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;
using Cynorix.Frame.Storage;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	/// <summary>
	/// This is the remote proxy for the Cynorix.Dtm.IDtm interface.
	/// </summary>
	internal class DtmRemoteProxy : RootRemoteProxy, IDtm
	{
		#region Events

		/// <summary>
		/// Each event's handlers live in a private delegate field, where null means no local
		/// subscriber; both RaiseEvent and EventsIsRegisted rely on that.
		/// </summary>
		private ActiveTypeChangedEventHandler _activeTypeChanged = null;
		/// <summary>
		/// One lock guards all four delegate fields, so add and remove on different events are
		/// serialized. The keep-alive and collection checks therefore always run with the field
		/// already updated.
		/// </summary>
		private readonly object _eventHandlerLock = new object();

		private OnlineStateChangedEventHandler _onlineStateChanged = null;
		private DeviceTypeCheckFinishedEventHandler _deviceTypeCheckFinished = null;
		private CommunicationInProgressChangedEventHandler _communicationInProgressChanged = null;

		#endregion

		#region SubObjects
		private IChannels _channels = null;
		#endregion

		public DtmRemoteProxy(Messages.ObjectReference objectReference, ObjectManagement.Interfaces.IManagedObjectTable managedObjectTable, ObjectManagement.Interfaces.IGenericInvocation remoteInvocation)
			: base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		#region IDtm Members

		event ActiveTypeChangedEventHandler IDtm.ActiveTypeChanged
		{
			// Combines under the lock and only then calls CheckKeepAlive, so the check runs after
			// the field is non-null; swapping the two steps would run it before the subscription
			// exists.
			add
			{
				lock (_eventHandlerLock)
				{
					_activeTypeChanged += value;
					CheckKeepAlive();
				}
			}
			// CheckAllowCollection runs only when this event's own list becomes null. Removing a
			// handler that was never added leaves a non-null field unchanged, so no check runs; if
			// the field was already null, the check runs again.
			remove
			{
				lock (_eventHandlerLock)
				{
					_activeTypeChanged -= value;
					if (_activeTypeChanged == null)
						CheckAllowCollection();
				}
			}
		}

		event OnlineStateChangedEventHandler IDtm.OnlineStateChanged
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_onlineStateChanged += value;
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_onlineStateChanged -= value;
					if (_onlineStateChanged == null)
						CheckAllowCollection();
				}
			}
		}

		event DeviceTypeCheckFinishedEventHandler IDtm.DeviceTypeCheckFinished
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_deviceTypeCheckFinished += value;
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_deviceTypeCheckFinished -= value;
					if (_deviceTypeCheckFinished == null)
						CheckAllowCollection();
				}
			}
		}

		event CommunicationInProgressChangedEventHandler IDtm.CommunicationInProgressChanged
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
					if (_communicationInProgressChanged == null)
						CheckAllowCollection();
				}
			}
		}

		/// <summary>
		/// Each getter here calls InvokePropertyGet anew on every read, and only Channels is
		/// cached. Repeated reads of these properties therefore repeat the call and may return
		/// different objects.
		/// </summary>
		IDtmInformation IDtm.DtmInformation
		{
			get
			{
				return InvokePropertyGet<IDtmInformation>("DtmInformation");
			}
		}

		IDtmUiMessaging IDtm.DtmUiMessaging
		{
			get
			{
				return InvokePropertyGet<IDtmUiMessaging>("DtmUiMessaging");
			}
		}

		IHardwareInformation IDtm.HardwareInformation
		{
			get
			{
				return InvokePropertyGet<IHardwareInformation>("HardwareInformation");
			}
		}

		IOnlineOperation IDtm.OnlineOperations
		{
			get
			{
				return InvokePropertyGet<IOnlineOperation>("OnlineOperations");
			}
		}

		IChannels IDtm.Channels
		{
			get 
			{
				// Caches the first non-null result in _channels, and later reads return that same
				// object. If the call returns null, the ?? falls through again on the next read,
				// so reads keep invoking until a value arrives.
				return _channels ?? (_channels = this.InvokePropertyGet<IChannels>("Channels"));
			}
		}

		IDeviceData IDtm.DeviceData
		{
			get
			{
				return InvokePropertyGet<IDeviceData>("DeviceData");
			}
		}

		IInstanceData IDtm.InstanceData
		{
			get
			{
				return InvokePropertyGet<IInstanceData>("InstanceData");
			}
		}
		IFunction IDtm.Functions
		{
			get
			{
				return InvokePropertyGet<IFunction>("Functions");
			}
		}
		ICommandFunction IDtm.CommandFunction
		{
			get
			{
				return InvokePropertyGet<ICommandFunction>("CommandFunction");
			}
		}
		INetworkData IDtm.NetworkData
		{ 
			get
			{
				return InvokePropertyGet<INetworkData>("NetworkData");
			}
		}
		Cynorix.Dtm.IO.IProcessData IDtm.ProcessData
		{
			get
			{
				return InvokePropertyGet<Cynorix.Dtm.IO.IProcessData>("ProcessData");
			}
		}
		IProcessImage IDtm.ProcessImage
		{
			get
			{
				return InvokePropertyGet<IProcessImage>("ProcessImage");
			}
		}
		IChildDtmEvents IDtm.ChildDtmEvents
		{
			get
			{
				return InvokePropertyGet<IChildDtmEvents>("ChildDtmEvents");
			}
		}
		IComparison IDtm.Comparison
		{
			get
			{
				return InvokePropertyGet<IComparison>("Comparison");
			}
		}
		IReporting IDtm.Reporting
		{
			get
			{
				return InvokePropertyGet<IReporting>("Reporting");
			}
		}
		INetworkInfoValidation IDtm.NetworkInfoValidation
		{
			get
			{
				return InvokePropertyGet<INetworkInfoValidation>("NetworkInfoValidation");
			}
		}

		IPorts IDtm.Ports
		{
			get
			{
				return InvokePropertyGet<IPorts>("Ports");
			}
		}

		IDtmMessaging IDtm.DtmMessaging
		{
			get
			{
				return InvokePropertyGet<IDtmMessaging>("DtmMessaging");
			}
		}

		IInstanceCustomConfiguration IDtm.InstanceCustomConfiguration
		{
			get 
			{
				return InvokePropertyGet<IInstanceCustomConfiguration>("InstanceCustomConfiguration");
			}
		}

		IDeviceCustomConfiguration IDtm.DeviceCustomConfiguration
		{
			get 
			{
				return InvokePropertyGet<IDeviceCustomConfiguration>("DeviceCustomConfiguration");
			}
		}

		Version IDtm.CynorixVersion
		{
			get
			{
				return InvokePropertyGet<Version>("CynorixVersion");
			}
		}
		Guid IDtm.DtmSystemTag
		{
			get
			{
				return InvokePropertyGet<Guid>("DtmSystemTag");
			}
		}
		string IDtm.DtmSystemGuiLabel
		{
			get
			{
				return InvokePropertyGet<string>("DtmSystemGuiLabel");
			}
			set
			{
				// The setter forwards the value without storing anything locally, so a following
				// get calls InvokePropertyGet again rather than echoing the value back.
				InvokePropertySet("DtmSystemGuiLabel", value);
			}
		}
		TypeInfo IDtm.ActiveType
		{
			get
			{
				return InvokePropertyGet<TypeInfo>("ActiveType");
			}
		}
		TraceEventType IDtm.TraceLevel
		{
			get
			{
				return InvokePropertyGet<TraceEventType>("TraceLevel");
			}
			set
			{
				InvokePropertySet("TraceLevel", value);
			}
		}

		void IDtm.Init(string dtmRootPath, string dtmInitData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame)
		{
			InvokeSynchroneousMethodVoid("Init", dtmRootPath, dtmInitData, dtmSystemTag, userInfo, frame);
		}

		void IDtm.InitData(Guid typeId, IDataset dataset)
		{
			InvokeSynchroneousMethodVoid("InitData", typeId, dataset);
		}

		void IDtm.LoadData(IDataset dataset, bool isCloned, CynorixList<ChangedTopologyNodes> newChildTopology)
		{
			InvokeSynchroneousMethodVoid("LoadData", dataset, isCloned, newChildTopology);
		}

		/// <summary>
		/// Both LoadData overloads send the same name "LoadData", so only the argument list (three
		/// values versus two) tells them apart.
		/// </summary>
		void IDtm.LoadData(Guid newTypeId, IDataset dataset)
		{
			InvokeSynchroneousMethodVoid("LoadData", newTypeId, dataset);
		}

		/// <summary>
		/// Follows the IAsyncResult Begin/End pattern: the object returned here is the one
		/// EndConfiguration must receive. The ProgressCallback is passed along like any other
		/// argument.
		/// </summary>
		IAsyncResult IDtm.BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			return InvokeBeginAsyncMethod("BeginConfiguration", progress, callback, asyncState);
		}

		void IDtm.EndConfiguration(IAsyncResult asyncResult)
		{
			InvokeEndAsyncMethodVoid("EndConfiguration", asyncResult);
		}

		void IDtm.Run()
		{
			InvokeSynchroneousMethodVoid("Run");
		}

		void IDtm.EnableCommunication(ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode)
		{
			InvokeSynchroneousMethodVoid("EnableCommunication", parentCommunicationChannel, onlineConnectMode);
		}

		void IDtm.DisableCommunication()
		{
			InvokeSynchroneousMethodVoid("DisableCommunication");
		}

		IAsyncResult IDtm.BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			return InvokeBeginAsyncMethod("BeginStopCommunication", progress, callback, asyncState);
		}

		void IDtm.EndStopCommunication(IAsyncResult asyncResult)
		{
			InvokeEndAsyncMethodVoid("EndStopCommunication", asyncResult);
		}

		IAsyncResult IDtm.BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			// deleteInstance leads the argument list, ahead of progress, callback and asyncState,
			// matching the interface parameter order.
			return InvokeBeginAsyncMethod("BeginRelease", deleteInstance, progress, callback, asyncState);
		}

		void IDtm.EndRelease(IAsyncResult asyncResult)
		{
			InvokeEndAsyncMethodVoid("EndRelease", asyncResult);
		}

		IDtmRoleAccess IDtm.GetDtmRoleAccess(Guid roleId)
		{
			// Uses the overload with two type arguments: IDtmRoleAccess as the result type and
			// Guid as the argument type.
			return InvokeSynchroneousMethod<IDtmRoleAccess, Guid>("GetDtmRoleAccess", roleId);
		}

		#endregion

		/// <summary>
		/// Maps an incoming event name to its delegate field; names not listed return null without
		/// calling DoRaiseEvent. A known event with no subscribers still reaches DoRaiseEvent, with
		/// a null delegate. The field is read into e without the lock, and because delegates are
		/// immutable, a remove that happens afterwards does not change the e used for this call.
		/// </summary>
		internal override Messages.InvokeResult RaiseEvent(string eventName, object[] parameters)
		{
			MulticastDelegate e;

			switch (eventName)
			{
				case "ActiveTypeChanged":
					e = _activeTypeChanged;
					break;

				case "OnlineStateChanged":
					e = _onlineStateChanged;
					break;

				case "DeviceTypeCheckFinished":
					e = _deviceTypeCheckFinished;
					break;

				case "CommunicationInProgressChanged":
					e = _communicationInProgressChanged;
					break;

				default:
					return null;
			}

			return DoRaiseEvent(e, parameters);
		}

		/// <summary>
		/// Returns true while any of the four events has at least one subscriber. For example, with
		/// only OnlineStateChanged subscribed it still returns true after the last
		/// ActiveTypeChanged handler is removed.
		/// </summary>
		protected override bool EventsIsRegisted()
		{
			return
				_activeTypeChanged != null ||
				_onlineStateChanged != null ||
				_deviceTypeCheckFinished != null ||
				_communicationInProgressChanged != null;
		}
	}
}
