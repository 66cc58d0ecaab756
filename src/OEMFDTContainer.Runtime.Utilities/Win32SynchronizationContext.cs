using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace OEMFDTContainer.Runtime.Utilities
{
    /// <summary>
    /// Runs delegates on the thread that called <see cref="Init"/>, through the Win32 message queue that this thread pumps.
    /// </summary>
    internal sealed class Win32SynchronizationContext : ISynchronizationContext
    {
        private SynchronizationContext _context;
        private Thread _thread;

        /// <summary>
        /// Binds the context to the current thread, which must run a message loop from then on.
        /// </summary>
        public void Init()
        {
            _context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            _thread = Thread.CurrentThread;
        }

        public void Send(Action action)
        {
            Send<object>(() =>
            {
                action();
                return null;
            });
        }

        public TResult Send<T, TResult>(Func<T, TResult> function, T argument)
        {
            return Send(() => function(argument));
        }

        public TResult Send<TResult>(Func<TResult> function)
        {
            if (Thread.CurrentThread == _thread)
            {
                return function();
            }

            var result = default(TResult);
            ExceptionDispatchInfo exception = null;
            _context.Send(state =>
            {
                try
                {
                    result = function();
                }
                catch (Exception ex)
                {
                    exception = ExceptionDispatchInfo.Capture(ex);
                }
            }, null);

            exception?.Throw();
            return result;
        }

        public void Post(Action action)
        {
            Post(state => action(), null);
        }

        public void Post(Action<object> action, object state)
        {
            _context.Post(action.Invoke, state);
        }
    }
}
