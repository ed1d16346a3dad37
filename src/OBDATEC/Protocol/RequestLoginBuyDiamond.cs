/*
 * Carries a purchase to check as five parameters keyed by Param. Each property maps to one key,
 * and the static constructor registers four keys as string and DeviceType as int.
 */
using System.Collections.Generic;
using Zenlebex.Framework.ProtocolContract;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Request for a diamond purchase for the server to verify (OpCode.LoginBuyDiamond); parameters keyed by Param.
    /// </summary>
    public class RequestLoginBuyDiamond : ProtocolContractBase<RequestLoginBuyDiamond>
    {
        public enum Param : byte
        {
            ProductID,
            Data,
            DeviceType,
            Price,
            Guid,
            /// <summary>
            /// Last must stay after the real keys, because its value (5 here) sizes the dictionary.
            /// </summary>
            Last
        }

        static RequestLoginBuyDiamond()
        {
            RegisterParameterInfo((byte)Param.ProductID, typeof(string));
            RegisterParameterInfo((byte)Param.Data, typeof(string));
            // The registered type and the getter's unboxing cast have to agree: unboxing a value
            // of any other type under this key throws InvalidCastException.
            RegisterParameterInfo((byte)Param.DeviceType, typeof(int));
            RegisterParameterInfo((byte)Param.Price, typeof(string));
            RegisterParameterInfo((byte)Param.Guid, typeof(string));
        }

        public RequestLoginBuyDiamond(byte code)
        {
            Code = code;
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public string ProductID
        {
            // The dictionary starts empty, so reading a key that was never set throws
            // KeyNotFoundException.
            get { return (string)Parameters[(byte)Param.ProductID]; }
            set { Parameters[(byte)Param.ProductID] = value; }
        }

        public string Data
        {
            get { return (string)Parameters[(byte)Param.Data]; }
            set { Parameters[(byte)Param.Data] = value; }
        }

        public int DeviceType
        {
            get { return (int)Parameters[(byte)Param.DeviceType]; }
            set { Parameters[(byte)Param.DeviceType] = value; }
        }

        public string Price
        {
            get { return (string)Parameters[(byte)Param.Price]; }
            set { Parameters[(byte)Param.Price] = value; }
        }

        public string Guid
        {
            get { return (string)Parameters[(byte)Param.Guid]; }
            set { Parameters[(byte)Param.Guid] = value; }
        }
    }
}
