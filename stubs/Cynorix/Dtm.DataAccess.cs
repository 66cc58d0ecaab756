// Stand-in for the FDT standard's interface assembly.
using System;

namespace Cynorix.Dtm.DataAccess
{
    public interface IData
    {
        event DataInfoChangedEventHandler DataInfoChanged;

        IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelGetDataInfo(IAsyncResult asyncResult);

        DataInfo EndGetDataInfo(IAsyncResult asyncResult);

        IAsyncResult BeginRead(CynorixList<ReadRequest> readRequests, ProgressCallback<CynorixList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);

        void CancelRead(IAsyncResult asyncResult);

        CynorixList<ResponseInfo> EndRead(IAsyncResult asyncResult);

        IAsyncResult BeginWrite(CynorixList<WriteRequest> writeRequests, ProgressCallback<CynorixList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);

        void CancelWrite(IAsyncResult asyncResult);

        CynorixList<ResponseInfo> EndWrite(IAsyncResult asyncResult);
    }

    public interface IInstanceData : IData
    {
        event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;

        event DataInfoChangedEventHandler DataValueChanged;

        ModificationInDtm ModifiedInDtm { get; }
    }

    public interface IDeviceData
    {
    }

    public delegate void DataInfoChangedEventHandler();

    public delegate void ModifiedInDtmChangedEventHandler();

    [Serializable]
    public class DataInfo
    {
    }

    [Serializable]
    public class ReadRequest
    {
    }

    [Serializable]
    public class WriteRequest
    {
    }

    [Serializable]
    public class ResponseInfo
    {
    }

    /// <summary>
    /// ModificationInDtm has no named values in this stub, so ModifiedInDtm can only give 0 or a
    /// cast number; the standard's enum names its states.
    /// </summary>
    public enum ModificationInDtm
    {
    }

    public enum ModificationInDevice
    {
    }
}
