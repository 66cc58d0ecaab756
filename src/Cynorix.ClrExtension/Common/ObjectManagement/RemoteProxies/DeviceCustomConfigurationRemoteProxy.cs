/*
 * Proxy for an IDeviceCustomConfiguration object that lives on the other side of the invocation;
 * the constructor passes the object reference, managed object table and invocation unchanged to
 * RemoteProxyBase.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.AccessControl;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class DeviceCustomConfigurationRemoteProxy : RemoteProxyBase, IDeviceCustomConfiguration
  {
    public DeviceCustomConfigurationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }
  }
}
