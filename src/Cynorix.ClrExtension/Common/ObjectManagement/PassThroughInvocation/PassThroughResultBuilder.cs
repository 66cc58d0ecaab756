/*
 * Turns an InvokeResult into a PassThroughResult by finding each object reference in the return
 * value and the by-ref parameters. It gets a proxy for each one from the ManagedObjectTable and
 * pairs the two in an IntermediateProxyInfo. The pairs gather in _proxies during one Build call,
 * so Build calls must not overlap.
 */
using System.Collections.Generic;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.Messages.PassThroughInvocation;

namespace Cynorix.ClrExtension.Common.ObjectManagement.PassThroughInvocation
{
    internal class PassThroughResultBuilder
    {
        private readonly List<IntermediateProxyInfo> _proxies;
        private readonly ManagedObjectTable _mot;

        public PassThroughResultBuilder(ManagedObjectTable mot)
        {
            _proxies = new List<IntermediateProxyInfo>();
            _mot = mot;
        }

        /// <summary>
        /// The return value is handled before the by-ref parameters, so its proxy comes first in
        /// the list.
        /// </summary>
        public PassThroughResult Build(InvokeResult invokeResult)
        {
            HandleReturnValue(invokeResult.ReturnValue);
            HandleReferenceParameters(invokeResult.ByRefParameters);
            var result = new PassThroughResult(invokeResult, _proxies);
            // Empties the shared list so the next Build starts with no proxies.
            _proxies.Clear();
            return result;
        }

        private void HandleReferenceParameters(IEnumerable<ParameterCarrier> referenceParameters)
        {
            if (referenceParameters != null)
            {
                foreach (var returnValue in referenceParameters)
                {
                    HandleReturnValue(returnValue);
                }
            }
        }

        private void HandleReturnValue(ParameterCarrier returnValue)
        {
            if (NeedIntermediateProxy(returnValue))
            {
                CreateIntermediateProxy(returnValue);
            }
        }

        private void CreateIntermediateProxy(ParameterCarrier returnValue)
        {
            var objectReference = returnValue.ResolveObjectReference();
            var proxy = _mot.GetOrAddRemoteObject(objectReference);
            AddIntermediateProxy(objectReference, proxy);
        }

        private void AddIntermediateProxy(ObjectReference objectReference, object proxy)
        {
            var info = new IntermediateProxyInfo(objectReference, proxy);
            _proxies.Add(info);
        }

        /// <summary>
        /// Null carriers and carriers that hold no object reference get no proxy.
        /// </summary>
        private static bool NeedIntermediateProxy(ParameterCarrier returnValue) =>
            returnValue != null && returnValue.IsObjectReference;

    }
}
