/*
 * Request/response messaging over a transport channel. StartListening attaches the channel once
 * and moves the state from New to Initialized; only then are messages sent or accepted.
 * ExecuteSynchroneousRequest stamps a request with a new id, registers a pooled event for it,
 * sends, and blocks until OnResponseReceived stores the matching response and signals. Incoming
 * requests are queued to a thread group, answered by HandleRequest and sent back with the
 * request's id; an exception becomes an InternalErrorResponse that the requester rethrows. Dispose
 * wakes every waiter first, and their state recheck then throws.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    using OEMFDTContainer.Runtime.Utilities;

    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters;

    internal abstract class TransporterBase : IDisposable
    {
        private readonly Dictionary<long, TransporterResponse> _responses;

        private readonly object _syncRoot;

        private readonly Dictionary<long, ManualResetEvent> _messageEvents;

        /// <summary>
        /// Static, so the id counter is shared by all instances.
        /// </summary>
        private static long _lastMessageId;

        private TransporterState _state;

        private Pool<ManualResetEvent> _eventPool;

        private ITransportChannel _channel;

        private ThreadGroup _threadGroup;

        protected TransporterBase()
        {
            _responses = new Dictionary<long, TransporterResponse>();
            _syncRoot = new object();
            _state = TransporterState.New;
            _messageEvents = new Dictionary<long, ManualResetEvent>();
            _eventPool = new Pool<ManualResetEvent>(() => new ManualResetEvent(false));
            _threadGroup = new ThreadGroup(typeof(TransporterBase).Name, 16);
        }

        /// <summary>
        /// The state becomes Disposing before the events are set so woken waiters fail their
        /// recheck; Dispose(true) then runs outside the lock.
        /// </summary>
        public void Dispose()
        {
            lock (_syncRoot)
            {
                _state = TransporterState.Disposing;
                foreach (var messageEvent in _messageEvents.Values)
                {
                    messageEvent.Set();
                }
            }

            Dispose(true);

            lock (_syncRoot)
            {
                _state = TransporterState.Disposed;
            }
        }

        protected static ITransportChannelProvider GetChannelProvider()
        {
            return new NamedPipeChannelProvider();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_threadGroup != null)
                {
                    _threadGroup.Dispose();
                    _threadGroup = null;
                }

                if (_eventPool != null)
                {
                    _eventPool.Dispose();
                    _eventPool = null;
                }
            }
        }

        protected abstract TransporterResponse HandleRequest(TransporterRequest request);

        /// <summary>
        /// A second call throws because the state is no longer New; the channel starts outside the
        /// lock.
        /// </summary>
        protected void StartListening(ITransportChannel channel)
        {
            lock (_syncRoot)
            {
                if (_state != TransporterState.New)
                {
                    throw new InvalidOperationException($"{nameof(StartListening)} while the state is {_state}");
                }

                _channel = channel;
                _state = TransporterState.Initialized;
            }

            _channel.StartListening(OnRequestReceived, OnResponseReceived);
        }

        protected TResponse ExecuteSynchroneousRequest<TRequest, TResponse>(TRequest request)
            where TRequest : TransporterRequest
            where TResponse : TransporterResponse
        {
            ManualResetEvent responseEvent;
            lock (_syncRoot)
            {
                ValidateInitializedState("ExecuteSynchroneousRequest " + request.GetType().Name, true);

                // The id and event are registered before sending so that a response arriving at
                // once finds its event.
                request.MessageId = ++_lastMessageId;

                responseEvent = _eventPool.GetInstance();
                // A pooled event comes back signalled from its last use, so it is reset before
                // waiting on it.
                responseEvent.Reset();
                _messageEvents.Add(request.MessageId, responseEvent);
            }

            TransporterResponse response;
            try
            {
                SendMessage(request, true);

                // Waits with no timeout; woken either by the matching response or by Dispose.
                responseEvent.WaitOne();

                lock (_syncRoot)
                {
                    // After waking, throws if the wake came from Dispose rather than a response.
                    ValidateInitializedState("ExecuteSynchroneousRequest " + request.GetType().Name, true);
                    response = _responses[request.MessageId];
                }
            }
            finally
            {
                // Cleanup runs whether sending or waiting failed; the pool may already be null
                // after Dispose.
                lock (_syncRoot)
                {
                    _responses.Remove(request.MessageId);
                    _messageEvents.Remove(request.MessageId);
                    _eventPool?.ReleaseInstance(responseEvent);
                }
            }

            var internalError = response as InternalErrorResponse;
            if (internalError != null)
            {
                // The remote handler's exception is rebuilt and thrown to the caller.
                throw internalError.ExceptionInfo.ToException();
            }

            // The cast throws if the response is not of the expected TResponse type.
            return (TResponse)response;
        }

        /// <summary>
        /// Runs on the channel's receive path and hands the work to the thread group so
        /// HandleRequest runs elsewhere.
        /// </summary>
        private void OnRequestReceived(TransporterRequest request)
        {
            lock (_syncRoot)
            {
                if (!ValidateInitializedState("OnRequestReceived " + request.GetType().Name, true))
                {
                    return;
                }

                _threadGroup.QueueUserWorkItem(OnRequestReceivedWorkItem, request);
            }
        }

        private void OnRequestReceivedWorkItem(object state)
        {
            var request = (TransporterRequest)state;

            // The state may have changed between queueing and running; the request is then dropped
            // without a reply.
            if (!ValidateInitializedState("Received " + request.GetType().Name, false))
            {
                return;
            }

            TransporterResponse response;
            try
            {
                response = HandleRequest(request);
            }
            catch (Exception ex)
            {
                response = new InternalErrorResponse(ex);
            }

            // The reply carries the request's id so the waiting requester can match it.
            response.MessageId = request.MessageId;
            SendMessage(response, false);
        }

        private void SendMessage(TransporterMessage message, bool throwExceptionOnError)
        {
            if (ValidateInitializedState("Expect to send " + message.GetType().Name, throwExceptionOnError))
            {
                _channel.SendMessage(message);
            }
        }

        /// <summary>
        /// Monitor locks are reentrant, so callers already holding _syncRoot can call this.
        /// </summary>
        private bool ValidateInitializedState(string operation, bool throwExceptionOnError)
        {
            bool isInitializedState;
            lock (_syncRoot)
            {
                isInitializedState = _state == TransporterState.Initialized;
                if (!isInitializedState)
                {
                    var exceptionMessage = $"{operation} while {GetType().Name} is in state {_state}";
                    if (throwExceptionOnError)
                    {
                        throw new InvalidOperationException(exceptionMessage);
                    }
                }
            }

            return isInitializedState;
        }

        /// <summary>
        /// A pending request with this id must be registered; the response is stored before the
        /// event is set so the waiter finds it.
        /// </summary>
        private void OnResponseReceived(TransporterResponse response)
        {
            lock (_syncRoot)
            {
                if (!ValidateInitializedState("OnResponseReceived " + response.GetType().Name, false))
                {
                    return;
                }
                _responses.Add(response.MessageId, response);
                _messageEvents[response.MessageId].Set();
            }
        }

        private enum TransporterState
        {
            New,

            Initialized,

            Disposing,

            Disposed
        }
    }
}
