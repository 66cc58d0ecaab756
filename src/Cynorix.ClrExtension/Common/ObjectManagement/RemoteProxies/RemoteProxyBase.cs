/*
 * Each proxy call is built into a MethodReference and a parameter list by a ParameterAssembler and
 * sent with RemoteInvocation for the proxy's ObjectReference. Exception info that comes back is
 * rethrown locally, and the return value becomes either a plain value or a proxy from the managed
 * object table. Begin calls register an AsyncResultRemoteProxy under a fresh Guid before sending,
 * and end and cancel calls send that Guid back. Added event handlers keep the proxy in the table
 * and connect the remote events once, and subclasses report their handlers through
 * EventsIsRegisted.
 */
using System;
using System.Reflection;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal;
using Cynorix.Communication;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  /// <summary>
  /// Base of the proxies that forward every call on an object of the other side through <see cref="IGenericInvocation"/>.
  /// </summary>
  internal abstract class RemoteProxyBase
  {
    /// <summary>
    /// Set only after the first #ConnectRemoteEvents call has returned and never cleared, so a
    /// proxy connects the remote events at most once.
    /// </summary>
    private bool _remoteEventsConnected;

    protected RemoteProxyBase(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
    {
      ObjectReference = objectReference;
      ManagedObjectTable = managedObjectTable;
      RemoteInvocation = remoteInvocation;
    }

    public ObjectReference ObjectReference { get; }

    public IManagedObjectTable ManagedObjectTable { get; }

    protected IGenericInvocation RemoteInvocation { get; }

    #region Events

    /// <summary>
    /// Default for a proxy without events: it returns null instead of an InvokeResult, and a
    /// subclass with events can override it.
    /// </summary>
    internal virtual InvokeResult RaiseEvent(string eventName, object[] parameters)
    {
      return null;
    }

    /// <summary>
    /// Default false, so CheckAllowCollection releases the proxy to the table on the first removed
    /// handler unless a subclass overrides this to report handlers still attached.
    /// </summary>
    protected virtual bool EventsIsRegisted()
    {
      return false;
    }

    /// <summary>
    /// A null delegate, meaning no handler is attached, yields an InvokeResult made without
    /// exception info. DynamicInvoke wraps an exception thrown by a handler in
    /// TargetInvocationException, which stops any later handlers. The inner exception is unwrapped
    /// so that the other side gets the handler's own exception as ExceptionInfo.
    /// </summary>
    protected static InvokeResult DoRaiseEvent(MulticastDelegate eventDelegate, object[] parameters)
    {
      try
      {
        eventDelegate?.DynamicInvoke(parameters);
      }
      catch (TargetInvocationException e)
      {
        return new InvokeResult(ExceptionInfo.Create(e.InnerException ?? e));
      }
      return new InvokeResult();
    }

    /// <summary>
    /// An event handler was added: keeps this proxy in the table and lets the remote object forward its events.
    /// </summary>
    protected void CheckKeepAlive()
    {
      ManagedObjectTable.KeepAlive(this);
      if (_remoteEventsConnected)
        return;

      // If the other side reports an exception, Invoke throws here before the flag is set, so the
      // next added handler sends the request again.
      InvokeSynchroneousMethodVoid("#ConnectRemoteEvents");
      _remoteEventsConnected = true;
    }

    /// <summary>
    /// An event handler was removed: lets the table collect this proxy once no handler is left.
    /// </summary>
    protected void CheckAllowCollection()
    {
      if (!EventsIsRegisted())
        ManagedObjectTable.AllowCollection(this);
    }

    #endregion

    /// <summary>
    /// Sends only InvokeDispose for this proxy's reference; that call returns no InvokeResult, so
    /// there is no exception info to check here as Invoke does.
    /// </summary>
    protected void DisposeRemoteProxy()
    {
      RemoteInvocation.InvokeDispose(ObjectReference);
    }

    #region Properties

    /// <summary>
    /// A get sends PropertyGet with no parameters and maps the result through ProcessReturnValue; a
    /// set sends PropertySet with the value as its only parameter and drops the return value.
    /// </summary>
    protected T InvokePropertyGet<T>(string propertyName) => Invoke<T>(Assemble(MethodType.PropertyGet, propertyName));

    protected T InvokePropertyGetOnInterface<TInterface, T>(string propertyName) => Invoke<T>(Assemble(MethodType.PropertyGet, propertyName, typeof(TInterface)));

    protected void InvokePropertySet<T>(string propertyName, T value) => Invoke(Assemble(MethodType.PropertySet, propertyName).Add(value));

    #endregion

    #region Synchroneous methods

    /// <summary>
    /// Arguments are added with Add in the order they are declared; for example
    /// InvokeSynchroneousMethod&lt;bool, string, int&gt;("Check", "a", 2) sends a Synchroneous call
    /// named Check with "a" added before 2 and casts the returned value to bool.
    /// </summary>
    protected TResult InvokeSynchroneousMethod<TResult>(string methodName) => Invoke<TResult>(Assemble(MethodType.Synchroneous, methodName));

    protected TResult InvokeSynchroneousMethod<TResult, T1>(string methodName, T1 arg1) => Invoke<TResult>(Assemble(MethodType.Synchroneous, methodName).Add(arg1));

    protected TResult InvokeSynchroneousMethod<TResult, T1, T2>(string methodName, T1 arg1, T2 arg2) => Invoke<TResult>(Assemble(MethodType.Synchroneous, methodName).Add(arg1).Add(arg2));

    protected TResult InvokeSynchroneousMethod<TResult, T1, T2, T3>(string methodName, T1 arg1, T2 arg2, T3 arg3) => Invoke<TResult>(Assemble(MethodType.Synchroneous, methodName).Add(arg1).Add(arg2).Add(arg3));

    protected TResult InvokeSynchroneousMethod<TResult, T1, T2, T3, T4>(string methodName, T1 arg1, T2 arg2, T3 arg3, T4 arg4) => Invoke<TResult>(Assemble(MethodType.Synchroneous, methodName).Add(arg1).Add(arg2).Add(arg3).Add(arg4));

    protected TResult InvokeSynchroneousMethod<TResult, T1, T2, T3, T4, T5>(string methodName, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5) => Invoke<TResult>(Assemble(MethodType.Synchroneous, methodName).Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5));

    protected TResult InvokeSynchroneousMethodOnInterface<TResult, TInterface>(string methodName) => Invoke<TResult>(Assemble(MethodType.Synchroneous, methodName, typeof(TInterface)));

    /// <summary>
    /// Void variants still go through Invoke, so exception info from the other side is still
    /// thrown; only the return value is dropped.
    /// </summary>
    protected void InvokeSynchroneousMethodVoid(string methodName) => Invoke(Assemble(MethodType.Synchroneous, methodName));

    protected void InvokeSynchroneousMethodVoid<T1>(string methodName, T1 arg1) => Invoke(Assemble(MethodType.Synchroneous, methodName).Add(arg1));

    protected void InvokeSynchroneousMethodVoid<T1, T2>(string methodName, T1 arg1, T2 arg2) => Invoke(Assemble(MethodType.Synchroneous, methodName).Add(arg1).Add(arg2));

    protected void InvokeSynchroneousMethodVoid<T1, T2, T3>(string methodName, T1 arg1, T2 arg2, T3 arg3) => Invoke(Assemble(MethodType.Synchroneous, methodName).Add(arg1).Add(arg2).Add(arg3));

    protected void InvokeSynchroneousMethodVoid<T1, T2, T3, T4>(string methodName, T1 arg1, T2 arg2, T3 arg3, T4 arg4) => Invoke(Assemble(MethodType.Synchroneous, methodName).Add(arg1).Add(arg2).Add(arg3).Add(arg4));

    protected void InvokeSynchroneousMethodVoid<T1, T2, T3, T4, T5>(string methodName, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5) => Invoke(Assemble(MethodType.Synchroneous, methodName).Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5));

    protected void InvokeSynchroneousMethodVoidOnInterface<TInterface>(string methodName) => Invoke(Assemble(MethodType.Synchroneous, methodName, typeof(TInterface)));

    #endregion

    #region Asynchroneous methods

    /// <summary>
    /// Begin overloads add the ordinary arguments first and then the progress callback with
    /// AddProgress, and InvokeBegin appends the AsyncCallback and state last. The IAsyncResult they
    /// return is the AsyncResultRemoteProxy to pass to the matching end or cancel call.
    /// </summary>
    protected IAsyncResult InvokeBeginAsyncMethod(string methodName, AsyncCallback callback, object asyncState) => InvokeBegin(Assemble(MethodType.AsyncBegin, methodName), callback, asyncState);

    protected IAsyncResult InvokeBeginAsyncMethod<T1>(string methodName, T1 arg1, AsyncCallback callback, object asyncState) => InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).Add(arg1), callback, asyncState);

    protected IAsyncResult InvokeBeginAsyncMethod<T1, T2>(string methodName, T1 arg1, T2 arg2, AsyncCallback callback, object asyncState) => InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).Add(arg1).Add(arg2), callback, asyncState);

    protected IAsyncResult InvokeBeginAsyncMethod<T1, T2, T3>(string methodName, T1 arg1, T2 arg2, T3 arg3, AsyncCallback callback, object asyncState) => InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).Add(arg1).Add(arg2).Add(arg3), callback, asyncState);

    protected IAsyncResult InvokeBeginAsyncMethod<T1, T2, T3, T4>(string methodName, T1 arg1, T2 arg2, T3 arg3, T4 arg4, AsyncCallback callback, object asyncState) => InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).Add(arg1).Add(arg2).Add(arg3).Add(arg4), callback, asyncState);

    protected IAsyncResult InvokeBeginAsyncMethod(string methodName, ProgressCallback progress, AsyncCallback callback, object asyncState) => InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).AddProgress(progress), callback, asyncState);

    protected IAsyncResult InvokeBeginAsyncMethod<T1>(string methodName, T1 arg1, ProgressCallback progress, AsyncCallback callback, object asyncState) => InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).Add(arg1).AddProgress(progress), callback, asyncState);

    protected IAsyncResult InvokeBeginAsyncMethod<T1, T2>(string methodName, T1 arg1, T2 arg2, ProgressCallback progress, AsyncCallback callback, object asyncState) => InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).Add(arg1).Add(arg2).AddProgress(progress), callback, asyncState);

    protected IAsyncResult InvokeBeginAsyncMethod<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(string methodName, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, T7 arg7, T8 arg8, T9 arg9, T10 arg10, ProgressCallback progress, AsyncCallback callback, object asyncState) =>
      InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7).Add(arg8).Add(arg9).Add(arg10).AddProgress(progress), callback, asyncState);

    protected IAsyncResult InvokeBeginAsyncMethod<TProgress, T1>(string methodName, T1 arg1, ProgressCallback<TProgress> progress, AsyncCallback callback, object asyncState) => InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).Add(arg1).AddProgress(progress), callback, asyncState);

    protected IAsyncResult InvokeBeginAsyncMethod<TProgress, T1, T2>(string methodName, T1 arg1, T2 arg2, ProgressCallback<TProgress> progress, AsyncCallback callback, object asyncState) => InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).Add(arg1).Add(arg2).AddProgress(progress), callback, asyncState);

    /// <summary>
    /// The subscription callback is added with Add after the progress callback, so it comes before
    /// the AsyncCallback and state.
    /// </summary>
    protected IAsyncResult InvokeBeginAsyncMethod<T1>(string methodName, T1 arg1, ProgressCallback progress, SubscriptionCallback subscriptionCallback, AsyncCallback callback, object asyncState) =>
      InvokeBegin(Assemble(MethodType.AsyncBegin, methodName).Add(arg1).AddProgress(progress).Add(subscriptionCallback), callback, asyncState);

    /// <summary>
    /// End and cancel calls take no arguments of their own, because AssembleForAsyncResult adds the
    /// placeholder and the Guid. An asyncResult that is not an AsyncResultRemoteProxy fails the
    /// cast there with InvalidCastException, and a null one fails when Id is read.
    /// </summary>
    protected T InvokeEndAsyncMethod<T>(string methodName, IAsyncResult asyncResult) => Invoke<T>(AssembleForAsyncResult(MethodType.AsyncEnd, methodName, asyncResult));

    protected void InvokeEndAsyncMethodVoid(string methodName, IAsyncResult asyncResult) => Invoke(AssembleForAsyncResult(MethodType.AsyncEnd, methodName, asyncResult));

    protected void InvokeCancelAsyncMethod(string methodName, IAsyncResult asyncResult) => Invoke(AssembleForAsyncResult(MethodType.AsyncCancel, methodName, asyncResult));

    #endregion

    /// <summary>
    /// A null carrier gives default(T), for example null for a reference type or 0 for an int. A
    /// carrier holding an object reference is resolved with the table's GetOrAddRemoteObject and
    /// cast to T. Any other carrier yields its value, cast to T.
    /// </summary>
    protected T ProcessReturnValue<T>(ParameterCarrier returnValue)
    {
      if (returnValue == null)
        return default(T);

      return returnValue.IsObjectReference
        ? (T)ManagedObjectTable.GetOrAddRemoteObject(returnValue.ResolveObjectReference())
        : (T)ParameterCarrier.Resolve(returnValue);
    }

    #region private Methods

    private ParameterAssembler Assemble(MethodType methodType, string methodName, Type targetInterface = null)
    {
      return new ParameterAssembler(ManagedObjectTable, methodType, methodName, targetInterface);
    }

    // The receiver replaces the null placeholder by its own IAsyncResult, found by the AsyncResultReference.
    private ParameterAssembler AssembleForAsyncResult(MethodType methodType, string methodName, IAsyncResult asyncResult)
    {
      ParameterAssembler assembler = Assemble(methodType, methodName).Add<IAsyncResult>(null);
      assembler.MethodReference.AsyncResultReference = ((AsyncResultRemoteProxy)asyncResult).Id;
      return assembler;
    }

    /// <summary>
    /// AddAsync runs before Configure reads assembler.AsyncParameters and is the last Add, so the
    /// callback and state follow all arguments. The Guid is stamped on the MethodReference, and the
    /// result is registered with AddAsyncCall, before Invoke sends the call, so the table already
    /// holds the result if the other side answers with an async callback or progress.
    /// </summary>
    private IAsyncResult InvokeBegin(ParameterAssembler assembler, AsyncCallback callback, object asyncState)
    {
      assembler.AddAsync(callback, asyncState);
      var asyncResult = new AsyncResultRemoteProxy(Guid.NewGuid(), ManagedObjectTable, RemoteInvocation);
      asyncResult.Configure(assembler.AsyncParameters);
      assembler.MethodReference.AsyncResultReference = asyncResult.Id;
      ManagedObjectTable.AddAsyncCall(asyncResult);
      Invoke(assembler);
      return asyncResult;
    }

    private T Invoke<T>(ParameterAssembler assembler)
    {
      return ProcessReturnValue<T>(Invoke(assembler).ReturnValue);
    }

    /// <summary>
    /// Every helper of this class except DisposeRemoteProxy sends its call here. An InvokeResult
    /// that carries ExceptionInfo is turned into an exception with ToException and thrown, so the
    /// callers only receive results without exception info.
    /// </summary>
    private InvokeResult Invoke(ParameterAssembler assembler)
    {
      InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, assembler.MethodReference, assembler.Parameters);
      if (result.ExceptionInfo != null)
        throw result.ExceptionInfo.ToException();

      return result;
    }

    #endregion
  }
}
