namespace Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Threading;

    using Cynorix.ClrExtension.Common.Messages;

    /// <summary>
    /// A base class for transporter envelope formatter.
    /// </summary>
    internal abstract class EnvelopeFormatter : IDisposable
    {
        /// <summary>
        /// The max data length
        /// </summary>
        protected const int MaxDataLength = BufferSize - MessageIdLength;

        /// <summary>
        /// The length of buffer used to read and write stream data.
        /// </summary>
        private const int BufferSize = 8192;

        /// <summary>
        /// The message identifier length
        /// </summary>
        private const int MessageIdLength = 4;

        /// <summary>
        /// The _message identifier
        /// </summary>
        private static int _messageId;

        /// <summary>
        /// The send message handler.
        /// </summary>
        private readonly SendMessageHandler _sendMessageHandler;

        /// <summary>
        /// The received envelope handler.
        /// </summary>
        private readonly ReceivedEnvelopeHandler _receivedEnvelopeHandler;

        /// <summary>
        /// The write buffer
        /// </summary>
        private readonly byte[] _writeBuffer;

        /// <summary>
        /// The write buffer lock
        /// </summary>
        private readonly object _writeBufferLock;

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EnvelopeFormatter" /> class.
        /// </summary>
        /// <param name="sendMessageHandler">The send message handler.</param>
        /// <param name="receivedEnvelopeHandler">The received envelope handler.</param>
        /// <exception cref="System.ArgumentNullException">sendMessageHandler or receivedEnvelopeHandler is null.</exception>
        protected EnvelopeFormatter(SendMessageHandler sendMessageHandler, ReceivedEnvelopeHandler receivedEnvelopeHandler)
        {
            // Both handlers are later invoked without null checks, so they are required here.
            if (sendMessageHandler == null)
            {
                throw new ArgumentNullException("sendMessageHandler");
            }

            if (receivedEnvelopeHandler == null)
            {
                throw new ArgumentNullException("receivedEnvelopeHandler");
            }

            _sendMessageHandler = sendMessageHandler;
            _receivedEnvelopeHandler = receivedEnvelopeHandler;

            // One buffer per formatter, reused by every SendPackage call, which is why it has a
            // lock.
            _writeBuffer = new byte[BufferSize];
            _writeBufferLock = new object();
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Cleans up the unmanaged and managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the length of the max single time send message.
        /// </summary>
        /// <value>The length of the max single time send message.</value>
        public virtual int MaxSendMessageLength => BufferSize;

        #endregion

        #region Public Methods

        /// <summary>
        /// Sends the transporter information as an envelope.
        /// </summary>
        /// <param name="envelope">The envelope.</param>
        public abstract void SendEnvelope(TransporterEnvelope envelope);
        #endregion

        #region Public Methods

        /// <summary>
        /// Called when the current formatter received a message.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="length">The length.</param>
        public void OnReceivedMessage(byte[] buffer, int length)
        {
            // The first 4 bytes hold the big-endian package id and the rest is payload, so length
            // must be at least 4. A 10-byte message gives the id plus 6 payload bytes.
            var id = ReadIntFromByteArray(buffer);
            OnReceivedPackage(id, buffer, MessageIdLength, length - MessageIdLength);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Nexts the identifier.
        /// </summary>
        /// <returns></returns>
        protected static int NextMessageId()
        {
            // Parses as (ProcessId << 16) | (counter & 65535). ProcessId fits in 15 bits, so bit
            // 31 stays clear and the id is never negative, which lets its negation mark a final
            // package. Example: ProcessId 0x1C40 and counter 65537 give 0x1C400001. The counter
            // part wraps every 65536 messages.
            return ProcessId << 16 | Interlocked.Increment(ref _messageId) & 65535;
        }

        /// <summary>
        /// Cleans up the unmanaged and managed resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> it disposes the managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
        }
        protected abstract void OnReceivedPackage(int id, byte[] buffer, int offset, int count);

        /// <summary>
        /// Sends a envelope package.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        protected void SendPackage(int id, byte[] buffer, int offset, int count)
        {
            // The handler runs inside the lock, and the next call overwrites _writeBuffer, so the
            // handler must be finished with the buffer before it returns. count must not exceed
            // MaxDataLength (8188), or BlockCopy throws.
            lock (_writeBufferLock)
            {
                // Write message id to the first 4 bytes of buffer.
                WriteIntToByteArray(_writeBuffer, id);

                // Write message to the 4 ~ end bytes of the buffer.
                Buffer.BlockCopy(buffer, offset, _writeBuffer, MessageIdLength, count);

                _sendMessageHandler(_writeBuffer, 0, count + MessageIdLength);
            }
        }

        #endregion

        #region Methods

        protected static void SerializeEnvelope(Stream stream, TransporterEnvelope envelope)
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(stream, envelope);
        }

        /// <summary>
        /// Reads from the stream's current position and passes the envelope to the handler
        /// synchronously. A payload that is not a TransporterEnvelope throws InvalidCastException.
        /// </summary>
        protected void DeserializeEnvelope(Stream stream)
        {
            var formatter = new BinaryFormatter();
            var message = (TransporterEnvelope)formatter.Deserialize(stream);
            _receivedEnvelopeHandler(message);
        }

        /// <summary>
        /// Writes the int to byte array.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="value">The value.</param>
        private static void WriteIntToByteArray(byte[] buffer, int value)
        {
            // Big-endian order, which ReadIntFromByteArray must match.
            buffer[0] = (byte)((value >> 24) & 255);
            buffer[1] = (byte)((value >> 16) & 255);
            buffer[2] = (byte)((value >> 8) & 255);
            buffer[3] = (byte)(value & 255);
        }

        /// <summary>
        /// Reads the int from byte array.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <returns></returns>
        private static int ReadIntFromByteArray(byte[] buffer)
        {
            // Reverses WriteIntToByteArray, negative ids included. FF FF FF FB shifts into
            // 0xFFFFFFFB, which is -5 as an int, because unchecked shifts wrap.
            var value = (buffer[0] << 8) | buffer[1];
            value = (value << 8) | buffer[2];
            value = (value << 8) | buffer[3];
            return value;
        }

        #endregion

        /// <summary>
        /// Masked to 15 bits so that the shift by 16 in NextMessageId never sets the sign bit.
        /// Example: process id 40000 (0x9C40) becomes 0x1C40.
        /// </summary>
        private static readonly ushort ProcessId = (ushort)(Process.GetCurrentProcess().Id & 0x7FFF);
    }

    /// <summary>
    /// A envelope formatter which seperate the message into package if exceeded the 8k size.
    /// </summary>
    internal sealed class PackageEnvelopeFormatter : EnvelopeFormatter
    {
        /// <summary>
        /// The _read streams
        /// </summary>
        private readonly Dictionary<int, MemoryStream> _readStreams;

        #region Constructors and Destructors


        /// <summary>
        /// Initializes the <see cref="EnvelopeFormatter"/> class.
        /// </summary>
        /// <param name="sendMessageHandler">The send message handler.</param>
        /// <param name="receivedEnvelopeHandler">The received envelope handler.</param>
        /// <exception cref="System.ArgumentNullException">sendMessageHandler or receivedEnvelopeHandler is null.</exception>
        public PackageEnvelopeFormatter(SendMessageHandler sendMessageHandler, ReceivedEnvelopeHandler receivedEnvelopeHandler) : base(sendMessageHandler, receivedEnvelopeHandler)
        {
            _readStreams = new Dictionary<int, MemoryStream>();
        }
        #endregion

        #region Public Methods and Operators

        public override void SendEnvelope(TransporterEnvelope envelope)
        {
            using (var stream = new MemoryStream())
            {
                SerializeEnvelope(stream, envelope);
                var message = stream.ToArray();
                SendBinary(message);
            }
        }

        /// <summary>
        /// Package rules: id 0 carries a whole message. A positive id is a non-final fragment,
        /// appended to the stream kept for that id. A negative id is the last fragment of message
        /// -id. Fragments of one id must arrive in send order, and calls must not overlap because
        /// the dictionary has no lock.
        /// </summary>
        protected override void OnReceivedPackage(int id, byte[] buffer, int offset, int count)
        {
            MemoryStream receivedStream;

            // Non seperated package
            if (id == 0)
            {
                using (var contentStream = new MemoryStream(buffer, offset, count))
                {
                    DeserializeEnvelope(contentStream);
                }
                return;
            }

            // The last part of a message
            if (id < 0)
            {
                id = -id;
                // Throws KeyNotFoundException if no earlier fragment with this id arrived.
                // SendBinary always sends at least one fragment before the final one.
                receivedStream = _readStreams[id];
                receivedStream.Write(buffer, offset, count);
                // The writes left the position at the end, so rewind to let deserialization start
                // at the first fragment.
                receivedStream.Seek(0, SeekOrigin.Begin);

                DeserializeEnvelope(receivedStream);
                receivedStream.Dispose();

                _readStreams.Remove(id);
                return;
            }

            // The first fragment of an id creates its stream.
            if (_readStreams.ContainsKey(id))
            {
                receivedStream = _readStreams[id];
            }
            else
            {
                receivedStream = new MemoryStream();
                _readStreams.Add(id, receivedStream);
            }

            receivedStream.Write(buffer, offset, count);
        }

        #endregion

        #region Methods
        private void SendBinary(byte[] message)
        {
            var length = message.Length;
            // Messages of up to 8188 bytes go out as a single package with id 0.
            if (length <= MaxDataLength)
            {
                SendPackage(0, message, 0, length);
                return;
            }

            // Larger messages are split under one id. SendPackage locks each package but not the
            // whole message, so fragments of concurrent sends can interleave and are told apart by
            // id.
            var id = NextMessageId();
            if (id < 0)
            {
                id = -id;
            }

            var offset = 0;
            // Example: 20000 bytes go out as 8188 and 8188 under id, then 3624 under -id. The
            // final package always holds 1 to 8188 bytes.
            while (length > MaxDataLength)
            {
                SendPackage(id, message, offset, MaxDataLength);
                offset += MaxDataLength;
                length -= MaxDataLength;
            }

            SendPackage(-id, message, offset, length);
        }


        #endregion
    }
}
