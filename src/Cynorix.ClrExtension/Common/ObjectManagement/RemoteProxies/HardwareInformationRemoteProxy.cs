/*
 * Forwards hardware scanning to a remote object as a Begin/Cancel/End triple. The IAsyncResult
 * from BeginHardwareScan identifies the scan for the other two calls.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class HardwareInformationRemoteProxy : RemoteProxyBase, Cynorix.Dtm.IHardwareInformation
	{
		public HardwareInformationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : 
			base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		IAsyncResult  Cynorix.Dtm.IHardwareInformation.BeginHardwareScan(Guid protocolId, Cynorix.ProgressCallback progress, AsyncCallback callback, object asyncState)
		{
			// Only the protocol Guid is a typed argument. The progress callback is the non-generic
			// ProgressCallback, so the helper gets one type argument.
			return this.InvokeBeginAsyncMethod<Guid>("BeginHardwareScan", protocolId, progress, callback, asyncState);
		}

		void  Cynorix.Dtm.IHardwareInformation.CancelHardwareScan(IAsyncResult asyncResult)
		{
			this.InvokeCancelAsyncMethod("CancelHardwareScan", asyncResult);
		}

		Cynorix.Dtm.DeviceScanInfo  Cynorix.Dtm.IHardwareInformation.EndHardwareScan(IAsyncResult asyncResult)
		{
			return this.InvokeEndAsyncMethod<Cynorix.Dtm.DeviceScanInfo>("EndHardwareScan", asyncResult);
		}

	}
}
