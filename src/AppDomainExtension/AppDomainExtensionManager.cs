using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Lifetime;
using AppDomainExtension.Configuration;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm.Ui;
using Cynorix.InteractionManagement;
using Cynorix.InteractionManagement.Configuration;
using OEMFDTContainer.Runtime.Utilities.DtmUiHosting;

namespace AppDomainExtension
{
    /// <summary>
    /// Loads each DTM UI function in an AppDomain of its own and hosts its control there.
    /// </summary>
    internal sealed class AppDomainExtensionManager : IDisposable
    {
        private readonly InteractionManagerConfiguration _interactionManagerConfiguration;
        private readonly List<AppDomain> _appDomains;
        private readonly Dictionary<IDtmUiFunction, DtmUiFunctionLoader> _loaders;

        // Keeps the UI functions of the other AppDomains alive for as long as the manager lives.
        private readonly ClientSponsor _sponsor;

        public AppDomainExtensionManager(AppDomainExtensionConfiguration configuration, InteractionManagerConfiguration interactionManagerConfiguration)
        {
            _interactionManagerConfiguration = interactionManagerConfiguration;
            _appDomains = new List<AppDomain>();
            _loaders = new Dictionary<IDtmUiFunction, DtmUiFunctionLoader>();
            _sponsor = new ClientSponsor();
        }

        public IDtmUiFunction CreateDtmUiFunctionProxy(DtmObjectLoadingInfo objectLoadingInfo)
        {
            var appDomain = AppDomain.CreateDomain(objectLoadingInfo.DtmObjectRef.ClassName, null, AppDomain.CurrentDomain.SetupInformation);
            _appDomains.Add(appDomain);

            var loader = (DtmUiFunctionLoader)appDomain.CreateInstanceAndUnwrap(typeof(DtmUiFunctionLoader).Assembly.FullName, typeof(DtmUiFunctionLoader).FullName);
            var uiFunction = loader.Load(_interactionManagerConfiguration, objectLoadingInfo);

            _sponsor.Register((MarshalByRefObject)uiFunction);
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
            foreach (var appDomain in _appDomains)
            {
                AppDomain.Unload(appDomain);
            }

            _appDomains.Clear();
            _loaders.Clear();
        }

        private sealed class DtmUiFunctionLoader : MarshalByRefObject
        {
            private IDtmUiFunction _uiFunction;
            private WpfHost _host;

            public IDtmUiFunction Load(InteractionManagerConfiguration configuration, DtmObjectLoadingInfo objectLoadingInfo)
            {
                var interactionManager = new InteractionManager(configuration);
                interactionManager.Initialize(true);
                _uiFunction = interactionManager.LoadDtmUiFunction(objectLoadingInfo);
                return _uiFunction;
            }

            public IntPtr CreateControl()
            {
                _host = WpfHost.WrapDtmUiControl(((IDtmUiControlFunction)_uiFunction).CreateControl(), GetType().Name);
                return _host.HwndSourceHandle;
            }

            public void CloseControl()
            {
                _host.Dispose();
                _host = null;
            }

            public override object InitializeLifetimeService()
            {
                // The manager, not a lease, decides how long the loader lives.
                return null;
            }
        }
    }
}
