/*
 * Builds the accessory text for one skill. For each enchant in EquipMediator.EnchantTable, it
 * collects the kill and kill-skill-trigger effects that apply to the skill and lists their
 * localized descriptions in AccessoryInfo, one per line. RefreshInfo(int) stores the skill ID and
 * rebuilds, and the parameterless overload rebuilds for the stored ID.
 */
using UnityEngine;

using OBDATEC.ClientPlugin;

using System.Collections.Generic;

using OBDATEC.Common;

namespace OBDATEC
{
    public class UIObjSkillSlotRightAccessoryInfo : UIObject
    {
        private const string nonDefine = "Non-Define";
        private const float denominator = 10000f;

        public UILabel AccessoryInfo;

        private int _skillID = 0;
        /// <summary>
        /// Holds the lines built by the last refresh; it is cleared at the start of each rebuild.
        /// </summary>
        private List<string> accessoryInfoList = new List<string>();

		public void RefreshInfo()
		{
			RefreshInfo(_skillID);
		}

        public void RefreshInfo( int skillID )
        {
            _skillID = skillID;
            setupAccessoryInfo();
        }


		private void Start()
		{
			if (checkPublicAvailability())
				return;
		}

		/// <summary>
		/// Falls back to a UILabel on the same GameObject when AccessoryInfo is unassigned, and
		/// destroys this component if neither exists.
		/// </summary>
		private bool checkPublicAvailability()
		{
			if (AccessoryInfo == null) {
				AccessoryInfo = gameObject.GetComponent<UILabel>();
				if (AccessoryInfo == null) {
					Debug.LogError("[UIObjSkillSlotRightAccessoryInfo.checkPublicAvailability] AccessoryInfo is null. gameObject.name: " + gameObject.name, gameObject);
					Destroy(this);
					return true;
				}
			}

			return false;
		}

        private void setupAccessoryInfo()
        {
			// Skill 0 means no skill, so the label is emptied and no data is looked up.
			if (_skillID == 0) {
				AccessoryInfo.text = string.Empty;
				accessoryInfoList.Clear();
				return;
			}

			AccessoryInfo.text = string.Empty;
			accessoryInfoList.Clear();
			
			if (BaseData<int, SkillDamageData>.Data.ContainsKey(_skillID) == false) {
				Debug.LogError("[UIObjSkillSlotRightAccessoryInfo.setupAccessoryInfo]Invalid _skillID in SkillDamageData. _skillID: " + _skillID, gameObject);
				return;
			}

			var skillDamgeData = BaseData<int, SkillDamageData>.Data[_skillID];

			// EnchantTable maps an enchant ID to its level, and that level indexes EnchantVal.
			foreach (var enchant_id_and_level in BasePlayerInfoMediator<EquipMediator>.Instance.EnchantTable) {
				var enchantID = enchant_id_and_level.Key;
				var enchantLevel = enchant_id_and_level.Value;

				if (EnchantData.GroupData.ContainsKey(enchantID) == false) {
					Debug.LogError("[UIObjSkillSlotRightAccessoryInfo.setupAccessoryInfo] Invalid enchantID in EnchantData. enchantID: " + enchantID, gameObject);
					continue;
				}

				var sameEnchanIDData = EnchantData.GroupData[enchantID];

				foreach (var enchantData in sameEnchanIDData) {
					if (enchantData.EnchantType != (int)EnchantType.kill && enchantData.EnchantType != (int)EnchantType.killSkillTrigger)
						continue;

					// 前置判斷：若是有指定技能群組，要檢查一下是不是這個技能
					int arg1 = 0;
					// A numeric EnchantArg1 names a skill group in hundreds, so arg 12 matches
					// only GroupID 1200; a non-numeric arg lets the effect apply to every skill.
					if(int.TryParse(enchantData.EnchantArg1, out arg1)) {
						if( skillDamgeData.GroupID != arg1 * 100 )
							continue;
					}

                    string accessoryInfo = "";
                    // Desc is the localization key of a format string that receives the value for
                    // the enchant's level.
                    accessoryInfo = string.Format(Localization.Get(enchantData.Desc), enchantData.EnchantVal[enchantLevel]);

					accessoryInfoList.Add(accessoryInfo);
				}
			}

			// Every line gets a trailing newline, including the last one.
			for (int i = 0; i < accessoryInfoList.Count; i++)
				AccessoryInfo.text += accessoryInfoList[i] + "\n";
        }
    }
}
