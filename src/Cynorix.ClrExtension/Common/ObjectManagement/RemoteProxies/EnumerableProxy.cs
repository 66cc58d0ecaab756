/*
 * Exposes a remote key/value sequence as IEnumerable by forwarding GetEnumerator synchronously, so
 * the remote call supplies the enumerator. The non-generic GetEnumerator reuses the generic one,
 * so both take the same path.
 */
using System.Collections;
using System.Collections.Generic;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class EnumerableProxy<TKey, TValue> : RemoteProxyBase, IEnumerable<KeyValuePair<TKey, TValue>>
	{
		public EnumerableProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : 
			base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return this.InvokeSynchroneousMethod<IEnumerator<KeyValuePair<TKey, TValue>>>("GetEnumerator");
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
