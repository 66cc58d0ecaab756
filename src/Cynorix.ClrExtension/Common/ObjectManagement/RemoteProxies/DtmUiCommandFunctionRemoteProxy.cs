/*
 * Adds the ICommandFunction execute trio (BeginExecute, CancelExecute, EndExecute) on top of the
 * UI function proxy, forwarding each by member name.
 */
using System;

using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;
using Cynorix.Dtm.Functions;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class DtmUiCommandFunctionRemoteProxy : DtmUiFunctionRemoteProxy, IDtmUiCommandFunction
	{
        public DtmUiCommandFunctionRemoteProxy(Messages.ObjectReference objectReference, ObjectManagement.Interfaces.IManagedObjectTable managedObjectTable, ObjectManagement.Interfaces.IGenericInvocation remoteInvocation)
			: base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		#region ICommandFunction Members

		  IAsyncResult ICommandFunction.BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState)
		  {
			  return InvokeBeginAsyncMethod("BeginExecute", functionId, parameters, progress, callback, asyncState); 
		  }

		  /// <summary>
		  /// The IAsyncResult from BeginExecute is handed to InvokeCancelAsyncMethod, so the cancel
		  /// refers to that same pending call. EndExecute takes the same object and yields the
		  /// FunctionResult.
		  /// </summary>
		  void ICommandFunction.CancelExecute(IAsyncResult asyncResult)
		  {
			  InvokeCancelAsyncMethod("CancelExecute", asyncResult); 
		  }

		  FunctionResult ICommandFunction.EndExecute(IAsyncResult asyncResult)
		  {
			  return InvokeEndAsyncMethod<FunctionResult>("EndExecute", asyncResult); 
		  }

		#endregion
	}
}
