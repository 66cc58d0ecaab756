/*
 * Base entry of the managed-object table: it holds the ObjectReference, a table id used only for
 * tracing, and a reference counter that starts at 1. IncreaseReferenceCount and
 * DecreaseReferenceCount adjust the counter and trace every change through
 * ManagedObjectTable.TraceManagedObject, flagging whether the entry is a ManagedLocalObject.
 * Subclasses supply GetObject and may override Release.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
    internal abstract class ManagedObject
    {
        private readonly string _tableId;
        private int _referenceCounter;

        protected ManagedObject(Type interfaceType, string tableId)
            : this(new ObjectReference(interfaceType), tableId)
        {
        }

        protected ManagedObject(ObjectReference objectReference, string tableId)
        {
            Reference = objectReference;
            _tableId = tableId;
            _referenceCounter = 1;
        }

        public ObjectReference Reference { get; private set; }

        public int ReferenceCount
        {
            get { return _referenceCounter; }
        }

        public void TraceOperation(string operation, Type localObjectType = null)
        {
            ManagedObjectTable.TraceManagedObject(
                _tableId, Reference, operation, this is ManagedLocalObject, localObjectType);
        }

        /// <summary>
        /// By default there is nothing to keep, so target is null and the result is false.
        /// </summary>
        public virtual bool Release(out WeakReference target)
        {
            target = null;
            return false;
        }

        public abstract object GetObject();

        public int IncreaseReferenceCount()
        {
            _referenceCounter++;
            TraceOperation("Increased reference counter to " + _referenceCounter);
            return _referenceCounter;
        }

        /// <summary>
        /// Removing more than the current count throws and leaves the count unchanged. For example,
        /// with a count of 2, a diff of 3 throws and a diff of 2 gives 0. The new count is
        /// returned.
        /// </summary>
        public int DecreaseReferenceCount(int diff = 1)
        {
            if (_referenceCounter < diff)
            {
                throw new InvalidOperationException(
                    "The reference counter could not be decreased to less than zero.");
            }
            _referenceCounter -= diff;
            TraceOperation("Decreased reference counter to " + _referenceCounter);
            return _referenceCounter;
        }
    }
}
