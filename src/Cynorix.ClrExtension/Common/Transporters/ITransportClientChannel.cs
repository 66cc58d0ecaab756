/*
 * The client end of a channel, which connects to a server identified by an id string.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
    internal interface ITransportClientChannel : ITransportChannel
    {
        void Connect(string serverId);

        void Disconnect();
    }
}
