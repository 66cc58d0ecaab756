using System;
using System.Runtime.Serialization;

namespace Cynorix.ClrExtension.Common.Exceptions
{
    /// <summary>
    /// Thrown when a call through the generic invocation cannot be carried out.
    /// </summary>
    [Serializable]
    internal class RemoteCallException : Exception
    {
        public RemoteCallException(string message)
            : base(message)
        {
        }

        public RemoteCallException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected RemoteCallException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
