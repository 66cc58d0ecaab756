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

        public void Hanlde(PassThroughResult passThroughResult)
        {
            RegistIntermediateProixes(passThroughResult.IntermediateProxies);
        }

        private void RegistIntermediateProixes(IEnumerable<IntermediateProxyInfo> referenceParameters)
        {
            if (referenceParameters != null)
            {
                foreach (var returnValue in referenceParameters)
                {
                    RegistIntermediateProixy(returnValue);
                }
            }
        }

        private void RegistIntermediateProixy(IntermediateProxyInfo returnValue)
        {
            if (returnValue.RemoteProxy != null)
                _mot.AddLocalObject(returnValue.RemoteProxy, returnValue.ObjectReference);
        }
    }
}
