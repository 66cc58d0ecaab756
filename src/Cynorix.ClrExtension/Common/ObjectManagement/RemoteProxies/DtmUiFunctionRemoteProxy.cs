/*
 * Acts as the base proxy for the UI function family, forwarding the IDtmUiFunction members by
 * name: two read/write properties plus the BeginInit/EndInit and BeginClose/EndClose pairs. It
 * declares no events; DtmUiFunctionNonModalRemoteProxy adds its own along with a RaiseEvent
 * override.
 */
using System;

using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class DtmUiFunctionRemoteProxy : RootRemoteProxy, IDtmUiFunction
	{
		public DtmUiFunctionRemoteProxy(Messages.ObjectReference objectReference, ObjectManagement.Interfaces.IManagedObjectTable managedObjectTable, ObjectManagement.Interfaces.IGenericInvocation remoteInvocation)
			: base(objectReference,  managedObjectTable, remoteInvocation)
		{
		}

		#region IDtmUiFunction members
		
		  string IDtmUiFunction.DtmSystemGuiLabel
		  {
		    get
		    {
			    return InvokePropertyGet<string>("DtmSystemGuiLabel");
		    }
		    set
		    {
			    InvokePropertySet("DtmSystemGuiLabel", value);
		    }
		  }

		  TraceEventType IDtmUiFunction.TraceLevel
		  {
		    get
		    {
			    return InvokePropertyGet<TraceEventType>("TraceLevel");
		    }
		    set
		    {
			    InvokePropertySet("TraceLevel", value);
		    }
		  }

		  IAsyncResult IDtmUiFunction.BeginInit(string dtmRootPath, int functionId, string initData, 
			  TypeInfo dtmTypeInfo, IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Guid invokeId, bool showIdentificationArea, 
			  ProgressCallback progress, AsyncCallback callback, object asyncState)
		  {
			  // All thirteen parameters are forwarded positionally in declaration order.
			  // closeMeRequestCallback and dtmUiMessaging are passed like any other value, and
			  // progress, callback and asyncState stay last, as in every Begin call in these
			  // proxies.
			  return InvokeBeginAsyncMethod("BeginInit", dtmRootPath, functionId, initData, dtmTypeInfo, 
				  dtmUiMessaging, userInfo, frame, closeMeRequestCallback, invokeId, showIdentificationArea, progress, callback, asyncState);
		  }

		  void IDtmUiFunction.EndInit(IAsyncResult asyncResult)
		  {
			  InvokeEndAsyncMethodVoid("EndInit", asyncResult);
		  }

		  IAsyncResult IDtmUiFunction.BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
		  {
			  return InvokeBeginAsyncMethod("BeginClose", progress, callback, asyncState);
		  }

		  /// <summary>
		  /// EndClose must receive the IAsyncResult from BeginClose and yields a FunctionResult,
		  /// unlike EndInit, which returns nothing.
		  /// </summary>
		  FunctionResult IDtmUiFunction.EndClose(IAsyncResult asyncResult)
		  {
			  return InvokeEndAsyncMethod<FunctionResult>("EndClose", asyncResult);
		  }

		#endregion
	}
}
