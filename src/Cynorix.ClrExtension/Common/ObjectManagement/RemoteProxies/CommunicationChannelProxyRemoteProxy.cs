/*
 * Stands in for a remote communication channel proxy, exposing its communication, subscription and
 * scanning parts and its protocol list. Each property read is a separate remote get by name.
 * Unlike CommunicationChannelRemoteProxy, nothing is cached, so two reads of Communication cost
 * two remote calls.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CommunicationChannelProxyRemoteProxy : RemoteProxyBase, ICommunicationChannelProxy
    {
        public CommunicationChannelProxyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {

        }
        ICommunication ICommunicationChannelProxy.Communication
        {
            get
            {
                // Typed as ICommunication by InvokePropertyGet, which decides what object
                // represents the remote result.
                return InvokePropertyGet<ICommunication>("Communication");
            }
        }

        ISubscription ICommunicationChannelProxy.Subscription
        {
            get
            {
                return InvokePropertyGet<ISubscription>("Subscription");
            }
        }

        IScanning ICommunicationChannelProxy.Scanning
        {
            get
            {
                return InvokePropertyGet<IScanning>("Scanning");
            }
        }
        CynorixList<BusCategory> ICommunicationChannelProxy.SupportedProtocols
        {
            get
            {
                return InvokePropertyGet<CynorixList<BusCategory>>("SupportedProtocols");
            }
        }
    }
}
