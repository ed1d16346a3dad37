using System.Collections.Generic;
using Zenlebex.Framework.ProtocolContract;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Request for entering the game server with the ticket the login server gave (OpCode.GameLogin); parameters keyed by Param.
    /// </summary>
    public class RequestGameLogin : ProtocolContractBase<RequestGameLogin>
    {
        public enum Param : byte
        {
            Ticket,
            Last
        }

        static RequestGameLogin()
        {
            RegisterParameterInfo((byte)Param.Ticket, typeof(string));
        }

        public RequestGameLogin(byte code)
        {
            Code = code;
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public string Ticket
        {
            get { return (string)Parameters[(byte)Param.Ticket]; }
            set { Parameters[(byte)Param.Ticket] = value; }
        }
    }
}
