/*
 * Fills a party detail panel from a match and its scene row. It shows team size against the
 * scene's MaxPlayer, the captain's name with server and channel, and the localized quest name,
 * description and recommended level. It also sets up rewards through a UICarryoutReward component
 * on the same object. TurnOn fills the panel and then shows it.
 */
using Zenlebex.Framework.Logging;
using Protocol;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class UIMissionPartyDisplay : MonoBehaviour
    {
        #region Inspector Setting Data
        #region Component
        public UILabel QuestName = null;
        public UILabel QuestGoal = null;
        public UILabel QuestDes = null;
        public UILabel CaptainName = null;
        public UILabel FlowName = null;
        public UILabel RecommendableLevel = null;
        public UILabel CurTeamMemberCount = null;
        #endregion
        #endregion

        #region Property
        #endregion

        #region Filed
        #endregion

        #region Public Methods
        public void TurnOn(MatchData matchData, SceneMain sceneMainData)
        {
            SetQuestPartyInfo(matchData, sceneMainData);
            this.gameObject.SetActive(true);
        }
        public void TurnOff()
        {
            this.gameObject.SetActive(false);
        }
        /// <summary>
        /// 設定任務隊伍顯示資訊
        /// </summary>
        public void SetQuestPartyInfo(MatchData matchData, SceneMain sceneMainData)
        {
            // Without a UICarryoutReward on this object, the whole fill is skipped and the labels
            // keep their previous text.
            UICarryoutReward reward = this.GetComponent<UICarryoutReward>();
            if (reward == null)
            {
                CommonLogger.Error("[UIMissionPartyBehavior.Init] UICarryoutReward is null");
                return;
            }

            //Update TeamInfo
            if (matchData != null)
            {
                // A null match leaves the team labels unchanged while the quest fields are still
                // filled. For example, 2 members in a scene with MaxPlayer 4 show 2/4.
                CurTeamMemberCount.text = matchData.MemberList.Count + "/" + sceneMainData.MaxPlayer; //觀察者不顯示在隊伍裡
                CaptainName.text = matchData.CaptainData.PlayerName;
                FlowName.text = Localization.Get("884") + " " + matchData.CaptainData.GameServer + ", CH " + matchData.CaptainData.Mapserial;
            }
            QuestName.text = Localization.Get(sceneMainData.Name);
            QuestGoal.text = string.Empty;
            QuestDes.text = Localization.Get(sceneMainData.MissionDesc);
            RecommendableLevel.text = Localization.Get("173") + " " + sceneMainData.RecommendedLV.ToString();
            reward.SetUpReward(sceneMainData.ID);
        }
        public void SetQuestGoalAndDescription(string goal, string des)
        {
            QuestGoal.text = string.Empty;
            QuestDes.text = Localization.Get(des);
        }
        #endregion
    }
}
