/*
 * Declares pass-through counterparts of IGenericInvocation's invoke, dispose and release calls on
 * an ObjectReference. The invoke variant returns a PassThroughResult rather than an InvokeResult
 * and also takes an IGenericInvocation named callbackInvocation; release carries a reference
 * count.
 */
using System.Collections.Generic;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.Messages.PassThroughInvocation;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension
{
    internal interface IPassThroughInvoker
    {
        PassThroughResult PassThroughInvoke(ObjectReference objectReference, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers, IGenericInvocation callbackInvocation);

        void PassThroughDispose(ObjectReference objectReference);

        void PassThroughRelease(ObjectReference objectReference, int referenceCount);
    }
}
