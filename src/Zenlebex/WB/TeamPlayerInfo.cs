/*
 * One player row in a team list. OnStart binds the labels, the Job sprite and nine operator
 * buttons by child names taken from enum member names, and resets every button callback to a
 * no-op. Each OnClick handler dispatches through ClickBtnCallback by its enum index, so other code
 * sets a button's behaviour by replacing the array entry. SetInvisableAllBtn hides all buttons and
 * restores the no-ops. Clicking the cell downloads character info for any name other than the
 * local player's.
 */
using System;
using OBDATEC;

namespace Zenlebex.WB
{
    public class TeamPlayerInfo : UnityEngine.MonoBehaviour
    {
        public enum LabelIndex
        {
            Channel,
            Name,
            Online,
            LVValue,
            Leader,
            Count
        }

        public enum OperatorBtnIndex
        {
            CharacterInfo,
            Chat,
            InviteFriend,
            RemoveFriend,  
            LeaveTeam,  
            KickTeam,
            Trade,
            AddBlackList,
            RemoveBlackList,
            Count
        }

        /// <summary>
        /// Sized 5 to match LabelIndex.Count, and indexed by LabelIndex.
        /// </summary>
        public UILabel[] Label = new UILabel[5];
        public UISprite Job;
        public UnityEngine.GameObject[] OperatorBtn = new UnityEngine.GameObject[(int)OperatorBtnIndex.Count];
        public UILabel[] BtnLabel = new UILabel[(int)OperatorBtnIndex.Count];
        public string[] BtnLocalize = new string[(int)OperatorBtnIndex.Count];
        /// <summary>
        /// Entries must be non-null before a click reaches Callback; OnStart and SetInvisableAllBtn
        /// fill them with empty lambdas.
        /// </summary>
        public System.Action[] ClickBtnCallback = new System.Action[(int)OperatorBtnIndex.Count];
        
        public void OnStart()
        {
            for (int i = 0; i < (int)TeamPlayerInfo.LabelIndex.Count; i++)
            {
                // Enum.Parse accepts the numeric string, so i of 1 parses to Name, and that name
                // is the child looked up.
                TeamPlayerInfo.LabelIndex index = (TeamPlayerInfo.LabelIndex)Enum.Parse(typeof(TeamPlayerInfo.LabelIndex), i.ToString());
                this.Label[i] = this.transform.FindChild(index.ToString()).GetComponent<UILabel>();
            }

            this.Job = this.transform.FindChild("Job").GetComponent<UISprite>();
            for (int i = 0; i < (int)OperatorBtnIndex.Count; i++)
            {
                TeamPlayerInfo.OperatorBtnIndex index = (TeamPlayerInfo.OperatorBtnIndex)Enum.Parse(typeof(TeamPlayerInfo.OperatorBtnIndex), i.ToString());
                // Button objects sit at SubInfo/BtnGrid/<enum name>_Button, for example
                // SubInfo/BtnGrid/Chat_Button.
                this.OperatorBtn[i] = this.transform.Find("SubInfo").Find("BtnGrid").Find(index.ToString() + "_Button").gameObject;
                ClickBtnCallback[i] = () => { };
            }

            // Loops over BtnLabel's own length and reads the BtnLocalize key at the same index, so
            // the two arrays are paired by index.
            for (int i = 0; i < BtnLabel.Length; i++)
            {
                BtnLabel[i].text = Localization.Get(BtnLocalize[i]);
            }
        }

        public void SetInvisableAllBtn()
        {
            for (int i = 0; i < (int)OperatorBtnIndex.Count; i++)
            {
                this.OperatorBtn[i].SetActive(false);
                this.ClickBtnCallback[i] = () => { };
            }
        }

        public void OnClickCell()
        {
            // Compares the displayed name with the local player's, so clicking the player's own
            // row does nothing.
            if (this.Label[(int)LabelIndex.Name].text != MainPlayerInfoComponent.Current.PlayerInfo.PlayerName)
            {
                this.StartCoroutine(UICharacterInfo.Download(this.Label[(int)LabelIndex.Name].text, this));
            }
        }

        public void OnClickCharacterInfo()      { Callback(OperatorBtnIndex.CharacterInfo); }
        public void OnClickChat()               { Callback(OperatorBtnIndex.Chat); }
        public void OnClickInviteFriend()       { Callback(OperatorBtnIndex.InviteFriend); }
        public void OnClickRemoveFriend()       { Callback(OperatorBtnIndex.RemoveFriend); }
        public void OnClickLeaveTeam()          { Callback(OperatorBtnIndex.LeaveTeam); }
        public void OnClickKickTeam()           { Callback(OperatorBtnIndex.KickTeam); }
        public void OnClickTrade()              { Callback(OperatorBtnIndex.Trade); }
        public void OnClickAddBlackList()       { Callback(OperatorBtnIndex.AddBlackList); }
        public void OnClickRemoveBlackList()    { Callback(OperatorBtnIndex.RemoveBlackList); }

        // Use this for initialization
        void Start()
        {
            this.OnStart();
        }
        /// <summary>
        /// Invokes whatever delegate is stored at that index.
        /// </summary>
        private void Callback(OperatorBtnIndex index) { this.ClickBtnCallback[(int)index](); }
    }
}
