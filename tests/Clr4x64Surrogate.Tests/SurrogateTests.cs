/*
 * Exercises the surrogate through xunit. It covers how the stream envelope formatter splits a
 * request into packages, and loading DTMs, info builders, static functions and UI functions
 * through SurrogateHarness. It also checks that calls, events, delegates, exceptions, dispose and
 * release cross between the harness's host and surrogate tables. A few tests stand alone and check
 * ExceptionInfo, ThreadGroup, Pool and a service host listening on a channel defined here. Every
 * wait is bounded by Bound, so a hang fails the test after ten seconds instead of stopping the
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using AppDomainExtension.Configuration;
using Cynorix;
using Cynorix.ClrExtension.Common;
using Cynorix.ClrExtension.Common.Exceptions;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies;
using Cynorix.ClrExtension.Common.Surrogate;
using Cynorix.ClrExtension.Common.Transporters;
using Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters;
using Cynorix.ClrExtension.Exceptions;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using OEMFDTContainer.Runtime.Utilities;
using SampleDtm;
using Xunit;

namespace Clr4x64Surrogate.Tests
{
    public class SurrogateTests
    {
        /// <summary>
        /// Upper limit for every wait in this class; the sample DTM's End methods use the same ten
        /// seconds.
        /// </summary>
        private static readonly TimeSpan Bound = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Runs before the first test instance is created, so WpfShim.Install happens before any
        /// harness is built.
        /// </summary>
        static SurrogateTests()
        {
            WpfShim.Install();
        }

        [Fact]
        public void RequestSpanningSeveralPackagesComesOutOfTheReceivingFormatterWhole()
        {
            // The sender's write callback copies each slice into its own array, so the list keeps
            // the bytes even if the formatter reuses its buffer. Only one direction is used, so
            // the sender's envelope callback and the receiver's write callback are empty.
            var packages = new List<byte[]>();
            TransporterEnvelope received = null;
            var receivedEvent = new ManualResetEvent(false);
            using (var sender = new StreamEnvelopeFormatter((buffer, offset, count) => packages.Add(buffer.Skip(offset).Take(count).ToArray()), envelope => { }))
            using (var receiver = new StreamEnvelopeFormatter((buffer, offset, count) => { }, envelope => { received = envelope; receivedEvent.Set(); }))
            {
                // Concatenating 0 to 19999 gives 88,890 characters (10 one-digit, 90 two-digit,
                // 900 three-digit, 9,000 four-digit and 10,000 five-digit numbers). That is more
                // than eight packages of 8,192 bytes (65,536) hold, so the test expects more than
                // eight packages, none longer than 8,192.
                var request = new ChangeCultureRequest { CultureName = string.Concat(Enumerable.Range(0, 20000)), MessageId = 7 };
                sender.SendEnvelope(TransporterEnvelope.Package(request));
                Assert.True(packages.Count > 8 && packages.All(package => package.Length <= 8192));

                // Packages are fed in order from another thread, each with its full length, and
                // the receiver must join them into one envelope before calling back.
                Task.Run(() => packages.ForEach(package => receiver.OnReceivedMessage(package, package.Length)));

                Assert.True(receivedEvent.WaitOne(Bound));
                // Unpackage gives a new object. Equal CultureName and MessageId show nothing was
                // lost or reordered across package boundaries.
                var copy = Assert.IsType<ChangeCultureRequest>(received.Unpackage());
                Assert.Equal(request.CultureName, copy.CultureName);
                Assert.Equal(7, copy.MessageId);
            }
        }

        [Fact]
        public void LoadDtmByPathPutsTheDtmInTheTableUnderIDtm()
        {
            using (var harness = new SurrogateHarness())
            {
                var reference = harness.LoadDtm(out var dtm);

                // The reference is handed out under the interface, not the DTM's class:
                // Type.GetType of ImplementedInterface must give IDtm.
                Assert.Equal(typeof(IDtm), Type.GetType(reference.ImplementedInterface));
                Assert.IsType<DeviceDtm>(dtm);
            }
        }

        [Fact]
        public void LoadDtmOfAnUnknownClassThrowsNamingTheClass()
        {
            using (var harness = new SurrogateHarness())
            {
                var loadingInfo = SurrogateHarness.LoadingInfo(typeof(DeviceDtm));
                // Only the class name is changed and the assembly path still points at the sample
                // assembly, so the failure comes from the missing class.
                loadingInfo.DtmObjectRef.ClassName = "SampleDtm.MissingDtm";

                var exception = Assert.Throws<ClrExtensionException>(() => harness.Handle(new LoadDtmRequest { LoadingInfo = loadingInfo, UiCulture = "en-US" }));
                Assert.Contains("SampleDtm.MissingDtm", exception.Message);
            }
        }

        [Fact]
        public void LoadDtmInfoBuilderPutsTheInfoBuilderInTheTable()
        {
            using (var harness = new SurrogateHarness())
            {
                var response = (LoadDtmInfoBuilderResponse)harness.Handle(new LoadDtmInfoBuilderRequest { LoadingInfo = SurrogateHarness.LoadingInfo(typeof(DeviceDtmInfoBuilder)) });

                // The response's reference, looked up under IDtmInfoBuilder, must give the loaded
                // sample object itself.
                Assert.IsType<DeviceDtmInfoBuilder>(harness.SurrogateTable.GetObject<IDtmInfoBuilder>(response.DtmInfoReference));
            }
        }

        [Fact]
        public void LoadStaticFunctionPutsTheStaticFunctionInTheTable()
        {
            using (var harness = new SurrogateHarness())
            {
                var response = (LoadStaticFunctionResponse)harness.Handle(new LoadStaticFunctionRequest { LoadingInfo = SurrogateHarness.LoadingInfo(typeof(DeviceStaticFunction)) });

                Assert.IsType<DeviceStaticFunction>(harness.SurrogateTable.GetObject<IStaticFunction>(response.StaticFunctionReference));
            }
        }

        [Fact]
        public void LoadDtmUiHandsOutModalAndCommandUiFunctionsUnderTheirInterfacesAndTheHostExecutesTheCommand()
        {
            using (var harness = new SurrogateHarness())
            {
                var modal = harness.LoadDtmUi(typeof(DeviceUiFunctionModal));
                var command = harness.LoadDtmUi(typeof(DeviceUiCommandFunction));
                // Each UI function is handed out under an interface: the modal one as
                // IDtmUiFunctionModal, the command one as IDtmUiCommandFunction.
                Assert.Equal(typeof(IDtmUiFunctionModal), TypeParser.GetType(modal.ImplementedInterface));
                Assert.Equal(typeof(IDtmUiCommandFunction), TypeParser.GetType(command.ImplementedInterface));

                var hostCommand = harness.HostObject<IDtmUiCommandFunction>(command);
                var completedEvent = new ManualResetEvent(false);
                // Function id 1 is the one the sample command function reports as succeeded
                // (Succeeded = functionId == 1). The null parameter list and progress callback
                // cross the loopback as null.
                var asyncResult = hostCommand.BeginExecute(1, null, null, result => completedEvent.Set(), "state");

                Assert.True(completedEvent.WaitOne(Bound));
                // EndExecute through the proxy returns the FunctionResult of the surrogate's task.
                Assert.True(hostCommand.EndExecute(asyncResult).Succeeded);
            }
        }

        [Fact]
        public void UiFunctionInItsOwnAppDomainTakesTheHostsFrameRaisesEventsAndCompletesThroughTheHostsCallback()
        {
            // The AppDomain extension settings travel as an XML string inside
            // SurrogateConfiguration, here with AppDomainCreationMode.PerDtmUiFunction.
            var configuration = new StringWriter();
            using (var writer = XmlWriter.Create(configuration))
                new DataContractSerializer(typeof(AppDomainExtensionConfiguration)).WriteObject(writer, new AppDomainExtensionConfiguration { AppDomainCreationMode = AppDomainCreationMode.PerDtmUiFunction });

            using (var harness = new SurrogateHarness(new SurrogateConfiguration { AppDomainExtensionConfiguration = configuration.ToString() }))
            {
                var hostUiFunction = harness.HostObject<IDtmUiFunctionNonModal>(harness.LoadDtmUi(typeof(DeviceUiFunctionNonModal)));
                var dataSourceChanged = new ManualResetEvent(false);
                // Subscribed before BeginInit, because the sample raises DataSourceChanged only
                // once, inside the task BeginInit starts.
                hostUiFunction.DataSourceChanged += () => dataSourceChanged.Set();
                var frame = new HostFrame();
                var completedEvent = new ManualResetEvent(false);

                var asyncResult = hostUiFunction.BeginInit("root", 1, null, null, null, new UserInfo(), frame, null, Guid.NewGuid(), false, null, result => completedEvent.Set(), "state");

                Assert.True(completedEvent.WaitOne(Bound));
                hostUiFunction.EndInit(asyncResult);
                // The sample shows its AppDomain's FriendlyName as the progress message. Equal to
                // the class's full name and unequal to the test domain's name, it shows the
                // function ran in a separate AppDomain named after its class.
                Assert.Equal(typeof(DeviceUiFunctionNonModal).FullName, frame.ProgressMessage);
                Assert.NotEqual(AppDomain.CurrentDomain.FriendlyName, frame.ProgressMessage);
                Assert.True(dataSourceChanged.WaitOne(Bound));
            }
        }

        [Fact]
        public void HostCallsReachTheDtmThroughItsProxyAndItsExceptionsComeBack()
        {
            using (var harness = new SurrogateHarness())
            {
                var hostDtm = harness.HostDtm(harness.LoadDtm(out var dtm));
                var frame = new HostFrame();

                // The HostFrame is passed across, so the DTM receives a FrameRemoteProxy. Its
                // ShowProgress call comes back to the host frame with the init data as the
                // message.
                hostDtm.Init("root", "Initializing", Guid.NewGuid(), new UserInfo(), frame);
                Assert.IsType<FrameRemoteProxy>(dtm.Frame);
                Assert.Equal("Initializing", frame.ProgressMessage);

                hostDtm.DtmSystemGuiLabel = "Pump 1";
                Assert.Equal("Pump 1", hostDtm.DtmSystemGuiLabel);

                // The sample's setter throws on the surrogate side, and the proxy rethrows the
                // exception on the host side as the same type.
                Assert.Throws<ArgumentNullException>(() => hostDtm.DtmSystemGuiLabel = null);
            }
        }

        [Fact]
        public void BeginConfigurationReportsProgressAndCompletesThroughTheHostsCallback()
        {
            using (var harness = new SurrogateHarness())
            {
                var hostDtm = harness.HostDtm(harness.LoadDtm(out _));
                ProgressInfo progress = null;
                object progressState = null;
                IAsyncResult completed = null;
                var completedEvent = new ManualResetEvent(false);

                // The progress and completion delegates are called by the surrogate's task through
                // the loopback. The completion callback must receive the very IAsyncResult the
                // host got back, with its AsyncState "state" kept.
                var asyncResult = hostDtm.BeginConfiguration(
                    (info, state) => { progress = info; progressState = state; },
                    result => { completed = result; completedEvent.Set(); },
                    "state");

                Assert.True(completedEvent.WaitOne(Bound));
                Assert.Same(asyncResult, completed);
                Assert.Equal("state", asyncResult.AsyncState);
                Assert.Equal(50, progress.Percentage);
                Assert.Equal("state", progressState);
                // Called after the completion callback, when the surrogate's task has already
                // finished, so its wait returns at once.
                hostDtm.EndConfiguration(asyncResult);
            }
        }

        [Fact]
        public void EventOfTheDtmRunsTheHostsHandlerWithTheDtmsArguments()
        {
            using (var harness = new SurrogateHarness())
            {
                var hostDtm = harness.HostDtm(harness.LoadDtm(out _));
                var states = new List<OnlineState>();
                // The handler is attached through the proxy, so Run on the surrogate side raises
                // the event across the loopback and the host's list receives exactly one Online.
                hostDtm.OnlineStateChanged += states.Add;

                hostDtm.Run();

                Assert.Equal(OnlineState.Online, Assert.Single(states));

                // IChangedEventSource declares no event itself; Changed comes from
                // IChangedEventSourceBase two interfaces up. A single handler after
                // #ConnectRemoteEvents therefore shows that events of inherited interfaces are
                // connected too.
                var source = new ChangedEventSource();
                var reference = harness.SurrogateTable.AddLocalObject<IChangedEventSource>(source);
                // The connection method is invoked by name straight on the surrogate table's
                // IGenericInvocation, not through a proxy. Failures would come back in
                // ExceptionInfo, so it must be null.
                var connected = ((IGenericInvocation)harness.SurrogateTable).InvokeMethod(reference, new MethodReference(MethodType.Synchroneous, "#ConnectRemoteEvents"), null);
                Assert.Null(connected.ExceptionInfo);
                Assert.Single(source.ChangedHandlers);
            }
        }

        [Fact]
        public void DelegatePassedToTheHostRunsOnTheDtmsSideAndReturnsItsResult()
        {
            using (var harness = new SurrogateHarness())
            {
                var hostDtm = harness.HostDtm(harness.LoadDtm(out var dtm));
                var frame = new HostFrame();
                // DeviceDtm.Init hands its private Cancel method to the frame's ShowProgress. The
                // host frame therefore receives a delegate whose target is a
                // CancelEventHandlerProxy, not the DTM.
                hostDtm.Init("root", "Initializing", Guid.NewGuid(), new UserInfo(), frame);
                Assert.IsType<CancelEventHandlerProxy>(frame.CancelCallback.Target);
                Assert.False(dtm.Cancelled);

                // Calling that delegate on the host runs Cancel on the DTM in the surrogate table,
                // and its true result comes back.
                Assert.True(frame.CancelCallback());
                Assert.True(dtm.Cancelled);
            }
        }

        [Fact]
        public void DisposeRequestDisposesTheDtmAndReleaseTakesItOutOfTheTable()
        {
            using (var harness = new SurrogateHarness())
            {
                var reference = harness.LoadDtm(out var dtm);
                var hostDtm = harness.HostDtm(reference);

                // The dispose request only calls Dispose on the DTM; the object stays in the table
                // until the release.
                harness.Handle(new DisposeRequest { Target = reference });
                Assert.True(dtm.Disposed);

                // Releasing a count of 1 removes the DTM. Later lookups then give null, and proxy
                // calls fail with a RemoteCallException naming the method and the reference id.
                harness.Handle(new ReleaseRequest { Target = reference, ReferenceCount = 1 });
                Assert.Null(harness.SurrogateTable.GetObject<IDtm>(reference));
                var exception = Assert.Throws<RemoteCallException>(() => hostDtm.Run());
                Assert.Contains("Run", exception.Message);
                Assert.Contains(reference.Id.ToString(), exception.Message);
            }
        }

        [Fact]
        public void ChangeCultureSetsTheUiCultureOfTheServerThreadAndOfLaterRequests()
        {
            // Mono's Thread.CurrentUICulture acts on the calling thread, so the GUI thread's culture cannot be seen here.
            using (var harness = new SurrogateHarness())
            {
                harness.Handle(new ChangeCultureRequest { CultureName = "de-DE" });
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);

                // After the culture is reset by hand, a later request for an unrelated reference
                // puts de-DE back. This shows each request applies the culture stored by
                // ChangeCultureRequest.
                Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;
                harness.Handle(new ReleaseRequest { Target = new ObjectReference(typeof(IDtm)), ReferenceCount = 1 });
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            }
        }

        [Fact]
        public void UnknownRequestThrowsNotImplemented()
        {
            using (var harness = new SurrogateHarness())
            {
                Assert.Throws<NotImplementedException>(() => harness.Handle(new UnknownRequest()));
            }
        }

        [Fact]
        public void ExceptionThatCannotBeSerializedComesBackAsRemoteCallExceptionNamingItsTypeAndMessage()
        {
            // No harness is needed: ExceptionInfo is created and turned back into an exception
            // directly. UnserializableException has no Serializable attribute, so the result is a
            // RemoteCallException carrying the original type's full name and its message.
            var exception = ExceptionInfo.Create(new UnserializableException()).ToException();

            Assert.IsType<RemoteCallException>(exception);
            Assert.Contains(typeof(UnserializableException).FullName, exception.Message);
            Assert.Contains("Device gone", exception.Message);
        }

        [Fact]
        public void ThreadGroupRunsUpToItsSizeOfBlockingItemsAtOnce()
        {
            // A group of size 2: the two blocking items hold both slots. The third must therefore
            // stay queued for 200 ms and run only after release is set.
            using (var group = new ThreadGroup("Test", 2))
            {
                var release = new ManualResetEvent(false);
                var started = new CountdownEvent(2);
                var third = new ManualResetEvent(false);
                for (int i = 0; i < 2; i++)
                    group.QueueUserWorkItem(state => { started.Signal(); release.WaitOne(Bound); }, null);
                group.QueueUserWorkItem(state => third.Set(), null);

                Assert.True(started.Wait(Bound));
                Assert.False(third.WaitOne(200));
                release.Set();
                Assert.True(third.WaitOne(Bound));
            }
        }

        [Fact]
        public void CallToTheHostReturnsItsResponseAndStoppingTheServiceHostEndsACallStillWaiting()
        {
            var channel = new HostChannel();
            var serviceHost = new ListeningServiceHost(channel);
            var invocation = (IGenericInvocation)serviceHost;
            // The first call is answered at once by the channel, which echoes the request's
            // MessageId in a DisposeResponse; the call returning shows the response reached the
            // waiting call.
            invocation.InvokeDispose(new ObjectReference(typeof(IDtm)));

            channel.Answers = false;
            channel.Sent.Reset();
            Exception thrown = null;
            // The second call gets no answer and blocks. It runs on a background thread so a hang
            // cannot keep the test process alive.
            var caller = new Thread(() => thrown = Record.Exception(() => invocation.InvokeDispose(new ObjectReference(typeof(IDtm))))) { IsBackground = true };
            caller.Start();
            Assert.True(channel.Sent.WaitOne(Bound));
            // Stopping the service host after the request went out must end the waiting call with
            // an InvalidOperationException within Bound.
            serviceHost.StopServer();
            Assert.True(caller.Join(Bound));
            Assert.IsType<InvalidOperationException>(thrown);
        }

        [Fact]
        public void PoolRejectsAMaximumBelowTheMinimumNamingMaxSize()
        {
            // The second size (1) is below the first (2), and the exception must name maxSize as
            // its parameter.
            var exception = Assert.Throws<ArgumentException>(() => new Pool<ManualResetEvent>(() => new ManualResetEvent(false), 2, 1, 0));
            Assert.Equal("maxSize", exception.ParamName);
        }

        private class UnknownRequest : TransporterRequest
        {
        }

        private class UnserializableException : Exception
        {
            public UnserializableException()
                : base("Device gone")
            {
            }
        }

        private sealed class ListeningServiceHost : SurrogateManagerServiceHost
        {
            /// <summary>
            /// Passes null as the local service, since these tests only send calls out through the
            /// channel given to StartListening.
            /// </summary>
            public ListeningServiceHost(ITransportChannel channel)
                : base(null)
            {
                StartListening(channel);
            }
        }

        /// <summary>Stands for the pipe to the host: answers each request at once while <see cref="Answers"/> is set.</summary>
        private sealed class HostChannel : ITransportChannel
        {
            private Action<TransporterResponse> _responseCallback;

            public bool Answers { get; set; } = true;

            public ManualResetEvent Sent { get; } = new ManualResetEvent(false);

            /// <summary>
            /// Sent is set before any answer, so the test can tell the request went out even when
            /// Answers is false. StartListening must have given the response callback before a
            /// message is sent while Answers is true.
            /// </summary>
            public void SendMessage(TransporterMessage message)
            {
                Sent.Set();
                if (Answers)
                    _responseCallback(new DisposeResponse { MessageId = message.MessageId });
            }

            public void StartListening(Action<TransporterRequest> requestCallback, Action<TransporterResponse> responseCallback) => _responseCallback = responseCallback;

            public void Dispose()
            {
            }
        }

        public interface IChangedEventSourceBase
        {
            event Action Changed;
        }

        public interface IChangedEventSourceMiddle : IChangedEventSourceBase
        {
        }

        public interface IChangedEventSource : IChangedEventSourceMiddle
        {
        }

        private class ChangedEventSource : IChangedEventSource
        {
            public event Action Changed;

            /// <summary>
            /// Lets the test count what #ConnectRemoteEvents attached. GetInvocationList throws
            /// when no handler was attached, because Changed is then null.
            /// </summary>
            public Delegate[] ChangedHandlers => Changed.GetInvocationList();
        }
    }
}
