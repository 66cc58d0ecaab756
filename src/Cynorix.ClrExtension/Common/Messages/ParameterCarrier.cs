using System;

namespace Cynorix.ClrExtension.Common.Messages
{
    /// <summary>
    /// Carries a parameter across the pipe: either the value itself or the reference of an object that stays on the sending side.
    /// </summary>
    [Serializable]
    internal class ParameterCarrier
    {
        private readonly object _value;
        private readonly ObjectReference _objectReference;

        public ParameterCarrier(ObjectReference objectReference)
        {
            _objectReference = objectReference;
        }

        private ParameterCarrier(object value)
        {
            _value = value;
        }

        public bool IsObjectReference => _objectReference != null;

        public static ParameterCarrier Create(object value)
        {
            return new ParameterCarrier(value);
        }

        public static object Resolve(ParameterCarrier parameterCarrier)
        {
            return parameterCarrier?._value;
        }

        public ObjectReference ResolveObjectReference()
        {
            return _objectReference;
        }
    }

    [Serializable]
    internal class KeyValuePairCarrier
    {
        public string KeyValuePairType { get; set; }

        public ParameterCarrier Key { get; set; }

        public ParameterCarrier Value { get; set; }
    }
}
