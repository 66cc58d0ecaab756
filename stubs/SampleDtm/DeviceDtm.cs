// Stand-in for a device vendor's DTM assembly: a DTM holding only what the tests use.
using System;
using System.Threading.Tasks;
using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.AccessControl;
using Cynorix.Dtm.Channels;
using Cynorix.Dtm.DataAccess;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.IO;
using Cynorix.Dtm.Network;
using Cynorix.Dtm.ProcessImage;
using Cynorix.Frame;
using Cynorix.Frame.Storage;

namespace SampleDtm
{
    public class DeviceDtm : IDtm, IDisposable
    {
        private string _dtmSystemGuiLabel = string.Empty;

        public IFrame Frame { get; private set; }

        public bool Cancelled { get; private set; }

        public bool Disposed { get; private set; }

        public event OnlineStateChangedEventHandler OnlineStateChanged;

        public event ActiveTypeChangedEventHandler ActiveTypeChanged { add { } remove { } }

        public event DeviceTypeCheckFinishedEventHandler DeviceTypeCheckFinished { add { } remove { } }

        public event CommunicationInProgressChangedEventHandler CommunicationInProgressChanged { add { } remove { } }

        public string DtmSystemGuiLabel
        {
            get { return _dtmSystemGuiLabel; }
            set { _dtmSystemGuiLabel = value ?? throw new ArgumentNullException(nameof(value)); }
        }

        // Shows the frame's progress with a cancel callback of this DTM.
        public void Init(string dtmRootPath, string dtmInitData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame)
        {
            Frame = frame;
            frame.FrameUi.ShowProgress(dtmInitData, Cancel);
        }

        public IAsyncResult BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            var task = Task.Factory.StartNew(state => progress(new ProgressInfo { Percentage = 50 }, state), asyncState);
            task.ContinueWith(callback.Invoke);
            return task;
        }

        public void EndConfiguration(IAsyncResult asyncResult)
        {
            if (!((Task)asyncResult).Wait(TimeSpan.FromSeconds(10)))
                throw new TimeoutException();
        }

        public void Run()
        {
            OnlineStateChanged?.Invoke(OnlineState.Online);
        }

        public void Dispose()
        {
            Disposed = true;
        }

        private bool Cancel()
        {
            Cancelled = true;
            return true;
        }

        public IDtmInformation DtmInformation => throw new NotSupportedException();

        public IDtmUiMessaging DtmUiMessaging => throw new NotSupportedException();

        public IHardwareInformation HardwareInformation => throw new NotSupportedException();

        public IOnlineOperation OnlineOperations => throw new NotSupportedException();

        public IChannels Channels => throw new NotSupportedException();

        public IDeviceData DeviceData => throw new NotSupportedException();

        public IInstanceData InstanceData => throw new NotSupportedException();

        public IFunction Functions => throw new NotSupportedException();

        public ICommandFunction CommandFunction => throw new NotSupportedException();

        public INetworkData NetworkData => throw new NotSupportedException();

        public IProcessData ProcessData => throw new NotSupportedException();

        public IProcessImage ProcessImage => throw new NotSupportedException();

        public IChildDtmEvents ChildDtmEvents => throw new NotSupportedException();

        public IComparison Comparison => throw new NotSupportedException();

        public IReporting Reporting => throw new NotSupportedException();

        public INetworkInfoValidation NetworkInfoValidation => throw new NotSupportedException();

        public IPorts Ports => throw new NotSupportedException();

        public IDtmMessaging DtmMessaging => throw new NotSupportedException();

        public IInstanceCustomConfiguration InstanceCustomConfiguration => throw new NotSupportedException();

        public IDeviceCustomConfiguration DeviceCustomConfiguration => throw new NotSupportedException();

        public Version CynorixVersion => throw new NotSupportedException();

        public Guid DtmSystemTag => throw new NotSupportedException();

        public TypeInfo ActiveType => throw new NotSupportedException();

        public TraceEventType TraceLevel { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public void InitData(Guid typeId, IDataset dataset) => throw new NotSupportedException();

        public void LoadData(IDataset dataset, bool isCloned, CynorixList<ChangedTopologyNodes> newChildTopology) => throw new NotSupportedException();

        public void LoadData(Guid newTypeId, IDataset dataset) => throw new NotSupportedException();

        public void EnableCommunication(ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode) => throw new NotSupportedException();

        public void DisableCommunication() => throw new NotSupportedException();

        public IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        public void EndStopCommunication(IAsyncResult asyncResult) => throw new NotSupportedException();

        public IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        public void EndRelease(IAsyncResult asyncResult) => throw new NotSupportedException();

        public IDtmRoleAccess GetDtmRoleAccess(Guid roleId) => throw new NotSupportedException();
    }
}
