/*
 * The server end of a channel: Start() returns a string id, Start(string) takes a preset one, and
 * ClientDisconnected reports that the peer has gone.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.Transporters
{
    internal interface ITransportServerChannel : ITransportChannel
    {
        event Action ClientDisconnected;

        string Start();

        void Start(string presetServerId);

        void Shutdown();
    }
}
