/*
 * Adds two raid page buttons to the inherited party controller. Each one switches the element
 * page, shows the quest table, and hides the chapter grid, the quest check button and the party
 * decision button. The rule button also opens the rule page when its controller is assigned.
 */
using TouchScript;
using TouchScript.Layers;
using UnityEngine;
using OBDATEC.Protocol;
using OBDATEC.Common;

namespace OBDATEC
{
    public class UIMissionRaidPartyController : UIMissionPartyController
    {
        /// <summary>於讀取關卡設定時加載</summary>
        public RaidRuleButtonController RaidRuleBtn;

        /// <summary>於讀取關卡設定時加載</summary>
        public RaidRewardButtonController RaidRewardBtn;

        public void OnRaidRuleButtonClicked()
        {
            SetElementPageSetting(ElementPage.RaidRule);
            Quest.Table.gameObject.SetActive(true);
            Chapter.Grid.gameObject.SetActive(false);
            QuestCheckedBtn.gameObject.SetActive(false);
            PartyDecisionButton.gameObject.SetActive(false);

            // The rule page is opened only when a rule button controller is assigned in the scene.
            if(RaidRuleBtn != null)
            {
                RaidRuleBtn.OpenRulePage();
            }
        }

        public void OnRaidRewardButtonClicked()
        {
            SetElementPageSetting(ElementPage.RaidReward);
            Quest.Table.gameObject.SetActive(true);
            Chapter.Grid.gameObject.SetActive(false);
            QuestCheckedBtn.gameObject.SetActive(false);
            PartyDecisionButton.gameObject.SetActive(false);
        }
    }
}
