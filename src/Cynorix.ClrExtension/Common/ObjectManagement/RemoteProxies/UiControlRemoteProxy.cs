/*
 * Implements IUiControl by forwarding GetControlSize to the remote object as a synchronous call
 * typed to return a System.Drawing.Size. The method name is an internal constant, visible to other
 * code in the assembly.
 */
using System.Drawing;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;


namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class UiControlRemoteProxy : RemoteProxyBase, IUiControl
    {
        internal const string GetControlSizeMethod = "#GetControlSize";

        public UiControlRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation) { }

        System.Drawing.Size IUiControl.GetControlSize() => InvokeSynchroneousMethod<Size>(GetControlSizeMethod);
    }
}
