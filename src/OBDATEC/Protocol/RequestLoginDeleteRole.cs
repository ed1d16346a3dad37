/*
 * Carries the slot index of the role to delete as a single byte parameter. It is registered as
 * byte and read back with an unboxing cast.
 */
using System.Collections.Generic;
using Zenlebex.Framework.ProtocolContract;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Request for deleting the role in a slot (OpCode.LoginDeleteRole); parameters keyed by Param.
    /// </summary>
    public class RequestLoginDeleteRole : ProtocolContractBase<RequestLoginDeleteRole>
    {
        public enum Param : byte
        {
            RoleIndex,
            Last
        }

        static RequestLoginDeleteRole()
        {
            RegisterParameterInfo((byte)Param.RoleIndex, typeof(byte));
        }

        public RequestLoginDeleteRole(byte code)
        {
            Code = code;
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public byte RoleIndex
        {
            // The unboxing cast needs a boxed byte, which the setter stores; if the key is unset,
            // reading it throws KeyNotFoundException.
            get { return (byte)Parameters[(byte)Param.RoleIndex]; }
            set { Parameters[(byte)Param.RoleIndex] = value; }
        }
    }
}
