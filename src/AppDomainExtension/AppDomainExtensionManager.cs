using System;
using System.Collections.Generic;
using AppDomainExtension.Configuration;
using Cynorix;
using Cynorix.ClrExtension.Common;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using Cynorix.InteractionManagement;
using Cynorix.InteractionManagement.Configuration;
using OEMFDTContainer.Runtime.Utilities.DtmUiHosting;

namespace AppDomainExtension
{
    /// <summary>
    /// Loads each DTM UI function in an AppDomain of its own and hosts its control there.
    /// </summary>
    /// <remarks>
    /// The UI function is held by an object table in its AppDomain. A second table, in the surrogate's AppDomain, makes
    /// the proxy of it that the surrogate's table holds under the same reference, so the host's calls pass through to
    /// the UI function's table. Only invocations and the serializable messages cross the AppDomain boundary.
    /// </remarks>
    internal sealed class AppDomainExtensionManager : IDisposable
    {
        private readonly InteractionManagerConfiguration _interactionManagerConfiguration;
        private readonly ManagedObjectTable _surrogateTable;
        private readonly List<AppDomain> _appDomains;
        private readonly List<ManagedObjectTable> _uiFunctionTables;
        private readonly Dictionary<IDtmUiFunction, DtmUiFunctionLoader> _loaders;

        public AppDomainExtensionManager(AppDomainExtensionConfiguration configuration, InteractionManagerConfiguration interactionManagerConfiguration, IManagedObjectTable managedObjectTable)
        {
            _interactionManagerConfiguration = interactionManagerConfiguration;
            _surrogateTable = (ManagedObjectTable)managedObjectTable;
            _appDomains = new List<AppDomain>();
            _uiFunctionTables = new List<ManagedObjectTable>();
            _loaders = new Dictionary<IDtmUiFunction, DtmUiFunctionLoader>();
        }

        public IDtmUiFunction CreateDtmUiFunctionProxy(DtmObjectLoadingInfo objectLoadingInfo)
        {
            var appDomain = AppDomain.CreateDomain(objectLoadingInfo.DtmObjectRef.ClassName, null, AppDomain.CurrentDomain.SetupInformation);
            _appDomains.Add(appDomain);

            var loader = (DtmUiFunctionLoader)appDomain.CreateInstanceAndUnwrap(typeof(DtmUiFunctionLoader).Assembly.FullName, typeof(DtmUiFunctionLoader).FullName);
            var uiFunctionTable = new ManagedObjectTable(loader);
            _uiFunctionTables.Add(uiFunctionTable);
            var reference = loader.Load(_interactionManagerConfiguration, objectLoadingInfo, new InvocationRouter(uiFunctionTable, _surrogateTable.RemoteInvocation));

            var uiFunction = (IDtmUiFunction)uiFunctionTable.GetOrAddRemoteObject(reference);
            _surrogateTable.AddLocalObject(uiFunction, reference);
            _loaders.Add(uiFunction, loader);
            return uiFunction;
        }

        public IntPtr CreateDtmUiFunctionControl(IDtmUiFunction uiFunction)
        {
            return _loaders[uiFunction].CreateControl();
        }

        public void CloseDtmUiFunctionControl(IDtmUiFunction uiFunction)
        {
            _loaders[uiFunction].CloseControl();
        }

        public void Dispose()
        {
            // The tables' collector threads are foreground threads.
            foreach (var uiFunctionTable in _uiFunctionTables)
            {
                uiFunctionTable.Dispose();
            }

            foreach (var appDomain in _appDomains)
            {
                AppDomain.Unload(appDomain);
            }

            _uiFunctionTables.Clear();
            _appDomains.Clear();
            _loaders.Clear();
        }

        /// <summary>
        /// Lives in the UI function's AppDomain: holds the UI function in an object table of its own, hands that table
        /// the invocations of the surrogate's AppDomain, and hosts the UI function's control.
        /// </summary>
        private sealed class DtmUiFunctionLoader : MarshalByRefObject, IGenericInvocation
        {
            private IDtmUiFunction _uiFunction;
            private ManagedObjectTable _managedObjectTable;

            // Not a WpfHost field: that would keep the loader from loading where WPF is missing.
            private IDisposable _host;

            public ObjectReference Load(InteractionManagerConfiguration configuration, DtmObjectLoadingInfo objectLoadingInfo, IGenericInvocation remoteInvocation)
            {
                var interactionManager = new InteractionManager(configuration);
                interactionManager.Initialize(true);
                _uiFunction = interactionManager.LoadDtmUiFunction(objectLoadingInfo);

                _managedObjectTable = new ManagedObjectTable(remoteInvocation);
                var reference = new ObjectReference(GetImplementedInterface(_uiFunction));
                _managedObjectTable.AddLocalObject(_uiFunction, reference);
                return reference;
            }

            public IntPtr CreateControl()
            {
                var host = WpfHost.WrapDtmUiControl(((IDtmUiControlFunction)_uiFunction).CreateControl(), GetType().Name);
                _host = host;
                return host.HwndSourceHandle;
            }

            public void CloseControl()
            {
                _host.Dispose();
                _host = null;
            }

            public InvokeResult InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
            {
                return _managedObjectTable.LocalInvocation.InvokeMethod(target, method, parameterCarriers);
            }

            public void InvokeDispose(ObjectReference target)
            {
                _managedObjectTable.LocalInvocation.InvokeDispose(target);
            }

            public void Release(ObjectReference target, int referenceCount)
            {
                _managedObjectTable.LocalInvocation.Release(target, referenceCount);
            }

            public override object InitializeLifetimeService()
            {
                // The manager, not a lease, decides how long the loader lives.
                return null;
            }

            // The most specific interface, tested in the order of SurrogateManager.DoLoadDtmUi.
            private static Type GetImplementedInterface(IDtmUiFunction uiFunction)
            {
                if (uiFunction is IDtmUiFunctionDualMode)
                {
                    return typeof(IDtmUiFunctionDualMode);
                }
                if (uiFunction is IDtmUiFunctionNonModal)
                {
                    return typeof(IDtmUiFunctionNonModal);
                }
                if (uiFunction is IDtmUiFunctionModal)
                {
                    return typeof(IDtmUiFunctionModal);
                }
                if (uiFunction is ICommandFunction)
                {
                    return typeof(IDtmUiCommandFunction);
                }
                return typeof(IDtmUiFunction);
            }
        }

        /// <summary>
        /// Lives in the surrogate's AppDomain and takes the calls of a UI function's table: async callbacks and progress,
        /// and calls on objects of the surrogate-side table, go to that table; events and all else to the host.
        /// </summary>
        private sealed class InvocationRouter : MarshalByRefObject, IGenericInvocation
        {
            private readonly ManagedObjectTable _uiFunctionTable;
            private readonly IGenericInvocation _hostInvocation;

            public InvocationRouter(ManagedObjectTable uiFunctionTable, IGenericInvocation hostInvocation)
            {
                _uiFunctionTable = uiFunctionTable;
                _hostInvocation = hostInvocation;
            }

            public InvokeResult InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
            {
                var toUiFunctionTable = method.MethodType == MethodType.AsyncCallback
                    || method.MethodType == MethodType.Progress
                    || (method.MethodType != MethodType.Event && IsHeldByUiFunctionTable(target));
                return (toUiFunctionTable ? _uiFunctionTable.LocalInvocation : _hostInvocation).InvokeMethod(target, method, parameterCarriers);
            }

            public void InvokeDispose(ObjectReference target)
            {
                (IsHeldByUiFunctionTable(target) ? _uiFunctionTable.LocalInvocation : _hostInvocation).InvokeDispose(target);
            }

            public void Release(ObjectReference target, int referenceCount)
            {
                (IsHeldByUiFunctionTable(target) ? _uiFunctionTable.LocalInvocation : _hostInvocation).Release(target, referenceCount);
            }

            public override object InitializeLifetimeService()
            {
                return null;
            }

            private bool IsHeldByUiFunctionTable(ObjectReference target)
            {
                return _uiFunctionTable.GetObject<object>(target) != null;
            }
        }
    }
}
