/*
 * Forwards the single IStaticFunctionInformation query to the remote object as a synchronous named
 * call.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class StaticFunctionInformationRemoteProxy : RemoteProxyBase, IStaticFunctionInformation
  {
    public StaticFunctionInformationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }

    StaticFunctionInfo IStaticFunctionInformation.GetStaticFunctions(TypeInfo type)
    {
      // Blocks until the remote side answers; the type arguments are the result type and then the
      // parameter type.
      return InvokeSynchroneousMethod<StaticFunctionInfo, TypeInfo>("GetStaticFunctions", type);
    }
  }
}
