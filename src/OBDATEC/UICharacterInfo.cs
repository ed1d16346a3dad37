using System;
using System.Collections;
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// Opens another player's profile (the ID card, CharacterInfoScript) by name, as a coroutine on
    /// the asking object; the blocking panel the asker turned on goes off when it is open.
    /// </summary>
    public static class UICharacterInfo
    {
        /// <summary>
        /// True while a profile is being opened; a second request is refused meanwhile.
        /// </summary>
        public static bool IsDownloading { get; private set; }

        public static IEnumerator Download(string playerName, MonoBehaviour owner, Action callback = null)
        {
            IsDownloading = true;
            CharacterInfoScript.Instance.Init(playerName);
            // The profile asks the server in Init; the pop-up is up from the next frame.
            yield return null;
            IsDownloading = false;
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.UICharacterInfo);
            if (callback != null)
            {
                callback();
            }
        }
    }
}
