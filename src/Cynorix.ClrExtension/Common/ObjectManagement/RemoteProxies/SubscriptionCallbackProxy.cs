/*
 * Wraps a remote SubscriptionCallback so local code can invoke it as an ordinary delegate that
 * forwards each call remotely.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class SubscriptionCallbackProxy : CallbackProxyBase
  {
    public SubscriptionCallbackProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }

    public override Delegate CreateDelegate()
    {
      // Each call returns a new delegate bound to this proxy's Callback method.
      return new SubscriptionCallback(Callback);
    }

    private void Callback(TransactionResponse transactionResponse)
    {
      // Forwards the response to the remote callback; the helper's void form means no result comes
      // back.
      InvokeCallbackVoid(transactionResponse);
    }
  }
}
