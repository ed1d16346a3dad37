using System.Collections.Generic;
using Zenlebex.Framework.ProtocolContract;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Request for asking for the account's diamonds before buying a role slot (OpCode.LoginGetDiamond); parameters keyed by Param.
    /// </summary>
    public class RequestLoginGetDiamond : ProtocolContractBase<RequestLoginGetDiamond>
    {
        public enum Param : byte
        {
            Last
        }

        public RequestLoginGetDiamond(byte code)
        {
            Code = code;
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }
    }
}
