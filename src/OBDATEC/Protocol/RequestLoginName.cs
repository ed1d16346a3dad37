using System.Collections.Generic;
using Zenlebex.Framework.ProtocolContract;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Request for checking that a new role name is free (OpCode.LoginName); parameters keyed by Param.
    /// </summary>
    public class RequestLoginName : ProtocolContractBase<RequestLoginName>
    {
        public enum Param : byte
        {
            Name,
            Last
        }

        static RequestLoginName()
        {
            RegisterParameterInfo((byte)Param.Name, typeof(string));
        }

        public RequestLoginName(byte code)
        {
            Code = code;
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public string Name
        {
            get { return (string)Parameters[(byte)Param.Name]; }
            set { Parameters[(byte)Param.Name] = value; }
        }
    }
}
