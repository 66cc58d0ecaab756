using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Frame.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// This proxy can be called to interact with a remote ProgressUi object,
    /// any calls will invoke an appropriate request to the object.
    /// </summary>
    class ProgressUiRemoteProxy : RemoteProxyBase, IProgressUi, IDisposable
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="objectReference"> contains the used remoting domain, and remote object id.</param>
        /// <param name="managedObjectTable"> used to registerd Remote Proxies.</param>
        /// <param name="remoteInvocation"> used to interact with the remote objects.</param>
        public ProgressUiRemoteProxy(ObjectReference objectReference, /* must be not null */
                                     IManagedObjectTable managedObjectTable, /* must be not null */
                                     IGenericInvocation remoteInvocation) /* must be not null */
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        void IProgressUi.UpdateProgress(Cynorix.ProgressInfo progressInfo)
        {
            // The call is synchronous, so the caller waits for the other side. An exception
            // reported there is rethrown here.
            InvokeSynchroneousMethodVoid(nameof(IProgressUi.UpdateProgress), progressInfo);
        }

        /// <summary>
        /// Dispose is implemented explicitly, so it is reachable only through IDisposable, for
        /// example in a using block. It forwards to the remote object.
        /// </summary>
        void IDisposable.Dispose()
        {
            DisposeRemoteProxy();
        }
    }
}
