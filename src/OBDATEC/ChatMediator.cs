/*
 * Relays chat messages to whatever subscribed to NewChatCallback, such as ChatList.OnNewChat. In
 * debug builds it also turns ChatError calls and ResourceManager loading failures into GM1 chat
 * lines with an empty talker and target.
 */
using UnityEngine;
using System;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;
using Zenlebex.Framework;
using Zenlebex.Framework.ProtocolContract.Chat;


namespace OBDATEC
{
    public class ChatMediator : BasePlayerInfoMediator<ChatMediator>
    {
        // 消息回调.按频道分类
        /// <summary>
        /// Subscribers can append with += without a null check, since the field starts as an empty
        /// delegate.
        /// </summary>
        public Action<byte, string, string, string> NewChatCallback = (channel, talker, tarName, talkString) =>
            {  };

        public string TargetName = string.Empty;

        public override void Init()
        {
        }

        /// <summary>
        /// Invokes each subscriber in the order it was added.
        /// </summary>
        public void ReceiveNewChat(byte channel, string talker, string tarName, string talkString)
        {
            if (NewChatCallback != null)
            {
                NewChatCallback(channel, talker, tarName, talkString);
            }
        }

        public void ChatError(string errorLog)
        {
            // Error text reaches chat only when ConfigManager.IsDebugVersion parses as true;
            // otherwise it is dropped.
            if (bool.Parse(ConfigManager.IsDebugVersion))
            {
                chatErrorLog(errorLog);
            }
        }

        private void Start() {
            if (bool.Parse(ConfigManager.IsDebugVersion))
            {
                // OnDestroy removes the same handler under the same check.
                Singleton<ResourceManager>.Instance.LoadingFail += chatErrorLog;
            }
        }
        

        private void OnDestroy() {
            if (bool.Parse(ConfigManager.IsDebugVersion))
            {
                Singleton<ResourceManager>.Instance.LoadingFail -= chatErrorLog;
            }
        }

        private void chatErrorLog(string errorLog)
        {
            // Goes through the shared Instance, so the line reaches that instance's subscribers.
            BasePlayerInfoMediator<ChatMediator>.Instance.ReceiveNewChat(Chat.ChatChannelGM1, string.Empty, string.Empty, errorLog);
        }
    }
}
