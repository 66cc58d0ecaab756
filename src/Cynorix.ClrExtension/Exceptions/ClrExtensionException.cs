/*
 * A serializable exception type, so it can cross the AppDomain boundary or be packed by
 * BinaryFormatter into an ExceptionInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Cynorix.ClrExtension.Exceptions
{
    /// <summary>
    /// Thrown when the surrogate cannot load a DTM object.
    /// </summary>
    [Serializable]
    internal class ClrExtensionException : Exception
    {
        public ClrExtensionException(string message)
            : base(message)
        {
        }

        public ClrExtensionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The serialization constructor, used when the exception is deserialized.
        /// </summary>
        protected ClrExtensionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
