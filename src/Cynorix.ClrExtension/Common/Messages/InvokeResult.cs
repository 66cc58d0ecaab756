/*
 * Carries the outcome of an invocation across the boundary: either a return value with by-ref
 * parameters, or an exception. ExceptionInfo records the exception's type name and message and,
 * when BinaryFormatter can serialize it, its bytes. ToException rebuilds the original exception
 * from those bytes when they deserialize, and otherwise makes a RemoteCallException from the name
 * and message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Cynorix.ClrExtension.Common.Exceptions;

namespace Cynorix.ClrExtension.Common.Messages
{
    [Serializable]
    internal class InvokeResult
    {
        public InvokeResult()
        {
        }

        /// <summary>
        /// A failed call: ReturnValue and ByRefParameters stay null.
        /// </summary>
        public InvokeResult(ExceptionInfo exceptionInfo)
        {
            ExceptionInfo = exceptionInfo;
        }

        public InvokeResult(ParameterCarrier returnValue, List<ParameterCarrier> byRefParameters)
        {
            ReturnValue = returnValue;
            ByRefParameters = byRefParameters;
        }

        public ParameterCarrier ReturnValue { get; }

        public List<ParameterCarrier> ByRefParameters { get; }

        /// <summary>
        /// Gets the exception thrown by the invoked member, or null when the call succeeded.
        /// </summary>
        public ExceptionInfo ExceptionInfo { get; }
    }

    /// <summary>
    /// Carries an exception across the pipe: serialized when it can be, else by its type name and message.
    /// </summary>
    [Serializable]
    internal class ExceptionInfo
    {
        private readonly string _typeName;
        private readonly string _message;
        private readonly byte[] _serializedException;

        /// <summary>
        /// The type name and message are taken before serializing, so ToException still has a
        /// fallback when serialization fails.
        /// </summary>
        private ExceptionInfo(Exception exception)
        {
            _typeName = exception.GetType().FullName;
            _message = exception.Message;
            // A SerializationException leaves _serializedException null; any other exception
            // thrown while serializing propagates out of Create.
            try
            {
                using (var stream = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(stream, exception);
                    _serializedException = stream.ToArray();
                }
            }
            catch (SerializationException)
            {
            }
        }

        public static ExceptionInfo Create(Exception exception)
        {
            return new ExceptionInfo(exception);
        }

        public Exception ToException()
        {
            // With no bytes, or with bytes that no longer deserialize, the code falls through to
            // the RemoteCallException below.
            if (_serializedException != null)
            {
                try
                {
                    using (var stream = new MemoryStream(_serializedException))
                    {
                        return (Exception)new BinaryFormatter().Deserialize(stream);
                    }
                }
                catch (SerializationException)
                {
                }
            }

            // For example, an InvalidOperationException with message "Busy" becomes
            // "System.InvalidOperationException: Busy", which loses its original type and stack
            // trace.
            return new RemoteCallException(_typeName + ": " + _message);
        }
    }
}
