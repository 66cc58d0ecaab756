using Cynorix.ClrExtension.Common.Messages;
using OEMFDTContainer.Runtime.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters
{
    /// <summary>
    /// Represents the envelop formatter that uses the stream based communication mechanism.
    /// </summary>
    internal sealed class StreamEnvelopeFormatter : EnvelopeFormatter
    {
        private readonly Dictionary<int, PackageReadStream> _readStreams;
        private readonly object _readStreamsLock;
        private Pool<ManualResetEvent> _eventPool;
        private ThreadGroup _threadGroup;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamEnvelopeFormatter"/> class.
        /// </summary>
        /// <param name="sendMessageHandler">The handler that will be invoked to send raw bytes of a message.</param>
        /// <param name="receivedEnvelopeHandler">The handler that will be invoked when a data package is received.</param>
        public StreamEnvelopeFormatter(SendMessageHandler sendMessageHandler, ReceivedEnvelopeHandler receivedEnvelopeHandler)
            : base(sendMessageHandler, receivedEnvelopeHandler)
        {
            _readStreams = new Dictionary<int, PackageReadStream>();
            _readStreamsLock = new object();
            _eventPool = new Pool<ManualResetEvent>(() => new ManualResetEvent(false));
            _threadGroup = new ThreadGroup(GetType().Name, 16);
        }

        public override void SendEnvelope(TransporterEnvelope envelope)
        {
            // Serialize the envelop object and send its bits to the server.
            using (var writeStream = new PackageWriteStream(NextMessageId(), MaxDataLength, SendPackage))
            {
                SerializeEnvelope(writeStream, envelope);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The null check makes a second Dispose call skip the cleanup.
            if (disposing && _eventPool != null)
            {
                _threadGroup.Dispose();
                _threadGroup = null;
                _eventPool.Dispose();
                _eventPool = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnReceivedPackage(int id, byte[] buffer, int offset, int count)
        {
            PackageReadStream readStream = null;
            lock (_readStreamsLock)
            {
                // The first package of an ID registers a stream and queues its reader inside the
                // lock, so ReadStream always finds the entry. Later packages only append.
                if (_readStreams.ContainsKey(id))
                {
                    readStream = _readStreams[id];
                }
                else
                {
                    readStream = new PackageReadStream(MaxSendMessageLength, _eventPool);
                    _readStreams.Add(id, readStream);
                    _threadGroup.QueueUserWorkItem(ReadStream, id);
                }
            }

            // Runs outside the lock so that other IDs are not held up while this stream takes the
            // data.
            readStream.OnReceivedPackage(buffer, offset, count);
        }

        private void ReadStream(object state)
        {
            int id = (int)state;

            PackageReadStream readStream = null;
            lock (_readStreamsLock)
            {
                if (!_readStreams.ContainsKey(id))
                {
                    throw new ArgumentException(@"The parameter must be an existing message ID.", @"state");
                }

                readStream = _readStreams[id];
            }

            // Deserialize the data of a message.
            DeserializeEnvelope(readStream);

            // The entry is removed only after deserialization finishes, so a later package with
            // the same ID starts a new stream.
            lock (_readStreamsLock)
            {
                _readStreams.Remove(id);
            }
            readStream.Dispose();
        }
    }
}
