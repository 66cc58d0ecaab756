using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using System.Runtime.Remoting;
using Cynorix.Dtm.Network;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// This proxy can be called to interact with a remote Ports object,
    /// any calls will invoke an appropriate request to the object.
    /// </summary>
    class PortsRemoteProxy : RemoteProxyBase, IPorts
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="objectReference"> contains the used remoting domain, and remote object id.</param>
        /// <param name="managedObjectTable"> used to registerd Remote Proxies.</param>
        /// <param name="remoteInvocation"> used to interact with the remote objects.</param>
        public PortsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable /* must be not null */,
                                IGenericInvocation remoteInvocation /* must be not null */)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// Only callback and asyncState are added, so this uses the parameterless Begin overload.
        /// There is no Cancel call for this operation.
        /// </summary>
        System.IAsyncResult IPorts.BeginGetPortInfo(System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(IPorts.BeginGetPortInfo), callback, asyncState);
        }

        Cynorix.Dtm.Network.PortInfo IPorts.EndGetPortInfo(System.IAsyncResult asyncResult)
        {
            // The End call blocks until the other side answers. An exception from that side is
            // rethrown here.
            return InvokeEndAsyncMethod<Cynorix.Dtm.Network.PortInfo>(nameof(IPorts.EndGetPortInfo), asyncResult);
        }
    }
}
