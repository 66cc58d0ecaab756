using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using System.Runtime.Remoting;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// This proxy can be called to interact with a remote PhysicalTopology object,
    /// any calls will invoke an appropriate request to the object.
    /// </summary>
    class PhysicalTopologyRemoteProxy : RemoteProxyBase, IPhysicalTopology
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="objectReference"> contains the used remoting domain, and remote object id.</param>
        /// <param name="managedObjectTable"> used to registerd Remote Proxies.</param>
        /// <param name="remoteInvocation"> used to interact with the remote objects.</param>
        public PhysicalTopologyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable /* must be not null */,
                                          IGenericInvocation remoteInvocation /* must be not null */)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// None of these calls carries a progress callback, so the overloads without AddProgress
        /// are used. Only callback and asyncState are added after the arguments.
        /// </summary>
        System.IAsyncResult IPhysicalTopology.BeginAddConnection(Cynorix.Frame.Connection newConnection, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(IPhysicalTopology.BeginAddConnection), newConnection, callback, asyncState);
        }


        /// <summary>
        /// asyncResult must come from BeginAddConnection on a proxy. Any other IAsyncResult fails
        /// the cast in AssembleForAsyncResult.
        /// </summary>
        void IPhysicalTopology.EndAddConnection(System.IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid(nameof(IPhysicalTopology.EndAddConnection), asyncResult);
        }


        /// <summary>
        /// Arguments are sent in the order given: oldConnection, then newConnection. Swapping them
        /// moves the connection the other way.
        /// </summary>
        System.IAsyncResult IPhysicalTopology.BeginMoveConnection(Cynorix.Frame.Connection oldConnection, Cynorix.Frame.Connection newConnection, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(IPhysicalTopology.BeginMoveConnection), oldConnection, newConnection, callback, asyncState);
        }


        void IPhysicalTopology.EndMoveConnection(System.IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid(nameof(IPhysicalTopology.EndMoveConnection), asyncResult);
        }


        System.IAsyncResult IPhysicalTopology.BeginRemoveConnection(Cynorix.Frame.Connection oldConnection, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(IPhysicalTopology.BeginRemoveConnection), oldConnection, callback, asyncState);
        }


        void IPhysicalTopology.EndRemoveConnection(System.IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid(nameof(IPhysicalTopology.EndRemoveConnection), asyncResult);
        }


        /// <summary>
        /// device is sent as an ordinary argument. The table resolves it into an object reference
        /// if needed.
        /// </summary>
        System.IAsyncResult IPhysicalTopology.BeginGetConnections(Cynorix.Frame.TopologyNode device, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(IPhysicalTopology.BeginGetConnections), device, callback, asyncState);
        }


        /// <summary>
        /// A null carrier in the reply gives a null list, not an empty one.
        /// </summary>
        Cynorix.CynorixList<Cynorix.Frame.Connection> IPhysicalTopology.EndGetConnections(System.IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<Cynorix.CynorixList<Cynorix.Frame.Connection>>(nameof(IPhysicalTopology.EndGetConnections), asyncResult);
        }
    }
}
