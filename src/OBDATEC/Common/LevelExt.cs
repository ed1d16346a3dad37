/*
 * Finds how high a level can rise for an accumulated value by checking successive entries in
 * PlayerExpData.DataDict.
 */
using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    public static class LevelExt
    {
        /// <summary>
        /// 以傳入的Level (idx)為基準，往Level增加紀錄搜索。
        /// 回傳 -> 依傳入的值顯示最高應該到達的LV。
        /// </summary>
        public static int CalcLevel(int levelOri, long valueNow)
        {
            int lvResult = levelOri;

            // This checks at most 999 levels above levelOri. Example: levelOri 5 and valueNow 250,
            // with Level values 100 at 6 and 300 at 7, give 6. A missing next level returns
            // levelOri.
            for (int i = 1; i < 1000; ++i)
            {
                int lvNext = levelOri + i;

                if (!PlayerExpData.DataDict.ContainsKey(lvNext))
                {

                    CommonLogger.Debug("[LevelExt.CalcLevel] no data at lvNext = " + lvNext);

                    break;
                }

                long lvNeedValue = PlayerExpData.DataDict[lvNext].Level;

                //應小於下一LV所需要的經驗
                if (valueNow < lvNeedValue) break;
                else lvResult = lvNext;
            }

            return lvResult;
        }
    }
}
