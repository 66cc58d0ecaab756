/*
 * Forwards both ITrace.TraceEvent overloads to the remote object as a synchronous void call named
 * "TraceEvent". The two calls differ only in whether the data array is passed as a fourth
 * argument.
 */
using System.Runtime.Serialization;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Frame;


namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class TraceRemoteProxy : RemoteProxyBase, ITrace
    {
        public TraceRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation) { }

        void ITrace.TraceEvent(TraceEventType eventType, string classification, string message, params ISerializable[] data) => InvokeSynchroneousMethodVoid("TraceEvent", eventType, classification, message, data);

        void ITrace.TraceEvent(TraceEventType eventType, string classification, string message) => InvokeSynchroneousMethodVoid("TraceEvent", eventType, classification, message);
    }
}
