/*
 * Bundles an invocation result with the proxies made while it is passed on; each proxy is paired
 * with the reference of the object it stands for.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynorix.ClrExtension.Common.Messages.PassThroughInvocation
{
    [Serializable]
    internal class PassThroughResult
    {
        public PassThroughResult(InvokeResult result, IEnumerable<IntermediateProxyInfo> intermediateProxies)
        {
            Result = result;
            // The sequence is copied into a list at once, so a null sequence throws here.
            IntermediateProxies = intermediateProxies.ToList();
        }

        public InvokeResult Result { get; }

        public List<IntermediateProxyInfo> IntermediateProxies { get; }
    }

    /// <summary>
    /// A proxy created on the way through this process for an object returned by reference.
    /// </summary>
    [Serializable]
    internal class IntermediateProxyInfo
    {
        public IntermediateProxyInfo(ObjectReference objectReference, object remoteProxy)
        {
            ObjectReference = objectReference;
            RemoteProxy = remoteProxy;
        }

        public ObjectReference ObjectReference { get; }

        public object RemoteProxy { get; }
    }
}
