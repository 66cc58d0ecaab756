/*
 * Forwards IFunction to a remote object. FunctionInfo is read by property name, and the single
 * FunctionsChanged event keeps its handlers locally. Adding a handler calls CheckKeepAlive,
 * removing the last one calls CheckAllowCollection, and RaiseEvent delivers remote notifications
 * by event name.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class FunctionRemoteProxy : RemoteProxyBase, Cynorix.Dtm.Functions.IFunction
	{
		private readonly object _eventHandlerLock = new object();
		private Cynorix.Dtm.Functions.FunctionsChangedEventHandler _functionsChanged;

		public FunctionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : 
			base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		event Cynorix.Dtm.Functions.FunctionsChangedEventHandler  Cynorix.Dtm.Functions.IFunction.FunctionsChanged
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_functionsChanged += value;
					
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_functionsChanged -= value;
					
					// Also reached when a handler is removed from an already empty list, since the
					// result is still null.
					if(_functionsChanged == null)
					{
						CheckAllowCollection();
					}
				}
			}
		}

		Cynorix.Dtm.Functions.FunctionInfo  Cynorix.Dtm.Functions.IFunction.FunctionInfo
		{
			get
			{
				return this.InvokePropertyGet<Cynorix.Dtm.Functions.FunctionInfo>("FunctionInfo");
			}
		}

		internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
		{
			System.MulticastDelegate d = null;
			switch(eventName) 
			{
				case "FunctionsChanged":
				d = _functionsChanged;
				break;
				default:
				// Any other event name returns null without calling DoRaiseEvent.
				return null;
			}
			
			return DoRaiseEvent(d, parameters);
		}

		protected override bool EventsIsRegisted()
		{
			return 
				_functionsChanged != null;
		}

	}
}
