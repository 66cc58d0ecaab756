/*
 * Callback shapes for envelope handling: one receives a TransporterEnvelope, and the other two
 * send a slice of a byte buffer, the package form tagged with an integer id.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement;

namespace Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters
{
    internal delegate void ReceivedEnvelopeHandler(TransporterEnvelope envelope);

    internal delegate void SendMessageHandler(byte[] buffer, int offset, int count);

    internal delegate void SendPackageHandler(int id, byte[] buffer, int offset, int count);
}
