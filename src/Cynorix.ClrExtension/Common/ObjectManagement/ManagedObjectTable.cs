/*
 * Keeps a table of objects shared with another side of a remote call channel: local objects that
 * the other side calls into, and proxies for objects that live on the other side. Incoming calls
 * arrive through the IGenericInvocation members, are looked up by ObjectReference and are run by
 * reflection, except that calls on a stored proxy are forwarded one hop further through that
 * proxy's own table. Outgoing values are wrapped into ParameterCarriers, and interface values are
 * registered here so they travel by reference. A foreground collector thread removes remote
 * entries that are no longer alive and tells the other side, and three Guid-keyed dictionaries
 * route the begin, progress, callback, cancel and end steps of asynchronous calls. Two locks split
 * the state: one for the object table and one for the async dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using Cynorix.ClrExtension.Common.Exceptions;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.ObjectManagement.Internals;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
    /// <summary>
    /// Acts both as the local invocation endpoint that the remote side calls and as the
    /// pass-through invoker that other tables use to forward calls through a proxy stored here.
    /// </summary>
    internal class ManagedObjectTable :
        IGenericInvocation,
        IManagedObjectTable,
        IDisposable,
        IPassThroughInvoker
    {
        /// <summary>
        /// Wait, in milliseconds, between two passes of the proxy collector thread.
        /// </summary>
        private const int DefaultProxyCollectionSpan = 1000; //ms

        private readonly int _proxyCollectionSpan;
        private readonly string _id;
        /// <summary>
        /// All registered entries, local and remote, keyed through ObjectReferenceEqualityComparer;
        /// guarded by _managedObjectsLock together with _rootObjects, _keepAliveObjects and
        /// _lastEmptyTime.
        /// </summary>
        private readonly Dictionary<ObjectReference, ManagedObject> _managedObjects;
        /// <summary>
        /// References of entries added as roots; once the last root is removed while other entries
        /// remain, NeedExtraGc becomes true and a forced GC is requested.
        /// </summary>
        private readonly HashSet<ObjectReference> _rootObjects;
        private readonly object _managedObjectsLock;
        private readonly IGenericInvocation _remoteInvocation;
        /// <summary>
        /// Strong references that KeepAlive holds so these objects stay reachable until
        /// AllowCollection drops them.
        /// </summary>
        private readonly List<object> _keepAliveObjects;
        private readonly Thread _collectorThread;
        private readonly AutoResetEvent _stopCollectEvent;
        private readonly GcOrdinator _gcOrdinator;

        // Async-Support
        private readonly Dictionary<Guid, AsyncResultRemoteProxy> _outgoingAsyncCalls;
        /// <summary>
        /// IAsyncResults returned by begin methods run here, keyed by the caller's
        /// AsyncResultReference; read by cancel and removed by end.
        /// </summary>
        private readonly Dictionary<Guid, IAsyncResult> _incomingAsyncCalls;
        /// <summary>
        /// Async calls forwarded through this table, mapped to the invocation that callback and
        /// progress messages must be sent back to.
        /// </summary>
        private readonly Dictionary<Guid, IGenericInvocation> _passThroughAsyncCalls;
        private readonly object _asyncCallsLock = new object();
        /// <summary>
        /// DateTime.MinValue while the table holds entries; set to DateTime.Now when the last entry
        /// is removed.
        /// </summary>
        private DateTime _lastEmptyTime;

        /// <summary>
        /// Starts the collector thread at the end of construction, so collection passes begin at
        /// once and Dispose must be called to stop it; as a foreground thread it keeps the process
        /// alive until then.
        /// </summary>
        public ManagedObjectTable(IGenericInvocation remoteInvocation, int proxyCollectionSpan = DefaultProxyCollectionSpan)
        {
            _proxyCollectionSpan = proxyCollectionSpan;
            // GetShortId keeps only the first group of the new Guid, used to tag entries and
            // traces from this table.
            _id = GetShortId(Guid.NewGuid());

            string log = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "New instance created in {0} CLR{1} with type defined in {2}.",
                AppDomain.CurrentDomain.FriendlyName,
                Environment.Version.Major,
                GetType().Assembly.GetName().Name);
            TraceMot(log);

            _remoteInvocation = remoteInvocation;
            _managedObjects = new Dictionary<ObjectReference, ManagedObject>(new ObjectReferenceEqualityComparer());
            _rootObjects = new HashSet<ObjectReference>();
            _keepAliveObjects = new List<object>();
            _managedObjectsLock = new object();
            // The ordinator receives a delegate rather than a bool, so each time it is read it
            // reflects the table state of that moment.
            _gcOrdinator = new GcOrdinator(() => NeedExtraGc);

            _outgoingAsyncCalls = new Dictionary<Guid, AsyncResultRemoteProxy>();
            _incomingAsyncCalls = new Dictionary<Guid, IAsyncResult>();
            _passThroughAsyncCalls = new Dictionary<Guid, IGenericInvocation>();

            _stopCollectEvent = new AutoResetEvent(false);
            _collectorThread = new Thread(CollectUnreferencedProxies)
            {
                IsBackground = false,
                Priority = ThreadPriority.BelowNormal,
                Name = "Proxy Garbage Collector",
                CurrentUICulture = Thread.CurrentThread.CurrentUICulture
            };
            _collectorThread.Start();
        }

        public event Action<DateTime> TableBecomeEmpty;

        public bool HasObjects => _managedObjects.Count > 0;

        public bool HasRemoteObjects
        {
            get
            {
                // Scans every entry under the lock, so cost grows with the table size.
                lock (_managedObjectsLock)
                    return _managedObjects.Any(pair => pair.Value is ManagedRemoteObject);
            }
        }

        public IGenericInvocation LocalInvocation => this;

        public IGenericInvocation RemoteInvocation => _remoteInvocation;

        /// <summary>
        /// Locked read because the collector thread may write this value during a removal.
        /// </summary>
        public DateTime LastEmptyTime
        {
            get
            {
                lock (_managedObjectsLock)
                    return _lastEmptyTime;
            }
        }

        /// <summary>
        /// Only local objects can be disposed by the remote side; a missing reference and a remote
        /// entry both throw, and a failure inside the disposed object is rethrown wrapped in a
        /// RemoteCallException.
        /// </summary>
        void IGenericInvocation.InvokeDispose(ObjectReference target)
        {
            ManagedObject managedObject;
            lock (_managedObjectsLock)
            {
                if (!_managedObjects.TryGetValue(target, out managedObject))
                    throw new RemoteCallException("InvokeDispose lost target");
            }

            ManagedLocalObject managedLocalObject = managedObject as ManagedLocalObject;
            if (managedLocalObject == null)
                throw new NotSupportedException("Logic of MangedObjectTable changed, need to update.");

            managedObject.TraceOperation(nameof(IGenericInvocation.InvokeDispose));

            try
            {
                managedLocalObject.DisposeInnerObject();
            }
            catch (Exception exception)
            {
                throw new RemoteCallException("Dispose local object failed.", exception);
            }
        }

        /// <summary>
        /// Forwards the release one hop first when the target is itself a proxy, then releases the
        /// local entry, so a chain of tables is released end to end.
        /// </summary>
        void IGenericInvocation.Release(ObjectReference target, int referenceCount)
        {
            TraceManagedObject(_id, target, nameof(IGenericInvocation.Release), null);
            ShortCutInvokeRelease(target, referenceCount);
            ReleaseObject(target, referenceCount);
        }

        /// <summary>
        /// Callback and progress messages are handled before the table lookup because their
        /// reference Id is an async call Guid, not a table key. A missing target is ignored for
        /// events but throws for every other call type. When the target is itself a proxy, the call
        /// goes on unresolved to the next table; events on a proxy are instead raised locally by
        /// InvokeEvent.
        /// </summary>
        InvokeResult IGenericInvocation.InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
        {
            if (method.MethodType == MethodType.AsyncCallback)
                return InvokeAsyncCallback(target);

            if (method.MethodType == MethodType.Progress)
                return InvokeAsyncProgress(target, parameterCarriers);

            ManagedObject targetObject;
            bool targetFound;
            lock (_managedObjectsLock)
                targetFound = _managedObjects.TryGetValue(target, out targetObject);

            if (!targetFound)
            {
                if (method.MethodType == MethodType.Event)
                    return new InvokeResult();

                string errorMessage = BuildMissingTargetMessage(target, method);
                TraceManagedObject(_id, target, errorMessage, null);
                throw new RemoteCallException(errorMessage);
            }

            object[] parameters;

            if (method.MethodType != MethodType.Event && targetObject.GetObject() is RemoteProxyBase remoteProxy)
                return ShortCutInvokeMethod(remoteProxy, method, parameterCarriers);

            // Resolving carriers may add or count up remote entries through GetOrAddRemoteObject,
            // so it must happen after the short-cut check, which passes the carriers on
            // unresolved.
            parameters = parameterCarriers != null ? parameterCarriers.Select(ResolveParameterValue).ToArray() : new object[0];

            return InvokeMethod(method, targetObject, parameters);
        }

        /// <summary>
        /// Produces text such as "Invoke method IFoo.Bar lost target Namespace.IFoo[guid]." and
        /// leaves out the interface prefix when method.Interface is empty.
        /// </summary>
        private static string BuildMissingTargetMessage(ObjectReference target, MethodReference method)
        {
            Type interfaceType = TypeParser.GetType(target.ImplementedInterface);
            string methodName = string.IsNullOrEmpty(method.Interface)
                ? method.Name
                : $"{method.Interface}.{method.Name}";
            return string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "Invoke method {0} lost target {1}[{2}].",
                methodName,
                interfaceType.FullName,
                target.Id);
        }

        /// <summary>
        /// A null carrier becomes a null argument; an object reference becomes the existing or a
        /// new proxy, with callback proxies turned into delegates so they fit delegate-typed
        /// parameters; any other carrier is resolved by value.
        /// </summary>
        private object ResolveParameterValue(ParameterCarrier parameterCarrier)
        {
            if (parameterCarrier == null)
                return null;

            if (parameterCarrier.IsObjectReference)
            {
                object remoteObject = GetOrAddRemoteObject(parameterCarrier.ResolveObjectReference());
                return remoteObject is CallbackProxyBase ? ((CallbackProxyBase)remoteObject).CreateDelegate() : remoteObject;
            }

            return ParameterCarrier.Resolve(parameterCarrier);
        }

        /// <summary>
        /// Dispatches on the method type; AsyncCallback and Progress never reach here, and a type
        /// without a case leaves the result null.
        /// </summary>
        private InvokeResult InvokeMethod(MethodReference method, ManagedObject targetObject, object[] parameters)
        {
            InvokeResult invokeResult = null;

            switch (method.MethodType)
            {
                case MethodType.Synchroneous:
                    invokeResult = InvokeSynchroneousMethod(targetObject, method, parameters);
                    break;

                case MethodType.PropertyGet:
                    invokeResult = InvokePropertyGet(targetObject, method);
                    break;

                case MethodType.PropertySet:
                    // A property setter takes exactly one value, so any other count is rejected
                    // before reflection runs.
                    if (parameters.Length != 1)
                        throw new ArgumentException("For MethodReferences of type PropertySet exactly 1 parameter must be passed in.", "parameterCarriers");
                    invokeResult = InvokePropertySet(targetObject, method, parameters[0]);
                    break;

                case MethodType.Event:
                    invokeResult = InvokeEvent(targetObject, method, parameters);
                    break;

                case MethodType.AsyncBegin:
                    invokeResult = InvokeAsyncBeginMethod(targetObject, method, parameters);
                    break;

                case MethodType.AsyncEnd:
                    invokeResult = InvokeAsyncEndMethod(targetObject, method);
                    break;

                case MethodType.AsyncCancel:
                    invokeResult = InvokeAsyncCancelMethod(targetObject, method);
                    break;

                case MethodType.Delegate:
                    invokeResult = InvokeDelegate(targetObject, parameters);
                    break;
            }

            return invokeResult;
        }

        /// <summary>
        /// A forwarded async call is cancelled by passing the cancel on to the table it went
        /// through. Otherwise the IAsyncResult stays in _incomingAsyncCalls, because the end call
        /// still needs it, and the cancel method gets it as its only argument, or null when the
        /// Guid is unknown.
        /// </summary>
        private InvokeResult InvokeAsyncCancelMethod(ManagedObject targetObject, MethodReference method)
        {
            IGenericInvocation passThroughInvokation = null;

            lock (_asyncCallsLock)
            {
                if (_passThroughAsyncCalls.ContainsKey(method.AsyncResultReference))
                    passThroughInvokation = _passThroughAsyncCalls[method.AsyncResultReference];
            }

            if (passThroughInvokation != null)
                return passThroughInvokation.InvokeMethod(targetObject.Reference, method, null);

            IAsyncResult asyncResult = null;
            lock (_asyncCallsLock)
            {
                if (_incomingAsyncCalls.ContainsKey(method.AsyncResultReference))
                    asyncResult = _incomingAsyncCalls[method.AsyncResultReference];
            }

            return InvokeSynchroneousMethod(
                targetObject,
                method,
                new[] { asyncResult });
        }

        /// <summary>
        /// Progress is first offered to a pass-through route; otherwise the first carrier, if it
        /// resolves to a ProgressInfo, is reported to the waiting outgoing proxy. Unknown Guids and
        /// other payloads are dropped, and the caller always gets an empty result.
        /// </summary>
        private InvokeResult InvokeAsyncProgress(ObjectReference reference, IEnumerable<ParameterCarrier> parameterCarriers)
        {
            IGenericInvocation passThroughInvokation = null;

            lock (_asyncCallsLock)
            {
                if (_passThroughAsyncCalls.ContainsKey(reference.Id))
                    passThroughInvokation = _passThroughAsyncCalls[reference.Id];
            }

            if (passThroughInvokation != null)
                return passThroughInvokation.InvokeMethod(reference, new MethodReference(MethodType.Progress), parameterCarriers);

            AsyncResultRemoteProxy asyncResult;
            lock (_asyncCallsLock)
            {
                asyncResult = _outgoingAsyncCalls.ContainsKey(reference.Id)
                    ? _outgoingAsyncCalls[reference.Id]
                    : null;
            }

            if (asyncResult != null)
            {
                ParameterCarrier parameterCarrier = parameterCarriers.FirstOrDefault();
                if (parameterCarrier != null)
                {
                    ProgressInfo progressInfo = ParameterCarrier.Resolve(parameterCarrier) as ProgressInfo;
                    if (progressInfo != null)
                        asyncResult.ReportProgress(progressInfo);
                }
            }

            return new InvokeResult();
        }

        /// <summary>
        /// Removes the stored IAsyncResult before calling the end method, so a second end call for
        /// the same Guid passes null instead of the earlier result.
        /// </summary>
        private InvokeResult InvokeAsyncEndMethod(ManagedObject targetObject, MethodReference method)
        {
            IAsyncResult asyncResult = null;
            lock (_asyncCallsLock)
            {
                if (_incomingAsyncCalls.ContainsKey(method.AsyncResultReference))
                {
                    asyncResult = _incomingAsyncCalls[method.AsyncResultReference];
                    _incomingAsyncCalls.Remove(method.AsyncResultReference);
                }
            }

            return InvokeSynchroneousMethod(
                targetObject,
                method,
                new[] { asyncResult });
        }

        /// <summary>
        /// The pass-through entry is not removed here; PassThroughInvoke removes it when the
        /// forwarded end call comes back.
        /// </summary>
        private InvokeResult InvokeAsyncCallback(ObjectReference reference)
        {
            IGenericInvocation passThroughInvokation = null;

            lock (_asyncCallsLock)
            {
                if (_passThroughAsyncCalls.ContainsKey(reference.Id))
                    passThroughInvokation = _passThroughAsyncCalls[reference.Id];
            }

            if (passThroughInvokation != null)
                return passThroughInvokation.InvokeMethod(reference, new MethodReference(MethodType.AsyncCallback), null);

            AsyncResultRemoteProxy asyncResult = null;
            lock (_asyncCallsLock)
            {
                var guid = reference.Id;
                if (_outgoingAsyncCalls.ContainsKey(guid))
                {
                    asyncResult = _outgoingAsyncCalls[guid];
                    _outgoingAsyncCalls.Remove(guid);
                }
            }

            // Only a Guid registered through AddAsyncCall and not yet completed is accepted; a
            // repeated callback for the same call fails here because the first one removed the
            // entry.
            if (asyncResult == null)
                throw new ArgumentException("Invalid guid used in remote async callback.");

            asyncResult.SetCompleted(true);

            return new InvokeResult();
        }

        /// <summary>
        /// Registers the object as a root under its static interface type; if the same instance is
        /// already registered for that interface, its reference count goes up instead.
        /// </summary>
        public ObjectReference AddLocalObject<TInterface>(TInterface localObject)
        {
            if (!typeof(TInterface).IsValueType) // ValueType is always not null
            {
                // Nullable<T> is a ValueType, so a nullable type argument can pass the test above. Therefore we need an additional test.
                if (localObject == null) throw new ArgumentNullException(nameof(localObject));
            }

            // Value types skip the null check, and only a reference-type argument or a Nullable<T>
            // can reach the throw above.
            return AddLocalObject(localObject, typeof(TInterface), true).Reference;
        }

        /// <summary>
        /// Uses a reference chosen by the caller rather than creating one. Registering the same
        /// local instance again under that reference counts it up; another object or a remote entry
        /// under the same reference throws. New entries made here are not roots.
        /// </summary>
        public void AddLocalObject(object localObject, ObjectReference objectReference)
        {
            lock (_managedObjectsLock)
            {
                ManagedObject managedObject;
                if (!_managedObjects.TryGetValue(objectReference, out managedObject))
                {
                    ManagedLocalObject newLocalObject = new ManagedLocalObject(localObject, objectReference, _id);
                    AddManagedObject(newLocalObject, false);
                }
                else if (managedObject is ManagedLocalObject && localObject == managedObject.GetObject())
                {
                    managedObject.IncreaseReferenceCount();
                }
                else
                {
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Could not add the specified local object, another managed object was already registered with same reference: {0}", objectReference));
                }
            }
        }

        /// <summary>
        /// Returns default(TInterface) both when the reference is unknown and when the stored
        /// object does not implement TInterface; reference counts are not changed.
        /// </summary>
        public TInterface GetObject<TInterface>(ObjectReference objectReference)
        {
            TInterface result = default(TInterface);

            lock (_managedObjectsLock)
            {
                ManagedObject managedObject;
                if (_managedObjects.TryGetValue(objectReference, out managedObject))
                {
                    object targetObject = managedObject.GetObject();
                    if (targetObject is TInterface)
                        result = (TInterface)targetObject;
                }
            }

            return result;
        }

        /// <summary>
        /// Copies the values under the lock so callers can enumerate the result while other threads
        /// change the table.
        /// </summary>
        public ReadOnlyCollection<ManagedObject> GetAllObjects()
        {
            lock (_managedObjectsLock)
                return new ReadOnlyCollection<ManagedObject>(_managedObjects.Values.ToList());
        }

        /// <summary>
        /// Contains avoids duplicates, so one AllowCollection call undoes any number of KeepAlive
        /// calls for the same object; both use the object's Equals.
        /// </summary>
        public void KeepAlive(object o)
        {
            lock (_managedObjectsLock)
            {
                if (!_keepAliveObjects.Contains(o))
                    _keepAliveObjects.Add(o);
            }
        }

        public void AllowCollection(object o)
        {
            lock (_managedObjectsLock)
            {
                if (_keepAliveObjects.Contains(o))
                    _keepAliveObjects.Remove(o);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if a call with the same Id is already pending.
        /// </summary>
        public void AddAsyncCall(AsyncResultRemoteProxy asyncCall)
        {
            lock (_asyncCallsLock)
                _outgoingAsyncCalls.Add(asyncCall.Id, asyncCall);
        }

        /// <summary>
        /// An existing local entry is returned without counting it up. An existing remote entry is
        /// counted up on each call, and its proxy is rebuilt when the entry no longer yields one.
        /// An unknown reference gets a new proxy, registered as a root only when the factory made a
        /// RootRemoteProxy.
        /// </summary>
        public object GetOrAddRemoteObject(ObjectReference reference)
        {
            object remoteObject;
            lock (_managedObjectsLock)
            {
                ManagedObject managedObject;
                if (_managedObjects.TryGetValue(reference, out managedObject))
                {
                    remoteObject = managedObject.GetObject();
                    // add a reference.
                    // if some day we find a way to verify this proxy is referenced
                    // we could just return it, currently we can not because
                    // the garbage may not be collected yet
                    ManagedRemoteObject remoteRoot = managedObject as ManagedRemoteObject;
                    // Local objects are handed back without a count change, as the existing
                    // comment's reference tracking applies only to remote entries.
                    if (remoteRoot == null)
                        return remoteObject;

                    if (remoteObject == null)
                    {
                        remoteObject = RemoteProxyFactory.CreateRemoteProxy(reference, this, _remoteInvocation);
                        remoteRoot.RestoreRemoteProxy(reference, remoteObject);
                    }

                    managedObject.IncreaseReferenceCount();
                    return remoteObject;
                }

                remoteObject = RemoteProxyFactory.CreateRemoteProxy(reference, this, _remoteInvocation);
                managedObject = new ManagedRemoteObject(reference, remoteObject, _id);
                AddManagedObject(managedObject, remoteObject is RootRemoteProxy);
            }

            return remoteObject;
        }

        /// <summary>
        /// Removes a remote entry even while its proxy is still alive and notifies the other side;
        /// a missing reference or a local entry throws.
        /// </summary>
        public void ForceRemoveRemoteObject(ObjectReference reference)
        {
            ManagedObject managedObject;
            ManagedRemoteObject remoteRoot = null;
            lock (_managedObjectsLock)
            {
                if (_managedObjects.TryGetValue(reference, out managedObject))
                    remoteRoot = managedObject as ManagedRemoteObject;
            }
            if (remoteRoot == null)
            {
                if (managedObject == null)
                    throw new InvalidOperationException("Missing target object.");
                throw new InvalidOperationException("Target object is not a ManagedRemoteObject.");
            }
            RemoveManagedRemoteObject(remoteRoot, true);
        }

        /// <summary>
        /// Local entries count down by referenceCount and stay while the result is above zero, e.g.
        /// count 3 released by 2 leaves 1, then released by 1 removes the entry. Remote entries are
        /// removed on any release regardless of the count.
        /// </summary>
        private void ReleaseObject(ObjectReference reference, int referenceCount)
        {
            ManagedObject managedObject = null;
            lock (_managedObjectsLock)
            {
                if (_managedObjects.TryGetValue(reference, out managedObject))
                {
                    managedObject.TraceOperation(nameof(ReleaseObject) + " " + referenceCount);
                    ManagedLocalObject localObject = managedObject as ManagedLocalObject;
                    if (localObject != null
                        && localObject.DecreaseReferenceCount(referenceCount) > 0)
                        return; // do not release a locale object in table without counter to zero

                    RemoveManagedObjectFromTable(reference);
                }
            }
            // here we must release the object outside the lock
            // because the object can be proxy and the release-process may
            // release some other remote object(s)
            WeakReference weak;
            // Release runs only when an entry was found; its weak reference is handed to the
            // ordinator when Release reports one.
            if (managedObject != null && managedObject.Release(out weak))
                _gcOrdinator.RegisterObjectToCollect(weak);
        }

        /// <summary>
        /// Null becomes a null carrier. Interface and delegate arguments are registered as non-root
        /// local objects and travel as references, so the remote side calls back into them;
        /// everything else is carried by value. The decision uses the static type argument, not the
        /// runtime type.
        /// </summary>
        public ParameterCarrier WrapArgument<TArgumentType>(TArgumentType argument)
        {
            ParameterCarrier parameterCarrier = null;

            if (!typeof(TArgumentType).IsValueType) //  ValueType is always not null
            {
                // Nullable<T> is a ValueType, so a nullable type argument can have a NULL-Value. Therefore we need an additional test.
                if (argument == null) return null;
            }

            if (typeof(TArgumentType).IsInterface || typeof(Delegate).IsAssignableFrom(typeof(TArgumentType)))
                parameterCarrier = new ParameterCarrier(AddLocalObject(argument, typeof(TArgumentType), false).Reference);
            else
                parameterCarrier = ParameterCarrier.Create(argument);

            return parameterCarrier;
        }

        /// <summary>
        /// Raising the collector's priority helps it wake and see the stop signal promptly; Join
        /// waits for a running pass to finish before the event is closed. Clearing the table
        /// afterwards neither releases entries nor raises TableBecomeEmpty.
        /// </summary>
        public void Dispose()
        {
            // let the gc thread stop
            _collectorThread.Priority = ThreadPriority.Normal;
            TraceMot("Signal CollectUnreferencedProxies thread to stop.");

            _stopCollectEvent.Set();
            _collectorThread.Join();
            TraceMot("After CollectUnreferencedProxies thread stopped.");

            _stopCollectEvent.Close();

            lock (_managedObjectsLock)
            {
                _managedObjects.Clear();
            }

            TraceMot("Disposed.");
        }
        #region "Utils"

        /// <summary>
        /// Matches by name, then parameter count, then each parameter type with by-ref stripped on
        /// both sides, so a ref int parameter matches a declared Int32. A null ParameterTypes list
        /// only matches an overload with no parameters.
        /// </summary>
        private static bool MethodMemberFilter(MemberInfo memberInfo, object filterCriteria)
        {
            MethodReference method = filterCriteria as MethodReference;
            if (method == null)
                throw new ArgumentException("Invalid filter criteria.", nameof(filterCriteria));

            if (memberInfo.Name == method.Name)
            {
                MethodInfo methodInfo = memberInfo as MethodInfo;
                if (methodInfo != null)
                {
                    ParameterInfo[] parameters = methodInfo.GetParameters();
                    if (method.ParameterTypes == null)
                    {
                        // If no parameter types given, there must be no parameters
                        if (parameters.Length == 0)
                            return true;
                    }
                    else if (parameters.Length == method.ParameterTypes.Count)
                    {
                        // Same number of parameters
                        for (int i = 0; i < parameters.Length; ++i)
                        {
                            Type paramType = TypeParser.GetType(method.ParameterTypes[i]);

                            if (paramType.HasElementType && paramType.IsByRef)
                                paramType = paramType.GetElementType();

                            Type paramInfoType = parameters[i].ParameterType;
                            if (paramInfoType.HasElementType && paramInfoType.IsByRef)
                                paramInfoType = paramInfoType.GetElementType();

                            if (paramInfoType != paramType)
                                return false;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Matches on the property name alone, so a second property with the same name makes the
        /// callers' single-match check fail.
        /// </summary>
        private static bool PropertyMemberFilter(MemberInfo memberInfo, object filterCriteria)
        {
            MethodReference method = filterCriteria as MethodReference;
            if (method == null)
                throw new ArgumentException("Invalid filter criteria.", nameof(filterCriteria));

            return memberInfo.Name == method.Name;
        }
        private static InvokeResult CreateInvokeResult(Exception exception)
        {
            return new InvokeResult(ExceptionInfo.Create(exception));
        }

        private static InvokeResult InvokeEvent(ManagedObject target, MethodReference method, object[] parameters)
        {
            RemoteProxyBase proxy = target.GetObject() as RemoteProxyBase;
            if (proxy != null)
                proxy.RaiseEvent(method.Name, parameters);
            return new InvokeResult();
        }

        /// <summary>
        /// Interface types do not report members inherited from base interfaces, so the search goes
        /// on into each base interface until one yields a non-empty set; the first such set wins
        /// and an empty array means nothing was found.
        /// </summary>
        private static MemberInfo[] FindInterfaceMembers(Type interfaceType, MemberTypes memberType, BindingFlags bindingAttr, MemberFilter filter, object filterCriteria)
        {
            MemberInfo[] foundMembers = interfaceType.FindMembers(memberType, bindingAttr, filter, filterCriteria);
            if (foundMembers.Length != 0)
                return foundMembers;

            Type[] interfaceTypes = interfaceType.GetInterfaces();
            foreach (Type type in interfaceTypes)
            {
                foundMembers = FindInterfaceMembers(type, memberType, bindingAttr, filter, filterCriteria);
                if (foundMembers.Length != 0)
                    return foundMembers;
            }

            return new MemberInfo[0];
        }

        /// <summary>
        /// Errors while connecting events are returned inside the result instead of being thrown to
        /// the caller.
        /// </summary>
        private InvokeResult ConnectRemoteEvents(ManagedLocalObject target)
        {
            try
            {
                target.ConnectEvents(_remoteInvocation);
                return new InvokeResult();
            }
            catch (Exception e)
            {
                return CreateInvokeResult(e);
            }
        }

        /// <summary>
        /// Format "D" gives 8-4-4-4-12 hex digits, and the first 8 characters form the short id.
        /// </summary>
        private static string GetShortId(Guid id)
        {
            return id.ToString("D").Substring(0, 8);
        }

        /// <summary>
        /// Calls to this method are left out by the compiler unless the TRACE symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("TRACE")]
        internal static void TraceManagedObject(string tableId, ObjectReference reference, string operation, bool? isLocal, Type localObjectType = null)
        {
        }

        private void TraceMot(string log)
        {
        }

        #endregion

        /// <summary>
        /// If the object is a proxy that already has an entry, that entry is returned without a
        /// count change. Otherwise an existing local entry for the same instance and interface is
        /// counted up, and only then is a new entry created.
        /// </summary>
        private ManagedObject AddLocalObject(object localObject, Type interfaceType, bool isRootObject)
        {
            ManagedObject managedObject;

            lock (_managedObjectsLock)
            {
                RemoteProxyBase localObjectProxy = localObject as RemoteProxyBase;

                if (localObjectProxy != null && _managedObjects.TryGetValue(localObjectProxy.ObjectReference, out managedObject))
                    return managedObject;
                ManagedLocalObject localRoot = FindLocalObjectForInterface(localObject, interfaceType);

                if (localRoot != null)
                {
                    localRoot.IncreaseReferenceCount();
                    return localRoot;
                }

                managedObject = new ManagedLocalObject(localObject, interfaceType, _id);
                AddManagedObject(managedObject, isRootObject);
            }

            return managedObject;
        }

        /// <summary>
        /// True when no root is left but other entries remain; read under the lock by the ordinator
        /// delegate and by removal.
        /// </summary>
        private bool NeedExtraGc
        {
            get
            {
                lock (_managedObjectsLock)
                    return _rootObjects.Count == 0 && _managedObjects.Count != 0;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate reference; any addition also clears the empty time,
        /// so LastEmptyTime reads MinValue while the table holds entries.
        /// </summary>
        private void AddManagedObject(ManagedObject managedObject, bool isRootObject)
        {
            lock (_managedObjectsLock)
            {
                _managedObjects.Add(managedObject.Reference, managedObject);
                if (isRootObject)
                    _rootObjects.Add(managedObject.Reference);

                // remove last empty time
                _lastEmptyTime = DateTime.MinValue;
            }
        }

        // call this in _managedObjectsLock scope
        private void RemoveManagedObjectFromTable(ObjectReference reference)
        {
            // The lock is reentrant, so taking it again inside a caller's lock is allowed.
            bool becomeEmpty;
            lock (_managedObjectsLock)
            {
                _managedObjects.Remove(reference);
                if (_rootObjects.Contains(reference))
                {
                    _rootObjects.Remove(reference);
                    // Requested only when the removed entry was a root and no root remains while
                    // other entries are still present.
                    if (NeedExtraGc)
                    {
                        // tell GC Ordinator force gc
                        _gcOrdinator.TriggerForceGc();
                    }
                }
                becomeEmpty = _managedObjects.Count == 0;
                if (becomeEmpty)
                    _lastEmptyTime = DateTime.Now;
            }
            // The handler runs outside the lock, so it can call back into the table without
            // blocking other threads on the table lock.
            if (becomeEmpty)
            {
                // raise event outside the lock
                TableBecomeEmpty?.Invoke(_lastEmptyTime);
            }
        }

        /// <summary>
        /// Scans every entry and compares instances by reference. When either the wanted interface
        /// or the recorded interface is null, any entry for the same instance matches; otherwise
        /// the recorded interface name must resolve to the same Type.
        /// </summary>
        private ManagedLocalObject FindLocalObjectForInterface(object localObject, Type interfaceType)
        {
            lock (_managedObjectsLock)
            {
                foreach (var item in _managedObjects)
                {
                    ManagedLocalObject localRoot = item.Value as ManagedLocalObject;
                    if (localRoot != null && localRoot.LocalObject == localObject)
                    {
                        bool match = true;
                        // maybe too strict sometimes when some implementation is not
                        // completed
                        if (interfaceType != null && localRoot.Reference.ImplementedInterface != null)
                        {
                            match = Type.GetType(localRoot.Reference.ImplementedInterface) == interfaceType;
                        }
                        if (match)
                            return localRoot;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// After reflection runs, the argument array holds the values written to by-ref parameters,
        /// so each by-ref parameter adds one carrier in declaration order. For (int a, out string
        /// b, ref int c) the output list is [b, c].
        /// </summary>
        private InvokeResult CreateInvokeResult(object returnValue, Type returnType, ParameterInfo[] parameterInfos, object[] parameterValues)
        {
            ParameterCarrier returnParameter = CreateParameterCarrier(returnValue, returnType);
            List<ParameterCarrier> outputParameters = null;

            if (parameterInfos != null && parameterValues != null)
            {
                for (int i = 0; i < parameterInfos.Length; ++i)
                {
                    if (parameterInfos[i].ParameterType.IsByRef && parameterInfos[i].ParameterType.HasElementType)
                    {
                        if (outputParameters == null)
                            outputParameters = new List<ParameterCarrier>();

                        outputParameters.Add(
                            CreateParameterCarrier(parameterValues[i], parameterInfos[i].ParameterType.GetElementType()));
                    }
                }
            }

            return new InvokeResult(returnParameter, outputParameters);
        }

        /// <summary>
        /// The declared type decides the wrapping: interface-typed values become local references,
        /// a KeyValuePair is split so key and value are each wrapped by their own declared types,
        /// WinForms and WPF UI objects are registered as IUiControl references, and the rest
        /// travels by value.
        /// </summary>
        private ParameterCarrier CreateParameterCarrier(object parameterValue, Type parameterType)
        {
            ParameterCarrier parameterCarrier = null;

            if (parameterValue != null)
            {
                if (parameterType.IsInterface)
                    parameterCarrier = new ParameterCarrier(AddLocalObject(parameterValue, parameterType, false).Reference);
                else if (parameterType.IsGenericType && parameterType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
                {
                    // Special case for KeyValuePair
                    var keyValueCarrier = new KeyValuePairCarrier
                    {
                        KeyValuePairType = parameterType.AssemblyQualifiedName,
                    };

                    // The KeyValuePair is read through reflection because its type arguments are
                    // known only at run time.
                    PropertyInfo keyPropertyInfo = parameterType.GetProperty("Key");
                    object keyValue = keyPropertyInfo.GetGetMethod().Invoke(parameterValue, null);
                    keyValueCarrier.Key = CreateParameterCarrier(keyValue, keyPropertyInfo.PropertyType);

                    PropertyInfo valuePropertyInfo = parameterType.GetProperty("Value");
                    object objectValue = valuePropertyInfo.GetGetMethod().Invoke(parameterValue, null);
                    keyValueCarrier.Value = CreateParameterCarrier(objectValue, valuePropertyInfo.PropertyType);

                    parameterCarrier = ParameterCarrier.Create(keyValueCarrier);
                }
                else if (parameterValue is Control || parameterValue is System.Windows.UIElement)
                    parameterCarrier = new ParameterCarrier(AddLocalObject(parameterValue, typeof(IUiControl), false).Reference);
                else
                    parameterCarrier = ParameterCarrier.Create(parameterValue);
            }

            return parameterCarrier;
        }

        /// <summary>
        /// Callback and progress parameters are replaced in place by interceptor callbacks tied to
        /// the caller's AsyncResultReference, so completion and progress on this side are sent back
        /// through _remoteInvocation. Requires ParameterTypes with one entry per argument.
        /// </summary>
        private InvokeResult InvokeAsyncBeginMethod(ManagedObject target, MethodReference method, Object[] parameters)
        {
            AsyncCallbackInterceptor interceptor =
                new AsyncCallbackInterceptor(this, _remoteInvocation, method.AsyncResultReference);

            for (int i = 0; i < method.ParameterTypes.Count; ++i)
            {
                Type parameterType = TypeParser.GetType(method.ParameterTypes[i]);
                if (parameterType == typeof(AsyncCallback))
                    parameters[i] = interceptor.GetAsyncCallback();

                if (parameterType == typeof(ProgressCallback))
                    parameters[i] = interceptor.GetProgressCallback();

                if (parameterType.IsGenericType && parameterType.GetGenericTypeDefinition() == typeof(ProgressCallback<>))
                    parameters[i] = interceptor.GetProgressCallback(parameterType.GetGenericArguments()[0]);
            }

            MemberInfo[] memberInfos = FindInterfaceMembers(
                string.IsNullOrEmpty(method.Interface)
                    ? TypeParser.GetType(target.Reference.ImplementedInterface)
                    : TypeParser.GetType(method.Interface),
                MemberTypes.Method,
                BindingFlags.Instance | BindingFlags.Public,
                MethodMemberFilter,
                method);

            // Exactly one matching method is needed; zero or several matches throw before anything
            // is invoked.
            if (memberInfos.Length == 1 && memberInfos[0] is MethodInfo)
            {
                MethodInfo methodInfo = (MethodInfo)memberInfos[0];
                object targetOfInvocation = target.GetObject();
                try
                {
                    // The IAsyncResult is stored only after the begin method returns, and cancel
                    // and end look it up by the same Guid.
                    IAsyncResult asyncResult = methodInfo.Invoke(targetOfInvocation, parameters) as IAsyncResult;

                    if (asyncResult == null)
                        return CreateInvokeResult(new InvalidOperationException(
                            string.Format(System.Globalization.CultureInfo.InvariantCulture, "The call to the asynchronous begin method {0} returned NULL.", methodInfo.Name)));

                    lock (_asyncCallsLock)
                        _incomingAsyncCalls.Add(method.AsyncResultReference, asyncResult);
                }
                catch (Exception e)
                {
                    // Every exception here, including a reflection wrapper or a duplicate Guid on
                    // Add, is returned in the result rather than thrown.
                    return CreateInvokeResult(e);
                }
            }
            else
                throw new InvalidOperationException("The method to be invoked could not be found.");

            return new InvokeResult();
        }

        /// <summary>
        /// Only a TargetInvocationException from the getter is caught and unwrapped to its inner
        /// exception; lookup failures and other exceptions propagate to the caller.
        /// </summary>
        private InvokeResult InvokePropertyGet(ManagedObject target, MethodReference method)
        {
            MemberInfo[] memberInfos = FindInterfaceMembers(
                string.IsNullOrEmpty(method.Interface)
                    ? TypeParser.GetType(target.Reference.ImplementedInterface)
                    : TypeParser.GetType(method.Interface),
                MemberTypes.Property,
                BindingFlags.Instance | BindingFlags.Public,
                PropertyMemberFilter,
                method);

            if (memberInfos.Length == 1 && memberInfos[0] is PropertyInfo)
            {
                PropertyInfo propertyInfo = (PropertyInfo)memberInfos[0];
                Type returnType = propertyInfo.PropertyType;
                MethodInfo getMethod = propertyInfo.GetGetMethod();

                object targetOfInvocation = target.GetObject();
                object returnValue = null;
                Exception exception = null;

                try
                {
                    returnValue = getMethod.Invoke(targetOfInvocation, null);
                }
                catch (TargetInvocationException e)
                {
                    exception = e.InnerException ?? e;
                }

                if (exception != null)
                    return CreateInvokeResult(exception);

// ReSharper disable ExplicitCallerInfoArgument
                return CreateInvokeResult(returnValue, returnType, null, null);
            }

            throw new InvalidOperationException("The property to be invoked could not be found.");
        }

        /// <summary>
        /// Looks the property up on the target's recorded interface only, without the
        /// method.Interface override the other invokers use. A setter returns null, so the result
        /// carries a null value of the property type.
        /// </summary>
        private InvokeResult InvokePropertySet(ManagedObject target, MethodReference method, object value)
        {
            MemberInfo[] memberInfos = FindInterfaceMembers(
                TypeParser.GetType(target.Reference.ImplementedInterface),
                MemberTypes.Property,
                BindingFlags.Instance | BindingFlags.Public,
                PropertyMemberFilter,
                method);

            if (memberInfos.Length == 1 && memberInfos[0] is PropertyInfo)
            {
                PropertyInfo propertyInfo = (PropertyInfo)memberInfos[0];
                Type returnType = propertyInfo.PropertyType;
                MethodInfo setMethod = propertyInfo.GetSetMethod();

                object targetOfInvocation = target.GetObject();
                object returnValue = null;
                Exception exception = null;

                try
                {
                    returnValue = setMethod.Invoke(targetOfInvocation, new[] { value });
                }
                catch (TargetInvocationException e)
                {
                    exception = e.InnerException ?? e;
                }

                if (exception != null)
                    return CreateInvokeResult(exception);

// ReSharper disable ExplicitCallerInfoArgument
                return CreateInvokeResult(returnValue, returnType, null, null);
            }

            throw new InvalidOperationException("The method to be invoked could not be found.");
        }

        /// <summary>
        /// Names starting with "#" are built-in operations handled before any reflection lookup;
        /// every other name must resolve to exactly one interface method.
        /// </summary>
        private InvokeResult InvokeSynchroneousMethod(ManagedObject target, MethodReference method, object[] parameters)
        {
            ManagedLocalObject localTarget = (ManagedLocalObject)target;
            switch (method.Name)
            {
                case "#GetControlSize":
                    return InvokeGetControlSizeMethod(target);

                case "#ConnectRemoteEvents":
                    return ConnectRemoteEvents(localTarget);
            }

            MemberInfo[] memberInfos = FindInterfaceMembers(
                string.IsNullOrEmpty(method.Interface)
                    ? TypeParser.GetType(target.Reference.ImplementedInterface)
                    : TypeParser.GetType(method.Interface),
                MemberTypes.Method,
                BindingFlags.Instance | BindingFlags.Public,
                MethodMemberFilter,
                method);

            if (memberInfos.Length == 1 && (memberInfos[0] is MethodInfo))
            {
                MethodInfo methodInfo = (MethodInfo)memberInfos[0];
                Type returnType = methodInfo.ReturnType;
                object targetOfInvocation = target.GetObject();
                object returnValue = null;
                Exception exception = null;

                try
                {
                    // Reflection writes by-ref results back into parameters, which
                    // CreateInvokeResult then reads.
                    returnValue = methodInfo.Invoke(targetOfInvocation, parameters);
                }
                catch (TargetInvocationException e)
                {
                    exception = e.InnerException ?? e;
                }

                if (exception != null)
                    return CreateInvokeResult(exception);

// ReSharper disable ExplicitCallerInfoArgument
                return CreateInvokeResult(returnValue, returnType, methodInfo.GetParameters(), parameters);
            }

            throw new InvalidOperationException("The method to be invoked could not be found.");
        }

        /// <summary>
        /// For WinForms controls the preferred size wins when both sides are positive, otherwise
        /// the current size. For WPF elements the desired size after measuring, truncated to int,
        /// is used, e.g. 120.7 x 40.2 gives 120 x 40; failing that, a UserControl's explicit
        /// positive Width and Height. Any other object gives Size.Empty.
        /// </summary>
        private InvokeResult InvokeGetControlSizeMethod(ManagedObject target)
        {
            Size size = Size.Empty;

            object targetOfInvocation = target.GetObject();
            if (targetOfInvocation != null)
            {
                if (targetOfInvocation is Control control)
                {
                    // Return the PreferredSize when available. Otherwise simply return the current size.
                    size = control.PreferredSize.Height > 0 && control.PreferredSize.Width > 0 ? control.PreferredSize : control.Size;
                }
                else if (targetOfInvocation is System.Windows.UIElement uiElement)
                {
                    // Measure must be called first!
                    uiElement.Measure(new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity));

                    // Return the DesiredSize when available. Otherwise simply return the current size.
                    if (uiElement.DesiredSize.Height > 0 && uiElement.DesiredSize.Width > 0)
                    {
                        System.Windows.Size s = uiElement.DesiredSize;
                        size = new Size((int) s.Width, (int) s.Height);
                    }
                    else
                    {
                        if (uiElement is System.Windows.Controls.UserControl userControl)
                        {
                            if (!double.IsNaN(userControl.Width) && !double.IsNaN(userControl.Height) && userControl.Width > 0 && userControl.Height > 0)
                            {
                                int w = (int) userControl.Width;
                                int h = (int) userControl.Height;
                                size = new Size(w, h);
                            }
                        }
                    }
                }
            }
// ReSharper disable ExplicitCallerInfoArgument
            return CreateInvokeResult(size, typeof(Size), null, null);
        }

        /// <summary>
        /// Forwards through the table that owns the proxy and passes this table's remote invocation
        /// along, so async answers for this call can be routed back. The handler processes the
        /// pass-through result before its InvokeResult is returned.
        /// </summary>
        private InvokeResult ShortCutInvokeMethod(RemoteProxyBase remoteProxy, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
        {
            IPassThroughInvoker passThroughInvoker = remoteProxy.ManagedObjectTable as IPassThroughInvoker;
            if (passThroughInvoker == null)
                throw new RemoteCallException("RemoteInvocation does not implement IPassThroughInvoker");

            Messages.PassThroughInvocation.PassThroughResult passThroughResult = passThroughInvoker.PassThroughInvoke(
                remoteProxy.ObjectReference,
                method,
                parameterCarriers,
                _remoteInvocation);

            var handler = new PassThroughInvocation.PassThroughResultHandler(this);
            handler.Handle(passThroughResult);

            return passThroughResult.Result;
        }

        /// <summary>
        /// Does nothing for unknown references or local entries; for a proxy the count is passed on
        /// unchanged to the next hop.
        /// </summary>
        private void ShortCutInvokeRelease(ObjectReference target, int referenceCount)
        {
            ManagedObject managedObject;
            lock (_managedObjectsLock)
            {
                if (!_managedObjects.TryGetValue(target, out managedObject))
                    return;
            }

            RemoteProxyBase remoteProxy = managedObject.GetObject() as RemoteProxyBase;
            if (remoteProxy != null)
            {
                IPassThroughInvoker passThroughInvoker = remoteProxy.ManagedObjectTable as IPassThroughInvoker;
                if (passThroughInvoker == null)
                    throw new RemoteCallException("RemoteInvocation does not implement IPassThroughInvoker");

                passThroughInvoker.PassThroughRelease(remoteProxy.ObjectReference, referenceCount);
            }
        }

        /// <summary>
        /// DynamicInvoke writes by-ref results into parameters, so out values reach the result as
        /// with methods; only TargetInvocationException is turned into an error result.
        /// </summary>
        private InvokeResult InvokeDelegate(ManagedObject target, object[] parameters)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));

            var del = target.GetObject() as Delegate;
            if (del == null)
            {
                throw new ArgumentException("Target must be a delegate.", nameof(target));
            }

            object returnValue = null;
            Exception exception = null;

            try
            {
                returnValue = del.DynamicInvoke(parameters);
            }
            catch (TargetInvocationException e)
            {
                exception = e.InnerException ?? e;
            }

            if (exception != null)
                return CreateInvokeResult(exception);

            // ReSharper disable ExplicitCallerInfoArgument
            return CreateInvokeResult(returnValue, del.Method.ReturnType, del.Method.GetParameters(), parameters);
        }

        /// <summary>
        /// Each timeout runs one pass; a signal from Dispose makes WaitOne return true and ends the
        /// loop.
        /// </summary>
        private void CollectUnreferencedProxies()
        {
            TraceMot("New CollectUnreferencedProxies thread started.");
            while (!_stopCollectEvent.WaitOne(_proxyCollectionSpan, true))
            {
                var unreferencedObjects = GetUnreferencedRemoteObjects();
                RemoveUnreferencedRemoteObjects(unreferencedObjects);
            }

            TraceMot("CollectUnreferencedProxies thread stopped.");
        }

        /// <summary>
        /// Takes the list under the lock, and the removals happen afterwards without holding it.
        /// </summary>
        private IEnumerable<ManagedRemoteObject> GetUnreferencedRemoteObjects()
        {
            lock (_managedObjectsLock)
                return _managedObjects.Values.OfType<ManagedRemoteObject>().Where(it => !it.IsAlive).ToList();
        }

        private void RemoveUnreferencedRemoteObjects(IEnumerable<ManagedRemoteObject> remoteObjects)
        {
            foreach (ManagedRemoteObject remoteObject in remoteObjects)
            {
                RemoveManagedRemoteObject(remoteObject);
            }
        }

        // do remove without time delay and notify remote release
        // or better forced on old CLR for test purpose only
        private void RemoveManagedRemoteObject(ManagedRemoteObject remoteObject, bool force = false)
        {
            if (!force && remoteObject.IsAlive)
                return;

            WeakReference weak;
            lock (_managedObjectsLock)
            {
                // check again in lock (another thread may still alive it)
                bool alive = remoteObject.IsAlive;

                if (alive && !force)
                    return;

                remoteObject.TraceOperation(nameof(RemoveManagedRemoteObject) + (alive ? " by Force" : ""));
                RemoveManagedObjectFromTable(remoteObject.Reference);
            }
            // here we must release the object outside the lock to avoid dead lock
            // because the release-process may release other remote object(s)
            if (remoteObject.Release(out weak))
                _gcOrdinator.RegisterObjectToCollect(weak);

            // notify remote release
            try
            {
                _remoteInvocation.Release(remoteObject.Reference, remoteObject.ReferenceCount);
            }
            catch (Exception)
            {
                // do not expect to break the purpose of this method
            }
        }

        #region IPassThroughInvoker Members

        /// <summary>
        /// For a begin call the route back is recorded before forwarding, so callbacks that arrive
        /// while the call is still running find it. For an end call it is removed afterwards, since
        /// the end message alone cannot show whether a call was forwarded.
        /// </summary>
        Messages.PassThroughInvocation.PassThroughResult IPassThroughInvoker.PassThroughInvoke(
            ObjectReference objectReference,
            MethodReference method,
            IEnumerable<ParameterCarrier> parameterCarriers,
            IGenericInvocation callbackInvocation)
        {
            if (method.MethodType == MethodType.AsyncBegin)
            {
                // Insert the new passthrough async call and remember
                // the invocation we should redirect every answer to.
                lock (_asyncCallsLock)
                    _passThroughAsyncCalls.Add(method.AsyncResultReference, callbackInvocation);
            }

            InvokeResult invokeResult = _remoteInvocation.InvokeMethod(objectReference, method, parameterCarriers);

            // The builder turns the InvokeResult into a PassThroughResult that the calling table's
            // PassThroughResultHandler then processes.
            var passThroughResultBuilder = new PassThroughInvocation.PassThroughResultBuilder(this);
            Messages.PassThroughInvocation.PassThroughResult passThroughResult = passThroughResultBuilder.Build(invokeResult);

            // Remove the async call, because we cannot do this upon end call,
            // because we cannot distinguish between normal and passthrough end call.
            if (method.MethodType == MethodType.AsyncEnd)
            {
                lock (_asyncCallsLock)
                {
                    if (_passThroughAsyncCalls.ContainsKey(method.AsyncResultReference))
                        _passThroughAsyncCalls.Remove(method.AsyncResultReference);
                }
            }

            return passThroughResult;
        }

        /// <summary>
        /// Passes the dispose straight to the remote side without touching this table.
        /// </summary>
        void IPassThroughInvoker.PassThroughDispose(ObjectReference objectReference)
        {
            _remoteInvocation.InvokeDispose(objectReference);
        }

        /// <summary>
        /// Passes the release with its count straight to the remote side; entries in this table are
        /// left as they are.
        /// </summary>
        void IPassThroughInvoker.PassThroughRelease(ObjectReference objectReference, int referenceCount)
        {
            _remoteInvocation.Release(objectReference, referenceCount);
        }
        #endregion
    }
}
