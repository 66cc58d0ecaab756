/*
 * Extends the control-function proxy with the non-modal UI surface: three events held as local
 * delegate fields and five read-only properties forwarded by member name. Adding a handler calls
 * CheckKeepAlive, and emptying an event's list calls CheckAllowCollection. Incoming notifications
 * reach RaiseEvent, which selects the field by name and passes it to DoRaiseEvent.
 * EventsIsRegisted tells the base whether any of the three still has handlers.
 */
using System;

using Cynorix.Dtm;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class DtmUiFunctionNonModalRemoteProxy : DtmUiControlFunctionRemoteProxy, IDtmUiFunctionNonModal
	{
		#region Events

		private DataSourceChangedHandler _dataSourceChanged = null;
		private ParametersSummaryStateChangedHandler _parametersSummaryStateChanged = null;
		private ServiceModeActiveChangedHandler _serviceModeActiveChanged = null;

        /// <summary>
        /// This lock belongs to this class alone and guards only the three delegate fields declared
        /// here.
        /// </summary>
        private readonly object _eventHandlerLock = new object();

		#endregion

		public DtmUiFunctionNonModalRemoteProxy(Messages.ObjectReference objectReference, ObjectManagement.Interfaces.IManagedObjectTable managedObjectTable, ObjectManagement.Interfaces.IGenericInvocation remoteInvocation)
			: base(objectReference,  managedObjectTable, remoteInvocation)
		{
		}

		#region IDtmUiFunctionNonModal Members

		event DataSourceChangedHandler IDtmUiFunctionNonModal.DataSourceChanged
		{
			add
			{
				lock(_eventHandlerLock)
				{
					_dataSourceChanged += value;
					CheckKeepAlive();
				}
			}
			remove
			{
				lock(_eventHandlerLock)
				{
					_dataSourceChanged -= value;
					// The collection check fires when this event's list becomes null, even if the
					// other two events still hold handlers; EventsIsRegisted is what reports
					// those.
					if(_dataSourceChanged == null)
						CheckAllowCollection();
				}
			}
		}
		
		event ParametersSummaryStateChangedHandler IDtmUiFunctionNonModal.ParametersSummaryStateChanged
		{
			add
			{
                lock(_eventHandlerLock)
                {
                    _parametersSummaryStateChanged += value;
				    CheckKeepAlive();
                }
			}
			remove
			{
                lock(_eventHandlerLock)
                {
				    _parametersSummaryStateChanged -= value;
				    if(_parametersSummaryStateChanged == null)
					    CheckAllowCollection();
                }
			}
		}

		event ServiceModeActiveChangedHandler IDtmUiFunctionNonModal.ServiceModeActiveChanged
		{
			add
			{
                lock(_eventHandlerLock)
                {
                    _serviceModeActiveChanged += value;
				    CheckKeepAlive();
                }
			}
			remove
			{
                lock(_eventHandlerLock)
                {
                    _serviceModeActiveChanged -= value;
				    if(_serviceModeActiveChanged == null)
					    CheckAllowCollection();
                }
			}
		}

		UiOperationMode IDtmUiFunctionNonModal.OperationMode
		{
			get
			{
				return InvokePropertyGet<UiOperationMode>("OperationMode");
			}
		}

		ParametersSummaryState IDtmUiFunctionNonModal.CurrentParameterSummaryState
		{
			get
			{
				return InvokePropertyGet<ParametersSummaryState>("CurrentParameterSummaryState");
			}
		}

		DataSource IDtmUiFunctionNonModal.CurrentDataSource
		{
			get 
			{
				return InvokePropertyGet<DataSource>("CurrentDataSource");
			}
		}

		IApplicationSpecificActions IDtmUiFunctionNonModal.CustomActions
		{
			get 
			{
				return InvokePropertyGet<IApplicationSpecificActions>("CustomActions");
			}
		}

		IStandardActions IDtmUiFunctionNonModal.StandardActions
		{
			get 
			{
				return InvokePropertyGet<IStandardActions>("StandardActions");
			}
		}
		#endregion

		/// <summary>
		/// Names other than these three return null here and are not passed on to any base
		/// RaiseEvent. A matched event with no subscribers still calls DoRaiseEvent, with a null
		/// delegate. DoRaiseEvent is called through the type name RemoteProxyBase, which C# allows
		/// only for a static member.
		/// </summary>
		internal override Messages.InvokeResult RaiseEvent(string eventName, object[] parameters)
		{
			MulticastDelegate e;

			switch(eventName)
			{
				case "DataSourceChanged":							
					e = this._dataSourceChanged;
					break;

				case "ParametersSummaryStateChanged":
					e = this._parametersSummaryStateChanged;
					break;

				case "ServiceModeActiveChanged":
					e = this._serviceModeActiveChanged;
					break;

				default:
					return null;
			}

			return RemoteProxyBase.DoRaiseEvent(e, parameters);
		}

		/// <summary>
		/// Returns true when at least one of the three events has a subscriber.
		/// </summary>
		protected override bool EventsIsRegisted()
		{
			return
				this._dataSourceChanged !=null ||
				this._parametersSummaryStateChanged !=null ||
				this._serviceModeActiveChanged !=null;
		}
	}
}
