/*
 * Runs dataset comparisons on a remote object with the Begin, Cancel and End pattern. Instance
 * data comparison sends the dataset to compare, while device data comparison sends only the
 * callbacks and state. Both End methods yield a ComparisonResult taken from the remote result.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Frame.Storage;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class ComparisonRemoteProxy : RemoteProxyBase, IComparison
    {
        public ComparisonRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        IAsyncResult IComparison.BeginInstanceDataCompare(IDataset datasetToCompare, ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            // The dataset travels as the first argument, ahead of the callbacks and state.
            return InvokeBeginAsyncMethod("BeginInstanceDataCompare", datasetToCompare, progress, callback, asyncState);
        }

        void IComparison.CancelInstanceDataCompare(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelInstanceDataCompare", asyncResult);
        }

        Dtm.Comparison.ComparisonResult IComparison.EndInstanceDataCompare(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<Dtm.Comparison.ComparisonResult>("EndInstanceDataCompare", asyncResult);
        }

        IAsyncResult IComparison.BeginDeviceDataCompare(ProgressCallback progress, AsyncCallback callback, Object asyncState)
        {
            // Takes only the callbacks and state, unlike the instance data variant.
            return InvokeBeginAsyncMethod("BeginDeviceDataCompare", progress, callback, asyncState);
        }

        void IComparison.CancelDeviceDataCompare(IAsyncResult asyncResult)
        {
            // Cancel and End take the IAsyncResult returned by BeginDeviceDataCompare and forward
            // it under their own method names.
            InvokeCancelAsyncMethod("CancelDeviceDataCompare", asyncResult);
        }

        Dtm.Comparison.ComparisonResult IComparison.EndDeviceDataCompare(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<Dtm.Comparison.ComparisonResult>("EndDeviceDataCompare", asyncResult);
        }
    }
}
