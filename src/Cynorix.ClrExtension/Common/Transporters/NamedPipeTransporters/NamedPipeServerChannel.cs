/*
 * Server end of the named-pipe transport. Start creates a single-instance, message-mode pipe under
 * the given name and waits asynchronously for one client. StartListening may come before or after
 * that client arrives: if already connected it starts the base read loop at once, otherwise it
 * sets a flag and OnClientConnected starts the loop when the connection completes. Both paths run
 * under _serverStreamLock, so neither misses the other's flag. When the pipe closes,
 * ClientDisconnected is raised and the channel disposes itself.
 */
namespace Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO.Pipes;

    using Cynorix.ClrExtension.Common.Messages;

    internal class NamedPipeServerChannel : NamedPipeChannel, ITransportServerChannel
    {
        private bool _clientConnected;

        private bool _listeningRequested;

        private readonly object _serverStreamLock = new object();

        private NamedPipeServerStream _serverStream;

        private System.Action<TransporterRequest> _requestCallback;

        private System.Action<TransporterResponse> _responseCallback;

        #region Public Methods

        void ITransportChannel.SendMessage(TransporterMessage message)
        {
            WriteObject(message);
        }

        void ITransportChannel.StartListening(System.Action<TransporterRequest> requestCallback, System.Action<TransporterResponse> responseCallback)
        {
            _requestCallback = requestCallback;
            _responseCallback = responseCallback;
            lock (_serverStreamLock)
            {
                if (_clientConnected)
                {
                    StartListening(_serverStream);
                }
                else
                {
                    _listeningRequested = true;
                }
            }
        }

        void ITransportServerChannel.Shutdown()
        {
            Dispose();
        }

        /// <summary>
        /// A new GUID string becomes the pipe name; it is returned so the caller can hand it to the
        /// client, which passes it to Connect as the server id.
        /// </summary>
        string ITransportServerChannel.Start()
        {
            var serverId = Guid.NewGuid().ToString();
            ((ITransportServerChannel)this).Start(serverId);
            return serverId;
        }

        void ITransportServerChannel.Start(string presetServerId)
        {
            lock (_serverStreamLock)
            {
                // A maximum of one instance allows a single client per name; message transmission
                // mode matches the client's message read mode.
                _serverStream = new NamedPipeServerStream(presetServerId, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
            }

            _clientConnected = false;
            _listeningRequested = false;
            // OnClientConnected runs as a callback once a client connects or the wait ends.
            _serverStream.BeginWaitForConnection(OnClientConnected, null);
        }

        public event Action ClientDisconnected;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeServerStream();
            }

            base.Dispose(disposing);
        }

        protected override void OnRequestReceived(TransporterRequest request)
        {
            _requestCallback(request);
        }

        protected override void OnResponseReceived(TransporterResponse response)
        {
            _responseCallback(response);
        }

        /// <summary>
        /// Clears the connected flag and raises ClientDisconnected before the base disposes the
        /// channel.
        /// </summary>
        protected override void OnPipeClosed()
        {
            _clientConnected = false;

            InvokeClientDisconnected();

            base.OnPipeClosed();
        }

        [Conditional("TRACE_CLREXT_IPC")]
        private static void Trace(string format, params object[] args)
        {
            var message = string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private void DisposeServerStream()
        {
            lock (_serverStreamLock)
            {
                if (_serverStream != null)
                {
                    _serverStream.Dispose();
                    _serverStream = null;
                }
            }
        }

        private void InvokeClientDisconnected()
        {
            ClientDisconnected?.Invoke();
        }

        /// <summary>
        /// If Shutdown disposed the stream before any client came, nothing happens; otherwise a
        /// listen request made earlier is served now and the flag cleared.
        /// </summary>
        private void OnClientConnected(IAsyncResult asyncResult)
        {
            lock (_serverStreamLock)
            {
                if (_serverStream == null)
                {
                    return;
                }

                _serverStream.EndWaitForConnection(asyncResult);

                _clientConnected = true;

                if (_listeningRequested)
                {
                    StartListening(_serverStream);
                    _listeningRequested = false;
                }
            }
        }
    }
}
