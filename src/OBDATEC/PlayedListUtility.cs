using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// The scenes a player has played, kept under "&lt;name&gt;_PlayedList" as comma-terminated IDs
    /// (the list UIMissionElement reads to drop a quest's "new" tag).
    /// </summary>
    public static class PlayedListUtility
    {
        /// <summary>
        /// Adds the scene to the player's list; an empty name stands for the main player.
        /// </summary>
        public static void AddSceneToPlayedList(int sceneID, string playerName)
        {
            if (string.IsNullOrEmpty(playerName))
            {
                playerName = Singleton<NetworkManager>.Instance.Services.View.MainPlayer.PlayerName;
            }
            string key = playerName + "_PlayedList";
            PlayerPrefs.SetString(key, PlayerPrefs.GetString(key, string.Empty) + sceneID + ",");
        }
    }
}
