/*
 * Forwards network data access to a remote object. ActiveProtocols is read and written as a remote
 * property, and address and network data are fetched or set by synchronous calls. Two events keep
 * their handlers locally: subscribing calls CheckKeepAlive, removing an event's last handler calls
 * CheckAllowCollection, and RaiseEvent maps remote event names to the handler fields.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class NetworkDataRemoteProxy : RemoteProxyBase, Cynorix.Dtm.Network.INetworkData
	{
		/// <summary>
		/// One lock for both handler fields, so each add or remove stays together with its
		/// keep-alive or collection check.
		/// </summary>
		private readonly object _eventHandlerLock = new object();
		private Cynorix.Dtm.Network.AddressInfoChangedEventHandler _addressInfoChanged;
		private Cynorix.Dtm.Network.NetworkDataInfoChangedEventHandler _networkDataInfoChanged;

		public NetworkDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : 
			base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		event Cynorix.Dtm.Network.AddressInfoChangedEventHandler  Cynorix.Dtm.Network.INetworkData.AddressInfoChanged
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_addressInfoChanged += value;
					
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_addressInfoChanged -= value;
					
					// Per-event check: it also runs when removing from an already empty list
					// leaves null, and even if NetworkDataInfoChanged still has handlers.
					if(_addressInfoChanged == null)
					{
						CheckAllowCollection();
					}
				}
			}
		}

		event Cynorix.Dtm.Network.NetworkDataInfoChangedEventHandler  Cynorix.Dtm.Network.INetworkData.NetworkDataInfoChanged
		{
			add
			{
				lock (_eventHandlerLock)
				{
					_networkDataInfoChanged += value;
					
					CheckKeepAlive();
				}
			}
			remove
			{
				lock (_eventHandlerLock)
				{
					_networkDataInfoChanged -= value;
					
					if(_networkDataInfoChanged == null)
					{
						CheckAllowCollection();
					}
				}
			}
		}

		Cynorix.CynorixList<Cynorix.BusCategory>  Cynorix.Dtm.Network.INetworkData.ActiveProtocols
		{
			get
			{
				return this.InvokePropertyGet<Cynorix.CynorixList<Cynorix.BusCategory>>("ActiveProtocols");
			}
			// Setting sends the whole list through InvokePropertySet. Nothing is stored in this
			// class, so the next get reads the remote value again.
			set
			{
				this.InvokePropertySet<Cynorix.CynorixList<Cynorix.BusCategory>>("ActiveProtocols", value);
			}
		}

		Cynorix.Dtm.Network.AddressInfo  Cynorix.Dtm.Network.INetworkData.GetAddressInfo(Guid protocolId)
		{
			return this.InvokeSynchroneousMethod<Cynorix.Dtm.Network.AddressInfo, Guid>("GetAddressInfo", protocolId);
		}

		/// <summary>
		/// Void calls use InvokeSynchroneousMethodVoid, which takes only argument types.
		/// </summary>
		void  Cynorix.Dtm.Network.INetworkData.SetAddressInfo(Cynorix.Dtm.Network.AddressInfo deviceAddresses)
		{
			this.InvokeSynchroneousMethodVoid<Cynorix.Dtm.Network.AddressInfo>("SetAddressInfo", deviceAddresses);
		}

		Cynorix.Dtm.Network.NetworkDataInfo  Cynorix.Dtm.Network.INetworkData.GetNetworkDataInfo(Guid protocolId)
		{
			return this.InvokeSynchroneousMethod<Cynorix.Dtm.Network.NetworkDataInfo, Guid>("GetNetworkDataInfo", protocolId);
		}

		/// <summary>
		/// Pairs with GetNetworkDataInfo by name only: the get returns NetworkDataInfo for a
		/// protocol Guid, while the set takes a NetworkData value and no Guid.
		/// </summary>
		void  Cynorix.Dtm.Network.INetworkData.SetNetworkData(Cynorix.Dtm.Network.NetworkData networkData)
		{
			this.InvokeSynchroneousMethodVoid<Cynorix.Dtm.Network.NetworkData>("SetNetworkData", networkData);
		}

		internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
		{
			System.MulticastDelegate d = null;
			switch(eventName) 
			{
				case "AddressInfoChanged":
				d = _addressInfoChanged;
				break;
				case "NetworkDataInfoChanged":
				d = _networkDataInfoChanged;
				break;
				default:
				// Unknown event names return null without calling DoRaiseEvent.
				return null;
			}
			
			return DoRaiseEvent(d, parameters);
		}

		protected override bool EventsIsRegisted()
		{
			return 
				_addressInfoChanged != null
				|| _networkDataInfoChanged != null;
		}

	}
}
