/*
 * Builds the request that carries one byte, Version, under parameter key 0. The static constructor
 * registers that key's type, and the instance constructor sizes Parameters by Last, which is 1.
 */
using System.Collections.Generic;
using Zenlebex.Framework.ProtocolContract;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Request for asking for the diamond table newer than Version (OpCode.LoginGetKakinTable); parameters keyed by Param.
    /// </summary>
    public class RequestLoginGetDiamondTable : ProtocolContractBase<RequestLoginGetDiamondTable>
    {
        public enum Param : byte
        {
            Version,
            Last
        }

        static RequestLoginGetDiamondTable()
        {
            RegisterParameterInfo((byte)Param.Version, typeof(byte));
        }

        public RequestLoginGetDiamondTable(byte code)
        {
            Code = code;
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public byte Version
        {
            // Reading Version before it is set throws, because the key is not yet in Parameters.
            get { return (byte)Parameters[(byte)Param.Version]; }
            set { Parameters[(byte)Param.Version] = value; }
        }
    }
}
