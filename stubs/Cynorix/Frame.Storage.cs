// Stand-in for the FDT standard's interface assembly.
using System;

namespace Cynorix.Frame.Storage
{
    public interface IDataset
    {
        event TransactionStartedEventHandler TransactionStarted;

        event TransactionCommittedEventHandler TransactionCommitted;

        event TransactionClosedEventHandler TransactionClosed;

        Guid FormatId { get; set; }

        IDataSubsetDictionary InstanceData { get; }

        IDataSubsetDictionary BulkData { get; }

        LockResult StartTransaction();

        void CommitTransaction();

        void CloseTransaction(bool commitData);
    }

    public interface IDataSubsetDictionary
    {
    }

    public interface IDataSubset
    {
    }

    /// <summary>
    /// LockResult has no named values here, so StartTransaction can only return 0 or a cast number,
    /// unlike the standard's enum.
    /// </summary>
    public enum LockResult
    {
    }
}
