using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Cynorix.ClrExtension.Common.ObjectManagement;
using Cynorix.ClrExtension.Common.Surrogate;
using Cynorix.ClrExtension.Common.Transporters;
using OEMFDTContainer.Runtime.Utilities;
using OEMFDTContainer.Runtime.Utilities.Native;

namespace Cynorix.ClrExtension.Common.HostProcess
{
    public sealed partial class App
    {
        private const int MinWorkingThreads = 2;
        private const int MinCompletionPortThreads = 2;

        internal CultureInfo CurrentUiCulture;
        private ManualResetEvent _internalShutdownSignal;
        internal static ISynchronizationContext SynchronizationContext;
        private ConsoleWindow _consoleWindow;
        private NotifyIcon _notifyIcon;

        [STAThread]
        public static void Main(string[] args)
        {
            // Exactly three arguments are expected, in this order: server id, UI culture name and
            // DPI awareness mode. Any other count ends the process silently, before any window or
            // IPC object exists.
            if (args == null || args.Length != 3)
                return;

            // DPI awareness is set before the application and its windows are created, because it
            // has to be in place before any window exists. An unrecognised mode is ignored and the
            // system default applies.
            SetDpiAwareness(args[2]);

            // Closing or hiding windows never ends the process. Only the Shutdown posted at the
            // end of StartServer does.
            var app = new App { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            app.InitializeComponent();
            app.Run();
        }

        private void HandleStartup(object sender, StartupEventArgs args)
        {
            // Parse command line arguments
            var arguments = args.Args;

            // Set minimimum number of threads (MinWorkingThreads and MinCompletionPortThreads) in the .NET ThreadPool, so that asynchronous COM call-backs can be handled without the hazards of thread pool starvation
            InitThreadPool();

            // Prepare framework synchronization context (will run in same thread as Main, so set both variables before UI thread starts running)
            var synchronizationContext = new Win32SynchronizationContext();
            synchronizationContext.Init();
            SynchronizationContext = synchronizationContext;

            // Create the console window and the tray icon through which the user reaches it
            _consoleWindow = new ConsoleWindow();
            _notifyIcon = new NotifyIcon { Icon = SystemIcons.Application, Text = HostProcess.Resources.NotifyIconText, ContextMenuStrip = new ContextMenuStrip(), Visible = true };
            _notifyIcon.ContextMenuStrip.Items.Add(HostProcess.Resources.ShowConsoleMenuCaption, null, (s, e) => _consoleWindow.Show());
            _notifyIcon.ContextMenuStrip.Items.Add(HostProcess.Resources.ShutDownMenuCaption, null, (s, e) => _internalShutdownSignal.Set());
            Exit += (s, e) => _notifyIcon.Dispose();

            // Initialize signal
            _internalShutdownSignal = new ManualResetEvent(false);

            // The invariant culture's two-letter name maps to new CultureInfo(string.Empty), which
            // is the invariant culture. Any other name is passed to CultureInfo and throws if it
            // is unknown.
            CurrentUiCulture = arguments[1].Equals(CultureInfo.InvariantCulture.TwoLetterISOLanguageName)
                ? new CultureInfo(string.Empty)
                : new CultureInfo(arguments[1]);

            // This applies only to the UI thread. The server thread sets the same culture for
            // itself in StartServer.
            Thread.CurrentThread.CurrentUICulture = CurrentUiCulture;

            // Start server thread to handle CLR Extension system requests
            var state = new StartServerThreadState { ServerId = arguments[0], MainGuiThread = Thread.CurrentThread };
            // A background thread does not keep the process alive once Shutdown has run.
            var thread = new Thread(StartServer) { Name = "CLR Extension Server Thread", IsBackground = true };
            thread.Start(state);
        }

        private static void SetDpiAwareness(string commandLineArg)
        {
            switch (commandLineArg)
            {
                case "IsDpiAware":
                    User32.SetProcessDPIAware();
                    break;
                case "DpiUnaware":
                    Shcore.SetProcessDpiAwareness(ProcessDpiAwareness.ProcessDpiUnaware);
                    break;
                case "SystemDpiAware":
                    Shcore.SetProcessDpiAwareness(ProcessDpiAwareness.ProcessSystemDpiAware);
                    break;
                case "PerMonitorDpiAware":
                    Shcore.SetProcessDpiAwareness(ProcessDpiAwareness.ProcessPerMonitorDpiAware);
                    break;
            }
        }

        private static void InitThreadPool()
        {
            ThreadPool.SetMinThreads(MinWorkingThreads, MinCompletionPortThreads);
        }

        private void StartServer(object state)
        {
            var threadState = (StartServerThreadState)state;

            Thread.CurrentThread.CurrentUICulture = CurrentUiCulture;

            // Nested usings dispose the service host first, then the surrogate manager.
            using (var surrogateManager = new SurrogateManager(threadState.MainGuiThread))
            using (var serviceHost = new SurrogateManagerServiceHost(surrogateManager))
            {
                try
                {
                    // Set up the object management table with reference to itself
                    using (var managedObjectTable = new ManagedObjectTable(serviceHost))
                    {
                        _consoleWindow.SetManagedObjectTable(managedObjectTable);
                        surrogateManager.Setup(managedObjectTable);

                        // Handle case that client (Host) disconnects, e.g. crashes unexpectedly. In this case, the surrogate process will be terminated immediately.
                        serviceHost.ClientDisconnected += () => _internalShutdownSignal.Set();

                        string serverId = threadState.ServerId;

                        // Start listening for connections from client these may rely on UI Thread to be available
                        // This means that we will not be ready to get such calls before we call Application.Run.
                        serviceHost.StartServer(serverId);

                        // Let Host know that we started OK and are ready for connections
                        NotifySurrogateProcessStarted(serverId);

                        // Wait until host tells that we should stop
                        WaitForShutdown(serverId);
                    }
                    // The object table is disposed before the server stops. The catch block also
                    // calls StopServer, so serving stops whether setup succeeds or throws.
                    serviceHost.StopServer();
                }
                catch (Exception ex)
                {
                    // Exceptions are logged instead of rethrown, so the thread still reaches the
                    // Shutdown post below and the process exits.
                    ConsoleWindow.WriteLine(HostProcess.Resources.ExceptionTypeTemplate, ex.GetType().FullName, ex.Message);

                    // Stop serving requests
                    serviceHost.StopServer();
                }
            }

            // Quit application now that server has been stopped and Host is notified
            SynchronizationContext.Post(Shutdown);
        }

        private static void NotifySurrogateProcessStarted(string serverId)
        {
            // The host must create this named semaphore before starting the process. Its name is
            // the prefix plus the server id, e.g. "SurrogateProcessStarted_" + "abc". OpenExisting
            // throws if it is missing, and the catch in StartServer handles that.
            using (var startedSemaphore = Semaphore.OpenExisting(IpcConstants.SurrogateProcessStartedPrefix + serverId))
            {
                startedSemaphore.Release();
            }
        }

        private void WaitForShutdown(string serverId)
        {
            using (var shutdownSemaphore = Semaphore.OpenExisting(IpcConstants.ShutdownSurrogateProcessPrefix + serverId))
            {
                try
                {
                    // This returns on the first of three events: the host releases the shutdown
                    // semaphore, the client disconnects, or the user picks the tray's shut-down
                    // item.
                    WaitHandle.WaitAny(new WaitHandle[] { shutdownSemaphore, _internalShutdownSignal });
                    ConsoleWindow.WriteLine(HostProcess.Resources.ReceiveShutdownSignal);
                }
                catch (AbandonedMutexException)
                {
                    // Host process crashed without releasing the semaphore
                    ConsoleWindow.WriteLine(HostProcess.Resources.ShutdownAbandoned);
                }
            }
        }

        private class StartServerThreadState
        {
            public string ServerId { get; set; }

            public Thread MainGuiThread { get; set; }
        }
    }
}
