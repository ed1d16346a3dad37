/*
 * Sets the icon for a reward type and tallies it in AvatarHelper's shared dictionary, keyed by
 * sprite name. It then raises UIInteractiveRewardUpdate so the counter panels refresh.
 */
using UnityEngine;
using OBDATEC.Common;

namespace OBDATEC
{
public class InteractiveRewardUI : MonoBehaviour {
    public UISprite ItemIcon;

    public string MoneyIconSpriteName = "iconUI_coin";
    public string MemoryIconSpriteName = "60670090";
    public string ItemIconSpriteName = "iconUI_object"; //for temporary

    public void setRewardType(int rewardType)
    {
        string tmpSpriteName = null;

        /*
         * 0: Coin
         * 1: Memory
         * else: Item
         */
        switch (rewardType)
        {
            case 0:
                // Without ItemIcon, tmpSpriteName stays null, so the reward is not counted either.
                if (ItemIcon != null)
                {
                    ItemIcon.spriteName = MoneyIconSpriteName;
                    tmpSpriteName = MoneyIconSpriteName;
                }
                break;

            case 1:
                if (ItemIcon != null)
                {
                    ItemIcon.spriteName = MemoryIconSpriteName;
                    tmpSpriteName = MemoryIconSpriteName;
                }
                break;

            default:
                if (ItemIcon != null)
                {
                    if (!MissionReward.RandomData.ContainsKey(rewardType))
                    {
                        return;
                    }

                    ItemIcon.spriteName = MissionReward.RandomData[rewardType][0].RewardIconName;
                    tmpSpriteName = ItemIcon.spriteName;
                }
                break;
        }

        //call reward counter for ui
        if (tmpSpriteName != null)
        {
            // The dictionary is created on first use. A new name is added at 0 and then
            // incremented, so its first sighting counts as 1.
            if (AvatarHelper.Instance.UIInteractiveRewardCounterDic == null)
            {
                AvatarHelper.Instance.UIInteractiveRewardCounterDic = new System.Collections.Generic.Dictionary<string, int>();
            }

            if (!AvatarHelper.Instance.UIInteractiveRewardCounterDic.ContainsKey(tmpSpriteName))
            {
                AvatarHelper.Instance.UIInteractiveRewardCounterDic.Add(tmpSpriteName, 0);
            }

            AvatarHelper.Instance.UIInteractiveRewardCounterDic[tmpSpriteName]++;

            //OnUpdate
            if (AvatarHelper.Instance.UIInteractiveRewardUpdate != null)
            {
                AvatarHelper.Instance.UIInteractiveRewardUpdate();
            }
        }
	}
}
}
