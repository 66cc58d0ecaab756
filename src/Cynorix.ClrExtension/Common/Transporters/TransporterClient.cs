/*
 * Client side of the transporter. Connect creates a client channel from the provider, connects it
 * to the server id given at construction, and then starts base listening; a second Connect fails
 * in StartListening because the state is no longer New. Disconnect disposes, closing the channel
 * before the base class releases its pool and thread group.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
    using System.Diagnostics;
    using System.Globalization;

    internal abstract class TransporterClient : TransporterBase
    {
        private readonly string _serverId;

        private ITransportClientChannel _clientChannel;

        private readonly object _syncRoot = new object();

        protected TransporterClient(string serverId)
        {
            _serverId = serverId;
        }

        public void Connect()
        {
            InitClientChannel();
            // The channel must be connected first, since its StartListening uses the connected
            // stream.
            StartListening(_clientChannel);
        }

        public void Disconnect()
        {
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DeInitClientChannel();
            }

            base.Dispose(disposing);
        }

        [Conditional("TRACE_CLREXT_IPC")]
        private static void Trace(string format, params object[] args)
        {
            var message = string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private void InitClientChannel()
        {
            lock (_syncRoot)
            {
                var channelProvider = GetChannelProvider();
                _clientChannel = channelProvider.CreateClientChannel();
                _clientChannel.Connect(_serverId);
            }
        }

        private void DeInitClientChannel()
        {
            lock (_syncRoot)
            {
                if (_clientChannel != null)
                {
                    // The channel is disconnected and then disposed before the field is cleared.
                    _clientChannel.Disconnect();
                    _clientChannel.Dispose();
                    _clientChannel = null;
                }
            }
        }
    }
}
