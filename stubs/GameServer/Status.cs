// Stand-in for the game server's answers to the options menu (not part of the game's scripts): the
// customer-service (GM) report form and the serial codes. Reports are kept in memory; a serial code
// is one the server has been given (AddSerial), taken once per role.
using System;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework;

namespace GameServerStandIn
{
    public class Status
    {
        /// <summary>
        /// One report as the form sent it.
        /// </summary>
        public class Report
        {
            public string RoleName;
            public ReportServiceCategory Category;
            public string EMail;
            public string Title;
            public string Content;
        }

        /// <summary>
        /// A code's length once encoded (four groups of four characters).
        /// </summary>
        public const int SerialLength = 16;

        public readonly List<Report> Reports = new List<Report>();
        private readonly Dictionary<string, HashSet<string>> _serials = new Dictionary<string, HashSet<string>>();

        public static Status Register(GameServer server)
        {
            Status status = new Status();
            server.MiscCmds[PlayerInfoRPC_MiscCmd.CustomerServiceReport] = status.OnCustomerServiceReport;
            server.MiscCmds[PlayerInfoRPC_MiscCmd.SerialNumber] = status.OnSerialNumber;
            return status;
        }

        /// <summary>
        /// Makes an encoded code valid. Nothing in the server or the player calls it: a test does,
        /// as the operator would hand codes out.
        /// </summary>
        public void AddSerial(string code)
        {
            _serials[code] = new HashSet<string>();
        }

        /// <summary>
        /// Keeps a report with a known category, an address and some text; the answer is 1 when
        /// it is kept, else 0.
        /// </summary>
        private void OnCustomerServiceReport(GameServer.Client client, long[] args, string json)
        {
            Dictionary<string, object> data = NormalDictCodec.Decode(json ?? string.Empty);
            object type, mail, title, content;
            data.TryGetValue("type", out type);
            data.TryGetValue("e-mail", out mail);
            data.TryGetValue("title", out title);
            data.TryGetValue("content", out content);
            int category;
            bool kept = type != null && int.TryParse(type.ToString(), out category)
                && Enum.IsDefined(typeof(ReportServiceCategory), category)
                && !string.IsNullOrEmpty(mail as string) && ((string)mail).Contains("@")
                && !string.IsNullOrEmpty(content as string);
            if (kept)
            {
                Reports.Add(new Report
                {
                    RoleName = client.Role.Name,
                    Category = (ReportServiceCategory)int.Parse(type.ToString()),
                    EMail = (string)mail,
                    Title = title as string,
                    Content = (string)content,
                });
            }
            client.SendMiscAck(PlayerInfoRPC_MiscAck.CustomerServiceReport, new long[] { kept ? 1 : 0 }, null);
        }

        /// <summary>
        /// The serial code's answer is a system message: a wrong length, an unknown code, one this
        /// role has already taken, or success.
        /// </summary>
        private void OnSerialNumber(GameServer.Client client, long[] args, string code)
        {
            SystemMessageType result;
            HashSet<string> takenBy;
            if (code == null || code.Length != SerialLength)
            {
                result = SystemMessageType.SerialErrorLen;
            }
            else if (!_serials.TryGetValue(code, out takenBy))
            {
                result = SystemMessageType.SerialError;
            }
            else if (!takenBy.Add(client.Role.Name))
            {
                result = SystemMessageType.SerialErrorUsed;
            }
            else
            {
                result = SystemMessageType.SerialSuccess;
            }
            client.SendPlayerRPC(PlayerInfoRPC.SystemMsg, (int)result);
        }
    }
}
