/*
 * A two-way channel: SendMessage sends any TransporterMessage, and StartListening registers
 * separate callbacks for incoming requests and responses.
 */
using System;
using System.Net.Sockets;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.Transporters
{
    internal interface ITransportChannel : IDisposable
    {
        void SendMessage(TransporterMessage message);

        void StartListening(Action<TransporterRequest> requestCallback, Action<TransporterResponse> responseCallback);
    }
}
