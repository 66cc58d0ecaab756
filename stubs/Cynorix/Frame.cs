// Stand-in for the FDT standard's interface assembly.
using System;
using System.Runtime.Serialization;
using Cynorix.Communication;
using Cynorix.Dtm;
using Cynorix.Dtm.ProcessImage;
using Cynorix.Frame.AuditTrail;
using Cynorix.Frame.Ui;

namespace Cynorix.Frame
{
    public interface IFrame
    {
        IFrameUi FrameUi { get; }

        ITopology Topology { get; }

        ITrace Trace { get; }

        IAuditTrail AuditTrail { get; }

        IProcessImageValidation ProcessImageValidation { get; }

        IPhysicalTopology PhysicalTopology { get; }

        Version CynorixVersion { get; }
    }

    public interface ITopology
    {
        ParentTopologyNodes GetParentNodes();

        ChildTopologyNodes GetChildNodes(ChannelReference channelReference);

        SiblingTopologyNodes GetSiblingNodes(SiblingFilter filter);

        CynorixList<DtmInfo> GetDtmInfoList();

        IAsyncResult BeginGetSupportedTypes(DtmInfo dtmInfo, ProgressCallback progress, AsyncCallback callback, object asyncState);

        CynorixList<TypeInfo> EndGetSupportedTypes(IAsyncResult asyncResult);

        CynorixList<DeviceIdentInfo> GetDeviceIdentInfo(Guid typeId, BusCategory busCategory);

        IAsyncResult BeginAddChild(TypeInfo dtmTypeInfo, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState);

        Guid EndAddChild(IAsyncResult asyncResult);

        IAsyncResult BeginRepositionChild(Guid dtmSystemTagOfChildtoReposition, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState);

        void EndRepositionChild(IAsyncResult asyncResult);

        IAsyncResult BeginRemoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, AsyncCallback callback, object asyncState);

        void EndRemoveChild(IAsyncResult asyncResult);

        IAsyncResult BeginMoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState);

        void EndMoveChild(IAsyncResult asyncResult);

        IAsyncResult BeginGetDtm(Guid dtmSystemTag, AsyncCallback callback, object asyncState);

        IDtmProxy EndGetDtm(IAsyncResult asyncResult);
    }

    public interface ITrace
    {
        void TraceEvent(TraceEventType eventType, string classification, string message, params ISerializable[] data);

        void TraceEvent(TraceEventType eventType, string classification, string message);
    }

    public interface IAuditTrail
    {
        void Notify(CynorixList<AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification);
    }

    public interface IProcessImageValidation
    {
        IAsyncResult BeginValidateProcessImage(ProcessImageInfo processImageInfo, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelValidateProcessImage(IAsyncResult asyncResult);

        bool EndValidateProcessImage(IAsyncResult asyncResult);
    }

    public interface IPhysicalTopology
    {
        IAsyncResult BeginAddConnection(Connection newConnection, AsyncCallback callback, object asyncState);

        void EndAddConnection(IAsyncResult asyncResult);

        IAsyncResult BeginMoveConnection(Connection oldConnection, Connection newConnection, AsyncCallback callback, object asyncState);

        void EndMoveConnection(IAsyncResult asyncResult);

        IAsyncResult BeginRemoveConnection(Connection oldConnection, AsyncCallback callback, object asyncState);

        void EndRemoveConnection(IAsyncResult asyncResult);

        IAsyncResult BeginGetConnections(TopologyNode device, AsyncCallback callback, object asyncState);

        CynorixList<Connection> EndGetConnections(IAsyncResult asyncResult);
    }

    public interface ICommunicationChannelProxy
    {
        ICommunication Communication { get; }

        ISubscription Subscription { get; }

        IScanning Scanning { get; }

        CynorixList<BusCategory> SupportedProtocols { get; }
    }

    public interface IDtmProxy
    {
    }

    public interface IDtmProxyRoleAccess
    {
    }

    /// <summary>
    /// TraceEventType is empty in this stub, so trace levels and TraceEvent calls can use only 0 or
    /// cast numbers, whereas the standard's enum names its levels.
    /// </summary>
    public enum TraceEventType
    {
    }

    public enum SiblingFilter
    {
    }

    [Serializable]
    public class ParentTopologyNodes
    {
    }

    [Serializable]
    public class ChildTopologyNodes
    {
    }

    [Serializable]
    public class SiblingTopologyNodes
    {
    }

    [Serializable]
    public class ChangedTopologyNodes
    {
    }

    [Serializable]
    public class TopologyNode
    {
    }

    /// <summary>
    /// ChannelReference carries no data in this stub, unlike the standard's class, which identifies
    /// a channel.
    /// </summary>
    [Serializable]
    public class ChannelReference
    {
    }

    [Serializable]
    public class Connection
    {
    }
}
