/*
 * Pairs a bottom-button model type with its name, both set only through the constructor.
 */
using UnityEngine;

namespace OBDATEC
{
    public class RewardBottomBtnParam
    {
        public int BottomBtnModelType;
        public string BottomBtnName;

        public RewardBottomBtnParam(int btnModelType, string btnName)
        {
            BottomBtnModelType = btnModelType;
            BottomBtnName = btnName;
        }
    }
}
