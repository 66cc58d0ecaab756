/*
 * Forwards instance data access to a remote object. Data info queries, reads and writes each use a
 * Begin/Cancel/End triple named after the remote member, and ModifiedInDtm is a property read.
 * Three events keep their handlers in local fields under one lock: adding calls CheckKeepAlive,
 * removing an event's last handler calls CheckAllowCollection, and RaiseEvent maps incoming event
 * names to these fields.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class InstanceDataRemoteProxy : RemoteProxyBase, Cynorix.Dtm.DataAccess.IInstanceData
	{
		/// <summary>
		/// Guards all three handler fields, so each add or remove and the check after it run as one
		/// step.
		/// </summary>
		private readonly object _eventHandlerLock = new object();
		private Cynorix.Dtm.DataAccess.DataInfoChangedEventHandler _dataInfoChanged;
		private Cynorix.Dtm.DataAccess.ModifiedInDtmChangedEventHandler _modifiedInDtmChanged;
		/// <summary>
		/// Uses the same delegate type as _dataInfoChanged, though it backs the DataValueChanged
		/// event.
		/// </summary>
		private Cynorix.Dtm.DataAccess.DataInfoChangedEventHandler _dataValueChanged;

		public InstanceDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : 
			base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		/// <summary>
		/// Declared on IData while the other two events are on IInstanceData, so IInstanceData
		/// inherits IData for this class to compile.
		/// </summary>
		event Cynorix.Dtm.DataAccess.DataInfoChangedEventHandler  Cynorix.Dtm.DataAccess.IData.DataInfoChanged
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_dataInfoChanged += value;
					
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_dataInfoChanged -= value;
					
					// Runs whenever this event's list ends up null, including removal from an
					// already empty list, whatever handlers the other two events still hold.
					if(_dataInfoChanged == null)
					{
						CheckAllowCollection();
					}
				}
			}
		}

		event Cynorix.Dtm.DataAccess.ModifiedInDtmChangedEventHandler  Cynorix.Dtm.DataAccess.IInstanceData.ModifiedInDtmChanged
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
					
					if(_modifiedInDtmChanged == null)
					{
						CheckAllowCollection();
					}
				}
			}
		}

		event Cynorix.Dtm.DataAccess.DataInfoChangedEventHandler  Cynorix.Dtm.DataAccess.IInstanceData.DataValueChanged
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_dataValueChanged += value;
					
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_dataValueChanged -= value;
					
					if(_dataValueChanged == null)
					{
						CheckAllowCollection();
					}
				}
			}
		}

		Cynorix.Dtm.DataAccess.ModificationInDtm  Cynorix.Dtm.DataAccess.IInstanceData.ModifiedInDtm
		{
			get
			{
				return this.InvokePropertyGet<Cynorix.Dtm.DataAccess.ModificationInDtm>("ModifiedInDtm");
			}
		}

		/// <summary>
		/// Takes no request argument and its progress callback is non-generic, so the helper is
		/// called without type arguments.
		/// </summary>
		IAsyncResult  Cynorix.Dtm.DataAccess.IData.BeginGetDataInfo(Cynorix.ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			return this.InvokeBeginAsyncMethod("BeginGetDataInfo", progress, callback, asyncState);
		}

		void  Cynorix.Dtm.DataAccess.IData.CancelGetDataInfo(IAsyncResult asyncResult)
		{
			this.InvokeCancelAsyncMethod("CancelGetDataInfo", asyncResult);
		}

		Cynorix.Dtm.DataAccess.DataInfo  Cynorix.Dtm.DataAccess.IData.EndGetDataInfo(IAsyncResult asyncResult)
		{
			return this.InvokeEndAsyncMethod<Cynorix.Dtm.DataAccess.DataInfo>("EndGetDataInfo", asyncResult);
		}

		/// <summary>
		/// The first type argument is the progress payload, a ResponseInfo list, and the second the
		/// ReadRequest list. EndRead returns that same ResponseInfo list type.
		/// </summary>
		IAsyncResult  Cynorix.Dtm.DataAccess.IData.BeginRead(Cynorix.CynorixList<Cynorix.Dtm.DataAccess.ReadRequest> readRequests, Cynorix.ProgressCallback<Cynorix.CynorixList<Cynorix.Dtm.DataAccess.ResponseInfo>> progress, AsyncCallback callback, object asyncState)
		{
			return this.InvokeBeginAsyncMethod<Cynorix.CynorixList<Cynorix.Dtm.DataAccess.ResponseInfo>, Cynorix.CynorixList<Cynorix.Dtm.DataAccess.ReadRequest>>("BeginRead", readRequests, progress, callback, asyncState);
		}

		void  Cynorix.Dtm.DataAccess.IData.CancelRead(IAsyncResult asyncResult)
		{
			this.InvokeCancelAsyncMethod("CancelRead", asyncResult);
		}

		Cynorix.CynorixList<Cynorix.Dtm.DataAccess.ResponseInfo>  Cynorix.Dtm.DataAccess.IData.EndRead(IAsyncResult asyncResult)
		{
			return this.InvokeEndAsyncMethod<Cynorix.CynorixList<Cynorix.Dtm.DataAccess.ResponseInfo>>("EndRead", asyncResult);
		}

		/// <summary>
		/// Mirrors BeginRead with WriteRequest items; CancelWrite and EndWrite take the
		/// IAsyncResult it returns.
		/// </summary>
		IAsyncResult  Cynorix.Dtm.DataAccess.IData.BeginWrite(Cynorix.CynorixList<Cynorix.Dtm.DataAccess.WriteRequest> writeRequests, Cynorix.ProgressCallback<Cynorix.CynorixList<Cynorix.Dtm.DataAccess.ResponseInfo>> progress, AsyncCallback callback, object asyncState)
		{
			return this.InvokeBeginAsyncMethod<Cynorix.CynorixList<Cynorix.Dtm.DataAccess.ResponseInfo>, Cynorix.CynorixList<Cynorix.Dtm.DataAccess.WriteRequest>>("BeginWrite", writeRequests, progress, callback, asyncState);
		}

		void  Cynorix.Dtm.DataAccess.IData.CancelWrite(IAsyncResult asyncResult)
		{
			this.InvokeCancelAsyncMethod("CancelWrite", asyncResult);
		}

		Cynorix.CynorixList<Cynorix.Dtm.DataAccess.ResponseInfo>  Cynorix.Dtm.DataAccess.IData.EndWrite(IAsyncResult asyncResult)
		{
			return this.InvokeEndAsyncMethod<Cynorix.CynorixList<Cynorix.Dtm.DataAccess.ResponseInfo>>("EndWrite", asyncResult);
		}

		/// <summary>
		/// Reading a field into d takes a snapshot of its handler list. An unknown name yields
		/// null, while a known event with no handlers still passes a null d to DoRaiseEvent.
		/// </summary>
		internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
		{
			System.MulticastDelegate d = null;
			switch(eventName) 
			{
				case "DataInfoChanged":
				d = _dataInfoChanged;
				break;
				case "ModifiedInDtmChanged":
				d = _modifiedInDtmChanged;
				break;
				case "DataValueChanged":
				d = _dataValueChanged;
				break;
				default:
				return null;
			}
			
			return DoRaiseEvent(d, parameters);
		}

		/// <summary>
		/// True while any of the three events has at least one handler.
		/// </summary>
		protected override bool EventsIsRegisted()
		{
			return 
				_dataInfoChanged != null
				|| _modifiedInDtmChanged != null
				|| _dataValueChanged != null;
		}

	}
}
