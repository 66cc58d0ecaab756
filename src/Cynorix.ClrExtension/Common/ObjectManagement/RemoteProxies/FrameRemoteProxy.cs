/*
 * Forwards the read-only properties of IFrame to a remote frame object, with each getter naming
 * its property for InvokePropertyGet. Nothing is cached in this class, so every access issues a
 * new remote read, including for the interface-typed results such as FrameUi and Topology.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class FrameRemoteProxy : RemoteProxyBase, Cynorix.Frame.IFrame
	{
		public FrameRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : 
			base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		/// <summary>
		/// Explicit implementation, reachable only through an IFrame reference; the getters below
		/// follow the same one-call pattern.
		/// </summary>
		Cynorix.Frame.Ui.IFrameUi  Cynorix.Frame.IFrame.FrameUi
		{
			get
			{
				return this.InvokePropertyGet<Cynorix.Frame.Ui.IFrameUi>("FrameUi");
			}
		}

		Cynorix.Frame.ITopology  Cynorix.Frame.IFrame.Topology
		{
			get
			{
				return this.InvokePropertyGet<Cynorix.Frame.ITopology>("Topology");
			}
		}

		Cynorix.Frame.ITrace  Cynorix.Frame.IFrame.Trace
		{
			get
			{
				return this.InvokePropertyGet<Cynorix.Frame.ITrace>("Trace");
			}
		}

		Cynorix.Frame.IAuditTrail  Cynorix.Frame.IFrame.AuditTrail
		{
			get
			{
				return this.InvokePropertyGet<Cynorix.Frame.IAuditTrail>("AuditTrail");
			}
		}

		Cynorix.Frame.IProcessImageValidation  Cynorix.Frame.IFrame.ProcessImageValidation
		{
			get
			{
				return this.InvokePropertyGet<Cynorix.Frame.IProcessImageValidation>("ProcessImageValidation");
			}
		}

		Cynorix.Frame.IPhysicalTopology  Cynorix.Frame.IFrame.PhysicalTopology
		{
			get
			{
				return this.InvokePropertyGet<Cynorix.Frame.IPhysicalTopology>("PhysicalTopology");
			}
		}

		System.Version  Cynorix.Frame.IFrame.CynorixVersion
		{
			get
			{
				return this.InvokePropertyGet<System.Version>("CynorixVersion");
			}
		}

	}
}
