/*
 * Forwards custom configuration calls to a remote object as two Begin/End pairs. One pair reads
 * all data info; the other enables a list of data items given as IdReference values.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class InstanceCustomConfigurationRemoteProxy : RemoteProxyBase, Cynorix.Dtm.AccessControl.IInstanceCustomConfiguration
	{
		public InstanceCustomConfigurationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : 
			base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		/// <summary>
		/// Implemented against ICustomConfiguration, which IInstanceCustomConfiguration inherits
		/// for this explicit implementation to compile. Only the callback and state are passed, so
		/// the non-generic helper is used.
		/// </summary>
		IAsyncResult  Cynorix.Dtm.AccessControl.ICustomConfiguration.BeginGetAllDataInfo(AsyncCallback callback, object asyncState)
		{
			return this.InvokeBeginAsyncMethod("BeginGetAllDataInfo", callback, asyncState);
		}

		Cynorix.Dtm.DataAccess.DataInfo  Cynorix.Dtm.AccessControl.ICustomConfiguration.EndGetAllDataInfo(IAsyncResult asyncResult)
		{
			return this.InvokeEndAsyncMethod<Cynorix.Dtm.DataAccess.DataInfo>("EndGetAllDataInfo", asyncResult);
		}

		IAsyncResult  Cynorix.Dtm.AccessControl.ICustomConfiguration.BeginEnableParameters(Cynorix.CynorixList<Cynorix.IdReference> accessibleDataItemIds, AsyncCallback callback, object asyncState)
		{
			return this.InvokeBeginAsyncMethod<Cynorix.CynorixList<Cynorix.IdReference>>("BeginEnableParameters", accessibleDataItemIds, callback, asyncState);
		}

		/// <summary>
		/// Returns nothing; the IAsyncResult from BeginEnableParameters selects the call to finish.
		/// </summary>
		void  Cynorix.Dtm.AccessControl.ICustomConfiguration.EndEnableParameters(IAsyncResult asyncResult)
		{
			this.InvokeEndAsyncMethodVoid("EndEnableParameters", asyncResult);
		}

	}
}
