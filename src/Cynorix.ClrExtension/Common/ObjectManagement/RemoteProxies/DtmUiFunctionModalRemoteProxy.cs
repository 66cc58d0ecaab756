/*
 * Provides an IDtmUiFunctionModal proxy that declares no members of its own. CreateControl,
 * ControlLoaded and the init and close calls all come from DtmUiControlFunctionRemoteProxy and its
 * bases, and it holds no events.
 */
using Cynorix.Dtm;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class DtmUiFunctionModalRemoteProxy : DtmUiControlFunctionRemoteProxy, IDtmUiFunctionModal
	{
        public DtmUiFunctionModalRemoteProxy(Messages.ObjectReference objectReference, ObjectManagement.Interfaces.IManagedObjectTable managedObjectTable, ObjectManagement.Interfaces.IGenericInvocation remoteInvocation)
			: base(objectReference,  managedObjectTable, remoteInvocation)
		{
		}

		#region also implements IDtmUiControlFunction

		//          nothing to do; all covered by IDtmUiControlFunction which is implemented by IDtmUiFunctionModal

		#endregion
	}
}
