/*
 * Implements the tutorial check with a result that ignores its argument and is always false.
 */
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// 初始的TUTORIAL检查
    /// </summary>
    public class UITutorialDefaultChecker : IUITutorialChecker
    {

        public bool Check(object arg)
        {
            return false;
        }
    }
}
