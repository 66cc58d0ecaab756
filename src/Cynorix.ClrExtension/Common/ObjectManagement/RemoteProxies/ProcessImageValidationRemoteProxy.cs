using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using System.Runtime.Remoting;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// This proxy can be called to interact with a remote ProcessImageValidation object,
    /// any calls will invoke an appropriate request to the object.
    /// </summary>
    internal class ProcessImageValidationRemoteProxy : RemoteProxyBase, IProcessImageValidation
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="objectReference"> contains the used remoting domain, and remote object id.</param>
        /// <param name="managedObjectTable"> used to registerd Remote Proxies.</param>
        /// <param name="remoteInvocation"> used to interact with the remote objects.</param>
        public ProcessImageValidationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable /* must be not null */,
                                                 IGenericInvocation remoteInvocation /* must be not null */)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        System.IAsyncResult IProcessImageValidation.BeginValidateProcessImage(Cynorix.Dtm.ProcessImage.ProcessImageInfo processImageInfo, Cynorix.ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            // The progress overload wins over the generic two-argument one because
            // ProgressCallback is more specific than a type parameter.
            return InvokeBeginAsyncMethod(nameof(IProcessImageValidation.BeginValidateProcessImage), processImageInfo, progress, callback, asyncState);
        }

        void IProcessImageValidation.CancelValidateProcessImage(System.IAsyncResult asyncResult)
        {
            // Cancel and End require the IAsyncResult returned by BeginValidateProcessImage,
            // because it is cast to AsyncResultRemoteProxy.
            InvokeCancelAsyncMethod(nameof(IProcessImageValidation.CancelValidateProcessImage), asyncResult);
        }

        bool IProcessImageValidation.EndValidateProcessImage(System.IAsyncResult asyncResult)
        {
            // A null carrier in the reply comes back as false.
            return InvokeEndAsyncMethod<bool>(nameof(IProcessImageValidation.EndValidateProcessImage), asyncResult);
        }
    }
}
