/*
 * Turns talent-formula parameter strings into numbers and converts a cooldown-reduction value into
 * a multiplier. FindParam either parses a plain number or resolves an enchant reference against
 * EnchantData, using the player's enchant levels when a table is supplied.
 */
using System;
using System.Linq;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// 用於展開與計算天賦公式
    /// </summary>
    public static class SkillCommon
    {
        /// <summary>
        /// 將文字公式內的專屬字串轉化為實際運算使用的數值。
        /// </summary>
        /// <param name="txtParam">代表公式內各參數的字串</param>
        /// <returns>實際要做運算的參數</returns>
        public static float FindParam(string txtParam, Dictionary<int, int> enchantTable = null)
        {
            // no underline sign.
            // return txtParam itself.
            if (!txtParam.Contains("_"))
            {
                // Without an underscore, the string must be a plain float; float.Parse throws
                // otherwise.
                return(float.Parse(txtParam));
            }

            // structure: prefix_id_attributeType
            string[] prefixToID = txtParam.Split(new char[1] { '_' });
            // The ID is parsed before the prefix is checked, so a non-numeric second segment
            // throws even when the prefix is unknown.
            int enchantID = int.Parse(prefixToID[1]);

            switch (prefixToID[0])
            {
                // double-Enchant attribute.
                case "enchant":
                    // for there's two attributes in SkillToUse,
                    // distinguish two variables(double variable or not).
                    if (!EnchantData.GroupData.ContainsKey(enchantID))
                    {
                        CommonLogger.Error("[ParamConverter.FindParam] enchant ID : " + enchantID + " is not in EnchantData.");
                        return(0.0f);
                    }

                    if ((enchantTable == null) || !enchantTable.ContainsKey(enchantID))
                    {
                        CommonLogger.Debug("[ParamConverter.FindParam] enchant ID : " + enchantID + " is not in enchantTable.");
                        // With no level for this ID, the base value is used; a group with a single
                        // entry ignores the third segment.
                        if (EnchantData.GroupData[enchantID].Count < 2)
                        {
                            return(EnchantData.GroupData[enchantID][0].BaseValue);
                        }

                        int attrType = int.Parse(prefixToID[2]);
                        // The third segment is 1-based: enchant_12_2 reads the group's second
                        // entry.
                        return(EnchantData.GroupData[enchantID][attrType - 1].BaseValue);
                    }
                    else
                    {
                        int enchantLevel = enchantTable[enchantID];
                        if (EnchantData.GroupData[enchantID].Count < 2)
                        {
                            // Levels are 1-based into EnchantVal, so level 3 reads EnchantVal[2].
                            return(EnchantData.GroupData[enchantID][0].EnchantVal[enchantLevel - 1]);
                        }

                        int attrType = int.Parse(prefixToID[2]);
                        return(EnchantData.GroupData[enchantID][attrType - 1].EnchantVal[enchantLevel - 1]);
                    }
                default:
                    break;
            }

            CommonLogger.Error("[ParamConverter.FindParam] Prefix : " + prefixToID[0] + " is invalid.");
            return(0.0f);
        }

        /// <summary>
        /// 將玩家天賦取得的CD減少欄位值去做計算，
        /// 其中0會直接回傳1。
        /// </summary>
        /// <param name="txtCDR"></param>
        /// <returns></returns>
        public static float ReCalcSkillCDR(int txtCDR)
        {
            float result;

            // Positive values shrink the multiplier toward 0 and negative ones raise it toward 2,
            // each with diminishing effect. For example, 25 gives 1 - 25/125 = 0.8, -25 gives 1 +
            // 25/125 = 1.2, and 0 gives 1.
            float temp = txtCDR;

            if (temp <= 0)
            {
                result = 1 + ((-temp) / (-temp + 100));
            }
            else
            {
                result = 1 - (temp / (temp + 100));
            }

            return result;
        }
    }
}
