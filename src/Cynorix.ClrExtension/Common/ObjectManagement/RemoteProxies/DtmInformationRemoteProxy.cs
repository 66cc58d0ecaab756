/*
 * Stands for an IDtmInformation object held on the other side; its constructor passes the object
 * reference, table and invocation unchanged to RemoteProxyBase.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class DtmInformationRemoteProxy : RemoteProxyBase, IDtmInformation
  {
    public DtmInformationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }
  }
}
