using System;
using System.Collections.Generic;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;
using Cynorix.Dtm.Channels;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class ChannelsRemoteProxy : RemoteProxyBase, IChannels
    {
        private ChannelsChangedEventHandler _channelsChanged;
        /// <summary>
        /// Holds the last value read, keeping that enumerable referenced by this proxy; it is
        /// overwritten on each read.
        /// </summary>
        private IEnumerable<KeyValuePair<string, ICommunicationChannel>> _communicationChannels;
        private readonly object _eventHandlerLock = new object();

        public ChannelsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }
        
        event ChannelsChangedEventHandler IChannels.ChannelsChanged
        {
            add // ChannelsChanged
            {
                lock (_eventHandlerLock)
                {
                    _channelsChanged += value;
                    // Runs after every add, not only the first.
                    CheckKeepAlive();
                }
            }

            remove // ChannelsChanged
            {
                lock (_eventHandlerLock)
                {
                    _channelsChanged -= value;
                    // True after removing the last handler, and also after a remove on an empty
                    // list.
                    if (_channelsChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        CommunicationChannelInfo IChannels.CommunicationChannelInfos
        {
            get
            {
                return InvokePropertyGet<CommunicationChannelInfo>("CommunicationChannelInfos");
            }
        }

        IEnumerable<KeyValuePair<string, ICommunicationChannel>> IChannels.CommunicationChannels
        {
            get
            {
                _communicationChannels = InvokePropertyGet<IEnumerable<KeyValuePair<string, ICommunicationChannel>>>("CommunicationChannels");
                return _communicationChannels;
            }
        }

        /// <summary>
        /// <see cref="RemoteProxyBase.RaiseEvent"/>
        /// </summary>
        /// <param name="eventName"> the event name</param>
        /// <param name="parameters"> the parameter of event</param>
        /// <returns>the result after invocation</returns>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            MulticastDelegate eventDelegate;
            switch (eventName)
            {
                case "ChannelsChanged":
                    // Copied once, so subscription changes during dispatch do not affect this
                    // call.
                    eventDelegate = _channelsChanged;
                    break;
                default:
                 // Any other event name returns null and nothing is invoked.
                 return null;
            }
            return DoRaiseEvent(eventDelegate, parameters);
        }

        protected override bool EventsIsRegisted()
        {
            // True while at least one ChannelsChanged handler is attached.
            return _channelsChanged != null;
        }
    }
}
