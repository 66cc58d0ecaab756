/*
 * Presents a remote ISubTopology locally, forwarding each member as a named remote call. Every
 * operation is a Begin/End pair: Begin returns an IAsyncResult, and passing it to the matching End
 * yields the outcome. The three validation operations return bool, the add, reposition and remove
 * notifications return nothing, and SetChildrenAddresses returns the address list. None of these
 * operations has a cancel method in this class.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  class SubTopologyRemoteProxy : RemoteProxyBase, ISubTopology
  {
    public SubTopologyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base(objectReference, managedObjectTable, remoteInvocation)
    { }

    /// <summary>
    /// The three type arguments give the types of typeInfo, dtmSystemTag and
    /// dtmSystemTagOfPredecessor in order.
    /// </summary>
    IAsyncResult ISubTopology.BeginValidateAddChild(TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod<TypeInfo, Guid, Guid>("BeginValidateAddChild", typeInfo, dtmSystemTag, dtmSystemTagOfPredecessor, callback, asyncState);
    }

    bool ISubTopology.EndValidateAddChild(IAsyncResult asyncResult)
    {
      // Produces the bool outcome of the add validation started by BeginValidateAddChild.
      return InvokeEndAsyncMethod<bool>("EndValidateAddChild", asyncResult);
    }

    /// <summary>
    /// Repositioning passes only the two tags, with no TypeInfo, so it uses the two-argument
    /// overload.
    /// </summary>
    IAsyncResult ISubTopology.BeginValidateRepositionChild(Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod<Guid, Guid>("BeginValidateRepositionChild", dtmSystemTag, dtmSystemTagOfPredecessor, callback, asyncState);
    }

    bool ISubTopology.EndValidateRepositionChild(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<bool>("EndValidateRepositionChild", asyncResult);
    }

    /// <summary>
    /// Takes the same arguments as BeginValidateAddChild, but EndChildAdded returns nothing.
    /// </summary>
    IAsyncResult ISubTopology.BeginChildAdded(TypeInfo typeInfo, Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod<TypeInfo, Guid, Guid>("BeginChildAdded", typeInfo, dtmSystemTag, dtmSystemTagOfPredecessor, callback, asyncState);
    }

    /// <summary>
    /// Void End still needs the IAsyncResult from BeginChildAdded to finish the call.
    /// </summary>
    void ISubTopology.EndChildAdded(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndChildAdded", asyncResult);
    }

    /// <summary>
    /// Takes the same arguments as BeginValidateRepositionChild, but its End returns nothing.
    /// </summary>
    IAsyncResult ISubTopology.BeginChildRepositioned(Guid dtmSystemTag, Guid dtmSystemTagOfPredecessor, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod<Guid, Guid>("BeginChildRepositioned", dtmSystemTag, dtmSystemTagOfPredecessor, callback, asyncState);
    }

    void ISubTopology.EndChildRepositioned(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndChildRepositioned", asyncResult);
    }

    /// <summary>
    /// Removal identifies the child by its tag alone, so it uses the single-type-argument overload.
    /// </summary>
    IAsyncResult ISubTopology.BeginValidateRemoveChild(Guid dtmSystemTag, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod<Guid>("BeginValidateRemoveChild", dtmSystemTag, callback, asyncState);
    }

    bool ISubTopology.EndValidateRemoveChild(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<bool>("EndValidateRemoveChild", asyncResult);
    }

    /// <summary>
    /// Same single-tag shape as BeginValidateRemoveChild, completed by the void EndChildRemoved.
    /// </summary>
    IAsyncResult ISubTopology.BeginChildRemoved(Guid dtmSystemTag, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod<Guid>("BeginChildRemoved", dtmSystemTag, callback, asyncState);
    }

    void ISubTopology.EndChildRemoved(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndChildRemoved", asyncResult);
    }

    /// <summary>
    /// The only operation here that takes a progress callback; the type arguments give the types of
    /// addressList and setAddressMode.
    /// </summary>
    IAsyncResult ISubTopology.BeginSetChildrenAddresses(CynorixList<DeviceAddressInfo> addressList, SetDeviceAddressMethod setAddressMode, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod<CynorixList<DeviceAddressInfo>, SetDeviceAddressMethod>("BeginSetChildrenAddresses", addressList, setAddressMode, progress, callback, asyncState);
    }

    CynorixList<DeviceAddressInfo> ISubTopology.EndSetChildrenAddresses(IAsyncResult asyncResult)
    {
      // Returns a CynorixList<DeviceAddressInfo>, the same element type as the list passed to
      // Begin.
      return InvokeEndAsyncMethod<CynorixList<DeviceAddressInfo>>("EndSetChildrenAddresses", asyncResult);
    }
  }
}
