/*
 * Implements ITopology for a remote object by forwarding each member to RemoteProxyBase helpers,
 * with the member's name as a string. Synchronous members go through InvokeSynchroneousMethod,
 * whose generic arguments give the result type first and then the argument types. Each
 * asynchronous operation is a Begin/End pair. The Begin member passes its arguments, the
 * AsyncCallback and the state to InvokeBeginAsyncMethod. The End member hands the IAsyncResult to
 * InvokeEndAsyncMethod, or to its Void variant, with the expected result type.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal;
using Cynorix.Communication;
using Cynorix.Dtm;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class TopologyRemoteProxy : RemoteProxyBase, ITopology
    {
        /// <summary>
        /// All state lives in the base; the constructor only forwards the reference, the table and
        /// the invocation interface.
        /// </summary>
        public TopologyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(objectReference, managedObjectTable, remoteInvocation) { }

        /// <summary>
        /// The string literal, not the C# member name, names the invoked method, so renaming the
        /// interface member leaves the call unchanged.
        /// </summary>
        ParentTopologyNodes ITopology.GetParentNodes() => InvokeSynchroneousMethod<ParentTopologyNodes>("GetParentNodes");

        /// <summary>
        /// GetChildNodes gives &lt;ChildTopologyNodes, ChannelReference&gt;: the result type, then
        /// one argument type.
        /// </summary>
        ChildTopologyNodes ITopology.GetChildNodes(ChannelReference channelReference) => InvokeSynchroneousMethod<ChildTopologyNodes, ChannelReference>("GetChildNodes", channelReference);

        SiblingTopologyNodes ITopology.GetSiblingNodes(SiblingFilter filter) => InvokeSynchroneousMethod<SiblingTopologyNodes, SiblingFilter>("GetSiblingNodes", filter);

        CynorixList<DtmInfo> ITopology.GetDtmInfoList() => InvokeSynchroneousMethod<CynorixList<DtmInfo>>("GetDtmInfoList");

        /// <summary>
        /// Forwards a ProgressCallback along with the callback and state; the matching End member
        /// is EndGetSupportedTypes.
        /// </summary>
        IAsyncResult ITopology.BeginGetSupportedTypes(DtmInfo dtmInfo, ProgressCallback progress, AsyncCallback callback, object asyncState) => InvokeBeginAsyncMethod("BeginGetSupportedTypes", dtmInfo, progress, callback, asyncState);

        CynorixList<TypeInfo> ITopology.EndGetSupportedTypes(IAsyncResult asyncResult) => InvokeEndAsyncMethod<CynorixList<TypeInfo>>("EndGetSupportedTypes", asyncResult);

        /// <summary>
        /// Two argument types follow the result type, in call order.
        /// </summary>
        CynorixList<DeviceIdentInfo> ITopology.GetDeviceIdentInfo(Guid typeId, BusCategory busCategory) => InvokeSynchroneousMethod<CynorixList<DeviceIdentInfo>, Guid, BusCategory>("GetDeviceIdentInfo", typeId, busCategory);

        IAsyncResult ITopology.BeginAddChild(TypeInfo dtmTypeInfo, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState) => InvokeBeginAsyncMethod("BeginAddChild", dtmTypeInfo, destinationChannel, dtmSystemTagOfNewPredecessor, callback, asyncState);

        /// <summary>
        /// Typed as Guid, whereas End members without a result use InvokeEndAsyncMethodVoid.
        /// </summary>
        Guid ITopology.EndAddChild(IAsyncResult asyncResult) => InvokeEndAsyncMethod<Guid>("EndAddChild", asyncResult);

        IAsyncResult ITopology.BeginRepositionChild(Guid dtmSystemTagOfChildtoReposition, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState) => InvokeBeginAsyncMethod("BeginRepositionChild", dtmSystemTagOfChildtoReposition, dtmSystemTagOfNewPredecessor, callback, asyncState);

        /// <summary>
        /// No result, so the Void helper is used.
        /// </summary>
        void ITopology.EndRepositionChild(IAsyncResult asyncResult) => InvokeEndAsyncMethodVoid("EndRepositionChild", asyncResult);

        IAsyncResult ITopology.BeginRemoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, AsyncCallback callback, object asyncState) => InvokeBeginAsyncMethod("BeginRemoveChild", dtmSystemTag, sourceChannel, callback, asyncState);

        void ITopology.EndRemoveChild(IAsyncResult asyncResult) => InvokeEndAsyncMethodVoid("EndRemoveChild", asyncResult);

        IAsyncResult ITopology.BeginMoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState) =>
            InvokeBeginAsyncMethod("BeginMoveChild", dtmSystemTag, sourceChannel, destinationChannel, dtmSystemTagOfNewPredecessor, callback, asyncState);

        void ITopology.EndMoveChild(IAsyncResult asyncResult) => InvokeEndAsyncMethodVoid("EndMoveChild", asyncResult);

        IAsyncResult ITopology.BeginGetDtm(Guid dtmSystemTag, AsyncCallback callback, object asyncState) => InvokeBeginAsyncMethod("BeginGetDtm", dtmSystemTag, callback, asyncState);

        /// <summary>
        /// The result is requested as IDtmProxy.
        /// </summary>
        IDtmProxy ITopology.EndGetDtm(IAsyncResult asyncResult) => InvokeEndAsyncMethod<IDtmProxy>("EndGetDtm", asyncResult);
    }
}
