/*
 * Wraps the login request's two string parameters in a keyed dictionary. Each property reads or
 * writes its Param key, and the static constructor registers both keys as string before any
 * instance is built.
 */
using System.Collections.Generic;
using Zenlebex.Framework.ProtocolContract;

namespace OBDATEC.Protocol
{
    /// <summary>
    /// Request for the login (OpCode.Login): the account info (NormalDictCodec text) and the password; parameters keyed by Param.
    /// </summary>
    public class RequestLogin : ProtocolContractBase<RequestLogin>
    {
        public enum Param : byte
        {
            AccountInfo,
            Password,
            Last
        }

        static RequestLogin()
        {
            RegisterParameterInfo((byte)Param.AccountInfo, typeof(string));
            RegisterParameterInfo((byte)Param.Password, typeof(string));
        }

        public RequestLogin(byte code)
        {
            Code = code;
            // Last comes after the real keys, so its value is their count and sizes the
            // dictionary: AccountInfo 0, Password 1, Last 2.
            Parameters = new Dictionary<byte, object>((int)Param.Last);
        }

        public string AccountInfo
        {
            get { return (string)Parameters[(byte)Param.AccountInfo]; }
            set { Parameters[(byte)Param.AccountInfo] = value; }
        }

        public string Password
        {
            get { return (string)Parameters[(byte)Param.Password]; }
            set { Parameters[(byte)Param.Password] = value; }
        }
    }
}
