/*
 * Work items wait in one queue under a single lock. QueueUserWorkItem wakes an idle thread with
 * Pulse, or it starts a new background thread while fewer than the maximum exist. Each thread runs
 * items outside the lock and then waits for more. It ends when it times out with nothing queued,
 * or when the group is disposed and the queue is empty, so items queued before Dispose still run.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace OEMFDTContainer.Runtime.Utilities
{
    /// <summary>
    /// Runs work items on named background threads, at most a given number of them at once; idle threads end after a while.
    /// </summary>
    internal sealed class ThreadGroup : IDisposable
    {
        private const int IdleTimeOut = 5000;

        private readonly string _name;
        private readonly int _maxThreads;
        private readonly Queue<KeyValuePair<WaitCallback, object>> _workItems;
        private readonly object _syncRoot;
        private int _threadCount;
        /// <summary>
        /// The number of threads now blocked in Monitor.Wait; this count is compared with the queue
        /// length to decide whether a pulse is enough.
        /// </summary>
        private int _idleThreadCount;
        private bool _isDisposed;

        public ThreadGroup(string name, int maxThreads)
        {
            _name = name;
            _maxThreads = maxThreads;
            _workItems = new Queue<KeyValuePair<WaitCallback, object>>();
            _syncRoot = new object();
        }

        public void QueueUserWorkItem(WaitCallback callback, object state)
        {
            lock (_syncRoot)
            {
                _workItems.Enqueue(new KeyValuePair<WaitCallback, object>(callback, state));

                // Every queued item gets an idle thread of its own, or a new one while the group has room.
                if (_workItems.Count <= _idleThreadCount)
                {
                    Monitor.Pulse(_syncRoot);
                }
                else if (_threadCount < _maxThreads)
                {
                    // The count goes up before Start, so a burst of calls cannot start more than
                    // _maxThreads threads.
                    _threadCount++;
                    new Thread(Run) { Name = _name, IsBackground = true }.Start();
                }
            }
        }

        public void Dispose()
        {
            lock (_syncRoot)
            {
                _isDisposed = true;
                Monitor.PulseAll(_syncRoot);
            }
        }

        private void Run()
        {
            while (true)
            {
                KeyValuePair<WaitCallback, object> workItem;
                lock (_syncRoot)
                {
                    while (_workItems.Count == 0)
                    {
                        if (_isDisposed)
                        {
                            _threadCount--;
                            return;
                        }

                        _idleThreadCount++;
                        // Wait releases the lock while it blocks; a false return means that the
                        // 5000 ms passed without a pulse.
                        var pulsed = Monitor.Wait(_syncRoot, IdleTimeOut);
                        _idleThreadCount--;

                        // A thread that timed out still takes an item that arrived in the
                        // meantime, rather than ending.
                        if (!pulsed && _workItems.Count == 0)
                        {
                            _threadCount--;
                            return;
                        }
                    }

                    workItem = _workItems.Dequeue();
                }

                // The callback runs outside the lock, so other threads can queue and take items
                // while it works.
                workItem.Key(workItem.Value);
            }
        }
    }
}
