using System.Collections.Generic;
using OBDATEC.Common;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    /// <summary>
    /// Shows the game's system messages. A message is a row of the system message table
    /// (MessageData, keyed by the SystemMessageType number); its text is the localized string under
    /// the key "SYS" and the six-digit number (e.g. 355 is "SYS000355").
    /// </summary>
    public class MessageManager : Singleton<MessageManager>
    {
        private const string OKButtonMsgID = "188";

        /// <summary>
        /// The localization key of system message msgID. A number with no row in the message table
        /// is logged; its key is still returned, so the key itself is what gets shown.
        /// </summary>
        public string GetSysMsgID(int msgID)
        {
            if (!BaseData<int, MessageData>.Data.ContainsKey(msgID))
            {
                CommonLogger.Error("[MessageManager.GetSysMsgID] No system message " + msgID);
            }
            return "SYS" + msgID.ToString("D6");
        }

        /// <summary>
        /// Shows the message in the one-button dialog; msgArgs fill the text's format places.
        /// </summary>
        public void SendMessage(SystemMessageType type, params object[] msgArgs)
        {
            List<object> args = msgArgs == null || msgArgs.Length == 0 ? null : new List<object>(msgArgs);
            UIWarningInfo.Instance.Show(GetSysMsgID((int)type), OKButtonMsgID, null, args);
        }

        /// <summary>
        /// Shows the text of a localization key in the one-button dialog (the material list's
        /// "665" for a worn equip).
        /// </summary>
        public new void SendMessage(string msgKey)
        {
            UIWarningInfo.Instance.Show(msgKey, OKButtonMsgID, null);
        }
    }
}
