/*
 * Top-left corner of the Kakin page, holding the return button; a click sends the whole page back
 * to the main screen through its owner. TurnOn and TurnOff are empty, so SetUp and Start do
 * nothing beyond the reference check.
 */
using UnityEngine;

namespace OBDATEC
{
    public class UIObjKakinTopLeft : MonoBehaviour
    {
        #region Public

        /// <summary>
        /// Kakin Page
        /// </summary>
        public UIObjKakinPageUnite Owner;

        /// <summary>
        /// 回首頁鈕
        /// </summary>
        public GameObject ReturnbtnObj;

        #endregion

        #region ACMethod

        public void TurnOn()
        {

        }

        public void TurnOff()
        {

        }

        public void SetUp()
        {
            TurnOn();
        }

        #endregion

        #region ACButtonMonitoring

        /// <summary>
        /// 點下回首頁鈕
        /// </summary>
        public void OnReturnClick()
        {
            // Without an Owner the click does nothing.
            if (Owner != null)
            {
                TurnOff();
                Owner.ReturnToMain();
            }
        }

        #endregion

        void Start()
        {
            // Missing references are only logged; unlike the left and right panels, this does not
            // tear the page down.
            if (CheckPublicAvailability())
            {
                return;
            }
            TurnOn();
        }

        bool CheckPublicAvailability()
        {
            if (Owner == null)
            {
                Debug.LogError("[UIObjKakinTopLeft.CheckPublicAvailability] Owner is null. gameObject.name: " + this.gameObject.name);
                return true;
            }

            if (ReturnbtnObj == null)
            {
                Debug.LogError("[UIObjKakinTopLeft.CheckPublicAvailability] ReturnbtnObj is null. gameObject.name: " + this.gameObject.name);
                return true;
            }
            return false;
        }
    }
}
