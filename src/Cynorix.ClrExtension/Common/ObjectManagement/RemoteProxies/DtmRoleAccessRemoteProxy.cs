/*
 * Stands in for an IDtmRoleAccess object, forwarding each of its eight read-only properties by
 * member name through InvokePropertyGet, with a fresh call on every read. Unlike DtmRemoteProxy,
 * it derives from RemoteProxyBase and declares no events, so there is no keep-alive or RaiseEvent
 * handling here.
 */
using System;

using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.DataAccess;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Network;
using Cynorix.Dtm.ProcessImage;
using Cynorix.Dtm.Channels;
using Cynorix.Dtm.AccessControl;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;
using Cynorix.Frame.Storage;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	/// <summary>
	/// This is the remote proxy for the Cynorix.Dtm.IDtmRoleAccess interface.
	/// </summary>
	internal class DtmRoleAccessRemoteProxy : RemoteProxyBase, IDtmRoleAccess, IDisposable
	{
		public DtmRoleAccessRemoteProxy(Messages.ObjectReference objectReference, ObjectManagement.Interfaces.IManagedObjectTable managedObjectTable, ObjectManagement.Interfaces.IGenericInvocation remoteInvocation)
			: base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		#region IDtmRoleAccess Members

		Dtm.DataAccess.IDeviceData IDtmRoleAccess.DeviceData
		{
			get
			{
				return InvokePropertyGet<IDeviceData>("DeviceData");
			}
		}

		Dtm.DataAccess.IInstanceData IDtmRoleAccess.InstanceData
		{
			get
			{
				return InvokePropertyGet<IInstanceData>("InstanceData");
			}
		}

		IFunction IDtmRoleAccess.Functions
		{
			get
			{
				return InvokePropertyGet<IFunction>("Functions");
			}
		}

		ICommandFunction IDtmRoleAccess.CommandFunction
		{
			get
			{
				return InvokePropertyGet<ICommandFunction>("CommandFunction");
			}
		}

		INetworkData IDtmRoleAccess.NetworkData
		{
			get
			{
				return InvokePropertyGet<INetworkData>("NetworkData");
			}
		}

		Cynorix.Dtm.IO.IProcessData IDtmRoleAccess.ProcessData
		{
			get
			{
				return InvokePropertyGet<Cynorix.Dtm.IO.IProcessData>("ProcessData");
			}
		}

		IComparison IDtmRoleAccess.Comparison
		{
			get
			{
				return InvokePropertyGet<IComparison>("Comparison");
			}
		}

		IReporting IDtmRoleAccess.Reporting
		{
			get
			{
				return InvokePropertyGet<IReporting>("Reporting");
			}
		}

		#endregion

		/// <summary>
		/// Dispose is implemented explicitly, so it is reached through a using block or a cast to
		/// IDisposable. It forwards synchronously and returns once InvokeSynchroneousMethodVoid
		/// does. Nothing here tracks disposal, so a second Dispose sends the call again.
		/// </summary>
		void IDisposable.Dispose()
		{
			InvokeSynchroneousMethodVoid("Dispose");
		}
	}
}
