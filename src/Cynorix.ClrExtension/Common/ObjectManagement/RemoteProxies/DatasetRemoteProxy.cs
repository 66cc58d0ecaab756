using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Frame.Storage;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DatasetRemoteProxy : RemoteProxyBase, IDataset
    {
        /// <summary>
        /// Each field is null while its event has no handlers.
        /// </summary>
        private TransactionStartedEventHandler _transactionStarted;
        private TransactionCommittedEventHandler _transactionCommitted;
        private TransactionClosedEventHandler _transactionClosed;
        /// <summary>
        /// One lock guards all three events, so adds and removes on different events are also
        /// serialised.
        /// </summary>
        private readonly object _eventHandlerLock = new object();

        public DatasetRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        event TransactionStartedEventHandler IDataset.TransactionStarted
        {
            add // TransactionStarted
            {
                lock (_eventHandlerLock)
                {
                    _transactionStarted += value;
                    // Called after every add, including when handlers were already present.
                    CheckKeepAlive();
                }
            }
            remove // TransactionStarted
            {
                lock (_eventHandlerLock)
                {
                    _transactionStarted -= value;
                    // Fires when this event's list becomes empty, even if the other two events
                    // still have handlers; EventsIsRegisted covers all three.
                    if (_transactionStarted == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        event TransactionCommittedEventHandler IDataset.TransactionCommitted
        {
            add // TransactionCommitted
            {
                lock (_eventHandlerLock)
                {
                    _transactionCommitted += value;
                    CheckKeepAlive();
                }
            }
            remove // TransactionCommitted
            {
                lock (_eventHandlerLock)
                {
                    _transactionCommitted -= value;
                    if (_transactionCommitted == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        event TransactionClosedEventHandler IDataset.TransactionClosed
        {
            add // TransactionClosed
            {
                lock (_eventHandlerLock)
                {
                    _transactionClosed += value;
                    CheckKeepAlive();
                }
            }
            remove // TransactionClosed
            {
                lock (_eventHandlerLock)
                {
                    _transactionClosed -= value;
                    if (_transactionClosed == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        Guid IDataset.FormatId
        {
            get
            {
                // Both accessors are remote calls and nothing is cached, so a get after a set
                // reads the remote value again.
                return InvokePropertyGet<Guid>("FormatId");
            }
            set
            {
                InvokePropertySet("FormatId", value);
            }
        }

        IDataSubsetDictionary IDataset.InstanceData
        {
            get
            {
                // A fresh remote get on each read, as for BulkData below.
                return InvokePropertyGet<IDataSubsetDictionary>("InstanceData");
            }
        }

        IDataSubsetDictionary IDataset.BulkData
        {
            get
            {
                return InvokePropertyGet<IDataSubsetDictionary>("BulkData");
            }
        }

        LockResult IDataset.StartTransaction()
        {
            // The LockResult comes from the remote StartTransaction.
            return InvokeSynchroneousMethod<LockResult>("StartTransaction");
        }

        void IDataset.CommitTransaction()
        {
            InvokeSynchroneousMethodVoid("CommitTransaction");
        }

        void IDataset.CloseTransaction(Boolean commitData)
        {
            // The flag is forwarded as the single argument; this method does not raise
            // TransactionClosed locally, which reaches handlers only through RaiseEvent.
            InvokeSynchroneousMethodVoid("CloseTransaction", commitData);
        }

        /// <summary>
        /// <see cref="RemoteProxyBase.RaiseEvent"/>
        /// </summary>
        /// <param name="eventName"> the event name</param>
        /// <param name="parameters"> the parameter of event</param>
        /// <returns>the result after invocation</returns>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            MulticastDelegate eventDelegate;
            switch (eventName)
            {
                case "TransactionStarted":
                    // Each delegate is read once into a local, so handlers changed during dispatch
                    // do not affect this call.
                    eventDelegate = _transactionStarted;
                    break;
                case "TransactionCommitted":
                    eventDelegate = _transactionCommitted;
                    break;
                case "TransactionClosed":
                    eventDelegate = _transactionClosed;
                    break;
                default:
                 // Unmatched names return null and invoke nothing.
                 return null;
            }
            return DoRaiseEvent(eventDelegate, parameters);
        }

        protected override bool EventsIsRegisted()
        {
            // True while any of the three events has at least one handler.
            return _transactionStarted != null || _transactionCommitted != null || _transactionClosed != null;
        }
    }
}
