// Stand-in for the FDT standard's interface assembly.
using System;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;

namespace Cynorix.Dtm.Ui
{
    public interface IDtmUiFunction
    {
        string DtmSystemGuiLabel { get; set; }

        TraceEventType TraceLevel { get; set; }

        IAsyncResult BeginInit(string dtmRootPath, int functionId, string initData, TypeInfo dtmTypeInfo, IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Guid invokeId, bool showIdentificationArea, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void EndInit(IAsyncResult asyncResult);

        IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState);

        FunctionResult EndClose(IAsyncResult asyncResult);
    }

    public interface IDtmUiControlFunction : IDtmUiFunction
    {
        object CreateControl();

        void ControlLoaded();
    }

    public interface IDtmUiFunctionModal : IDtmUiControlFunction
    {
    }

    public interface IDtmUiFunctionNonModal : IDtmUiControlFunction
    {
        event DataSourceChangedHandler DataSourceChanged;

        event ParametersSummaryStateChangedHandler ParametersSummaryStateChanged;

        event ServiceModeActiveChangedHandler ServiceModeActiveChanged;

        UiOperationMode OperationMode { get; }

        ParametersSummaryState CurrentParameterSummaryState { get; }

        DataSource CurrentDataSource { get; }

        IApplicationSpecificActions CustomActions { get; }

        IStandardActions StandardActions { get; }
    }

    public interface IApplicationSpecificActions
    {
        event ApplicationSpecificActionHandler ApplicationSpecificActionItemSetChanged;

        CynorixList<ApplicationSpecificActionItem> ApplicationSpecificActionItemSet { get; }

        void InvokeApplicationSpecificAction(int actionId);
    }

    public interface IStandardActions
    {
        event StandardActionItemSetChangedHandler StandardActionItemSetChanged;

        CynorixList<StandardActionItem> ActionItemSet { get; }

        void InvokeStandardAction(StandardActionId action);
    }

    public delegate void CloseMeRequestHandler();

    public delegate void DataSourceChangedHandler();

    public delegate void ParametersSummaryStateChangedHandler();

    public delegate void ServiceModeActiveChangedHandler();

    public delegate void ApplicationSpecificActionHandler();

    public delegate void StandardActionItemSetChangedHandler();

    [Serializable]
    public class ApplicationSpecificActionItem
    {
    }

    [Serializable]
    public class StandardActionItem
    {
    }

    /// <summary>
    /// StandardActionId declares no values here, so InvokeStandardAction can only receive 0 or a
    /// cast number; the standard's enum names each action.
    /// </summary>
    public enum StandardActionId
    {
    }

    /// <summary>
    /// UiOperationMode is empty in this stub, so OperationMode yields only the default 0, unlike
    /// the standard's enum with named modes.
    /// </summary>
    public enum UiOperationMode
    {
    }

    public enum ParametersSummaryState
    {
    }

    public enum DataSource
    {
    }
}
