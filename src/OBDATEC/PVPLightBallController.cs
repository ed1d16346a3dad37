/*
 * Switches the two child objects of one ball indicator, the base image and the lit image, on or
 * off independently through UIUtility.ObjectSetActive; PVPScoreUnit drives the lit part per player
 * and the base part per slot.
 */
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// PVP亮球Controller
    /// </summary>
    public class PVPLightBallController : MonoBehaviour
    {
        #region SerializeField

        // 底Sprite
        [SerializeField]
        private GameObject _basePart;

        // 亮Sprite
        [SerializeField]
        private GameObject _lightPart;
        #endregion

        #region Public
        /// <summary>
        /// 透明
        /// </summary>
        public void SetLightPart(bool isShow)
        {
            UIUtility.ObjectSetActive(_lightPart, isShow);
        }

        /// <summary>
        /// 透明
        /// </summary>
        public void SetBasePart(bool isShow)
        {
            UIUtility.ObjectSetActive(_basePart, isShow);
        }

        #endregion
    }
}
