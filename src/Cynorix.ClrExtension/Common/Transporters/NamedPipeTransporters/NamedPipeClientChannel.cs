/*
 * Client end of the named-pipe transport. Connect opens a client pipe on the local machine to the
 * pipe named by the server id and switches it to message reads; StartListening then hands that
 * stream to the base read loop, so Connect must come first. Received requests and responses go to
 * the callbacks passed to StartListening.
 */
namespace Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters
{
    using System.Diagnostics;
    using System.Globalization;
    using System.IO.Pipes;

    using Cynorix.ClrExtension.Common.Messages;

    internal class NamedPipeClientChannel : NamedPipeChannel, ITransportClientChannel
    {
        #region Fields

        private readonly object _clientStreamLock = new object();

        private System.Action<TransporterRequest> _requestCallback;

        private System.Action<TransporterResponse> _responseCallback;

        private NamedPipeClientStream _clientStream;

        private string _serverId;

        #endregion

        #region Explicit Interface Methods

        /// <summary>
        /// Blocks in CreateClientStream until the server's pipe accepts the connection, since
        /// Connect is called with no timeout.
        /// </summary>
        void ITransportClientChannel.Connect(string serverId)
        {
            _serverId = serverId;
            CreateClientStream();
        }

        /// <summary>
        /// Disposes first, then clears the callbacks; the handlers below treat a null callback as
        /// nothing to deliver.
        /// </summary>
        void ITransportClientChannel.Disconnect()
        {
            Dispose();

            _requestCallback = null;
            _responseCallback = null;
        }

        void ITransportChannel.StartListening(System.Action<TransporterRequest> requestCallback, System.Action<TransporterResponse> responseCallback)
        {
            _requestCallback = requestCallback;
            _responseCallback = responseCallback;
            StartListening(_clientStream);
        }

        void ITransportChannel.SendMessage(TransporterMessage message)
        {
            WriteObject(message);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The client stream is disposed before the base class tears down the formatter.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeClientStream();
            }

            base.Dispose(disposing);
        }

        protected override void OnRequestReceived(TransporterRequest request)
        {
            if (_requestCallback == null) { return;}
            _requestCallback(request);
        }

        protected override void OnResponseReceived(TransporterResponse response)
        {
            if (_responseCallback == null) { return;}
            _responseCallback(response);
        }

        [Conditional("TRACE_CLREXT_IPC")]
        private static void Trace(string format, params object[] args)
        {
            var message = string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private void CreateClientStream()
        {
            lock (_clientStreamLock)
            {
                // "." names the local machine; the stream is opened asynchronous for the base
                // class's BeginRead loop.
                _clientStream = new NamedPipeClientStream(".", _serverId, PipeDirection.InOut, PipeOptions.Asynchronous);
                _clientStream.Connect();
                // Message read mode makes each read return one sent message, which the base read
                // loop checks through IsMessageComplete.
                _clientStream.ReadMode = PipeTransmissionMode.Message;
            }
        }

        private void DisposeClientStream()
        {
            lock (_clientStreamLock)
            {
                if (_clientStream != null)
                {
                    _clientStream.Dispose();
                    _clientStream = null;
                }
            }
        }

        #endregion
    }
}
