/*
 * Forces garbage collections on a thread-pool worker until each registered weak reference has lost
 * its target. RegisterObjectToCollect adds a live reference and calls TriggerForceGc, which queues
 * GcThread only when the running flag was zero, so a second worker is queued only after the
 * current one has cleared the flag. The worker prunes dead references, collects up to the oldest
 * generation still holding a tracked target, waits five seconds and repeats. When nothing is
 * tracked, it keeps collecting while the supplied predicate returns true. The list is shared state
 * guarded by _objectsLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Cynorix.ClrExtension.Common.ObjectManagement.Internals
{
    internal class GcOrdinator
    {
        /// <summary>
        /// Weak references whose targets are waited on; an entry is dropped once IsAlive turns
        /// false.
        /// </summary>
        private readonly List<WeakReference> _objectsToCollect;
        private readonly object _objectsLock;
        /// <summary>
        /// Zero when no worker is queued or running; int.MaxValue while one is.
        /// </summary>
        private int _isGcThreadRunning;
        /// <summary>
        /// Asked only when the list is empty, to decide whether a collection should still be
        /// forced.
        /// </summary>
        private readonly Func<bool> _needExtraGc;

        public GcOrdinator(Func<bool> needExtraGc)
        {
            _needExtraGc = needExtraGc;
            _objectsToCollect = new List<WeakReference>();
            _objectsLock = new object();
            _isGcThreadRunning = 0;
        }

        public void RegisterObjectToCollect(WeakReference weakReference)
        {
            if (weakReference == null)
                throw new ArgumentNullException(nameof(weakReference));

            // A reference whose target is already gone is not tracked and triggers no collection.
            if (!weakReference.IsAlive)
                return;

            lock (_objectsLock)
            {
                _objectsToCollect.Add(weakReference);
                // Runs inside the lock so that, with the worker's recheck under the same lock
                // after it clears the flag, an added reference is not left without a queued
                // worker.
                TriggerForceGc();
            }
        }

        public void TriggerForceGc()
        {
            // Exchange sets the flag and returns the old value in one atomic step, so among
            // concurrent callers only the one that saw 0 queues GcThread.
            if (Interlocked.Exchange(ref _isGcThreadRunning, int.MaxValue) == 0)
                ThreadPool.QueueUserWorkItem(GcThread);
        }

        /// <summary>
        /// Returns 0 when the reference is null or its target is gone; the local keeps the target
        /// alive only for the GC.GetGeneration call.
        /// </summary>
        private static int GetGeneration(WeakReference wref)
        {
            if (wref == null)
                return 0;

            var obj = wref.Target;
            return obj != null ? GC.GetGeneration(obj) : 0;
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless TRACE_CLREXT_GC is defined.
        /// </summary>
        [System.Diagnostics.Conditional("TRACE_CLREXT_GC")]
        private void TraceLine(string format, params object[] args)
        {
        }

        private void GcThread(object state)
        {
            Thread.Sleep(100);
            while (true)
            {
                // An exception ends only the current pass; the loop starts the next pass at once,
                // without the five-second pause.
                try
                {
                    // Pruning first means the count checked below covers only targets alive at
                    // this point.
                    ClearCollectedReferences();

                    var doGc = false;
                    // Stays 2, a full collection, when the collection is forced by _needExtraGc
                    // with no tracked objects.
                    var gcGeneration = 2;
                    lock (_objectsLock)
                    {
                        if (_objectsToCollect.Count != 0)
                        {
                            doGc = true;
                            // The oldest generation decides the depth, e.g. targets in generations
                            // 0 and 2 give Max 2. A target that dies after pruning contributes 0.
                            gcGeneration = _objectsToCollect.Select(GetGeneration).Max();
                        }
                    }

                    if (!doGc)
                    {
                        if (_needExtraGc())
                            // Force a GC run.
                            doGc = true;
                    }

                    if (doGc)
                    {
                        ForceGc(gcGeneration);
                        // After the pause the loop prunes again, and exits once nothing is tracked
                        // and no extra collection is asked for.
                        Thread.Sleep(5000);
                    }
                    else
                        break;
                }
                catch (Exception)
                {
                }
            }
            Interlocked.Exchange(ref _isGcThreadRunning, 0);

            // An object registered after the last check found the flag still set and queued no thread.
            lock (_objectsLock)
            {
                if (_objectsToCollect.Count != 0)
                    TriggerForceGc();
            }
        }

        private void ClearCollectedReferences()
        {
            lock (_objectsLock)
            {
                for (var i = 0; i < _objectsToCollect.Count;)
                {
                    if (_objectsToCollect[i].IsAlive)
                    {
                        i++;
                    }
                    else
                        _objectsToCollect.RemoveAt(i);
                }
            }
        }

        private void ForceGc(int maxGeneration)
        {
            GC.Collect(maxGeneration, GCCollectionMode.Forced);
            // Finalizers run between the two collections, so objects kept only for finalization
            // can be reclaimed by the second Collect.
            GC.WaitForPendingFinalizers();
            GC.Collect(maxGeneration, GCCollectionMode.Forced);
        }
    }
}
