using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    /// <summary>
    /// The team members panel: which members are in view and which of them stand in savior mode.
    /// Instance is the panel in the scene, or null when it is not shown.
    /// </summary>
    public class UITeamMemberController : MonoBehaviour
    {
        public static UITeamMemberController Instance { get; private set; }

        private Dictionary<string, bool> _connected = new Dictionary<string, bool>();
        private HashSet<string> _savior = new HashSet<string>();

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public void SetNewPlayerInfo(PlayerInfo info)
        {
            _connected[info.PlayerName] = true;
        }

        public void SetDisconnect(PlayerInfo info)
        {
            _connected[info.PlayerName] = false;
            _savior.Remove(info.PlayerName);
        }

        public void SetSavior(PlayerInfo info, bool isSavior)
        {
            if (info == null)
                return;
            if (isSavior)
                _savior.Add(info.PlayerName);
            else
                _savior.Remove(info.PlayerName);
        }
    }
}
