/*
 * Carries the role slot and two more indexes, flow and tutorial, as three byte parameters keyed by
 * Param. The static constructor registers each as byte, and the properties box and unbox them.
 */
using System.Collections.Generic;
using Zenlebex.Framework.ProtocolContract;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Request for entering the game with the role in a slot (OpCode.LoginToGame); parameters keyed by Param.
    /// </summary>
    public class RequestLoginToGame : ProtocolContractBase<RequestLoginToGame>
    {
        public enum Param : byte
        {
            RoleIndex,
            FlowIndex,
            TutorialIndex,
            /// <summary>
            /// Last is 3, the count of the real keys, and sizes the dictionary; any new key goes
            /// before it.
            /// </summary>
            Last
        }

        static RequestLoginToGame()
        {
            RegisterParameterInfo((byte)Param.RoleIndex, typeof(byte));
            RegisterParameterInfo((byte)Param.FlowIndex, typeof(byte));
            RegisterParameterInfo((byte)Param.TutorialIndex, typeof(byte));
        }

        public RequestLoginToGame(byte code)
        {
            Code = code;
            // No key is filled at construction, so a getter read before its setter has run throws
            // KeyNotFoundException.
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public byte RoleIndex
        {
            get { return (byte)Parameters[(byte)Param.RoleIndex]; }
            set { Parameters[(byte)Param.RoleIndex] = value; }
        }

        public byte FlowIndex
        {
            get { return (byte)Parameters[(byte)Param.FlowIndex]; }
            set { Parameters[(byte)Param.FlowIndex] = value; }
        }

        public byte TutorialIndex
        {
            get { return (byte)Parameters[(byte)Param.TutorialIndex]; }
            set { Parameters[(byte)Param.TutorialIndex] = value; }
        }
    }
}
