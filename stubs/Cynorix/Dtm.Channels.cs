// Stand-in for the FDT standard's interface assembly.
using System;
using System.Collections.Generic;
using Cynorix.Communication;

namespace Cynorix.Dtm.Channels
{
    public interface IChannels
    {
        event ChannelsChangedEventHandler ChannelsChanged;

        CommunicationChannelInfo CommunicationChannelInfos { get; }

        IEnumerable<KeyValuePair<string, ICommunicationChannel>> CommunicationChannels { get; }
    }

    public delegate void ChannelsChangedEventHandler();

    /// <summary>
    /// CommunicationChannelInfo is empty here, unlike the standard's class, which holds channel
    /// data.
    /// </summary>
    [Serializable]
    public class CommunicationChannelInfo
    {
    }
}
