/*
 * Exposes a remote close request handler as a local CloseMeRequestHandler delegate: each
 * invocation makes a void remote delegate call through CallbackProxyBase, with no arguments and no
 * parameter types.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CloseMeRequestHandlerProxy : CallbackProxyBase
    {
        public CloseMeRequestHandlerProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        public override Delegate CreateDelegate()
        {
            return new CloseMeRequestHandler(Callback);
        }

        private void Callback()
        {
            InvokeCallbackVoid();
        }
    }
}
