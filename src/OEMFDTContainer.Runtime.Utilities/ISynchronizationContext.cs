/*
 * A contract for running delegates through a context: the Send overloads return the delegate's
 * result, and the Post overloads return nothing.
 */
using System;

namespace OEMFDTContainer.Runtime.Utilities
{
    internal interface ISynchronizationContext
    {
        void Send(Action action);

        TResult Send<TResult>(Func<TResult> function);

        TResult Send<T, TResult>(Func<T, TResult> function, T argument);

        void Post(Action action);

        void Post(Action<object> action, object state);
    }
}
