/*
 * Presents a remote IScanning as a local object. A scan runs as Begin, optional Cancel, and End
 * calls tied together by the IAsyncResult from Begin, with the device list as the final result.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;
using Cynorix.Dtm;
using System;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class ScanningRemoteProxy : RemoteProxyBase, IScanning
  {
    public ScanningRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }

    IAsyncResult IScanning.BeginScanRequest(ScanRequest request, ProgressCallback<CynorixList<DeviceScanInfo>> progress, AsyncCallback callback, object asyncState)
    {
      // The first type argument is the payload type of the generic progress callback and the
      // second is the request type. Progress reports therefore carry a
      // CynorixList<DeviceScanInfo>, the same type EndScanRequest returns.
      return InvokeBeginAsyncMethod<CynorixList<DeviceScanInfo>, ScanRequest>("BeginScanRequest", request, progress, callback, asyncState);
    }

    void IScanning.CancelScanRequest(IAsyncResult asyncResult)
    {
      InvokeCancelAsyncMethod("CancelScanRequest", asyncResult);
    }

    CynorixList<DeviceScanInfo> IScanning.EndScanRequest(IAsyncResult asyncResult)
    {
      // Must receive the IAsyncResult returned by BeginScanRequest.
      return InvokeEndAsyncMethod<CynorixList<DeviceScanInfo>>("EndScanRequest", asyncResult);
    }
  }
}
