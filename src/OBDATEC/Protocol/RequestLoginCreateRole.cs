/*
 * Carries the role-creation request as two string parameters keyed by Param. The properties read
 * and write those keys, and the static constructor registers both as string.
 */
using System.Collections.Generic;
using Zenlebex.Framework.ProtocolContract;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Request for creating a role from its avatar JSON, NewRoleSlotStr "0"; "1" buys a role slot instead (OpCode.LoginCreateRole); parameters keyed by Param.
    /// </summary>
    public class RequestLoginCreateRole : ProtocolContractBase<RequestLoginCreateRole>
    {
        public enum Param : byte
        {
            CreateRoleStr,
            NewRoleSlotStr,
            Last
        }

        static RequestLoginCreateRole()
        {
            RegisterParameterInfo((byte)Param.CreateRoleStr, typeof(string));
            RegisterParameterInfo((byte)Param.NewRoleSlotStr, typeof(string));
        }

        public RequestLoginCreateRole(byte code)
        {
            Code = code;
            // The capacity is 2, taken from Last. Neither key is set here, so reading a getter
            // before its setter has run throws KeyNotFoundException.
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public string CreateRoleStr
        {
            get { return (string)Parameters[(byte)Param.CreateRoleStr]; }
            set { Parameters[(byte)Param.CreateRoleStr] = value; }
        }

        /// <summary>
        /// This is stored as text, not a number, to match its string registration.
        /// </summary>
        public string NewRoleSlotStr
        {
            get { return (string)Parameters[(byte)Param.NewRoleSlotStr]; }
            set { Parameters[(byte)Param.NewRoleSlotStr] = value; }
        }
    }
}
