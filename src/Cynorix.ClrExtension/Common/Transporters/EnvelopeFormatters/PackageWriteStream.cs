/*
 * Splits one written message into packages of at most _maxDataLength bytes and passes each full
 * buffer to the send handler under the same package ID. Any partial remainder is sent on Flush or
 * Dispose. Writes collect in a single reused buffer, so the handler gets the same array every time
 * and its contents are overwritten by later writes once the handler returns.
 */
using System;
using System.IO;

namespace Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters
{
    /// <summary>
    /// Represents the stream that is dedicated to write data of a message to send in packages.
    /// </summary>
    internal sealed class PackageWriteStream : Stream
    {
        /// <summary>
        /// Every package of this message is sent under this ID, which lets the receiver join them
        /// into one stream.
        /// </summary>
        private readonly int _packageId;
        private readonly int _maxDataLength;
        private readonly SendPackageHandler _sendPackageHandler;

        private readonly byte[] _buffer;
        private int _position;

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageWriteStream"/> class.
        /// </summary>
        /// <param name="packageId">A package ID.</param>
        /// <param name="maxDataLength">The maximum length of the data package.</param>
        /// <param name="sendPackageHandler">The method used to send the packages.</param>
        public PackageWriteStream(int packageId, int maxDataLength, SendPackageHandler sendPackageHandler)
        {
            if (sendPackageHandler == null)
            {
                throw new ArgumentNullException("sendPackageHandler");
            }

            _packageId = packageId;
            _maxDataLength = maxDataLength;
            _sendPackageHandler = sendPackageHandler;

            // One package's worth of space; a package is sent as soon as it fills.
            _buffer = new byte[_maxDataLength];
            _position = 0;
        }

        public override void Flush()
        {
            // Nothing is sent while the buffer is empty. Flushing after a write that was an exact
            // multiple of _maxDataLength, or flushing twice, therefore adds no empty package.
            if (_position > 0)
            {
                // There is some data in the buffer.
                _sendPackageHandler(_packageId, _buffer, 0, _position);
                _position = 0;
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Example: with _maxDataLength 4 and an empty buffer, writing 10 bytes sends two 4-byte
        /// packages and leaves 2 bytes buffered until Flush or Dispose.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                // Takes whichever is smaller, the room left in the current package or the bytes
                // still to copy.
                var length = _maxDataLength - _position;
                if (length > count)
                {
                    length = count;
                }

                Buffer.BlockCopy(buffer, offset, _buffer, _position, length);
                _position += length;
                offset += length;
                count -= length;

                if (_position == _maxDataLength)
                {
                    Flush();
                }
            }
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Sends the final partial package, so disposing the stream after writing completes
                // the message.
                Flush();
            }

            base.Dispose(disposing);
        }
    }
}
