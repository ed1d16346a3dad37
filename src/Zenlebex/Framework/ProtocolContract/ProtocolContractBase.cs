/*
 * Models a message as an operation code, a byte-keyed parameter dictionary and a return code, and
 * checks the parameters before they are read. The generic layer keeps one registry of expected
 * keys per closed type T, which RegisterParameterInfo fills. TryValidateParameters reads that
 * registry through the abstract ParameterInfos property, so the base class validates without
 * knowing the concrete type. Registration must come first: with nothing registered, any non-null
 * Parameters passes.
 */
using System;
using System.Collections.Generic;

namespace Zenlebex.Framework.ProtocolContract
{
    /// <summary>
    /// A message as an operation code and a parameter dictionary. TryValidateParameters checks the
    /// parameters against the keys and types the contract class registered, and sets IsValid and
    /// ErrorMessage.
    /// </summary>
    public abstract class ProtocolContractBase
    {
        protected class ParameterInfo
        {
            public Type Type;
            public string Name;
        }

        public byte Code { get; set; }

        public Dictionary<byte, object> Parameters { get; set; }

        public short ReturnCode { get; set; }

        public bool IsValid { get; private set; }

        public string ErrorMessage { get; private set; }

        protected abstract Dictionary<byte, ParameterInfo> ParameterInfos { get; }

        /// <summary>
        /// Every registered key must be present, with a value of the registered type or null.
        /// </summary>
        public bool TryValidateParameters()
        {
            // Cleared first so that a call after an earlier failure can report valid; IsValid is
            // derived from it at the end.
            ErrorMessage = null;
            if (Parameters == null)
            {
                ErrorMessage = GetType().Name + ": Parameters is null";
            }
            else
            {
                // Keys in Parameters that were never registered are not looked at, so extra
                // parameters never fail.
                foreach (KeyValuePair<byte, ParameterInfo> pair in ParameterInfos)
                {
                    object value;
                    if (!Parameters.TryGetValue(pair.Key, out value))
                    {
                        ErrorMessage = GetType().Name + ": parameter " + pair.Value.Name + " is missing";
                        // Stops at the first failure, so ErrorMessage names one parameter, the
                        // first in the dictionary's enumeration order.
                        break;
                    }
                    // Subclasses pass, but there is no numeric conversion: a boxed int under a key
                    // registered as long fails with "parameter 3 is Int32, Int64 expected".
                    if (value != null && !pair.Value.Type.IsInstanceOfType(value))
                    {
                        ErrorMessage = GetType().Name + ": parameter " + pair.Value.Name + " is " + value.GetType().Name + ", " + pair.Value.Type.Name + " expected";
                        break;
                    }
                }
            }

            IsValid = ErrorMessage == null;
            return IsValid;
        }
    }

    public abstract class ProtocolContractBase<T> : ProtocolContractBase
        where T : ProtocolContractBase<T>
    {
        /// <summary>
        /// A static field of a generic class, so each closed T has its own dictionary, shared by
        /// all of T's instances.
        /// </summary>
        private static Dictionary<byte, ParameterInfo> _parameterInfos = new Dictionary<byte, ParameterInfo>();

        protected override Dictionary<byte, ParameterInfo> ParameterInfos
        {
            get { return _parameterInfos; }
        }

        protected static void RegisterParameterInfo(byte key, Type type)
        {
            // Without a name, the key's decimal text is used, so key 5 is reported as parameter 5.
            RegisterParameterInfo(key, type, key.ToString());
        }

        protected static void RegisterParameterInfo(byte key, Type type, string name)
        {
            // The indexer overwrites, so registering a key twice keeps the last type and name.
            _parameterInfos[key] = new ParameterInfo { Type = type, Name = name };
        }
    }
}
