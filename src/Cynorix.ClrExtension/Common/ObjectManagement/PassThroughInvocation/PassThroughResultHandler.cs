/*
 * Registers each proxy listed in a PassThroughResult with the ManagedObjectTable under its
 * ObjectReference, through AddLocalObject.
 */
using System.Collections.Generic;
using Cynorix.ClrExtension.Common.Messages.PassThroughInvocation;

namespace Cynorix.ClrExtension.Common.ObjectManagement.PassThroughInvocation
{
    internal class PassThroughResultHandler
    {
        private readonly ManagedObjectTable _mot;

        public PassThroughResultHandler(ManagedObjectTable mot)
        {
            _mot = mot;
        }

        public void Handle(PassThroughResult passThroughResult)
        {
            RegisterIntermediateProxies(passThroughResult.IntermediateProxies);
        }

        private void RegisterIntermediateProxies(IEnumerable<IntermediateProxyInfo> intermediateProxies)
        {
            // A null list registers nothing.
            if (intermediateProxies != null)
            {
                foreach (var intermediateProxy in intermediateProxies)
                {
                    RegisterIntermediateProxy(intermediateProxy);
                }
            }
        }

        private void RegisterIntermediateProxy(IntermediateProxyInfo intermediateProxy)
        {
            // Entries without a proxy are skipped. The table receives the proxy first and the
            // reference second.
            if (intermediateProxy.RemoteProxy != null)
                _mot.AddLocalObject(intermediateProxy.RemoteProxy, intermediateProxy.ObjectReference);
        }
    }
}
