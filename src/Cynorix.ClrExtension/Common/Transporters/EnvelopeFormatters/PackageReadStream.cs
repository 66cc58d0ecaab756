/*
 * Reassembles one message from incoming packages, so a reader thread can consume it as a
 * forward-only stream while the receiving thread keeps feeding it. Received bytes go into a ring
 * buffer sized for eight packages. OnReceivedPackage waits on _canWrite while the ring is full,
 * and Read waits on _canRead while it is empty. Each side sets the other's event when it moves the
 * ring away from full or empty. Both events come from a shared pool and go back to it on Dispose.
 */
using System;
using System.IO;
using System.Threading;

namespace Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters
{
    /// <summary>
    /// Represents the stream that is dedicated to read data to a message from a <see cref="PackageWriteStream"/>.
    /// </summary>
    internal sealed class PackageReadStream : Stream
    {
        /// <summary>
        /// Defines the count of the packages in the internal buffer.
        /// </summary>
        private const int PackageCount = 8;

        /// <summary>
        /// Shared with other streams; events taken here are returned to it in Dispose.
        /// </summary>
        private readonly Pool<ManualResetEvent> _eventPool;

        private readonly CyclicBuffer _buffer;
        /// <summary>
        /// _canRead is signalled while the ring holds unread bytes, and _canWrite while it has free
        /// space. Dispose sets both to null, which Read checks for.
        /// </summary>
        private ManualResetEvent _canRead;
        private ManualResetEvent _canWrite;

        /// <summary>
        /// Keeps each transfer and its event update together, so an event is set or reset against
        /// the state the transfer just produced.
        /// </summary>
        private readonly object _syncRoot;

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageReadStream"/> class.
        /// </summary>
        /// <param name="packageSize">The size of the package that will be received.</param>
        /// <param name="eventPool">The pool management of <see cref="ManualResetEvent"/> objects.</param>
        public PackageReadStream(int packageSize, Pool<ManualResetEvent> eventPool)
        {
            // Example: packageSize 4096 gives a 32768-byte ring.
            _buffer = new CyclicBuffer(packageSize * PackageCount);
            _eventPool = eventPool;

            _canRead = _eventPool.GetInstance();
            _canWrite = _eventPool.GetInstance();

            _syncRoot = new object();

            // Pooled events may arrive in any state, so they are put explicitly into the start
            // state: reading blocked, writing open.
            _canRead.Reset();
            _canWrite.Set();
        }

        /// <summary>
        /// Called when the underlying connection has received a package of message.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public void OnReceivedPackage(byte[] buffer, int offset, int count)
        {
            // Loops until all count bytes are stored. A package larger than the free space is
            // written in parts, and the receiving thread waits between parts until Read frees
            // room.
            while (count > 0)
            {
                if (!_buffer.CanWrite)
                {
                    _canWrite.WaitOne();
                }

                lock (_syncRoot)
                {
                    // Sampled before writing, so _canRead is set only on the change from empty to
                    // non-empty; Read resets it when it drains the ring.
                    bool wasEmpty = !_buffer.CanRead;

                    var write = _buffer.Write(buffer, offset, count);

                    offset += write;
                    count -= write;
                    if (!_buffer.CanWrite)
                    {
                        _canWrite.Reset();
                    }
                    if (wasEmpty)
                    {
                        _canRead.Set();
                    }
                }
            }
        }

        /// <summary>
        /// All data already sits in the ring, so Flush has nothing to do.
        /// </summary>
        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Loops until all count bytes are copied and waits for further packages as needed, so it
        /// never returns fewer than count bytes. A count of 0 returns 0 at once.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int totalRead = 0;
            while (count > 0)
            {
                // Checked on every pass, so after Dispose has returned the events to the pool Read
                // throws instead of waiting on them.
                if (_canRead == null)
                {
                    throw new InvalidOperationException("The stream already disposed.");
                }

                if (!_buffer.CanRead)
                {
                    _canRead.WaitOne();
                }

                lock (_syncRoot)
                {
                    // Mirrors wasEmpty in OnReceivedPackage: _canWrite is set only when this read
                    // frees space in a ring that was full.
                    bool wasFull = !_buffer.CanWrite;

                    var read = _buffer.Read(buffer, offset, count);

                    offset += read;
                    count -= read;
                    totalRead += read;
                    if (!_buffer.CanRead)
                    {
                        _canRead.Reset();
                    }
                    if (wasFull)
                    {
                        _canWrite.Set();
                    }
                }
            }

            return totalRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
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
            // _canRead doubles as the disposed flag, so a second Dispose does not return the
            // events to the pool twice.
            if (disposing && _canRead != null)
            {
                _eventPool.ReleaseInstance(_canRead);
                _canRead = null;
                _eventPool.ReleaseInstance(_canWrite);
                _canWrite = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Ring addressed by read and write counters that only grow. The physical index is the
        /// counter modulo _size, unread bytes are the write counter minus the read counter, and
        /// free space is _size minus the unread bytes.
        /// </summary>
        private class CyclicBuffer
        {
            private readonly int _size;
            private readonly byte[] _buffer;
            private int _positionRead;
            private int _positionWrite;

            private readonly object _syncRoot;

            public CyclicBuffer(int bufferSize)
            {
                _size = bufferSize;
                _buffer = new byte[_size];
                _syncRoot = new object();
            }

            public bool CanRead
            {
                get
                {
                    lock (_syncRoot)
                    {
                        // Unread data exists when the write counter is ahead of the read counter.
                        return _positionWrite > _positionRead;
                    }
                }
            }

            public bool CanWrite
            {
                get
                {
                    lock (_syncRoot)
                    {
                        // Space remains while fewer than _size bytes are unread.
                        return _positionRead + _size > _positionWrite;
                    }
                }
            }

            /// <summary>
            /// Example: _size 8, read counter 6, write counter 10, count 5 gives copyCount 4, start
            /// 6 and wrappedCount 2. Indices 6-7 are copied, then 0-1, and the read counter becomes
            /// 10.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                lock (_syncRoot)
                {
                    var copyCount = Math.Min(_positionWrite - _positionRead, count);

                    var start = _positionRead % _size;
                    var wrappedCount = start + copyCount - _size;
                    if (wrappedCount > 0)
                    {
                        var first = copyCount - wrappedCount;
                        Buffer.BlockCopy(_buffer, start, buffer, offset, first);
                        Buffer.BlockCopy(_buffer, 0, buffer, offset + first, wrappedCount);
                    }
                    else
                    {
                        Buffer.BlockCopy(_buffer, start, buffer, offset, copyCount);
                    }

                    _positionRead += copyCount;

                    return copyCount;
                }
            }

            /// <summary>
            /// Example: _size 8, read counter 2, write counter 7, count 5 leaves 3 bytes free, so
            /// copyCount is 3, start 7 and wrappedCount 2. One byte goes to index 7 and two go to
            /// indices 0-1, and the write counter becomes 10; the caller loops for the other 2
            /// bytes.
            /// </summary>
            public int Write(byte[] buffer, int offset, int count)
            {
                lock (_syncRoot)
                {
                    var copyCount = Math.Min(_positionRead + _size - _positionWrite, count);

                    var start = _positionWrite % _size;
                    var wrappedCount = start + copyCount - _size;
                    if (wrappedCount > 0)
                    {
                        var first = copyCount - wrappedCount;
                        Buffer.BlockCopy(buffer, offset, _buffer, start, first);
                        Buffer.BlockCopy(buffer, offset + first, _buffer, 0, wrappedCount);
                    }
                    else
                    {
                        Buffer.BlockCopy(buffer, offset, _buffer, start, copyCount);
                    }

                    _positionWrite += copyCount;

                    return copyCount;
                }
            }
        }
    }
}
