/*
 * Local IAsyncResult handed out for a remote asynchronous operation, identified by a Guid.
 * Configure must supply the caller's AsyncParameters before AsyncState, SetCompleted or
 * ReportProgress is used, since each of them reads those parameters. Completion sets the wait
 * handle and then runs the caller's AsyncCallback. Progress reports are forwarded to the caller's
 * progress delegate.
 */
using System;
using System.Threading;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class AsyncResultRemoteProxy : IAsyncResult
    {
        private readonly bool _completedSynchronously;
        private AsyncParameters _asyncParameters;
        private bool _isCompleted;

        public AsyncResultRemoteProxy(Guid id, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
        {
            Id = id;
            // Manual reset, so once set, every later wait returns immediately.
            AsyncWaitHandle = new ManualResetEvent(false);
            // Never changes after construction, so results always report asynchronous completion.
            _completedSynchronously = false;
            _isCompleted = false;
        }

        object IAsyncResult.AsyncState
        {
            get
            {
                return _asyncParameters.AsyncState;
            }
        }

        public WaitHandle AsyncWaitHandle { get; private set; }
        bool IAsyncResult.CompletedSynchronously
        {
            get
            {
                return _completedSynchronously;
            }
        }

        bool IAsyncResult.IsCompleted
        {
            get
            {
                return _isCompleted;
            }
        }

        public Guid Id{ get; private set; }

        internal void Configure(AsyncParameters asyncParameters)
        {
            _asyncParameters = asyncParameters;
        }

        internal void SetCompleted(bool isCompleted)
        {
            _isCompleted = isCompleted;
            ((ManualResetEvent) AsyncWaitHandle).Set();
            // The callback runs after the handle is set, on the thread calling SetCompleted, and
            // receives this object as its IAsyncResult.
            AsyncCallback callback = _asyncParameters.Callback;
            if (callback != null)
            {
                callback(this);
            }
        }

        internal void ReportProgress(ProgressInfo progressInfo)
        {
            Delegate progress = _asyncParameters.Progress;
            if (progress != null)
            {
                // Progress delegates take the progress info followed by the caller's state object;
                // DynamicInvoke is used because the delegate type varies, e.g. ProgressCallback or
                // ProgressCallback over a response list.
                var args = new object[] { progressInfo, _asyncParameters.AsyncState };

                progress.DynamicInvoke(args);
            }
        }
    }
}
