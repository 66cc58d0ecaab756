/*
 * Base for proxies that turn a remote delegate into a local one. Subclasses return a delegate from
 * CreateDelegate whose body calls one of these helpers. Each helper sends a Delegate-type method
 * reference with no method name to the remote object.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal abstract class CallbackProxyBase : RemoteProxyBase
    {
        protected CallbackProxyBase(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        public abstract Delegate CreateDelegate();


        protected void InvokeCallbackVoid<TArg>(TArg arg)
        {
            // The argument goes through the table's WrapArgument, and its type is listed by the
            // static TArg rather than the runtime type; e.g. AbortCallbackProxy lists
            // AbortMessage's assembly-qualified name.
            var argument = new[] { ManagedObjectTable.WrapArgument(arg) };
            var methodReference = new MethodReference(MethodType.Delegate, null, new[] { typeof(TArg).AssemblyQualifiedName });

            RemoteInvocation.InvokeMethod(ObjectReference, methodReference, argument);
        }

        protected void InvokeCallbackVoid()
        {
            var methodReference = new MethodReference(MethodType.Delegate, null, null);

            RemoteInvocation.InvokeMethod(ObjectReference, methodReference, null);
        }

        protected TResult InvokeCallback<TResult>()
        {
            // No argument list and no parameter types; the remote return value is converted to
            // TResult by ProcessReturnValue.
            var methodReference = new MethodReference(MethodType.Delegate, null, null);

            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, methodReference, null);

            return ProcessReturnValue<TResult>(result.ReturnValue);
        }
    }
}
