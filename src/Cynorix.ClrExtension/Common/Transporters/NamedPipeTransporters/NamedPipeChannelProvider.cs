/*
 * Initialize does nothing; each create call returns a fresh named-pipe channel, server or client,
 * seen by callers only through the transport interfaces.
 */
namespace Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters
{
    internal class NamedPipeChannelProvider : ITransportChannelProvider
    {
        void ITransportChannelProvider.Initialize()
        {
        }

        ITransportServerChannel ITransportChannelProvider.CreateServerChannel()
        {
            return new NamedPipeServerChannel();
        }

        ITransportClientChannel ITransportChannelProvider.CreateClientChannel()
        {
            return new NamedPipeClientChannel();
        }
    }
}
