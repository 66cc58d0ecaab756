namespace Cynorix.ClrExtension.Common.Transporters
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using Cynorix.ClrExtension.Common.Messages;

    /// <summary>
    /// A base class for a transporter server.
    /// </summary>
    /// <typeparam name="TLocalService">
    /// The type of the local service.
    /// </typeparam>
    internal abstract class TransporterServer<TLocalService> : TransporterBase
    {
        /// <summary>
        /// The server channel.
        /// </summary>
        private ITransportServerChannel _serverChannel;

        #region Properties

        /// <summary>
        /// Gets the local service.
        /// </summary>
        protected TLocalService LocalService { get; private set; }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TransporterServer{TLocalService}" /> class.
        /// </summary>
        /// <param name="localService">
        /// The local service.
        /// </param>
        protected TransporterServer(TLocalService localService)
        {
            LocalService = localService;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Start a server with channel name generated randomly.
        /// </summary>
        public string StartServer()
        {
            var channelProvider = GetChannelProvider();

            _serverChannel = channelProvider.CreateServerChannel();
            _serverChannel.ClientDisconnected += OnClientDisconnected;

            // For named pipes, a client connects using this id as the pipe name.
            var serverId = _serverChannel.Start();
            StartListening(_serverChannel);
            return serverId;
        }

        /// <summary>
        /// Starts the server with a preset server id.
        /// </summary>
        /// <param name="presetServerId">The preset server id.</param>
        public void StartServer(string presetServerId)
        {
            var channelProvider = GetChannelProvider();

            _serverChannel = channelProvider.CreateServerChannel();
            _serverChannel.Start(presetServerId);

            // The handler is attached after Start, so a disconnect raised during Start is not
            // forwarded.
            _serverChannel.ClientDisconnected += OnClientDisconnected;

            StartListening(_serverChannel);
        }

        /// <summary>
        /// Stop server.
        /// </summary>
        public void StopServer()
        {
            // Stopping is disposal: Dispose(bool) shuts the channel down and releases it.
            Dispose();
        }

        /// <summary>
        /// Occurs when client disconnected.
        /// </summary>
        public event Action ClientDisconnected;

        #endregion

        #region Methods

        /// <summary>
        /// Cleans up the unmanaged and managed resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> it disposes the managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopServerChannel();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Calls to this method, argument evaluation included, are removed unless TRACE_CLREXT_IPC
        /// is defined.
        /// </summary>
        [Conditional("TRACE_CLREXT_IPC")]
        private static void Trace(string format, params object[] args)
        {
            var message = string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private void StopServerChannel()
        {
            if (_serverChannel != null)
            {
                // Unsubscribing first stops any ClientDisconnected raised during Shutdown or
                // Dispose from reaching this server's listeners.
                _serverChannel.ClientDisconnected -= OnClientDisconnected;
                _serverChannel.Shutdown();
                _serverChannel.Dispose();
                // Cleared so that a second StopServer or Dispose skips the channel.
                _serverChannel = null;
            }
        }

        private void OnClientDisconnected()
        {
            // The null-conditional call reads the delegate once, so a handler removed concurrently
            // cannot cause a NullReferenceException.
            ClientDisconnected?.Invoke();
        }

        #endregion
    }
}
