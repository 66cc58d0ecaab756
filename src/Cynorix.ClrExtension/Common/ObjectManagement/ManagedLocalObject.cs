/*
 * Holds an in-process object as an entry of the managed-object table and mirrors its events to the
 * remote side. ConnectEvents, given a channel once, walks the interface named in the reference and
 * all of its inherited interfaces. For each event it emits a dynamic method that boxes the
 * handler's arguments into an object[] and calls EventHandler with the event name, then subscribes
 * that method to LocalObject. EventHandler wraps each argument in a ParameterCarrier and sends a
 * MethodType.Event invocation for this entry's Reference. Release unsubscribes, disposes and drops
 * the object, while DisposeInnerObject first passes disposal through for remote proxies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Frame.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
    internal class ManagedLocalObject : ManagedObject
    {
        private readonly Type _interfaceType;
        /// <summary>
        /// Records each subscribed event with its delegate. DisconnectEvents can then remove
        /// exactly those delegates, and ConnectEvents skips an event that it reaches twice through
        /// inherited interfaces.
        /// </summary>
        private readonly Dictionary<EventInfo, Delegate> _eventHandlers;
        private IGenericInvocation _remoteInvocation;
        /// <summary>
        /// Ensures that the disposal step runs at most once across Release and DisposeInnerObject.
        /// </summary>
        private bool _disposed;

        public ManagedLocalObject(object localObject, Type interfaceType, string tableId)
            : this(localObject, new ObjectReference(interfaceType), tableId)
        {
        }

        public ManagedLocalObject(object localObject, ObjectReference reference, string tableId)
            : base(reference, tableId)
        {
            _eventHandlers = new Dictionary<EventInfo, Delegate>();
            LocalObject = localObject;
            // Events are read from this interface type, not from the object's concrete class, so
            // events that exist only on the class are not mirrored.
            _interfaceType = TypeParser.GetType(reference.ImplementedInterface);
            _disposed = false;
            TraceOperation("Add", localObject != null ? localObject.GetType() : null);
        }

        public object LocalObject { get; private set; }

        public void ConnectEvents(IGenericInvocation remoteInvocation)
        {
            // Only the first channel is kept. Later calls do nothing, which also prevents handlers
            // from being subscribed twice.
            if (_remoteInvocation == null)
            {
                _remoteInvocation = remoteInvocation;
                ConnectEvents(_interfaceType);
            }
        }

        public override object GetObject()
        {
            return LocalObject;
        }

        public override string ToString()
        {
            if (LocalObject != null)
            {
                return string.Format(CultureInfo.InvariantCulture, "Local Object of type {0}",
                    LocalObject.GetType().FullName);
            }

            return string.Format(CultureInfo.InvariantCulture, "Local Object (null)");
        }

        public override bool Release(out WeakReference target)
        {
            // For objects that are Dtm.IDtm, Dtm.Ui.IDtmUiFunction or Dtm.IDtmInfoBuilder, the
            // caller gets true and a WeakReference to the object. All other objects give false and
            // null. The object is disposed in both cases.
            bool keepTarget = LocalObject is Dtm.IDtm ||
                LocalObject is Dtm.Ui.IDtmUiFunction ||
                LocalObject is Dtm.IDtmInfoBuilder;
            target = (keepTarget) ? new WeakReference(LocalObject) : null;

            // Handlers are removed before LocalObject is cleared, because RemoveEventHandler needs
            // the live object.
            DisconnectEvents();
            DisposeLocalObject();
            LocalObject = null;
            return keepTarget;
        }

        public void DisposeInnerObject()
        {
            // If the proxy's table does not implement IPassThroughInvoker, this throws, and the
            // local disposal step is not reached.
            PassThroughDispose();
            DisposeLocalObject();
        }

        private void ConnectEvents(Type interfaceType)
        {
            // GetEvents on an interface returns only the events declared on that interface, hence
            // the recursion over GetInterfaces at the end.
            foreach (EventInfo eventInfo in interfaceType.GetEvents())
            {
                if (_eventHandlers.ContainsKey(eventInfo))
                {
                    continue;
                }
                var handlerType = eventInfo.EventHandlerType;
                var handlerInvoke = handlerType.GetMethod("Invoke");
                var handlerParameters = new List<Type>();
                // An extra leading parameter of this class's type receives the instance bound by
                // CreateDelegate, so event argument i becomes IL argument i+1. For example,
                // Invoke(object, EventArgs) gives the parameters [ManagedLocalObject, object,
                // EventArgs].
                handlerParameters.Add(GetType());
                foreach (var parameterInfo in handlerInvoke.GetParameters())
                {
                    handlerParameters.Add(parameterInfo.ParameterType);
                }
                // Making this class the owner lets the emitted IL call the private EventHandler
                // method.
                DynamicMethod method = new DynamicMethod(string.Empty,
                    handlerInvoke.ReturnType, handlerParameters.ToArray(), GetType());
                // Dropping the instance slot leaves only the event's own parameters, which size
                // the array and decide the boxing.
                handlerParameters.RemoveAt(0);
                var ilGenerator = method.GetILGenerator();
                // Local 0 holds the event name and local 1 holds the argument array.
                ilGenerator.DeclareLocal(typeof(string));
                ilGenerator.DeclareLocal(typeof(object[]));
                ilGenerator.DeclareLocal(typeof(object));

                if (handlerParameters.Count > 0)
                {
                    ilGenerator.Emit(OpCodes.Ldc_I4, handlerParameters.Count);
                    ilGenerator.Emit(OpCodes.Newarr, typeof(object));
                    ilGenerator.Emit(OpCodes.Stloc_1);
                }
                else
                {
                    // A parameterless event passes a null array, which EventHandler turns into a
                    // null carrier list.
                    ilGenerator.Emit(OpCodes.Ldnull);
                    ilGenerator.Emit(OpCodes.Stloc_1);
                }

                // eventName = "<eventInfo.Name>";
                ilGenerator.Emit(OpCodes.Ldstr, eventInfo.Name);
                ilGenerator.Emit(OpCodes.Stloc_0);

                for (int i = 0; i < handlerParameters.Count; i++)
                {
                    ilGenerator.Emit(OpCodes.Ldloc_1);
                    ilGenerator.Emit(OpCodes.Ldc_I4, i);
                    ilGenerator.Emit(OpCodes.Ldarg, (short)(i + 1));
                    // Value-type arguments must be boxed before Stelem_Ref stores them in the
                    // object[], while reference types are stored as they are.
                    if (handlerParameters[i].IsValueType)
                    {
                        ilGenerator.Emit(OpCodes.Box, handlerParameters[i]);
                    }
                    ilGenerator.Emit(OpCodes.Stelem_Ref);
                }

                // EventHandler("<eventInfo.Name>", t);
                ilGenerator.Emit(OpCodes.Ldarg_0);
                ilGenerator.Emit(OpCodes.Ldloc_0);
                ilGenerator.Emit(OpCodes.Ldloc_1);
                Action<string, object[]> eventHandlerAction = EventHandler;
                var methodInfo = eventHandlerAction.Method;
                ilGenerator.Emit(OpCodes.Call, methodInfo);
                ilGenerator.Emit(OpCodes.Ret);

                // Binds this instance to the leading parameter, so the resulting delegate has
                // exactly the event's signature.
                Delegate theDelegate = method.CreateDelegate(handlerType, this);
                eventInfo.AddEventHandler(LocalObject, theDelegate);
                _eventHandlers.Add(eventInfo, theDelegate);
            }

            foreach (var childInterfaceType in interfaceType.GetInterfaces())
            {
                ConnectEvents(childInterfaceType);
            }
        }

        private void DisconnectEvents()
        {
            if (_eventHandlers.Count == 0)
            {
                return;
            }
            foreach (var pair in _eventHandlers)
            {
                // Each recorded delegate is removed from LocalObject before the map is cleared.
                pair.Key.RemoveEventHandler(LocalObject, pair.Value);
            }
            _eventHandlers.Clear();
        }

        private void PassThroughDispose()
        {
            // This applies only when the local object is itself a remote proxy. Disposal is then
            // forwarded through the proxy's table using the proxy's own ObjectReference.
            var remoteProxyBase = LocalObject as RemoteProxies.RemoteProxyBase;
            if (remoteProxyBase != null)
            {
                var passthroughInvoker = remoteProxyBase.
                    ManagedObjectTable as IPassThroughInvoker;
                if (passthroughInvoker == null)
                {
                    throw new NotSupportedException(
                        "RemoteInvocation does not implement IPassThroughInvoker");
                }
                passthroughInvoker.PassThroughDispose(remoteProxyBase.ObjectReference);
            }
        }

        private void DisposeLocalObject()
        {
            if (_disposed)
            {
                return;
            }
            var disposable = LocalObject as IDisposable;
            if (disposable != null)
            {
                // Disposable objects are disposed unless they are Windows Forms controls, although
                // a control that also implements IProgressUi is still disposed. _disposed is set
                // even when disposal is skipped, so later calls do nothing.
                if (LocalObject as System.Windows.Forms.Control == null ||
                    LocalObject as IProgressUi != null)
                {
                    disposable.Dispose();
                }
            }
            _disposed = true;
        }

        private void EventHandler(string eventName, object[] args)
        {
            var method = new MethodReference(MethodType.Event, eventName);
            ParameterCarrier[] parameterCarriers = null;
            if (args != null)
            {
                // Arguments keep their order, and each one becomes one carrier.
                parameterCarriers = args.Select(_ => ParameterCarrier.Create(_)).ToArray();
            }
            _remoteInvocation.InvokeMethod(Reference, method, parameterCarriers);
        }
    }
}
