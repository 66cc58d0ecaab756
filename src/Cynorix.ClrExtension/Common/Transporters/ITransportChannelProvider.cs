/*
 * Creates the client and server transport channels and has a separate Initialize step.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
    internal interface ITransportChannelProvider
    {
        void Initialize();

        ITransportClientChannel CreateClientChannel();

        ITransportServerChannel CreateServerChannel();
    }
}
