/*
 * Collects the wrapped arguments and their declared type names for one remote call, then builds
 * the MethodReference that describes it. Callers chain Add, AddProgress and AddAsync in parameter
 * order. Progress and async callbacks get null placeholders in the argument list, while the
 * delegates themselves are kept in AsyncParameters. A delegate argument passed through Add becomes
 * the call's reverse object reference, and only one is allowed. MethodReference is built on first
 * read and then cached, so every parameter must be added before it is read.
 */
using System;
using System.Collections.Generic;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal
{
    /// <summary>
    /// Holds the callback, progress delegate and state, which are kept here rather than in the
    /// argument list.
    /// </summary>
    internal class AsyncParameters
    {
        public AsyncCallback Callback { get; set; }
        public Delegate Progress { get; set; }
        public object AsyncState { get; set; }
    }

    internal class ParameterAssembler
    {
        private readonly IManagedObjectTable _mot;
        private readonly MethodType _methodType;
        private readonly string _methodName;
        private readonly string _interfaceName;
        private readonly AsyncParameters _asyncParameters;

        /// <summary>
        /// Index-aligned with _parameterTypes: every Add method appends to both.
        /// </summary>
        private readonly List<ParameterCarrier> _parameters;
        private readonly List<string> _parameterTypes;

        /// <summary>
        /// Object reference of the single delegate argument, or null when none was added. It is
        /// copied into the MethodReference when that is built.
        /// </summary>
        private ObjectReference _reverseObjectRef;

        private MethodReference _methodReference;

        public ParameterAssembler(IManagedObjectTable mot, MethodType methodType, string methodName, Type targetInterface = null)
        {
            _mot = mot;
            _methodType = methodType;
            _methodName = methodName;
            // Null when no target interface is given.
            _interfaceName = targetInterface?.AssemblyQualifiedName;
            _parameters = new List<ParameterCarrier>();
            _parameterTypes = new List<string>();
            _asyncParameters = new AsyncParameters();
        }

        public IEnumerable<ParameterCarrier> Parameters
        { get { return _parameters; } }

        public AsyncParameters AsyncParameters
        {
            get { return _asyncParameters; }
        }

        public MethodReference MethodReference
        {
            get
            {
                // Built once: a reverse reference recorded after the first read is not copied into
                // it.
                if (_methodReference == null)
                {
                    _methodReference = new MethodReference(_methodType, _methodName, _parameterTypes, _interfaceName);
                    _methodReference.ReverseObjectReference = _reverseObjectRef;
                }
                return _methodReference;
            }
        }
        public ParameterAssembler Add<T>(T arg)
        {
            var wrappedArgument = _mot.WrapArgument(arg);
            _parameters.Add(wrappedArgument);
            // The declared type T is recorded, not the runtime type of arg. A delegate passed as
            // object is listed as System.Object and is not taken as a reverse object.
            var parameterType = typeof(T);
            _parameterTypes.Add(parameterType.AssemblyQualifiedName);
            // A null wrapped argument is never taken as the reverse object, even for a delegate
            // type.
            if (wrappedArgument != null && typeof(Delegate).IsAssignableFrom(parameterType))
            {
                if (_reverseObjectRef != null)
                    throw new NotSupportedException("More than one reverse object in one CLR Extension invocation has not been supported yet.");

                _reverseObjectRef = wrappedArgument.ResolveObjectReference();
            }
            return this;
        }

        public ParameterAssembler AddProgress(ProgressCallback progress)
        {
            // The null slot keeps positions aligned with the type list; a second AddProgress call
            // replaces the stored delegate.
            _parameters.Add(null);
            _parameterTypes.Add(typeof(ProgressCallback).AssemblyQualifiedName);
            _asyncParameters.Progress = progress;
            return this;
        }

        public ParameterAssembler AddProgress<T>(ProgressCallback<T> progress)
        {
            _parameters.Add(null);
            _parameterTypes.Add(typeof(ProgressCallback<T>).AssemblyQualifiedName);
            _asyncParameters.Progress = progress;
            return this;
        }

        public void AddAsync(AsyncCallback callback, object asyncState)
        {
            // Two slots, one for the AsyncCallback and one for the state object, both null in the
            // argument list.
            _parameters.Add(null);
            _parameterTypes.Add(typeof(AsyncCallback).AssemblyQualifiedName);
            _parameters.Add(null);
            _parameterTypes.Add(typeof(object).AssemblyQualifiedName);
            _asyncParameters.Callback = callback;
            _asyncParameters.AsyncState = asyncState;
        }

    }
}
