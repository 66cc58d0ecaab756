/*
 * Runs remote command functions through the Begin, Cancel and End asynchronous pattern.
 * BeginExecute sends the function id and argument list along with the caller's progress callback,
 * completion callback and state. The IAsyncResult it returns is the handle that CancelExecute and
 * EndExecute must later be given. EndExecute yields the FunctionResult.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Functions;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CommandFunctionRemoteProxy : RemoteProxyBase, ICommandFunction
    {
        public CommandFunctionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        IAsyncResult ICommandFunction.BeginExecute(Int32 functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginExecute", functionId, parameters, progress, callback, asyncState);
        }

        void ICommandFunction.CancelExecute(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelExecute", asyncResult);
        }

        FunctionResult ICommandFunction.EndExecute(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<FunctionResult>("EndExecute", asyncResult);
        }
    }
}
