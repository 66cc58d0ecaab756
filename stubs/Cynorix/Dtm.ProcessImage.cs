// Stand-in for the FDT standard's interface assembly.
using System;

namespace Cynorix.Dtm.ProcessImage
{
    public interface IProcessImage
    {
        event ProcessImageChangedEventHandler ProcessImageChanged;

        CynorixList<BusMasterInfo> BusMasterInfo { get; set; }

        IAsyncResult BeginGetProcessImageInfo(string masterId, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelGetProcessImageInfo(IAsyncResult asyncResult);

        ProcessImageInfo EndGetProcessImageInfo(IAsyncResult asyncResult);

        IAsyncResult BeginSetProcessImageInfo(string masterId, ProcessImageInfo processImageDescription, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void EndSetProcessImageInfo(IAsyncResult asyncResult);

        void SetIOSignalInfo(string id, string frameApplicationTag, bool isLocked);
    }

    public delegate void ProcessImageChangedEventHandler();

    [Serializable]
    public class BusMasterInfo
    {
    }

    /// <summary>
    /// ProcessImageInfo is empty in this stub, unlike the standard's class, which describes a
    /// process image.
    /// </summary>
    [Serializable]
    public class ProcessImageInfo
    {
    }
}
