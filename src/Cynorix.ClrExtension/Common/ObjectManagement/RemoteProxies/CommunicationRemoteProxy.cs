/*
 * Maps the communication interface onto remote asynchronous calls. Connect, communication request
 * and disconnect each follow the Begin and End pattern, and the first two also have a Cancel.
 * Every call is forwarded by name with its arguments in declaration order, including the caller's
 * delegates and state object. The IAsyncResult from a Begin call is the token the matching Cancel
 * or End expects.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CommunicationRemoteProxy : RemoteProxyBase, ICommunication
    {
        public CommunicationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        IAsyncResult ICommunication.BeginConnect(ConnectRequest request, AbortCallback abortCallback, ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            // The abort callback is sent as an ordinary argument alongside the progress and
            // completion callbacks.
            return InvokeBeginAsyncMethod("BeginConnect", request, abortCallback, progress, callback, asyncState);
        }

        void ICommunication.CancelConnect(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelConnect", asyncResult);
        }

        ConnectResponse ICommunication.EndConnect(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<ConnectResponse>("EndConnect", asyncResult);
        }

        IAsyncResult ICommunication.BeginCommunicationRequest(CynorixList<TransactionRequest> request, Guid communicationReference, ProgressCallback<CynorixList<TransactionResponse>> progress, AsyncCallback callback, Object asyncState)
        {
            // Progress uses ProgressCallback over the transaction response list rather than the
            // plain ProgressCallback of Connect and Disconnect.
            return InvokeBeginAsyncMethod("BeginCommunicationRequest", request, communicationReference, progress, callback, asyncState);
        }

        void ICommunication.CancelCommunicationRequest(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelCommunicationRequest", asyncResult);
        }

        CynorixList<TransactionResponse> ICommunication.EndCommunicationRequest(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<CynorixList<TransactionResponse>>("EndCommunicationRequest", asyncResult);
        }

        IAsyncResult ICommunication.BeginDisconnect(DisconnectRequest request, ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            // Disconnect has no Cancel counterpart and takes no abort callback.
            return InvokeBeginAsyncMethod("BeginDisconnect", request, progress, callback, asyncState);
        }

        DisconnectResponse ICommunication.EndDisconnect(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<DisconnectResponse>("EndDisconnect", asyncResult);
        }
    }
}
