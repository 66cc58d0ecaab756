// Stand-in for a device vendor's DTM assembly: the DTM UI functions that the tests load.
using System;
using System.Threading.Tasks;
using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;

namespace SampleDtm
{
    public class DeviceUiFunction : IDtmUiFunction
    {
        public string DtmSystemGuiLabel { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public TraceEventType TraceLevel { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public virtual IAsyncResult BeginInit(string dtmRootPath, int functionId, string initData, TypeInfo dtmTypeInfo, IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Guid invokeId, bool showIdentificationArea, ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        public virtual void EndInit(IAsyncResult asyncResult) => throw new NotSupportedException();

        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        public FunctionResult EndClose(IAsyncResult asyncResult) => throw new NotSupportedException();
    }

    public class DeviceUiFunctionModal : DeviceUiFunction, IDtmUiFunctionModal
    {
        public object CreateControl() => throw new NotSupportedException();

        public void ControlLoaded() => throw new NotSupportedException();
    }

    // Shows the frame's progress with the name of the AppDomain it runs in, then raises DataSourceChanged.
    public class DeviceUiFunctionNonModal : DeviceUiFunctionModal, IDtmUiFunctionNonModal
    {
        public event DataSourceChangedHandler DataSourceChanged;

        public event ParametersSummaryStateChangedHandler ParametersSummaryStateChanged { add { } remove { } }

        public event ServiceModeActiveChangedHandler ServiceModeActiveChanged { add { } remove { } }

        public override IAsyncResult BeginInit(string dtmRootPath, int functionId, string initData, TypeInfo dtmTypeInfo, IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Guid invokeId, bool showIdentificationArea, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            var task = Task.Factory.StartNew(state =>
            {
                frame.FrameUi.ShowProgress(AppDomain.CurrentDomain.FriendlyName, null);
                DataSourceChanged?.Invoke();
            }, asyncState);
            task.ContinueWith(callback.Invoke);
            return task;
        }

        public override void EndInit(IAsyncResult asyncResult)
        {
            if (!((Task)asyncResult).Wait(TimeSpan.FromSeconds(10)))
                throw new TimeoutException();
        }

        public UiOperationMode OperationMode => throw new NotSupportedException();

        public ParametersSummaryState CurrentParameterSummaryState => throw new NotSupportedException();

        public DataSource CurrentDataSource => throw new NotSupportedException();

        public IApplicationSpecificActions CustomActions => throw new NotSupportedException();

        public IStandardActions StandardActions => throw new NotSupportedException();
    }

    public class DeviceUiCommandFunction : DeviceUiFunction, ICommandFunction
    {
        public IAsyncResult BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            var task = Task.Factory.StartNew(state => new FunctionResult { Succeeded = functionId == 1 }, asyncState);
            task.ContinueWith(callback.Invoke);
            return task;
        }

        public void CancelExecute(IAsyncResult asyncResult) => throw new NotSupportedException();

        public FunctionResult EndExecute(IAsyncResult asyncResult)
        {
            var task = (Task<FunctionResult>)asyncResult;
            if (!task.Wait(TimeSpan.FromSeconds(10)))
                throw new TimeoutException();
            return task.Result;
        }
    }
}
