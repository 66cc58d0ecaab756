using System;
using System.Collections.Generic;
using System.Reflection;

namespace Cynorix.ClrExtension.Common.ObjectManagement.Interfaces
{
    /// <summary>
    /// Calls identify the target by ObjectReference, not by a live object. ISurrogateManager and
    /// the table's LocalInvocation both expose this interface.
    /// </summary>
    internal interface IGenericInvocation
    {
        /// <summary>
        /// Invokes the specified method at target object.
        /// </summary>
        /// <param name="target">Reference to target object</param>
        /// <param name="method">Reference to the method</param>
        /// <param name="parameterCarriers">The parameters</param>
        /// <returns>The result of the invocation</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="method"/> is null</exception>
        /// <exception cref="TargetException">Thrown if <paramref name="method"/> is not declared at the <paramref name="target"/> instance</exception>
        Messages.InvokeResult InvokeMethod(Messages.ObjectReference target, Messages.MethodReference method, IEnumerable<Messages.ParameterCarrier> parameterCarriers);

        void InvokeDispose(Messages.ObjectReference target);

        void Release(Messages.ObjectReference target, int referenceCount);
    }
}
