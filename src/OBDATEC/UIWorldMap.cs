using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// The world map panel of the town: the one that is awake is `instance`; opening the main menu
    /// hides it.
    /// </summary>
    public class UIWorldMap : MonoBehaviour
    {
        public static UIWorldMap instance;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
