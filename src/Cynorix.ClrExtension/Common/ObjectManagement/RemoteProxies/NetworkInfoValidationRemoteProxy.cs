using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using System.Runtime.Remoting;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// This proxy can be called to interact with a remote NetworkInfoValidation object,
    /// any calls will invoke an appropriate request to the object.
    /// </summary>
    class NetworkInfoValidationRemoteProxy : RemoteProxyBase, INetworkInfoValidation
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="objectReference"> contains the used remoting domain, and remote object id.</param>
        /// <param name="managedObjectTable"> used to registerd Remote Proxies.</param>
        /// <param name="remoteInvocation"> used to interact with the remote objects.</param>
        public NetworkInfoValidationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable /* must be not null */,
                                                IGenericInvocation remoteInvocation /* must be not null */)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// progress is typed ProgressCallback, so the more specific overload is chosen over the
        /// generic two-argument one. The callback goes through AddProgress, not as an ordinary
        /// argument.
        /// </summary>
        System.IAsyncResult INetworkInfoValidation.BeginValidateNetworkInfo(Cynorix.Dtm.Network.NetworkDataInfo networkInfo, Cynorix.ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod(nameof(INetworkInfoValidation.BeginValidateNetworkInfo), networkInfo, progress, callback, asyncState);
        }

        void INetworkInfoValidation.CancelValidateNetworkInfo(System.IAsyncResult asyncResult)
        {
            // Cancel and End take only the IAsyncResult returned by BeginValidateNetworkInfo. Any
            // other implementation fails the cast in AssembleForAsyncResult.
            InvokeCancelAsyncMethod(nameof(INetworkInfoValidation.CancelValidateNetworkInfo), asyncResult);
        }

        bool INetworkInfoValidation.EndValidateNetworkInfo(System.IAsyncResult asyncResult)
        {
            // A null carrier in the reply comes back as false, because ProcessReturnValue yields
            // default(bool).
            return InvokeEndAsyncMethod<bool>(nameof(INetworkInfoValidation.EndValidateNetworkInfo), asyncResult);
        }
    }
}
