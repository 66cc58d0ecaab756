/*
 * Exposes a remote cancel handler as a local CancelEventHandler: each invocation makes a
 * parameterless remote delegate call and returns its result converted to bool.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Frame.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CancelEventHandlerProxy : CallbackProxyBase
    {
        public CancelEventHandlerProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        public override Delegate CreateDelegate()
        {
            return new CancelEventHandler(Callback);
        }

        private bool Callback()
        {
            return InvokeCallback<bool>();
        }
    }
}
