// Stand-in for the FDT standard's interface assembly.
using System;
using Cynorix.Dtm;

namespace Cynorix.Communication
{
    public interface ICommunicationChannel
    {
        ICommunication Communication { get; }

        ISubscription Subscription { get; }

        IScanning Scanning { get; }

        ISubTopology SubTopology { get; }

        CynorixList<BusCategory> SupportedProtocols { get; }
    }

    public interface ICommunication
    {
        IAsyncResult BeginConnect(ConnectRequest request, AbortCallback abortCallback, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelConnect(IAsyncResult asyncResult);

        ConnectResponse EndConnect(IAsyncResult asyncResult);

        IAsyncResult BeginCommunicationRequest(CynorixList<TransactionRequest> request, Guid communicationReference, ProgressCallback<CynorixList<TransactionResponse>> progress, AsyncCallback callback, object asyncState);

        void CancelCommunicationRequest(IAsyncResult asyncResult);

        CynorixList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult);

        IAsyncResult BeginDisconnect(DisconnectRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState);

        DisconnectResponse EndDisconnect(IAsyncResult asyncResult);
    }

    public interface ISubscription
    {
        IAsyncResult BeginSubscriptionInitialization(SubscribeRequest request, ProgressCallback progress, SubscriptionCallback subscriptionCallback, AsyncCallback callback, object asyncState);

        SubscribeResponse EndSubscriptionInitialization(IAsyncResult asyncResult);

        IAsyncResult BeginSubscriptionTermination(UnsubscribeRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState);

        UnsubscribeResponse EndSubscriptionTermination(IAsyncResult asyncResult);
    }

    public interface IScanning
    {
        IAsyncResult BeginScanRequest(ScanRequest request, ProgressCallback<CynorixList<DeviceScanInfo>> progress, AsyncCallback callback, object asyncState);

        void CancelScanRequest(IAsyncResult asyncResult);

        CynorixList<DeviceScanInfo> EndScanRequest(IAsyncResult asyncResult);
    }

    public interface ISubTopology
    {
        IAsyncResult BeginValidateAddChild(TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

        bool EndValidateAddChild(IAsyncResult asyncResult);

        IAsyncResult BeginValidateRepositionChild(Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

        bool EndValidateRepositionChild(IAsyncResult asyncResult);

        IAsyncResult BeginChildAdded(TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

        void EndChildAdded(IAsyncResult asyncResult);

        IAsyncResult BeginChildRepositioned(Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState);

        void EndChildRepositioned(IAsyncResult asyncResult);

        IAsyncResult BeginValidateRemoveChild(Guid dtmSystemTag, AsyncCallback callback, object asyncState);

        bool EndValidateRemoveChild(IAsyncResult asyncResult);

        IAsyncResult BeginChildRemoved(Guid dtmSystemTag, AsyncCallback callback, object asyncState);

        void EndChildRemoved(IAsyncResult asyncResult);

        IAsyncResult BeginSetChildrenAddresses(CynorixList<DeviceAddressInfo> addressList, SetDeviceAddressMethod setAddressMode, ProgressCallback progress, AsyncCallback callback, object asyncState);

        CynorixList<DeviceAddressInfo> EndSetChildrenAddresses(IAsyncResult asyncResult);
    }

    public delegate void AbortCallback(AbortMessage abortMessage);

    public delegate void SubscriptionCallback(TransactionResponse transactionResponse);

    [Serializable]
    public class AbortMessage
    {
    }

    /// <summary>
    /// ConnectRequest has no members in this stub, so a request built from it carries no data,
    /// unlike the standard's class, which holds the request's content.
    /// </summary>
    [Serializable]
    public class ConnectRequest
    {
    }

    [Serializable]
    public class ConnectResponse
    {
    }

    [Serializable]
    public class TransactionRequest
    {
    }

    [Serializable]
    public class TransactionResponse
    {
    }

    [Serializable]
    public class DisconnectRequest
    {
    }

    [Serializable]
    public class DisconnectResponse
    {
    }

    [Serializable]
    public class SubscribeRequest
    {
    }

    [Serializable]
    public class SubscribeResponse
    {
    }

    [Serializable]
    public class UnsubscribeRequest
    {
    }

    [Serializable]
    public class UnsubscribeResponse
    {
    }

    [Serializable]
    public class ScanRequest
    {
    }

    [Serializable]
    public class DeviceAddressInfo
    {
    }

    /// <summary>
    /// SetDeviceAddressMethod declares no named values here, so its only value is the default 0,
    /// whereas the standard's enum defines named modes.
    /// </summary>
    public enum SetDeviceAddressMethod
    {
    }
}
