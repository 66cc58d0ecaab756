/*
 * Serializable request and response pairs for the three generic invocations: invoking a method,
 * releasing references and disposing a target. Each request names its target by ObjectReference,
 * and only the method response carries a payload; the release and dispose responses just
 * acknowledge.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynorix.ClrExtension.Common.Messages
{
    [Serializable]
    internal class InvokeMethodRequest : TransporterRequest
    {
        public InvokeMethodRequest(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
        {
            Target = target;
            Method = method;
            // The carriers are copied into a list so that the request holds a serializable
            // snapshot; a null sequence stays null.
            ParameterCarriers = parameterCarriers?.ToList();
        }

        public ObjectReference Target { get; }

        public MethodReference Method { get; }

        public List<ParameterCarrier> ParameterCarriers { get; }
    }

    [Serializable]
    internal class InvokeMethodResponse : TransporterResponse
    {
        public InvokeResult InvokeResult { get; set; }
    }

    [Serializable]
    internal class ReleaseRequest : TransporterRequest
    {
        public ObjectReference Target { get; set; }

        /// <summary>
        /// How many references to the target this one request gives up.
        /// </summary>
        public int ReferenceCount { get; set; }
    }

    [Serializable]
    internal class ReleaseResponse : TransporterResponse
    {
    }

    [Serializable]
    internal class DisposeRequest : TransporterRequest
    {
        public ObjectReference Target { get; set; }
    }

    [Serializable]
    internal class DisposeResponse : TransporterResponse
    {
    }
}
