// Stand-in for the FDT standard's interface assembly.
using System;
using System.Collections.Generic;
using Cynorix.Datatypes;
using Cynorix.Dtm.Ui;

namespace Cynorix
{
    [Serializable]
    public class CynorixList<T> : List<T>
    {
    }

    [Serializable]
    public class ProgressInfo
    {
        public int Percentage { get; set; }

        public string Message { get; set; }
    }

    public delegate void ProgressCallback(ProgressInfo progressInfo, object asyncState);

    public delegate void ProgressCallback<T>(ProgressInfo<T> progressInfo, object asyncState);

    [Serializable]
    public class UserInfo
    {
        public string UserName { get; set; }
    }

    [Serializable]
    public class IdReference
    {
    }

    /// <summary>
    /// BusCategory is empty in this stub, unlike the standard's type, which carries data about the
    /// bus.
    /// </summary>
    [Serializable]
    public class BusCategory
    {
    }

    [Serializable]
    public class InvokeId
    {
    }

    public delegate void TransactionStartedEventHandler();

    public delegate void TransactionCommittedEventHandler();

    public delegate void TransactionClosedEventHandler();

    public interface IDtmUiFunctionDualMode : IDtmUiFunctionNonModal, IDtmUiFunctionModal
    {
    }
}
