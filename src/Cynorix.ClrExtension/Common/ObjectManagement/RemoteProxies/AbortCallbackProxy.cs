/*
 * Lets a remote party supply an abort callback: CreateDelegate yields a local AbortCallback
 * delegate whose invocation forwards the AbortMessage to the remote object as a void delegate
 * call.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class AbortCallbackProxy : CallbackProxyBase
    {
        public AbortCallbackProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        public override Delegate CreateDelegate()
        {
            return new AbortCallback(Callback);
        }

        private void Callback(AbortMessage abortMessage)
        {
            // The message is wrapped by the table and typed as AbortMessage by CallbackProxyBase
            // before sending.
            InvokeCallbackVoid(abortMessage);
        }

    }
}
