/*
 * Stands for an IDataSubset object held on the other side; its constructor passes the object
 * reference, table and invocation unchanged to RemoteProxyBase.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Frame.Storage;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class DataSubsetRemoteProxy : RemoteProxyBase, IDataSubset
  {
    public DataSubsetRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }
  }
}
