/*
 * Carries transporter messages both ways over a message-mode pipe stream. StartListening creates
 * the envelope formatter and a read buffer sized to its MaxSendMessageLength, then starts a read
 * loop: each completed read goes whole to the formatter, whose envelope callback unpacks the
 * message and routes requests and responses to the abstract handlers. Writes run the other way:
 * WriteObject packs a message into an envelope, the formatter turns it into bytes, and SendMessage
 * writes them to the pipe. The formatter field, guarded by _formatterLock, also marks the channel
 * as live; once disposal nulls it, reads stop and writes are dropped.
 */
namespace Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters
{
    using System;
    using System.IO;
    using System.IO.Pipes;

    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters;

    internal abstract class NamedPipeChannel : IDisposable
    {
        private PipeStream _pipeStream;

        private byte[] _readBuffer;

        private EnvelopeFormatter _formatter;

        private readonly object _formatterLock = new object();

        #region Abstract Member

        protected abstract void OnRequestReceived(TransporterRequest request);

        protected abstract void OnResponseReceived(TransporterResponse response);

        #endregion

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            DisposeEnvelopeFormatter();
        }

        /// <summary>
        /// The formatter and buffer must exist before the first read, because BeginReadPipe reads
        /// into _readBuffer; passing true lets a pipe already disposed at start throw to the
        /// caller.
        /// </summary>
        protected void StartListening(PipeStream pipeStream)
        {
            CreateEnvelopeFormatter();
            _pipeStream = pipeStream;

            BeginReadPipe(true);
        }

        protected void WriteObject(TransporterMessage message)
        {
            // StartListening must have run first; after disposal the pipe stays set but the
            // formatter is null, so the message is dropped rather than throwing.
            if (_pipeStream == null)
            {
                throw new InvalidOperationException("Please starting listening before write object.!");
            }

            EnvelopeFormatter formatter;
            lock (_formatterLock)
            {
                formatter = _formatter;
            }

            if (formatter != null)
            {
                var envelope = TransporterEnvelope.Package(message);
                formatter.SendEnvelope(envelope);
            }
        }

        #region Methods

        private void CreateEnvelopeFormatter()
        {
            lock (_formatterLock)
            {
                _formatter = new StreamEnvelopeFormatter(SendMessage, OnTransporterMessageReceived);
                _readBuffer = new byte[_formatter.MaxSendMessageLength];
            }
        }

        private void DisposeEnvelopeFormatter()
        {
            lock (_formatterLock)
            {
                if (_formatter != null)
                {
                    _formatter.Dispose();
                    _formatter = null;
                    _readBuffer = null;
                }
            }
        }

        /// <summary>
        /// Runs as the formatter's send callback; once the channel is disposed it discards the
        /// bytes instead of writing them to the pipe.
        /// </summary>
        private void SendMessage(byte[] buffer, int offset, int count)
        {
            lock (_formatterLock)
            {
                if (_formatter == null)
                {
                    return;
                }
            }

            _pipeStream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Runs as the formatter's envelope callback; a message that is neither a request nor a
        /// response is ignored.
        /// </summary>
        private void OnTransporterMessageReceived(TransporterEnvelope envelope)
        {
            // Unpackage envelope
            var message = envelope.Unpackage();

            var request = message as TransporterRequest;
            if (request != null)
            {
                OnRequestReceived(request);
                return;
            }

            var response = message as TransporterResponse;
            if (response != null)
            {
                OnResponseReceived(response);
            }
        }

        /// <summary>
        /// One turn of the read loop. Zero bytes, which EndReadPipe also reports for a broken pipe,
        /// means the other end is gone and leads to OnPipeClosed.
        /// </summary>
        private void OnReadComplete(IAsyncResult asyncResult)
        {
            var bytesRead = EndReadPipe(asyncResult);
            if (bytesRead == 0)
            {
                OnPipeClosed();
                return;
            }

            // Fields are read under the lock so disposal on another thread cannot change them
            // mid-use; a null formatter ends the loop without issuing another read.
            EnvelopeFormatter formatter;
            byte[] readBuffer;
            lock (_formatterLock)
            {
                formatter = _formatter;
                readBuffer = _readBuffer;
                if (formatter == null)
                {
                    return;
                }
            }

            bool isComplete;
            try
            {
                isComplete = _pipeStream.IsMessageComplete;
            }
            catch (Exception)
            {
                return;
            }

            // In message mode a read returns a whole sent message only if it fits the buffer, so
            // an incomplete message means a sender exceeded the buffer size.
            if (isComplete)
            {
                formatter.OnReceivedMessage(readBuffer, bytesRead);
            }
            else
            {
                throw new InvalidOperationException("Every sent message should be less or equal to Buffer Size!");
            }

            // Reads are re-armed only while connected; passing false lets a pipe disposed during
            // shutdown end the loop quietly inside the callback.
            if (!_pipeStream.IsConnected)
            {
                return;
            }

            BeginReadPipe(false);
        }

        private void BeginReadPipe(bool throwExceptionOnError)
        {
            try
            {
                _pipeStream.BeginRead(_readBuffer, 0, _readBuffer.Length, OnReadComplete, null);
            }
            catch (ObjectDisposedException)
            {
                if (throwExceptionOnError)
                {
                    throw;
                }
            }
        }

        private int EndReadPipe(IAsyncResult asyncResult)
        {
            try
            {
                return _pipeStream.EndRead(asyncResult);
            }
            catch (IOException)
            {
                // Pipe is broken, it means that client is disconnected.
                // Processed as if it read an empty byte[] array
                return 0;
            }
        }

        /// <summary>
        /// The base reaction to a closed pipe is to dispose, which tears down the formatter and
        /// stops further reads and writes.
        /// </summary>
        protected virtual void OnPipeClosed()
        {
            Dispose();
        }

        #endregion
    }
}
