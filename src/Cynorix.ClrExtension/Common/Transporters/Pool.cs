/*
 * Keeps reusable disposable instances. GetInstance hands out an idle instance or makes a new one
 * through the factory, with no upper limit, and tracks it as working; ReleaseInstance moves it
 * back to idle. When the total exceeds the max size, one background collector is queued on the
 * thread pool; it disposes idle instances down toward the min size and repeats while more than min
 * remain. Dispose disposes every instance, idle or working, and ends the collector.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    internal class Pool<T> : IDisposable
        where T : IDisposable
    {
        private const int DefaultMinSize = 8;

        private const int DefaultMaxSize = 16;

        /// <summary>
        /// Milliseconds, used as the collector's WaitOne timeout.
        /// </summary>
        private const int DefaultIdleTimeOut = 5000;

        private readonly LinkedList<T> _workingInstance;

        private readonly LinkedList<T> _idleInstance;

        private readonly object _syncRoot;

        private readonly Func<T> _factoryMethod;

        private readonly int _minSize;

        private readonly int _maxSize;

        private readonly int _idleTimeOut;

        private bool _isDisposed;

        private ManualResetEvent _itemChangedEvent;

        /// <summary>
        /// Guarded by _syncRoot so that at most one collector loop runs at a time.
        /// </summary>
        private bool _collectThreadIsRunning;

        /// <summary>
        /// A min size of zero is allowed and the max may equal the min.
        /// </summary>
        public Pool(Func<T> factoryMethod, int minSize, int maxSize, int idleTimeOut)
        {
            if (minSize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(minSize), "Min size of the Pool should be greater or equal to zero.");
            }

            if (maxSize < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxSize), "Max size of the Pool should be greater or equal to zero.");
            }

            if (maxSize < minSize)
            {
                throw new ArgumentException("Max size MUST greater than min size.", nameof(maxSize));
            }

            if (idleTimeOut < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(idleTimeOut), "Idle time out of the Pool should be greater or equal to zero.");
            }

            _workingInstance = new LinkedList<T>();
            _idleInstance = new LinkedList<T>();
            _syncRoot = new object();
            _isDisposed = false;
            _itemChangedEvent = new ManualResetEvent(false);

            _factoryMethod = factoryMethod;
            _minSize = minSize;
            _maxSize = maxSize;
            _idleTimeOut = idleTimeOut;
        }

        public Pool(Func<T> factoryMethod)
            : this(factoryMethod, DefaultMinSize, DefaultMaxSize, DefaultIdleTimeOut)
        {
        }

        private int TotalItemCount => _workingInstance.Count + _idleInstance.Count;

        /// <summary>
        /// Collection starts only above the max and only when there is something idle to dispose.
        /// </summary>
        private bool NeedCollect => (TotalItemCount > _maxSize) &&
                                    (_idleInstance.Count > 0);

        private bool MinSizeAchieved => TotalItemCount <= _minSize;

        /// <summary>
        /// Example: min 8, 20 in total with 15 idle gives min(15, 12) = 12 disposed, leaving 8;
        /// with only 5 idle, 5 are disposed and 15 remain.
        /// </summary>
        private int RedundantCount => Math.Min(_idleInstance.Count, TotalItemCount - _minSize);

        public T GetInstance()
        {
            lock (_syncRoot)
            {
                T instance;
                if (_idleInstance.Count == 0)
                {
                    instance = _factoryMethod.Invoke();
                }
                else
                {
                    // Idle instances are reused last in, first out.
                    instance = _idleInstance.Last.Value;
                    _idleInstance.RemoveLast();
                }

                _workingInstance.AddLast(instance);
                return instance;
            }
        }

        public void ReleaseInstance(T instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            lock (_syncRoot)
            {
                _workingInstance.Remove(instance);
                _idleInstance.AddLast(instance);
            }

            // Called after the lock is released; it takes the lock itself.
            CollectIdleInstances();
        }

        public void Dispose()
        {
            lock (_syncRoot)
            {
                if (_isDisposed)
                {
                    return;
                }

                // Wakes a waiting collector so it reaches the disposed check and exits.
                _itemChangedEvent.Set();

                if (_idleInstance.Count > 0)
                {
                    foreach (var item in _idleInstance)
                    {
                        item.Dispose();
                    }

                    _idleInstance.Clear();
                }

                if (_workingInstance.Count > 0)
                {
                    foreach (var item in _workingInstance)
                    {
                        item.Dispose();
                    }

                    _workingInstance.Clear();
                }

                _itemChangedEvent.Close();
                _itemChangedEvent = null;

                _isDisposed = true;
            }
        }

        private void CollectIdleInstances()
        {
            lock (_syncRoot)
            {
                if (NeedCollect)
                {
                    // Setting the event lets a waiting or newly queued collector run its pass at
                    // once rather than after the timeout.
                    _itemChangedEvent.Set();

                    if (!_collectThreadIsRunning)
                    {
                        _collectThreadIsRunning = true;
                        ThreadPool.QueueUserWorkItem(StartCollect);
                    }
                }
            }
        }

        private void StartCollect(object state)
        {
            while (true)
            {
                try
                {
                    _itemChangedEvent?.WaitOne(_idleTimeOut, false);
                }
                catch (ObjectDisposedException)
                {
                    // Dispose closed the event while this thread was about to wait on it; the check below ends the loop.
                }

                lock (_syncRoot)
                {
                    if (_isDisposed)
                    {
                        _collectThreadIsRunning = false;
                        break;
                    }

                    // One pass disposes RedundantCount idle items; the thread exits only when the
                    // total is at or below the min, so while working instances keep it higher it
                    // rechecks after each timeout.
                    ClearRedundantItems();

                    _itemChangedEvent.Reset();

                    if (MinSizeAchieved)
                    {
                        _collectThreadIsRunning = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs with _syncRoot held; taking from the tail disposes the most recently released
        /// instances first.
        /// </summary>
        private void ClearRedundantItems()
        {
            var redundantCount = RedundantCount;
            for (var i = 0; i < redundantCount; i++)
            {
                var item = _idleInstance.Last.Value;
                _idleInstance.RemoveLast();
                item.Dispose();
            }
        }
    }
}
