using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynorix.ClrExtension.Common.Messages
{
    internal enum MethodType
    {
        Synchroneous,
        PropertyGet,
        PropertySet,
        Event,
        AsyncBegin,
        AsyncEnd,
        AsyncCancel,
        Delegate,
        AsyncCallback,
        Progress
    }

    [Serializable]
    internal class MethodReference
    {
        public MethodReference(MethodType methodType, string name = null, IEnumerable<string> parameterTypes = null, string interfaceName = null)
        {
            MethodType = methodType;
            Name = name;
            ParameterTypes = parameterTypes?.ToList();
            Interface = interfaceName;
        }

        public MethodType MethodType { get; }

        public string Name { get; }

        /// <summary>
        /// Gets the assembly qualified names of the parameter types, or null for a member without parameters.
        /// </summary>
        public List<string> ParameterTypes { get; }

        /// <summary>
        /// Gets the assembly qualified name of the interface that declares the member, or null for the target's own interface.
        /// </summary>
        public string Interface { get; }

        public Guid AsyncResultReference { get; set; }

        public ObjectReference ReverseObjectReference { get; set; }
    }
}
