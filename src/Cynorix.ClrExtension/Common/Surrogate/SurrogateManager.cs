/*
 * Loads objects for a host process through an interaction manager, registers each one in a managed
 * object table, and returns ObjectReference handles for them. It also hosts the UI controls of
 * those objects as native windows. Setup must supply the table and Initialize must create the
 * interaction manager before any load call, because both fields are used without null checks. UI
 * loading, window creation and window closing run synchronously through
 * App.SynchronizationContext.Send, while the other loads run on the calling thread. When the
 * app-domain creation mode is not Default, UI functions and their controls go through the
 * AppDomainExtensionManager instead of the interaction manager and the local host dictionary.
 * Method invocation, disposal and release calls are forwarded to the table's LocalInvocation.
 */
using Cynorix.ClrExtension.Common.HostProcess;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Exceptions;
using Cynorix.InteractionManagement;
using Cynorix.InteractionManagement.Configuration;
using OEMFDTContainer.Runtime.Utilities.DtmUiHosting;
using AppDomainExtension;
using AppDomainExtension.Configuration;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;

namespace Cynorix.ClrExtension.Common.Surrogate
{
    /// <summary>
    /// Represents the object that manages native <see cref="Cynorix.Dtm.IDtm"/> object.
    /// </summary>
    internal class SurrogateManager : ISurrogateManager, IGenericInvocation, IDisposable
    {
        /// <summary>
        /// Maps each UI function reference to the WpfHost that wraps its control.
        /// InternalCreateClientWindow fills it and InternalCloseClientWindow empties it, and only
        /// in Default app-domain mode.
        /// </summary>
        private readonly Dictionary<ObjectReference, WpfHost> _dtmUiHosts;
        /// <summary>
        /// Guards every access to _dtmUiHosts, since the dictionary itself is not synchronized.
        /// </summary>
        private readonly object _dtmUiHostsLock;

        /// <summary>
        /// One of the two threads whose CurrentUICulture ChangeCulture updates.
        /// </summary>
        private readonly Thread _mainGuiThread;

        /// <summary>
        /// Captured in the constructor as the thread that builds this instance. The manager must
        /// therefore be created on the thread that ChangeCulture should update alongside the GUI
        /// thread.
        /// </summary>
        private readonly Thread _serverThread;

        /// <summary>
        /// Null until Initialize runs, which Dispose tolerates.
        /// </summary>
        private IInteractionManager _interactionManager;
        /// <summary>
        /// Every load and invocation method dereferences this table, so Setup has to run before
        /// them.
        /// </summary>
        private IManagedObjectTable _managedObjectTable;

        /// <summary>
        /// AppDomainCreationMode in _appDomainConfiguration decides, in each UI method, whether
        /// _appDomainLoader or the interaction manager and WpfHost path handles the call.
        /// </summary>
        private AppDomainExtensionManager _appDomainLoader;
        private AppDomainExtensionConfiguration _appDomainConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="SurrogateManager"/> class.
        /// </summary>
        /// <param name="mainGuiThread"></param>
        public SurrogateManager(Thread mainGuiThread)
        {
            _dtmUiHosts = new Dictionary<ObjectReference, WpfHost>();
            _dtmUiHostsLock = new object();
            _mainGuiThread = mainGuiThread;
            _serverThread = Thread.CurrentThread;
        }

        public void Setup(IManagedObjectTable managedObjectTable)
        {
            // Only stores the table. Initialize passes the stored value on to the
            // AppDomainExtensionManager, so Setup has to run first or the loader gets null.
            _managedObjectTable = managedObjectTable;
        }

        public void Dispose()
        {
            // The interaction manager is disposed only if its runtime type implements IDisposable,
            // and the field is left assigned afterwards.
            if (_interactionManager != null)
            {
                var disposable = _interactionManager as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            if (_appDomainLoader != null)
            {
                // The loader is cleared after disposal, so a repeated Dispose call skips it.
                _appDomainLoader.Dispose();
                _appDomainLoader = null;
            }
        }

        public void Initialize(SurrogateConfiguration surrogateConfiguration)
        {
            if (surrogateConfiguration == null)
            {
                throw new System.ArgumentNullException(nameof(surrogateConfiguration));
            }

            // A null or empty app-domain XML falls back to Default creation mode. In that mode UI
            // functions are loaded by the interaction manager and hosted in WpfHost in this
            // process.
            if (string.IsNullOrEmpty(surrogateConfiguration.AppDomainExtensionConfiguration))
            {
                _appDomainConfiguration = new AppDomainExtensionConfiguration
                {
                    AppDomainCreationMode = AppDomainCreationMode.Default
                };
            }
            else
            {
                // Any exception from deserializing the XML propagates to the caller, leaving the
                // interaction manager uncreated.
                _appDomainConfiguration = DeserializeAppDomainConfiguration(surrogateConfiguration.AppDomainExtensionConfiguration);
            }

            InteractionManagerConfiguration interactionManagerConfiguration = null;
            // Interaction manager settings are optional. With a null or empty string the
            // configuration stays null and the parameterless InteractionManager constructor is
            // used below.
            if (!string.IsNullOrEmpty(surrogateConfiguration.InteractionManagerConfiguration))
            {
                using (var reader = XmlReader.Create(new StringReader(surrogateConfiguration.InteractionManagerConfiguration)))
                {
                    interactionManagerConfiguration = (InteractionManagerConfiguration)new DataContractSerializer(typeof(InteractionManagerConfiguration)).ReadObject(reader);
                }
            }


            // Create an Interaction Manager according to the configuration.
            _appDomainLoader = new AppDomainExtensionManager(_appDomainConfiguration, interactionManagerConfiguration, _managedObjectTable);
            if (interactionManagerConfiguration != null)
            {
                _interactionManager = new InteractionManager(interactionManagerConfiguration);
            }
            else
            {
                _interactionManager = new InteractionManager();
            }
            // Runs after the loader is built. If it throws, both _appDomainLoader and
            // _interactionManager are already assigned, so Dispose can still release them.
            _interactionManager.Initialize(true);
        }

        /// <summary>
        /// Loads through the interaction manager. A thrown exception and a null result both become
        /// a ClrExtensionException whose message lists assembly path, assembly name and class name.
        /// On success the object is added to the table and its new reference is returned.
        /// </summary>
        public ObjectReference LoadDtm(DtmObjectLoadingInfo objectLoadingInfo)
        {
            // Read before the try block, so the error message can still be built when loading
            // throws.
            Cynorix.Dtm.DynamicClassReference classReference = objectLoadingInfo.DtmObjectRef;
            Cynorix.Dtm.IDtm realDtm;
            try
            {
                realDtm = _interactionManager.LoadDtm(objectLoadingInfo);
            }
            catch (Exception ex)
            {
                throw new ClrExtensionException(FormatLoadErrorMessage(classReference), ex);
            }

            if (realDtm == null)
            {
                throw new ClrExtensionException(FormatLoadErrorMessage(classReference));
            }

            // Add to object management.
            return _managedObjectTable.AddLocalObject(realDtm);
        }

        /// <summary>
        /// Blocks the caller until DoLoadDtmUi has run in the UI synchronization context, then
        /// returns the reference it produced.
        /// </summary>
        public ObjectReference LoadDtmUi(DtmObjectLoadingInfo objectLoadingInfo)
        {

            return App.SynchronizationContext.Send(DoLoadDtmUi, objectLoadingInfo);
        }

        /// <summary>
        /// Same load, wrap-error and register sequence as LoadDtm, applied to an info builder.
        /// </summary>
        public ObjectReference LoadDtmInfoBuilder(DtmObjectLoadingInfo objectLoadingInfo)
        {
            Cynorix.Dtm.DynamicClassReference classReference = objectLoadingInfo.DtmObjectRef;
            Cynorix.Dtm.IDtmInfoBuilder realDtmInfoBuilder;
            try
            {
                realDtmInfoBuilder = _interactionManager.LoadDtmInfoBuilder(objectLoadingInfo);
            }
            catch (Exception ex)
            {
                throw new ClrExtensionException(FormatLoadErrorMessage(classReference), ex);
            }

            if (realDtmInfoBuilder == null)
            {
                throw new ClrExtensionException(FormatLoadErrorMessage(classReference));
            }

            // Add to object management.
            return _managedObjectTable.AddLocalObject(realDtmInfoBuilder);
        }

        /// <summary>
        /// Same load, wrap-error and register sequence as LoadDtm, applied to a static function.
        /// </summary>
        public ObjectReference LoadStaticFunction(DtmObjectLoadingInfo objectLoadingInfo)
        {
            Cynorix.Dtm.DynamicClassReference classReference = objectLoadingInfo.DtmObjectRef;
            Cynorix.Dtm.Functions.IStaticFunction realStaticFunction;
            try
            {
                realStaticFunction = _interactionManager.LoadStaticFunction(objectLoadingInfo);
            }
            catch (Exception ex)
            {
                throw new ClrExtensionException(FormatLoadErrorMessage(classReference), ex);
            }

            if (realStaticFunction == null)
            {
                throw new ClrExtensionException(FormatLoadErrorMessage(classReference));
            }

            // Add to object management.
            return _managedObjectTable.AddLocalObject(realStaticFunction);
        }

        /// <summary>
        /// Resolves the registered UI function on the calling thread, then creates its native
        /// window in the UI context and returns that window's handle.
        /// </summary>
        public IntPtr CreateClientWindow(ObjectReference dtmUiFunctionRef)
        {
            Cynorix.Dtm.Ui.IDtmUiControlFunction dtmUiControlFunction;

            
            // Example: a reference whose ImplementedInterface parses to IDtmUiFunctionModal is
            // fetched as that interface. Any type other than the modal and non-modal ones is
            // fetched as IDtmUiControlFunction.
            var implementedType = TypeParser.GetType(dtmUiFunctionRef.ImplementedInterface);
            if (implementedType == typeof(Cynorix.Dtm.Ui.IDtmUiFunctionModal))
            {
                dtmUiControlFunction = _managedObjectTable.GetObject<Cynorix.Dtm.Ui.IDtmUiFunctionModal>(dtmUiFunctionRef);
            }
            else if (implementedType == typeof(Cynorix.Dtm.Ui.IDtmUiFunctionNonModal))
            {
                dtmUiControlFunction = _managedObjectTable.GetObject<Cynorix.Dtm.Ui.IDtmUiFunctionNonModal>(dtmUiFunctionRef);
            }
            else
            {
                dtmUiControlFunction = _managedObjectTable.GetObject<Cynorix.Dtm.Ui.IDtmUiControlFunction>(dtmUiFunctionRef);
            }

            // A null from the table is reported as an ArgumentException against dtmUiFunctionRef,
            // before any UI work is queued.
            if (dtmUiControlFunction == null)
            {
                throw new ArgumentException(Resources.CouldNotFoundSpecifiedDtmUiFunction, "dtmUiFunctionRef");
            }

            // The lambda captures the already resolved function, so only control creation and host
            // bookkeeping run in the UI context.
            return App.SynchronizationContext.Send(() => InternalCreateClientWindow(dtmUiFunctionRef, dtmUiControlFunction));
        }

        /// <summary>
        /// Runs synchronously in the UI context, where the control was created, so its host is
        /// disposed on that same context.
        /// </summary>
        public void CloseClientWindow(ObjectReference dtmUiFunctionRef)
        {
            App.SynchronizationContext.Send(() => InternalCloseClientWindow(dtmUiFunctionRef));
        }

        /// <summary>
        /// Sets only CurrentUICulture, not CurrentCulture, and only on the GUI thread and the
        /// constructing thread; other threads keep their culture.
        /// </summary>
        public void ChangeCulture(CultureInfo culture)
        {
            _mainGuiThread.CurrentUICulture = culture;
            _serverThread.CurrentUICulture = culture;
        }

        public InvokeResult InvokeMethod(ObjectReference target, Common.Messages.MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
        {
            return _managedObjectTable.LocalInvocation.InvokeMethod(target, method, parameterCarriers);
        }

        public void InvokeDispose(ObjectReference target)
        {
            _managedObjectTable.LocalInvocation.InvokeDispose(target);
        }

        /// <summary>
        /// Explicit implementation, so Release can be called only through an IGenericInvocation
        /// reference.
        /// </summary>
        void IGenericInvocation.Release(ObjectReference target, int referenceCount)
        {
            _managedObjectTable.LocalInvocation.Release(target, referenceCount);
        }

        /// <summary>
        /// Used by DoLoadDtmUi. Builds a three-line message from the class reference in the loading
        /// info and writes "(null)" for a missing assembly info, path, name or class name. Example:
        /// an assembly info with a Path but no Name gives the line "Assembly Name: (null)".
        /// </summary>
        private static string FormatLoadErrorMessage(DtmObjectLoadingInfo objectLoadingInfo)
        {
            StringBuilder errorMessageBuilder = new StringBuilder();

            var assemblyInfo = objectLoadingInfo.DtmObjectRef.AssemblyInfo;
            errorMessageBuilder.AppendLine(@"Failed to load a DTM object in the surrogate process.");
            errorMessageBuilder.Append(@"Assembly Path: ");
            if (assemblyInfo != null && assemblyInfo.Path != null)
            {
                errorMessageBuilder.AppendLine(assemblyInfo.Path.ToString());
            }
            else
            {
                errorMessageBuilder.AppendLine(@"(null)");
            }
            errorMessageBuilder.Append(@"Assembly Name: ");
            if (assemblyInfo != null && assemblyInfo.Name != null)
            {
                errorMessageBuilder.AppendLine(assemblyInfo.Name);
            }
            else
            {
                errorMessageBuilder.AppendLine(@"(null)");
            }
            string className = objectLoadingInfo.DtmObjectRef.ClassName;
            errorMessageBuilder.Append(@"Class Name: ");
            errorMessageBuilder.AppendLine(className ?? @"(null)");

            return errorMessageBuilder.ToString();
        }


        /// <summary>
        /// Produces the same text as the overload above, starting from a DynamicClassReference.
        /// Only AssemblyInfo and its members are null-checked, so classReference itself must be
        /// non-null.
        /// </summary>
        private static string FormatLoadErrorMessage(Dtm.DynamicClassReference classReference)
        {
            StringBuilder errorMessageBuilder = new StringBuilder();

            errorMessageBuilder.AppendLine(@"Failed to load a DTM object in the surrogate process.");
            errorMessageBuilder.Append(@"Assembly Path: ");
            if (classReference.AssemblyInfo != null && classReference.AssemblyInfo.Path != null)
            {
                errorMessageBuilder.AppendLine(classReference.AssemblyInfo.Path.ToString());
            }
            else
            {
                errorMessageBuilder.AppendLine(@"(null)");
            }
            errorMessageBuilder.Append(@"Assembly Name: ");
            if (classReference.AssemblyInfo != null && classReference.AssemblyInfo.Name != null)
            {
                errorMessageBuilder.AppendLine(classReference.AssemblyInfo.Name);
            }
            else
            {
                errorMessageBuilder.AppendLine(@"(null)");
            }
            errorMessageBuilder.Append(@"Class Name: ");
            errorMessageBuilder.AppendLine(classReference.ClassName ?? @"(null)");

            return errorMessageBuilder.ToString();
        }

        /// <summary>
        /// Returns ClassName for the three UiFunctionInfo subtypes tested and null for any other
        /// subtype.
        /// </summary>
        private static string GetClassName(Cynorix.Deployment.UiFunctionInfo uiFunctionInfo)
        {
            if (uiFunctionInfo is Cynorix.Deployment.UiControlFunctionInfo)
            {
                return uiFunctionInfo.ClassName;
            }
            if (uiFunctionInfo is Cynorix.Deployment.UiAppFunctionInfo)
            {
                return uiFunctionInfo.ClassName;
            }
            if (uiFunctionInfo is Cynorix.Deployment.UiCommandFunctionInfo)
            {
                return uiFunctionInfo.ClassName;
            }
            return null;
        }

        /// <summary>
        /// Runs in the UI context. In a non-Default app-domain mode the function is a proxy from
        /// _appDomainLoader; otherwise the interaction manager loads it directly. Failures and null
        /// results become ClrExtensionException with the loading-info message.
        /// </summary>
        private ObjectReference DoLoadDtmUi(DtmObjectLoadingInfo objectLoadingInfo)
        {
            Cynorix.Dtm.Ui.IDtmUiFunction uiFunction;
            try
            {
                if (_appDomainConfiguration.AppDomainCreationMode != AppDomainCreationMode.Default)
                {
                    uiFunction = _appDomainLoader.CreateDtmUiFunctionProxy(objectLoadingInfo);
                }
                else
                {
                    uiFunction = _interactionManager.LoadDtmUiFunction(objectLoadingInfo);
                }
                
            }
            catch (Exception ex)
            {
                throw new ClrExtensionException(FormatLoadErrorMessage(objectLoadingInfo), ex);
            }

            if (uiFunction == null)
            {
                throw new ClrExtensionException(FormatLoadErrorMessage(objectLoadingInfo));
            }

            // The casts are tried in order: dual mode, then non-modal, then modal. The first match
            // decides which static type is handed to AddLocalObject, so an object implementing
            // several of these interfaces is added as the earliest one.
            var dualModeUiFunction = uiFunction as IDtmUiFunctionDualMode;
            if (dualModeUiFunction != null)
            {
                // Add to object management.
                return _managedObjectTable.AddLocalObject(dualModeUiFunction);
            }

            var nonModalUiFunction = uiFunction as Cynorix.Dtm.Ui.IDtmUiFunctionNonModal;
            if (nonModalUiFunction != null)
            {
                // Add to object management.
                return _managedObjectTable.AddLocalObject(nonModalUiFunction);
            }

            var modalUiFunction = uiFunction as Cynorix.Dtm.Ui.IDtmUiFunctionModal;
            if (modalUiFunction != null)
            {
                // Add to object management.
                return _managedObjectTable.AddLocalObject(modalUiFunction);
            }

            // A command function that matched none of the UI interfaces is wrapped, so that one
            // object exposes both its UI and its command members as IDtmUiCommandFunction.
            if (uiFunction is Cynorix.Dtm.Functions.ICommandFunction)
            {
                IDtmUiCommandFunction uiCommandFunction = new DtmUiCommandFunctionWrapper(uiFunction);
                // Add to object management.
                return _managedObjectTable.AddLocalObject(uiCommandFunction);
            }

            // Add to object management.
            return _managedObjectTable.AddLocalObject(uiFunction);
        }

        /// <summary>
        /// In non-Default mode the app-domain loader creates the control and returns its handle,
        /// and nothing is stored in _dtmUiHosts. Otherwise the control is wrapped in a WpfHost,
        /// recorded under the reference for later closing, and the host's HwndSource handle is
        /// returned.
        /// </summary>
        private IntPtr InternalCreateClientWindow(ObjectReference dtmUiFunctionRef, Cynorix.Dtm.Ui.IDtmUiControlFunction dtmUiControlFunction)
        {
            if (_appDomainConfiguration.AppDomainCreationMode != AppDomainCreationMode.Default)
            {
                return _appDomainLoader.CreateDtmUiFunctionControl((Cynorix.Dtm.Ui.IDtmUiFunction)dtmUiControlFunction);
            }

            var hwndHost = WpfHost.WrapDtmUiControl(dtmUiControlFunction.CreateControl(), GetType().Name);

            lock (_dtmUiHostsLock)
            {
                // Dictionary.Add throws ArgumentException if this reference already has a window,
                // so each reference can hold only one open window until it is closed.
                _dtmUiHosts.Add(dtmUiFunctionRef, hwndHost);
            }
            return hwndHost.HwndSourceHandle;
        }

        private void InternalCloseClientWindow(ObjectReference dtmUiFunctionRef)
        {
            // Fetched first because the app-domain path needs the function itself, while the
            // Default path needs only the reference.
            var uiFunction = _managedObjectTable.GetObject<Cynorix.Dtm.Ui.IDtmUiFunction>(dtmUiFunctionRef);
            if (_appDomainConfiguration.AppDomainCreationMode != AppDomainCreationMode.Default)
            {
                _appDomainLoader.CloseDtmUiFunctionControl(uiFunction);
                return;
            }

            // Get the host of the user interface.
            WpfHost hostedControl;
            lock (_dtmUiHostsLock)
            {
                // The indexer throws KeyNotFoundException if no window was created for this
                // reference or it was already closed. The host is disposed outside the lock.
                hostedControl = _dtmUiHosts[dtmUiFunctionRef];
                _dtmUiHosts.Remove(dtmUiFunctionRef);
            }
            hostedControl.Dispose();
        }

        /// <summary>
        /// Malformed XML, or a root element of another type, makes ReadObject throw. Initialize
        /// does not catch this.
        /// </summary>
        private static AppDomainExtensionConfiguration DeserializeAppDomainConfiguration(string configurationXml)
        {
            using (StringReader stringReader = new StringReader(configurationXml))
            {
                using (var xmlReader = XmlReader.Create(stringReader))
                {
                    return (AppDomainExtensionConfiguration)new DataContractSerializer(typeof(AppDomainExtensionConfiguration)).ReadObject(xmlReader);
                }
            }
        }

        /// <summary>
        /// Adapts one object that implements both IDtmUiFunction and ICommandFunction to
        /// IDtmUiCommandFunction. Lifecycle and property members go to _uiFunction, and execution
        /// members go to _commandFunction.
        /// </summary>
        private class DtmUiCommandFunctionWrapper : IDtmUiCommandFunction
        {
            private readonly Cynorix.Dtm.Ui.IDtmUiFunction _uiFunction;
            private readonly Cynorix.Dtm.Functions.ICommandFunction _commandFunction;

            /// <summary>
            /// Both fields point at the same object viewed through two interfaces. A null argument
            /// throws ArgumentNullException, and an object without IDtmUiFunction throws
            /// ArgumentException.
            /// </summary>
            public DtmUiCommandFunctionWrapper(object uiCommandFunction)
            {
                if (uiCommandFunction == null)
                {
                    throw new ArgumentNullException("uiCommandFunction");
                }

                _uiFunction = uiCommandFunction as Cynorix.Dtm.Ui.IDtmUiFunction;
                if (_uiFunction == null)
                {
                    throw new ArgumentException(@"The DTM UI Command Function should implements the interface IDtmUiFunctionNonModal.", "uiCommandFunction");
                }

                _commandFunction = uiCommandFunction as Cynorix.Dtm.Functions.ICommandFunction;
                if (_uiFunction == null)
                {
                    throw new ArgumentException(@"The DTM UI Command Function should implements the interface IDtmUiFunctionModal.", "uiCommandFunction");
                }
            }

            /// <summary>
            /// Forwards all arguments unchanged to the wrapped UI function.
            /// </summary>
            public IAsyncResult BeginInit(string dtmRootPath, int functionId, string initData, Cynorix.Dtm.TypeInfo dtmTypeInfo, Cynorix.Dtm.IDtmUiMessaging dtmUiMessaging, Cynorix.UserInfo userInfo, Cynorix.Frame.IFrame frame, Cynorix.Dtm.Ui.CloseMeRequestHandler closeMeRequestCallback, Guid invokeId, bool showIdentificationArea, Cynorix.ProgressCallback progress, AsyncCallback callback, object asyncState)
            {
                return _uiFunction.BeginInit(dtmRootPath, functionId, initData, dtmTypeInfo, dtmUiMessaging, userInfo, frame, closeMeRequestCallback, invokeId, showIdentificationArea, progress, callback, asyncState);
            }

            public void EndInit(IAsyncResult asyncResult)
            {
                _uiFunction.EndInit(asyncResult);
            }

            public IAsyncResult BeginClose(Cynorix.ProgressCallback progress, AsyncCallback callback, object asyncState)
            {
                return _uiFunction.BeginClose(progress, callback, asyncState);
            }

            public Cynorix.Dtm.Functions.FunctionResult EndClose(IAsyncResult asyncResult)
            {
                return _uiFunction.EndClose(asyncResult);
            }

            public string DtmSystemGuiLabel
            {
                get
                {
                    return _uiFunction.DtmSystemGuiLabel;
                }
                set
                {
                    _uiFunction.DtmSystemGuiLabel = value;
                }
            }

            public Cynorix.Frame.TraceEventType TraceLevel
            {
                get
                {
                    return _uiFunction.TraceLevel;
                }
                set
                {
                    _uiFunction.TraceLevel = value;
                }
            }

            /// <summary>
            /// Execution calls reach the wrapped object through its ICommandFunction view.
            /// </summary>
            public IAsyncResult BeginExecute(int functionId, Cynorix.CynorixList<Cynorix.Dtm.Functions.FunctionArgument> parameters, Cynorix.ProgressCallback progress, AsyncCallback callback, object asyncState)
            {
                return _commandFunction.BeginExecute(functionId, parameters, progress, callback, asyncState);
            }

            public void CancelExecute(IAsyncResult asyncResult)
            {
                _commandFunction.CancelExecute(asyncResult);
            }

            public Cynorix.Dtm.Functions.FunctionResult EndExecute(IAsyncResult asyncResult)
            {
                return _commandFunction.EndExecute(asyncResult);
            }
        }
    }
}
