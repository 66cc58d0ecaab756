/*
 * Forwards child DTM change notifications to a remote receiver. Each of the seven methods is a
 * synchronous remote call named after the method. The child's system tag is passed first, followed
 * by the protocol id and the list of changed item references where the method has them. No events
 * are held locally, so there is no RaiseEvent override here.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class ChildDtmEventsRemoteProxy : RemoteProxyBase, IChildDtmEvents
    {
        public ChildDtmEventsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }
        void IChildDtmEvents.AddressInfoChanged(Guid childDtmSystemTag, Guid protocolId)
        {
            // Only the tag and protocol id travel; there is no list of changed items.
            InvokeSynchroneousMethodVoid("AddressInfoChanged", childDtmSystemTag, protocolId);
        }

        void IChildDtmEvents.NetworkDataInfoChanged(Guid childDtmSystemTag, Guid protocolId, CynorixList<IdReference> changedNetworkDataItems)
        {
            InvokeSynchroneousMethodVoid("NetworkDataInfoChanged", childDtmSystemTag, protocolId, changedNetworkDataItems);
        }

        void IChildDtmEvents.ProcessDataInfoChanged(Guid childDtmSystemTag, Guid protocolId, CynorixList<IdReference> changedIOSignalInfos)
        {
            InvokeSynchroneousMethodVoid("ProcessDataInfoChanged", childDtmSystemTag, protocolId, changedIOSignalInfos);
        }

        void IChildDtmEvents.InstanceDataInfoChanged(Guid childDtmSystemTag, CynorixList<IdReference> changedAccessbileData)
        {
            // No protocol id for the instance and device data notifications, only the tag and the
            // changed references.
            InvokeSynchroneousMethodVoid("InstanceDataInfoChanged", childDtmSystemTag, changedAccessbileData);
        }

        void IChildDtmEvents.InstanceDataValueChanged(Guid childDtmSystemTag, CynorixList<IdReference> changedAccessbileData)
        {
            InvokeSynchroneousMethodVoid("InstanceDataValueChanged", childDtmSystemTag, changedAccessbileData);
        }

        void IChildDtmEvents.DeviceDataInfoChanged(Guid childDtmSystemTag, CynorixList<IdReference> changedAccessbileData)
        {
            InvokeSynchroneousMethodVoid("DeviceDataInfoChanged", childDtmSystemTag, changedAccessbileData);
        }

        void IChildDtmEvents.GeneralChildDataChanged(Guid childDtmSystemTag)
        {
            // Carries the tag alone.
            InvokeSynchroneousMethodVoid("GeneralChildDataChanged", childDtmSystemTag);
        }
    }
}
