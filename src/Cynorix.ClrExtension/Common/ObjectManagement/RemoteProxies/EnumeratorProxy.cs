/*
 * Walks a remote key/value enumerator: Dispose, MoveNext and Reset are forwarded with their
 * declaring interface named, and both Current properties read a KeyValuePairCarrier and convert it
 * through ProcessCurrent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class EnumeratorProxy<TKey, TValue> : RemoteProxyBase, System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>>
	{
		public EnumeratorProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : 
			base(objectReference, managedObjectTable, remoteInvocation)
		{
		}

		void IDisposable.Dispose()
		{
			this.InvokeSynchroneousMethodVoidOnInterface<IDisposable>("Dispose");
		}

		bool IEnumerator.MoveNext()
		{
			return this.InvokeSynchroneousMethodOnInterface<bool, IEnumerator>("MoveNext");
		}

		void IEnumerator.Reset()
		{
			this.InvokeSynchroneousMethodVoidOnInterface<IEnumerator>("Reset");
		}

		System.Collections.Generic.KeyValuePair<TKey, TValue> System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>>.Current
		{
			get 
			{
				// A null carrier gives a pair with default key and default value instead of an
				// exception.
				KeyValuePairCarrier kvp = this.InvokePropertyGet<KeyValuePairCarrier>("Current");
				if (kvp == null)
				{
					return new KeyValuePair<TKey, TValue>();
				}
				
				return ProcessCurrent(kvp);
			}
		}

		object IEnumerator.Current
		{
			get
			{
				// The as cast turns any result that is not a KeyValuePairCarrier into null; a
				// converted pair is returned boxed.
				KeyValuePairCarrier kvp = this.InvokePropertyGetOnInterface<IEnumerator, object>("Current") as KeyValuePairCarrier;
				if (kvp == null)
				{
					return null;
				}
				
				return this.ProcessCurrent(kvp);
			}
		}

		/// <summary>
		/// The key is resolved directly. The value is filled only when the carrier holds an object
		/// reference, which the managed object table turns into a remote object. Any other value,
		/// or a null lookup, stays default(TValue), and a remote object that is not a TValue makes
		/// the cast throw InvalidCastException.
		/// </summary>
		private KeyValuePair<TKey, TValue> ProcessCurrent(KeyValuePairCarrier current)
		{
			TKey key = (TKey) ParameterCarrier.Resolve(current.Key);
			
			TValue value = default(TValue);
			
			ParameterCarrier p = current.Value;
			
			if (p != null && p.IsObjectReference)
			{
				ObjectReference objectReference = p.ResolveObjectReference();
				
				object remoteInterface = this.ManagedObjectTable.GetOrAddRemoteObject(objectReference);
				if (remoteInterface != null)
				{
					value = (TValue) remoteInterface;
				}
				
			}
			
			return new KeyValuePair<TKey, TValue>(key, value);
		}

	}
}
