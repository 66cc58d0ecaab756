/*
 * Presents a remote IStandardActions locally. It forwards property reads and action calls, and
 * relays the remote StandardActionItemSetChanged event to local handlers. Adding a handler calls
 * CheckKeepAlive; removing the last one calls CheckAllowCollection, both inside one lock.
 * RaiseEvent picks the handler delegate by event name, and EventsIsRegisted reports whether any
 * handler remains attached.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class StandardActionsRemoteProxy : RemoteProxyBase, IStandardActions
  {
    /// <summary>
    /// Backing multicast delegate for the event; null when no handler is attached.
    /// </summary>
    private StandardActionItemSetChangedHandler _standardActionItemSetChanged;
    /// <summary>
    /// Guards the handler field together with the keep-alive and collection checks.
    /// </summary>
    private readonly object _eventHandlerLock = new object();

    public StandardActionsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }

    event StandardActionItemSetChangedHandler IStandardActions.StandardActionItemSetChanged
    {
      add
      {
        // Holding the lock across both the change and the check keeps a concurrent add and remove
        // from leaving them out of step.
        lock (_eventHandlerLock)
        {
          _standardActionItemSetChanged += value;
          CheckKeepAlive();
        }
      }
      remove
      {
        lock (_eventHandlerLock)
        {
          _standardActionItemSetChanged -= value;
          // CheckAllowCollection runs only once the last handler is gone. Removing a handler that
          // was never added leaves a non-null delegate untouched.
          if (_standardActionItemSetChanged is null)
          {
            CheckAllowCollection();
          }
        }
      }
    }

    CynorixList<StandardActionItem> IStandardActions.ActionItemSet
    {
      get => InvokePropertyGet<CynorixList<StandardActionItem>>("ActionItemSet");
    }

    void IStandardActions.InvokeStandardAction(StandardActionId action)
    {
      InvokeSynchroneousMethodVoid("InvokeStandardAction", action);
    }

    internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
    {
      MulticastDelegate e;
      switch (eventName)
      {
        case "StandardActionItemSetChanged": e = _standardActionItemSetChanged; break;
        // An event name this proxy does not know yields null instead of an exception.
        default: return null;
      }
      return DoRaiseEvent(e, parameters);
    }

    /// <summary>
    /// True while at least one handler is attached.
    /// </summary>
    protected override bool EventsIsRegisted()
    {
      return _standardActionItemSetChanged != null;
    }
  }
}
