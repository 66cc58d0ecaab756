/*
 * Builds the callbacks that carry the completion and progress of an asynchronous call across the
 * remote invocation channel. Every notification is addressed to an ObjectReference made from the
 * Guid given at construction and typed as IAsyncResult. Completion sends a
 * MethodType.AsyncCallback invocation with no parameters. Progress sends a MethodType.Progress
 * invocation with the progress info wrapped in a single ParameterCarrier. The overload that takes
 * a Type builds a closed generic helper at runtime, so that the returned delegate matches
 * ProgressCallback<T> for a T known only then.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Datatypes;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
    internal class AsyncCallbackInterceptor
    {
        private readonly ManagedObjectTable _managedObjectTable;
        private readonly IGenericInvocation _remoteInvocation;
        /// <summary>
        /// Id of the remote async result; it becomes the object id of every forwarded notification.
        /// </summary>
        private readonly Guid _asyncResultReference;

        public AsyncCallbackInterceptor(ManagedObjectTable managedObjectTable,
            IGenericInvocation remoteInvocation, Guid id)
        {
            _managedObjectTable = managedObjectTable;
            _remoteInvocation = remoteInvocation;
            _asyncResultReference = id;
        }

        public AsyncCallback GetAsyncCallback()
        {
            return AsyncCallback;
        }

        public Delegate GetProgressCallback()
        {
            return new ProgressCallback(ProgressCallback);
        }

        public Delegate GetProgressCallback(Type progressInfoType)
        {
            // MakeGenericType closes the helper over the runtime type. For example, typeof(int)
            // gives ProgressCallbackImpl<int>, which returns a ProgressCallback<int>. The
            // non-generic abstract base lets the instance be cast and called without knowing T at
            // compile time.
            return ((ProgressCallbackImpl)Activator.CreateInstance(
                typeof(ProgressCallbackImpl<>).MakeGenericType(progressInfoType))).
                GetDelegate(_asyncResultReference,_remoteInvocation);
        }

        private void ProgressCallback(ProgressInfo progressInfo, object asyncState)
        {
            // The kind of notification is carried by MethodType alone, so no method name is given.
            var method = new MethodReference(MethodType.Progress, null);
            var objectRef = new ObjectReference(_asyncResultReference,
                typeof(IAsyncResult).AssemblyQualifiedName);
            var parameterCarrier = ParameterCarrier.Create(progressInfo);
            _remoteInvocation.InvokeMethod(objectRef, method, new[] { parameterCarrier });
        }

        private void AsyncCallback(IAsyncResult asyncResult)
        {
            if (asyncResult == null)
            {
                // The asyncResult itself is never forwarded, because only the stored id goes out,
                // but a null argument is still rejected before anything is sent.
                throw new ArgumentNullException("asyncResult");
            }

            var method = new MethodReference(MethodType.AsyncCallback, null);
            var objectRef = new ObjectReference(_asyncResultReference,
                typeof(IAsyncResult).AssemblyQualifiedName);
            // Completion passes a null parameter list, unlike progress, which always passes one
            // carrier.
            _remoteInvocation.InvokeMethod(objectRef, method, null);
        }

        private abstract class ProgressCallbackImpl
        {
            public abstract Delegate GetDelegate(
                Guid asyncInvokeId, IGenericInvocation remoteInvocation);
        }

        /// <summary>
        /// The id and channel fields are only set inside GetDelegate, so a usable ProgressCallback
        /// delegate must be obtained through that method.
        /// </summary>
        private class ProgressCallbackImpl<TProgressInfo> :
            ProgressCallbackImpl
        {
            private Guid _asyncInvokeId;
            private IGenericInvocation _remoteInvocation;

            public override Delegate GetDelegate(
                Guid asyncInvokeId, IGenericInvocation remoteInvocation)
            {
                _asyncInvokeId = asyncInvokeId;
                _remoteInvocation = remoteInvocation;
                return new ProgressCallback<TProgressInfo>(ProgressCallback);
            }

            private void ProgressCallback(ProgressInfo<TProgressInfo> progressInfo, object asyncState)
            {
                var method = new MethodReference(MethodType.Progress, null);
                var objectRef = new ObjectReference(_asyncInvokeId,
                    typeof(IAsyncResult).AssemblyQualifiedName);
                var parameterCarrier = ParameterCarrier.Create(progressInfo);
                _remoteInvocation.InvokeMethod(objectRef, method, new[] { parameterCarrier });
            }
        }
    }
}
