// Stand-in for the FDT standard's interface assembly.
using System;

namespace Cynorix.Dtm.IO
{
    public interface IProcessData
    {
        event ProcessDataChangedEventHandler ProcessDataChanged;

        IAsyncResult BeginGetProcessData(Guid protocolId, AsyncCallback callback, object asyncState);

        ProcessDataInfo EndGetProcessData(IAsyncResult asyncResult);

        void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked);
    }

    public delegate void ProcessDataChangedEventHandler();

    /// <summary>
    /// ProcessDataInfo is empty here, unlike the standard's class, which carries process data.
    /// </summary>
    [Serializable]
    public class ProcessDataInfo
    {
    }
}
