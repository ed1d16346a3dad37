/*
 * Supplies two per-language strings from the "MutliLanguageConstant" row of the Constant table,
 * chosen by ConfigManager.LanguageMode. Both properties are recomputed on each read, so a mode
 * change applies at the next access.
 */
using OBDATEC.Common;

namespace OBDATEC
{
    public class LanguageUtility
    {

        #region 多语言：替换常量表语言后缀
        /// <summary>
        /// Returns no suffix for CHT, Value10 for EN and Value11 for KR; any other mode gets an
        /// empty string.
        /// </summary>
        public static string ConstantSuffix
        {
            get
            {
                // The row is checked first, so without it the getter returns empty rather than
                // reaching the indexer.
                if (BaseData<string, Constant>.Data.ContainsKey("MutliLanguageConstant"))//多语言配置开放
                {
                    if (ConfigManager.LanguageMode == global::Common.LanguageType.CHT)//简体
                    {
                        return string.Empty;
                    }
                    else if (ConfigManager.LanguageMode == global::Common.LanguageType.EN)//英文
                    {
                        return BaseData<string, Constant>.Data["MutliLanguageConstant"].Value10;
                    }
                    else if (ConfigManager.LanguageMode == global::Common.LanguageType.KR)//韩文
                    {
                        return BaseData<string, Constant>.Data["MutliLanguageConstant"].Value11;
                    }
                    return string.Empty;
                }
                return string.Empty;
            }
        }
        #endregion

        #region 多语言：替换常量表Localization目录
        /// <summary>
        /// Returns Value12, Value13 or Value14 for CHT, EN and KR; unlike ConstantSuffix, CHT gets
        /// a configured value here.
        /// </summary>
        public static string LocalizationDir
        {
            get
            {
                if (BaseData<string, Constant>.Data.ContainsKey("MutliLanguageConstant"))//多语言配置开放
                {
                    if (ConfigManager.LanguageMode == global::Common.LanguageType.CHT)//简体
                    {
                        return BaseData<string, Constant>.Data["MutliLanguageConstant"].Value12;
                    }
                    else if (ConfigManager.LanguageMode == global::Common.LanguageType.EN)//英文
                    {
                        return BaseData<string, Constant>.Data["MutliLanguageConstant"].Value13;
                    }
                    else if (ConfigManager.LanguageMode == global::Common.LanguageType.KR)//韩文
                    {
                        return BaseData<string, Constant>.Data["MutliLanguageConstant"].Value14;
                    }
                    return string.Empty;
                }
                return string.Empty;
            }
        }
        #endregion
    }
}
