/*
 * Stands for an IDtmProxyRoleAccess object held on the other side; its constructor passes the
 * object reference, managed object table and invocation unchanged to RemoteProxyBase.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class DtmProxyRoleAccessRemoteProxy : RemoteProxyBase, IDtmProxyRoleAccess
  {
    public DtmProxyRoleAccessRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }
  }
}
