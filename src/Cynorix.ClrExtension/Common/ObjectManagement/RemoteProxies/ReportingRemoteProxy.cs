/*
 * Presents a remote reporting object as IReporting by forwarding each member as a named remote
 * call through the RemoteProxyBase helpers. Report generation is split into Begin, Cancel and End
 * calls that share the IAsyncResult returned by Begin.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Reporting;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class ReportingRemoteProxy : RemoteProxyBase, IReporting
  {
    public ReportingRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }

    ReportInfo IReporting.Reports
    {
      // The property is fetched remotely on each read; nothing is cached in this class.
      get { return InvokePropertyGet<ReportInfo>("Reports"); }
    }

    IAsyncResult IReporting.BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      // The type arguments give the types of reportId and directoryPath in order. The plain
      // ProgressCallback, AsyncCallback and state are passed alongside them.
      return InvokeBeginAsyncMethod<int, Uri>("BeginGenerateReport", reportId, directoryPath, progress, callback, asyncState);
    }

    void IReporting.CancelGenerateReport(IAsyncResult asyncResult)
    {
      InvokeCancelAsyncMethod("CancelGenerateReport", asyncResult);
    }

    string IReporting.EndGenerateReport(IAsyncResult asyncResult)
    {
      // Needs the IAsyncResult from BeginGenerateReport and yields the string the remote side
      // produced.
      return InvokeEndAsyncMethod<string>("EndGenerateReport", asyncResult);
    }
  }
}
