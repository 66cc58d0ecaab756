/*
 * Stands in for a remote communication channel. The four sub-interfaces are fetched on first read
 * and then kept in fields for the proxy's lifetime. SupportedProtocols is fetched remotely on
 * every read.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CommunicationChannelRemoteProxy : RemoteProxyBase, ICommunicationChannel
    {
        /// <summary>
        /// Each of these stays null until its property is first read with a non-null result.
        /// </summary>
        private ICommunication _communication;
        private ISubscription _subscription;
        private IScanning _scanning;
        private ISubTopology _subTopology;

        public CommunicationChannelRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        ICommunication ICommunicationChannel.Communication
        {
            get
            {
                // The ?? only keeps non-null results: if the remote get returns null, the next
                // read asks again.
                return _communication ?? (_communication = InvokePropertyGet<ICommunication>("Communication"));
            }
        }

        ISubscription ICommunicationChannel.Subscription
        {
            get
            {
                return _subscription ?? (_subscription = InvokePropertyGet<ISubscription>("Subscription"));
            }
        }

        IScanning ICommunicationChannel.Scanning
        {
            get
            {
                return _scanning ?? (_scanning = InvokePropertyGet<IScanning>("Scanning"));
            }
        }
        ISubTopology ICommunicationChannel.SubTopology
        {
            get
            {
                return _subTopology ?? (_subTopology = InvokePropertyGet<ISubTopology>("SubTopology"));
            }
        }

        CynorixList<BusCategory> ICommunicationChannel.SupportedProtocols
        {
            get
            {
                // Not cached, so each read reflects the remote list at that moment.
                return InvokePropertyGet<CynorixList<BusCategory>>("SupportedProtocols");
            }
        }
    }
}
