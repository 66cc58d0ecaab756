// Stand-in for the FDT standard's interface assembly.
using System;
using Cynorix.Frame;

namespace Cynorix.Dtm.Functions
{
    public interface IFunction
    {
        event FunctionsChangedEventHandler FunctionsChanged;

        FunctionInfo FunctionInfo { get; }
    }

    public interface ICommandFunction
    {
        IAsyncResult BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelExecute(IAsyncResult asyncResult);

        FunctionResult EndExecute(IAsyncResult asyncResult);
    }

    public interface IStaticFunction
    {
        void Init(Guid staticFunctionTag, string dtmRootPath, ITrace trace, TraceEventType traceLevel);

        IAsyncResult BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState);

        void CancelExecute(IAsyncResult asyncResult);

        FunctionResult EndExecute(IAsyncResult asyncResult);

        IAsyncResult BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState);

        void EndRelease(IAsyncResult asyncResult);
    }

    public interface IStaticFunctionInformation
    {
        StaticFunctionInfo GetStaticFunctions(TypeInfo type);
    }

    public delegate void FunctionsChangedEventHandler();

    /// <summary>
    /// FunctionInfo carries no members in this stub, so FunctionInfo on IFunction describes no
    /// functions, unlike the standard's class.
    /// </summary>
    [Serializable]
    public class FunctionInfo
    {
    }

    [Serializable]
    public class StaticFunctionInfo
    {
    }

    [Serializable]
    public class UiFunction
    {
    }

    [Serializable]
    public class FunctionArgument
    {
    }

    [Serializable]
    public class FunctionResult
    {
        public bool Succeeded { get; set; }
    }
}
