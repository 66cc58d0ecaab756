/*
 * Stands in locally for a remote application specific actions object. Property reads and action
 * invocations become synchronous remote calls by name. The ItemSetChanged event is kept locally
 * instead: handlers attach to a private delegate under a lock, and notifications arriving from the
 * remote side are dispatched to them through RaiseEvent. Subscribing and unsubscribing also run
 * the base class's keep-alive checks.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class ApplicationSpecificActionsRemoteProxy : RemoteProxyBase, IApplicationSpecificActions
    {
        /// <summary>
        /// Null while no handler is attached; EventsIsRegisted reads this.
        /// </summary>
        private ApplicationSpecificActionHandler _applicationSpecificActionItemSetChanged;
        private readonly object _eventHandlerLock = new object();

        public ApplicationSpecificActionsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        event ApplicationSpecificActionHandler IApplicationSpecificActions.ApplicationSpecificActionItemSetChanged
        {
            add // ApplicationSpecificActionItemSetChanged
            {
                // The lock makes the combine and the keep-alive check one step, so a concurrent
                // remove cannot run between them.
                lock (_eventHandlerLock)
                {
                    _applicationSpecificActionItemSetChanged += value;
                    CheckKeepAlive();
                }
            }

            remove // ApplicationSpecificActionItemSetChanged
            {
                lock (_eventHandlerLock)
                {
                    _applicationSpecificActionItemSetChanged -= value;
                    // True after removing the last handler, and also after a remove on an already
                    // empty list.
                    if (_applicationSpecificActionItemSetChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        CynorixList<ApplicationSpecificActionItem> IApplicationSpecificActions.ApplicationSpecificActionItemSet
        {
            get
            {
                // Fetched remotely on every read; nothing is cached.
                return InvokePropertyGet <CynorixList<ApplicationSpecificActionItem>>("ApplicationSpecificActionItemSet");
            }
        }

        void IApplicationSpecificActions.InvokeApplicationSpecificAction(Int32 actionId)
        {
            // The action id is passed through unchanged as the single argument.
            InvokeSynchroneousMethodVoid("InvokeApplicationSpecificAction", actionId);
        }

        /// <summary>
        /// <see cref="RemoteProxyBase.RaiseEvent"/>
        /// </summary>
        /// <param name="eventName"> the event name</param>
        /// <param name="parameters"> the parameter of event</param>
        /// <returns>the result after invocation</returns>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            MulticastDelegate eventDelegate;
            switch (eventName)
            {
                case "ApplicationSpecificActionItemSetChanged":
                    // Read once into a local, so handlers added or removed during dispatch do not
                    // affect this invocation.
                    eventDelegate = _applicationSpecificActionItemSetChanged;
                    break;
                default:
                 // Unknown event names return null without invoking anything.
                 return null;
            }
            return DoRaiseEvent(eventDelegate, parameters);
        }

        protected override bool EventsIsRegisted()
        {
            return _applicationSpecificActionItemSetChanged != null;
        }
    }
}
