/*
 * Identifies an object that stays in another table or domain by a Guid and by the
 * assembly-qualified name of the interface that a proxy should implement. Equality and hashing use
 * only the Id, so two references with the same Id match even when their interface names differ.
 */
using System;
using System.Collections.Generic;

namespace Cynorix.ClrExtension.Common.Messages
{
    [Serializable]
    internal class ObjectReference
    {
        /// <summary>
        /// Each call makes a fresh Guid, so every reference built this way is distinct.
        /// </summary>
        public ObjectReference(Type implementedInterface)
            : this(Guid.NewGuid(), implementedInterface.AssemblyQualifiedName)
        {
        }

        public ObjectReference(Guid id, string implementedInterface)
        {
            Id = id;
            ImplementedInterface = implementedInterface;
        }

        public Guid Id { get; }

        public string ImplementedInterface { get; }

        public override bool Equals(object obj)
        {
            var other = obj as ObjectReference;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    internal class ObjectReferenceEqualityComparer : IEqualityComparer<ObjectReference>
    {
        public bool Equals(ObjectReference x, ObjectReference y)
        {
            return object.Equals(x, y);
        }

        public int GetHashCode(ObjectReference obj)
        {
            return obj.GetHashCode();
        }
    }
}
