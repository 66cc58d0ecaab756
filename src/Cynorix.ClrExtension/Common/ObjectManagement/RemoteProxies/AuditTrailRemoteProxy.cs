/*
 * Forwards audit trail notifications to a remote audit trail: Notify is sent synchronously by name
 * with the notification list, the description and the online flag as its three arguments, in that
 * order.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Frame;
using Cynorix.Frame.AuditTrail;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class AuditTrailRemoteProxy : RemoteProxyBase, IAuditTrail
    {
        public AuditTrailRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        void IAuditTrail.Notify(CynorixList<AuditTrailNotification> auditTrailNotifications, string description, Boolean isOnlineNotification)
        {
            InvokeSynchroneousMethodVoid("Notify", auditTrailNotifications, description, isOnlineNotification);
        }
    }
}
