// Stand-in for a device vendor's DTM assembly: the info builder and the static function that the tests load.
using System;
using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;

namespace SampleDtm
{
    public class DeviceDtmInfoBuilder : IDtmInfoBuilder
    {
    }

    public class DeviceStaticFunction : IStaticFunction
    {
        public void Init(Guid staticFunctionTag, string dtmRootPath, ITrace trace, TraceEventType traceLevel) => throw new NotSupportedException();

        public IAsyncResult BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        public void CancelExecute(IAsyncResult asyncResult) => throw new NotSupportedException();

        public FunctionResult EndExecute(IAsyncResult asyncResult) => throw new NotSupportedException();

        public IAsyncResult BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();

        public void EndRelease(IAsyncResult asyncResult) => throw new NotSupportedException();
    }
}
