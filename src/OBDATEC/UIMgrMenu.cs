/*
 * Menu variant of the main UI. After opening it plays the calling NPC's greeting voice when the
 * current group is ready, and when closing it plays the farewell voice when the group is ready.
 * After the base close handling it raises OnMenuClosed.
 */
using UnityEngine;
using Zenlebex.Framework.Tools;
using Zenlebex.WB;

namespace OBDATEC
{
    /// <summary>
    /// 菜单UI
    /// </summary>
    public class UIMgrMenu : UIMgrMainUI
    {
        /// <summary>
        /// 注册关闭事件
        /// </summary>
        /// <param name="lastGroup"></param>
        protected override void OnCloseFinished(UIGroup lastGroup)
        {
            // The base call runs first, so camera events and UI visibility are already restored
            // when OnMenuClosed listeners run.
            base.OnCloseFinished(lastGroup);

            if (OnMenuClosed != null)
            {
                OnMenuClosed();
            }
        }

        public delegate void OnMenuClosedEvent();
        /// <summary>
        /// 菜单关闭动画完毕事件
        /// </summary>
        public OnMenuClosedEvent OnMenuClosed = delegate()
        {
        };

        public override void Open()
        {
            base.Open();

            //播放问候语音
            CurrentGroup.OnGroupReady += PlayVoiceGreet;
        }

        public override void Close()
        {
            //播放告别语音
            CurrentGroup.OnGroupReady += PlayVoiceBye;

            base.Close();
        }

        private void PlayVoiceGreet(UIGroup lastGroup)
        {
            // The check uses Unity object truthiness, so no voice plays when there is no caller
            // NPC or it has been destroyed.
            if (BusinessMenu.Instance.CallerNpc)
            {
                BusinessMenu.Instance.CallerNpc.Play(VoiceController.Voice.Greet);
            }
        }

        private void PlayVoiceBye(UIGroup lastGroup)
        {
            if (BusinessMenu.Instance.CallerNpc)
            {
                BusinessMenu.Instance.CallerNpc.Play(VoiceController.Voice.Bye);
            }
        }
    }
}
