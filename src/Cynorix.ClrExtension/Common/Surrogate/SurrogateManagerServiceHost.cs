/*
 * Hosts a surrogate-manager service in both directions. Incoming transporter requests are matched
 * by concrete type, handed to the corresponding LocalService method, and answered with the
 * matching response. Outgoing IGenericInvocation calls for invoke, release and dispose are sent as
 * requests through ExecuteSynchroneousRequest. The UI culture is captured at construction and
 * reapplied at the start of each request. Dtm and Dtm UI loads switch the thread to the request's
 * own culture, and a ChangeCultureRequest replaces the stored culture for later requests. A
 * request of any other type throws NotImplementedException.
 */
using System;
using System.Globalization;
using System.Threading;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Transporters;

namespace Cynorix.ClrExtension.Common.Surrogate
{
    internal class SurrogateManagerServiceHost :
        TransporterServer<ISurrogateManager>, IGenericInvocation
    {
        /// <summary>
        /// The culture applied to the handling thread before each request. It starts as the
        /// constructing thread's UI culture and changes only on a ChangeCultureRequest.
        /// </summary>
        private CultureInfo _currentUiCulture;
        public SurrogateManagerServiceHost(ISurrogateManager localService) :
            base (localService)
        {
            _currentUiCulture = Thread.CurrentThread.CurrentUICulture;
        }

        #region IGenericInvocation implementation
        void IGenericInvocation.InvokeDispose(ObjectReference target)
        {
            var request = new DisposeRequest
            {
                Target = target
            };
            ExecuteSynchroneousRequest<DisposeRequest, DisposeResponse>(request);
        }

        void IGenericInvocation.Release(ObjectReference target, int referenceCount)
        {
            var request = new ReleaseRequest
            {
                Target = target,
                ReferenceCount = referenceCount
            };
            ExecuteSynchroneousRequest<ReleaseRequest, ReleaseResponse>(request);
        }

        InvokeResult IGenericInvocation.InvokeMethod(
            ObjectReference target, MethodReference method,
            System.Collections.Generic.IEnumerable<ParameterCarrier> parameterCarriers)
        {
            var request = new InvokeMethodRequest(target, method, parameterCarriers);
            var response = ExecuteSynchroneousRequest<InvokeMethodRequest,
                InvokeMethodResponse>(request);
            // Only the InvokeResult is handed back to the caller.
            return response.InvokeResult;
        }
        #endregion

        protected override TransporterResponse HandleRequest(TransporterRequest request)
        {
            // Applying the stored culture first means a culture set by an earlier load request on
            // this thread does not carry over.
            Thread.CurrentThread.CurrentUICulture = _currentUiCulture;

            var loadDtmRequest = request as LoadDtmRequest;
            if (loadDtmRequest != null)
            {
                // The request's culture applies to this thread only and is not stored, so the next
                // request reverts to _currentUiCulture. An unknown culture name makes the
                // CultureInfo constructor throw.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(loadDtmRequest.UiCulture);

                // The root path is read from the request's LoadingInfo after the load call
                // returns.
                var dtmReference = LocalService.LoadDtm(loadDtmRequest.LoadingInfo);
                return new LoadDtmResponse
                {
                    DtmReference = dtmReference,
                    ResolvedDtmRootPath = loadDtmRequest.LoadingInfo.DtmRootPath
                };
            }

            var loadDtmInfoBuilderRequest = request as LoadDtmInfoBuilderRequest;
            if (loadDtmInfoBuilderRequest != null)
            {
                // Unlike the Dtm and UI loads, this load keeps the stored culture.
                var dtmInfoReference = LocalService.LoadDtmInfoBuilder(loadDtmInfoBuilderRequest.LoadingInfo);
                return new LoadDtmInfoBuilderResponse
                {
                    DtmInfoReference = dtmInfoReference,
                    ResolvedDtmRootPath = loadDtmInfoBuilderRequest.LoadingInfo.DtmRootPath
                };
            }

            var loadStaticFunctionRequest = request as LoadStaticFunctionRequest;
            if (loadStaticFunctionRequest != null)
            {
                var staticFunctionReference = LocalService.LoadStaticFunction(loadStaticFunctionRequest.LoadingInfo);
                return new LoadStaticFunctionResponse
                {
                    StaticFunctionReference = staticFunctionReference,
                    ResolvedDtmRootPath = loadStaticFunctionRequest.LoadingInfo.DtmRootPath
                };
            }

            var loadDtmUiRequest = request as LoadDtmUiRequest;
            if (loadDtmUiRequest != null)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(loadDtmUiRequest.UiCulture);

                var dtmUiReference = LocalService.LoadDtmUi(loadDtmUiRequest.LoadingInfo);
                return new LoadDtmUiResponse
                {
                    DtmUiReference = dtmUiReference,
                    ResolvedDtmRootPath = loadDtmUiRequest.LoadingInfo.DtmRootPath
                };
	        }

            var initializeRequest = request as InitializeRequest;
            if (initializeRequest != null)
            {
                LocalService.Initialize(initializeRequest.SurrogateConfiguration);
                return new InitializeResponse();
	        }

            var invokeMethodRequest = request as InvokeMethodRequest;
            if (invokeMethodRequest != null)
            {
                var invokeResult = LocalService.InvokeMethod(invokeMethodRequest.Target,
                    invokeMethodRequest.Method, invokeMethodRequest.ParameterCarriers);
                return new InvokeMethodResponse
                {
                    InvokeResult = invokeResult
                };
	        }

            var createClientWindowRequest = request as CreateClientWindowRequest;
            if (createClientWindowRequest != null)
            {
                var windowHandle = LocalService.CreateClientWindow(createClientWindowRequest.DtmUiFunction);
                return new CreateClientWindowResponse
                {
                    WindowHandle = windowHandle.ToInt64()
                };
            }

            var closeClientWindowRequest = request as CloseClientWindowRequest;
            if (closeClientWindowRequest != null)
            {
                LocalService.CloseClientWindow(closeClientWindowRequest.DtmUiFunction);
                return new CloseClientWindowResponse();
            }

            var releaseRequest = request as ReleaseRequest;
            if (releaseRequest != null)
            {
                // The count is passed on unchanged, so a single request can release several
                // references at once.
                LocalService.Release(releaseRequest.Target, releaseRequest.ReferenceCount);
                return new ReleaseResponse();
            }

            var disposeRequest = request as DisposeRequest;
            if (disposeRequest != null)
            {
                LocalService.InvokeDispose(disposeRequest.Target);
                return new DisposeResponse();
            }

            var changeCultureRequest = request as ChangeCultureRequest;
            if (changeCultureRequest != null)
            {
                // Only the stored field and LocalService change here, so the current thread's
                // culture is updated at the start of the next request.
                _currentUiCulture = new CultureInfo(changeCultureRequest.CultureName);
                LocalService.ChangeCulture(_currentUiCulture);
                return new ChangeCultureResponse();
            }

            // Reached by any request type not matched above.
            throw new NotImplementedException();
        }
    }
}
