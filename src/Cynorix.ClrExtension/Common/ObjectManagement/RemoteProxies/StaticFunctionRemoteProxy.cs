/*
 * Presents a remote IStaticFunction locally. Because it derives from RootRemoteProxy, disposing it
 * also removes the remote object's table entry. The interface offers a synchronous Init, then
 * execution as BeginExecute, CancelExecute and EndExecute sharing one IAsyncResult, and release as
 * BeginRelease and EndRelease.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class StaticFunctionRemoteProxy : RootRemoteProxy, IStaticFunction
  {
    public StaticFunctionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }

    void IStaticFunction.Init(Guid staticFunctionTag, string dtmRootPath, ITrace trace, TraceEventType traceLevel)
    {
      // Synchronous call; all four values, including the ITrace instance, go through the void
      // helper as its argument list.
      InvokeSynchroneousMethodVoid("Init", staticFunctionTag, dtmRootPath, trace, traceLevel);
    }

    IAsyncResult IStaticFunction.BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      // The type arguments give the types of functionId and parameters in order.
      return InvokeBeginAsyncMethod<int, CynorixList<FunctionArgument>>("BeginExecute", functionId, parameters, progress, callback, asyncState);
    }

    void IStaticFunction.CancelExecute(IAsyncResult asyncResult)
    {
      InvokeCancelAsyncMethod("CancelExecute", asyncResult);
    }

    FunctionResult IStaticFunction.EndExecute(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<FunctionResult>("EndExecute", asyncResult);
    }

    IAsyncResult IStaticFunction.BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      // The non-generic overload is used because release carries no arguments besides progress,
      // callback and state.
      return InvokeBeginAsyncMethod("BeginRelease", progress, callback, asyncState);
    }

    void IStaticFunction.EndRelease(IAsyncResult asyncResult)
    {
      // Release yields no value; the call still needs the IAsyncResult returned by BeginRelease.
      InvokeEndAsyncMethodVoid("EndRelease", asyncResult);
    }
  }
}
