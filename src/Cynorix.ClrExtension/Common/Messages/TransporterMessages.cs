/*
 * Base types for the transport messages, each tagged with a MessageId, and an envelope that wraps
 * any message as one serializable object. InternalErrorResponse reports a failure as an
 * ExceptionInfo rather than as a live exception object.
 */
using System;

namespace Cynorix.ClrExtension.Common.Messages
{
    [Serializable]
    internal abstract class TransporterMessage
    {
        public long MessageId { get; set; }
    }

    [Serializable]
    internal abstract class TransporterRequest : TransporterMessage
    {
    }

    [Serializable]
    internal abstract class TransporterResponse : TransporterMessage
    {
    }

    [Serializable]
    internal class InternalErrorResponse : TransporterResponse
    {
        public InternalErrorResponse(Exception exception)
        {
            ExceptionInfo = ExceptionInfo.Create(exception);
        }

        public ExceptionInfo ExceptionInfo { get; }
    }

    [Serializable]
    internal sealed class TransporterEnvelope
    {
        private readonly TransporterMessage _message;

        private TransporterEnvelope(TransporterMessage message)
        {
            _message = message;
        }

        /// <summary>
        /// Package and Unpackage form a round trip: Unpackage returns the same message instance
        /// that Package wrapped.
        /// </summary>
        public static TransporterEnvelope Package(TransporterMessage message)
        {
            return new TransporterEnvelope(message);
        }

        public TransporterMessage Unpackage()
        {
            return _message;
        }
    }
}
