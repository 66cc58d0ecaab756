/*
 * Base class for remote proxies that the local side disposes explicitly. Disposal first shuts down
 * the proxy, then drops its entry from the managed object table.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using System;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  internal abstract class RootRemoteProxy : RemoteProxyBase, IDisposable
  {
    protected RootRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }

    #region private Methods

    void IDisposable.Dispose()
    {
      try
      {
        DisposeRemoteProxy();
      }
      finally
      {
        // Runs in finally, so the table entry is removed even if DisposeRemoteProxy throws; that
        // exception still propagates afterwards.
        ManagedObjectTable.ForceRemoveRemoteObject(ObjectReference);
      }
    }

    #endregion
  }
}
