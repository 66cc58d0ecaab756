/*
 * Provides an IDtmUiFunctionDualMode proxy that declares no members of its own. Every member,
 * including the three locally held events, comes from DtmUiFunctionNonModalRemoteProxy and its
 * bases.
 */
using Cynorix.Dtm;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class DtmUiFunctionDualModeRemoteProxy : DtmUiFunctionNonModalRemoteProxy, IDtmUiFunctionDualMode
	{
        public DtmUiFunctionDualModeRemoteProxy(Messages.ObjectReference objectReference, ObjectManagement.Interfaces.IManagedObjectTable managedObjectTable, ObjectManagement.Interfaces.IGenericInvocation remoteInvocation)
			: base(objectReference,  managedObjectTable, remoteInvocation)
		{
		}

		#region also implements IDtmUiFunctionModal

		//          nothing to do; all covered by IDtmUiFunctionNonModal which is implemented by IDtmUiFunctionDualMode

		#endregion
	}
}
