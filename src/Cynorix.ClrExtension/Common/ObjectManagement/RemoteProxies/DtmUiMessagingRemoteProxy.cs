/*
 * Forwards the DTM UI messaging interface to a remote object. The property read and the
 * send-messages calls are passed by member name to the RemoteProxyBase helpers. Four events keep
 * their handlers in local delegate fields: adding one calls CheckKeepAlive, removing an event's
 * last handler calls CheckAllowCollection, and RaiseEvent maps an incoming event name to its
 * field.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class DtmUiMessagingRemoteProxy : RemoteProxyBase, Cynorix.Dtm.IDtmUiMessaging
	{
		/// <summary>
		/// One lock shared by every add and remove accessor, so a change to a handler list and the
		/// check after it run as one step.
		/// </summary>
		private readonly object _eventHandlerLock = new object();
		private TransactionStartedEventHandler _transactionStarted;
		private TransactionCommittedEventHandler _transactionCommitted;
		private TransactionClosedEventHandler _transactionClosed;
		private Cynorix.Dtm.DtmUiEventOccuredEventHandler _dtmSpecificEventOccured;

		public DtmUiMessagingRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : 
			base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		/// <summary>
		/// Explicit implementation, so this is reachable only through an IDtmUiMessaging reference;
		/// the same accessor pattern repeats for each event below.
		/// </summary>
		event Cynorix.TransactionStartedEventHandler  Cynorix.Dtm.IDtmUiMessaging.TransactionStarted
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_transactionStarted += value;
					
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_transactionStarted -= value;
					
					// The check is per event: it runs once this event has no handlers, even while
					// other events of the proxy still have some. Removing from an already empty
					// list also yields null and calls it again.
					if(_transactionStarted == null)
					{
						CheckAllowCollection();
					}
				}
			}
		}

		event Cynorix.TransactionCommittedEventHandler  Cynorix.Dtm.IDtmUiMessaging.TransactionCommitted
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_transactionCommitted += value;
					
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_transactionCommitted -= value;
					
					if(_transactionCommitted == null)
					{
						CheckAllowCollection();
					}
				}
			}
		}

		event Cynorix.TransactionClosedEventHandler  Cynorix.Dtm.IDtmUiMessaging.TransactionClosed
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_transactionClosed += value;
					
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_transactionClosed -= value;
					
					if(_transactionClosed == null)
					{
						CheckAllowCollection();
					}
				}
			}
		}

		event Cynorix.Dtm.DtmUiEventOccuredEventHandler  Cynorix.Dtm.IDtmUiMessaging.DtmSpecificEventOccured
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_dtmSpecificEventOccured += value;
					
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_dtmSpecificEventOccured -= value;
					
					if(_dtmSpecificEventOccured == null)
					{
						CheckAllowCollection();
					}
				}
			}
		}

		Cynorix.Dtm.DtmMessageTypes  Cynorix.Dtm.IDtmUiMessaging.UiMessageTypes
		{
			get
			{
				return this.InvokePropertyGet<Cynorix.Dtm.DtmMessageTypes>("UiMessageTypes");
			}
		}

		/// <summary>
		/// The first type argument is the progress payload type and the second the request list
		/// type. CancelSendMessages and EndSendMessages take the IAsyncResult returned here.
		/// </summary>
		System.IAsyncResult Cynorix.Dtm.IDtmUiMessaging.BeginSendMessages(Cynorix.CynorixList<Cynorix.Dtm.DtmRequestMessage> requests, Cynorix.ProgressCallback<Cynorix.CynorixList<Cynorix.Dtm.DtmResponseMessage>> progress, System.AsyncCallback callback, object asyncState)
		{
			return this.InvokeBeginAsyncMethod<Cynorix.CynorixList<Cynorix.Dtm.DtmResponseMessage>, Cynorix.CynorixList<Cynorix.Dtm.DtmRequestMessage>>("BeginSendMessages", requests, progress, callback, asyncState);
		}

		void  Cynorix.Dtm.IDtmUiMessaging.CancelSendMessages(IAsyncResult asyncResult)
		{
			this.InvokeCancelAsyncMethod("CancelSendMessages", asyncResult);
		}

		Cynorix.CynorixList<Cynorix.Dtm.DtmResponseMessage>  Cynorix.Dtm.IDtmUiMessaging.EndSendMessages(IAsyncResult asyncResult)
		{
			return this.InvokeEndAsyncMethod<Cynorix.CynorixList<Cynorix.Dtm.DtmResponseMessage>>("EndSendMessages", asyncResult);
		}

		/// <summary>
		/// Copying a field into d takes a snapshot, since delegates are immutable, so later adds or
		/// removes do not change this call. An unknown name yields null, while a known event with
		/// no handlers still passes a null d on to DoRaiseEvent.
		/// </summary>
		internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
		{
			System.MulticastDelegate d = null;
			switch(eventName) 
			{
				case "TransactionStarted":
				d = _transactionStarted;
				break;
				case "TransactionCommitted":
				d = _transactionCommitted;
				break;
				case "TransactionClosed":
				d = _transactionClosed;
				break;
				case "DtmSpecificEventOccured":
				d = _dtmSpecificEventOccured;
				break;
				default:
				return null;
			}
			
			return DoRaiseEvent(d, parameters);
		}

		/// <summary>
		/// True while at least one of the four events has a handler.
		/// </summary>
		protected override bool EventsIsRegisted()
		{
			return 
				_transactionStarted != null
				|| _transactionCommitted != null
				|| _transactionClosed != null
				|| _dtmSpecificEventOccured != null;
		}

	}
}
