/*
 * Adds the IDtmUiControlFunction members as public methods, so they can be called on the proxy
 * type itself as well as through the interface; both forward synchronously by name.
 */
using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class DtmUiControlFunctionRemoteProxy : DtmUiFunctionRemoteProxy, IDtmUiControlFunction
	{
		public DtmUiControlFunctionRemoteProxy(Messages.ObjectReference objectReference, ObjectManagement.Interfaces.IManagedObjectTable managedObjectTable, ObjectManagement.Interfaces.IGenericInvocation remoteInvocation)
			: base(objectReference,  managedObjectTable, remoteInvocation)
		{
		}

		#region IDtmUiControlFunction members

		  public object CreateControl()
		  {
			  // The helper types the result as IUiControl, and it is handed back as object.
			  return InvokeSynchroneousMethod<IUiControl>("CreateControl"); 
		  }

		  public void ControlLoaded()
		  {
			  InvokeSynchroneousMethodVoid("ControlLoaded"); 
		  }

		#endregion
	}
}
