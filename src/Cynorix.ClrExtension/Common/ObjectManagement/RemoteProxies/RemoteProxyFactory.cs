/*
 * Builds the local proxy object for a remote object, based on the interface type named in its
 * ObjectReference. The name is resolved with TypeParser and compared against a fixed chain of type
 * tests; each match constructs one concrete proxy class with the same three arguments (reference,
 * managed object table, invocation channel). Enumerables and enumerators over KeyValuePair
 * elements are built by reflection as closed generic proxy types. Any type the chain does not
 * handle ends in an ArgumentException, so the caller never gets a null proxy back.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using OEMFDTContainer.Runtime.Callbacks;
using System.Globalization;
using System.Collections.Generic;
using Cynorix.Communication;
using Cynorix.Dtm;
using Cynorix.Dtm.AccessControl;
using Cynorix.Dtm.Channels;
using Cynorix.Dtm.DataAccess;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.IO;
using Cynorix.Dtm.Network;
using Cynorix.Dtm.ProcessImage;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;
using Cynorix.Frame.Storage;
using Cynorix.Frame.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  /// <summary>
  /// Stateless dispatcher; the proxies it creates carry all per-object state.
  /// </summary>
  static class RemoteProxyFactory
  {
    /// <summary>
    /// Creates a new proxy on every call. The method never reads managedObjectTable or
    /// remoteInvocation itself; it only hands both to the proxy constructor, so any lookup or reuse
    /// of existing proxies has to happen in the caller.
    /// </summary>
    internal static RemoteProxyBase CreateRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
    {
      // The interface name carried in the reference is the only input that decides which proxy
      // class is built.
      var interfaceType = TypeParser.GetType(objectReference.ImplementedInterface);
      // Stays null when no branch matches, so the single check after the chain can report every
      // unsupported case the same way.
      RemoteProxyBase result = null;
      // Each test is exact Type equality, not assignability, so a type matches at most one branch
      // and reordering branches does not change the result. A new remote interface needs its own
      // branch here and a proxy class taking the same three constructor arguments.
      if (interfaceType == typeof(IApplicationSpecificActions))
      {
        result = new ApplicationSpecificActionsRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IAuditTrail))
      {
        result = new AuditTrailRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IChannels))
      {
        result = new ChannelsRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IChildDtmEvents))
      {
        result = new ChildDtmEventsRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(ICommandFunction))
      {
        result = new CommandFunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(ICommunicationChannelProxy))
      {
        // ICommunicationChannelProxy and ICommunicationChannel are distinct types with distinct
        // proxy classes; a reference naming one never selects the other.
        result = new CommunicationChannelProxyRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(ICommunicationChannel))
      {
        result = new CommunicationChannelRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(ICommunication))
      {
        result = new CommunicationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IComparison))
      {
        result = new ComparisonRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDataset))
      {
        result = new DatasetRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDataSubsetDictionary))
      {
        result = new DataSubsetDictionaryRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDataSubset))
      {
        result = new DataSubsetRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDeviceCustomConfiguration))
      {
        result = new DeviceCustomConfigurationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDeviceData))
      {
        result = new DeviceDataRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmInfoBuilder))
      {
        result = new DtmInfoBuilderRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmInformation))
      {
        result = new DtmInformationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmMessaging))
      {
        result = new DtmMessagingRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmProxy))
      {
        result = new DtmProxyRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmProxyRoleAccess))
      {
        result = new DtmProxyRoleAccessRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtm))
      {
        result = new DtmRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmRoleAccess))
      {
        result = new DtmRoleAccessRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmUiCommandFunction))
      {
        result = new DtmUiCommandFunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmUiControlFunction))
      {
        result = new DtmUiControlFunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmUiFunctionModal))
      {
        result = new DtmUiFunctionModalRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmUiFunctionNonModal))
      {
        result = new DtmUiFunctionNonModalRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmUiFunctionDualMode))
      {
        result = new DtmUiFunctionDualModeRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmUiFunction))
      {
        result = new DtmUiFunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IDtmUiMessaging))
      {
        result = new DtmUiMessagingRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IFrame))
      {
        result = new FrameRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IFrameUi))
      {
        result = new FrameUiRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IFunction))
      {
        result = new FunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IHardwareInformation))
      {
        result = new HardwareInformationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IInstanceCustomConfiguration))
      {
        result = new InstanceCustomConfigurationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IInstanceData))
      {
        result = new InstanceDataRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(INetworkData))
      {
        result = new NetworkDataRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(INetworkInfoValidation))
      {
        result = new NetworkInfoValidationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IOnlineOperation))
      {
        result = new OnlineOperationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IPorts))
      {
        result = new PortsRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IPhysicalTopology))
      {
        result = new PhysicalTopologyRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IProcessData))
      {
        result = new ProcessDataRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IProcessImage))
      {
        result = new ProcessImageRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IProcessImageValidation))
      {
        result = new ProcessImageValidationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IProgressUi))
      {
        result = new ProgressUiRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IReporting))
      {
        result = new ReportingRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IScanning))
      {
        result = new ScanningRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IStandardActions))
      {
        result = new StandardActionsRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IStaticFunction))
      {
        result = new StaticFunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IStaticFunctionInformation))
      {
        result = new StaticFunctionInformationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(ISubscription))
      {
        result = new SubscriptionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(ISubTopology))
      {
        result = new SubTopologyRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(ITopology))
      {
        result = new TopologyRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(ITrace))
      {
        result = new TraceRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IUiControl))
      {
        result = new UiControlRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(IUiStatusFacade))
      {
        result = new UiStatusFacadeRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(CloseMeRequestHandler))
      {
        result = new CloseMeRequestHandlerProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(AbortCallback))
      {
        result = new AbortCallbackProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(SubscriptionCallback))
      {
        result = new SubscriptionCallbackProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType == typeof(CancelEventHandler))
      {
        result = new CancelEventHandlerProxy(objectReference, managedObjectTable, remoteInvocation);
      }
      else if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
      {
        // The single type argument of IEnumerable<T> is the element type to inspect.
        var valueType = interfaceType.GetGenericArguments()[0];
        if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
        {
          // The two KeyValuePair type arguments close EnumerableProxy<,>. Activator.CreateInstance
          // with an argument array binds only a public constructor whose parameters accept the
          // three objects, so the generic proxy must provide one.
          result = (RemoteProxyBase)Activator.CreateInstance(typeof(EnumerableProxy<,>).MakeGenericType(valueType.GetGenericArguments()), objectReference, managedObjectTable, remoteInvocation);
        }
      }
      else if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition() == typeof(IEnumerator<>))
      {
        var valueType = interfaceType.GetGenericArguments()[0];
        if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
        {
          result = (RemoteProxyBase)Activator.CreateInstance(typeof(EnumeratorProxy<,>).MakeGenericType(valueType.GetGenericArguments()), objectReference, managedObjectTable, remoteInvocation);
        }
      }

      // Reached with null either when no branch matched or when a generic enumerable or enumerator
      // had a non-KeyValuePair element type.
      if (result is null)
      {
        // Uses the resolved type's full name in an invariant-culture message and names
        // objectReference as the offending argument.
        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "ObjectReference references an interface {0} which is not supported.", interfaceType.FullName), nameof(objectReference));
      }
      return result;
    }
  }
}
