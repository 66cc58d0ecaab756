/*
 * Presents a remote ISubscription locally. Starting and ending a subscription are each Begin/End
 * pairs linked by the IAsyncResult from Begin, and the End calls return the typed response.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;
using System;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class SubscriptionRemoteProxy : RemoteProxyBase, ISubscription
  {
    public SubscriptionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }

    IAsyncResult ISubscription.BeginSubscriptionInitialization(SubscribeRequest request, ProgressCallback progress, SubscriptionCallback subscriptionCallback, AsyncCallback callback, object asyncState)
    {
      // Only the request type is a type argument. The subscription callback travels as an extra
      // argument beside progress. The factory's SubscriptionCallback branch builds
      // SubscriptionCallbackProxy for references of that callback type.
      return InvokeBeginAsyncMethod<SubscribeRequest>("BeginSubscriptionInitialization", request, progress, subscriptionCallback, callback, asyncState);
    }

    SubscribeResponse ISubscription.EndSubscriptionInitialization(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<SubscribeResponse>("EndSubscriptionInitialization", asyncResult);
    }

    IAsyncResult ISubscription.BeginSubscriptionTermination(UnsubscribeRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      // Termination takes no subscription callback, so only progress, callback and state accompany
      // the request.
      return InvokeBeginAsyncMethod<UnsubscribeRequest>("BeginSubscriptionTermination", request, progress, callback, asyncState);
    }

    UnsubscribeResponse ISubscription.EndSubscriptionTermination(IAsyncResult asyncResult)
    {
      // Needs the IAsyncResult from BeginSubscriptionTermination.
      return InvokeEndAsyncMethod<UnsubscribeResponse>("EndSubscriptionTermination", asyncResult);
    }
  }
}
