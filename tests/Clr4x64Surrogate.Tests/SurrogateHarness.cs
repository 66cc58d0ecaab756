/*
 * Builds the surrogate and a host side in one process, so tests can drive the surrogate without a
 * pipe. Requests go through TestServiceHost straight to the SurrogateManager. Two
 * ManagedObjectTable instances, one per side, reach each other through Loopback objects that
 * serialize every argument and result, so neither side shares an instance with the other. The
 * constructor wires both loopbacks before it sends the InitializeRequest. HostFrame gives the host
 * side a frame whose progress calls can be checked afterwards. Dispose tears the parts down and
 * restores the UI culture, which a ChangeCultureRequest alters on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows;
using Cynorix.ClrExtension.Common.HostProcess;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Surrogate;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;
using Cynorix.Frame.Ui;
using OEMFDTContainer.Runtime.Utilities;
using SampleDtm;

namespace Clr4x64Surrogate.Tests
{
    /// <summary>
    /// Joins the surrogate's classes as App.StartServer does; requests go straight to HandleRequest, and the surrogate
    /// table's remote invocation reaches a second table that stands for the host's side.
    /// </summary>
    internal sealed class SurrogateHarness : IDisposable
    {
        /// <summary>
        /// Captured at construction because handling a ChangeCultureRequest changes the current
        /// thread's UI culture. Dispose puts it back so later tests on this thread don't inherit
        /// it.
        /// </summary>
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;
        private readonly SurrogateManager _surrogateManager;
        private readonly TestServiceHost _serviceHost;
        private readonly ManagedObjectTable _hostTable;

        /// <summary>
        /// Remote calls from the surrogate table go through toHost into the host table's
        /// LocalInvocation. Calls from the host table go through toSurrogate into the
        /// SurrogateManager. Both loopbacks are created first and given their targets only after
        /// the tables exist, because each table takes its loopback in its constructor. A null
        /// configuration becomes a default SurrogateConfiguration.
        /// </summary>
        public SurrogateHarness(SurrogateConfiguration configuration = null)
        {
            var toHost = new Loopback();
            var toSurrogate = new Loopback();
            _surrogateManager = new SurrogateManager(new Thread(() => { }));
            _serviceHost = new TestServiceHost(_surrogateManager);
            SurrogateTable = new ManagedObjectTable(toHost, 1000);
            // The manager gets the surrogate table before any request is handled, since loaded
            // DTMs are afterwards found in this table.
            _surrogateManager.Setup(SurrogateTable);
            _hostTable = new ManagedObjectTable(toSurrogate, 1000);
            toHost.Target = _hostTable.LocalInvocation;
            toSurrogate.Target = _surrogateManager;
            // If initialization throws, the tables, service host and manager already built are
            // disposed before the exception goes on, because the caller never gets a harness to
            // dispose.
            try
            {
                Handle(new InitializeRequest { SurrogateConfiguration = configuration ?? new SurrogateConfiguration() });
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Surrogate side's table: the loaded objects live here and are looked up by the references
        /// that the responses carry.
        /// </summary>
        public ManagedObjectTable SurrogateTable { get; }

        /// <summary>
        /// Runs the request synchronously on the calling thread through the service host's
        /// HandleRequest. Exceptions from the handler reach the caller, which the tests'
        /// Assert.Throws rely on.
        /// </summary>
        public TransporterResponse Handle(TransporterRequest request) => _serviceHost.Handle(request);

        // The CodeBase, not the Location: under xunit's shadow copying, a new AppDomain loading the Location would bind
        // the assembly's references to the test domain's copies.
        public static DtmObjectLoadingInfo LoadingInfo(Type type) => new DtmObjectLoadingInfo
        {
            DtmObjectRef = new DynamicClassReference
            {
                ClassName = type.FullName,
                AssemblyInfo = new AssemblyInfo { Path = new Uri(type.Assembly.CodeBase) }
            },
            DtmRootPath = Path.GetDirectoryName(new Uri(type.Assembly.CodeBase).LocalPath)
        };

        /// <summary>Loads the sample DTM through HandleRequest: returns the reference the host gets, and the DTM the table holds.</summary>
        public ObjectReference LoadDtm(out DeviceDtm dtm)
        {
            // The response's DtmReference is what the host would hold, and the same reference
            // looked up in the surrogate table yields the DTM object itself. The as cast leaves
            // dtm null if the table holds a DTM of another class.
            var reference = ((LoadDtmResponse)Handle(new LoadDtmRequest { LoadingInfo = LoadingInfo(typeof(DeviceDtm)), UiCulture = "en-US" })).DtmReference;
            dtm = SurrogateTable.GetObject<IDtm>(reference) as DeviceDtm;
            return reference;
        }

        /// <summary>Loads a DTM UI function through HandleRequest, with App's synchronization context running on this thread.</summary>
        public ObjectReference LoadDtmUi(Type type)
        {
            // App.SynchronizationContext is static and shared. It is swapped for one that runs
            // work inline on this thread and restored in finally, so even a failing load leaves
            // the previous context for later tests.
            var synchronizationContext = App.SynchronizationContext;
            App.SynchronizationContext = new CallingThreadSynchronizationContext();
            try
            {
                return ((LoadDtmUiResponse)Handle(new LoadDtmUiRequest { LoadingInfo = LoadingInfo(type), UiCulture = "en-US" })).DtmUiReference;
            }
            finally
            {
                App.SynchronizationContext = synchronizationContext;
            }
        }

        /// <summary>The host's proxy of the DTM.</summary>
        public IDtm HostDtm(ObjectReference reference) => HostObject<IDtm>(reference);

        /// <summary>The host's proxy of an object of the surrogate.</summary>
        public T HostObject<T>(ObjectReference reference) => (T)_hostTable.GetOrAddRemoteObject(reference);

        public void Dispose()
        {
            // Parts are disposed in the reverse order of construction, and the UI culture is reset
            // last.
            _hostTable.Dispose();
            SurrogateTable.Dispose();
            _serviceHost.Dispose();
            _surrogateManager.Dispose();
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
        }

        private sealed class TestServiceHost : SurrogateManagerServiceHost
        {
            public TestServiceHost(ISurrogateManager localService)
                : base(localService)
            {
            }

            /// <summary>
            /// Hands the request to the base class's HandleRequest; the harness calls this instead
            /// of sending over a channel.
            /// </summary>
            public TransporterResponse Handle(TransporterRequest request) => HandleRequest(request);
        }

        /// <summary>
        /// Runs every action inline: Send and Post alike return only after the work has finished on
        /// the calling thread, so nothing waits for a dispatcher.
        /// </summary>
        private sealed class CallingThreadSynchronizationContext : ISynchronizationContext
        {
            public void Send(Action action) => action();

            public TResult Send<TResult>(Func<TResult> function) => function();

            public TResult Send<T, TResult>(Func<T, TResult> function, T argument) => function(argument);

            public void Post(Action action) => action();

            public void Post(Action<object> action, object state) => action(state);
        }

        /// <summary>Stands for the pipe: hands each call to the other side as a serialized copy.</summary>
        private sealed class Loopback : IGenericInvocation
        {
            /// <summary>
            /// The other side's invocation. It must be set before the first call, or the call
            /// throws a NullReferenceException.
            /// </summary>
            public IGenericInvocation Target { get; set; }

            /// <summary>
            /// Target, method and carriers go across as copies, and the result comes back as a
            /// copy. The carriers are first collected into a List so the formatter serializes a
            /// concrete list rather than whatever enumerable was passed; null carriers stay null.
            /// </summary>
            public InvokeResult InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers) =>
                Copy(Target.InvokeMethod(Copy(target), Copy(method), Copy(parameterCarriers?.ToList())));

            public void InvokeDispose(ObjectReference target) => Target.InvokeDispose(Copy(target));

            /// <summary>
            /// Only the reference is copied; the count is an int and passes as it is.
            /// </summary>
            public void Release(ObjectReference target, int referenceCount) => Target.Release(Copy(target), referenceCount);

            /// <summary>
            /// Deep copy through BinaryFormatter, so every type that crosses must be serializable
            /// or Serialize throws. Null is returned at once, since there is no object graph to
            /// serialize.
            /// </summary>
            private static T Copy<T>(T value)
            {
                if (value == null)
                    return value;
                var formatter = new BinaryFormatter();
                using (var stream = new MemoryStream())
                {
                    formatter.Serialize(stream, value);
                    // Rewinds so Deserialize reads from the start of what was just written.
                    stream.Position = 0;
                    return (T)formatter.Deserialize(stream);
                }
            }
        }
    }

    /// <summary>The host's frame: its UI keeps the last progress message and cancel callback it was shown.</summary>
    internal sealed class HostFrame : IFrame, IFrameUi
    {
        /// <summary>
        /// Overwritten by each ShowProgress call, and null until the first one.
        /// </summary>
        public string ProgressMessage { get; private set; }

        public CancelEventHandler CancelCallback { get; private set; }

        public IFrameUi FrameUi => this;

        /// <summary>
        /// Returns null as its IProgressUi, so callers get no progress object to update or close.
        /// </summary>
        public IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            ProgressMessage = message;
            CancelCallback = cancelCallback;
            return null;
        }

        /// <summary>
        /// Only FrameUi and ShowProgress are meant to be reached; this and every member below throw
        /// NotSupportedException.
        /// </summary>
        public ITopology Topology => throw new NotSupportedException();

        public ITrace Trace => throw new NotSupportedException();

        public IAuditTrail AuditTrail => throw new NotSupportedException();

        public IProcessImageValidation ProcessImageValidation => throw new NotSupportedException();

        public IPhysicalTopology PhysicalTopology => throw new NotSupportedException();

        public Version CynorixVersion => throw new NotSupportedException();

        public MessageBoxResult ShowMessageBox(string messageBoxText) => throw new NotSupportedException();

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption) => throw new NotSupportedException();

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button) => throw new NotSupportedException();

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => throw new NotSupportedException();

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) => throw new NotSupportedException();

        public IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        public void EndOpenDtmUi(IAsyncResult asyncResult) => throw new NotSupportedException();

        public IAsyncResult BeginCloseDtmUi(Cynorix.InvokeId invokeId, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        public void EndCloseDtmUi(IAsyncResult asyncResult) => throw new NotSupportedException();

        public IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        public FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult) => throw new NotSupportedException();
    }
}
