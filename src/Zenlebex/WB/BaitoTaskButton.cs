/*
 * A button for one task. SetTaskID reads the task's action point cost, duration, summary key and
 * name key from the BaitoData table and fills the labels. Clicking the button toggles the menu's
 * selection between this task and "NONE", then asks the menu to refresh its layout. The info panel
 * is hidden in Start.
 */
using UnityEngine;
using OBDATEC.Common;

namespace Zenlebex.WB
{
    public class BaitoTaskButton : MonoBehaviour
    {
        public UILabel ButtonName;

        public GameObject ButtonInfo;

        public UILabel APExpendTitle;

        public UILabel APExpend;

        public UILabel ExpendTimeTitle;

        public UILabel ExpendTime;

        public UILabel GameExplainTitle;

        public UILabel GameExplain;

        public string TaskID;

        public void SetTaskID(string id)
        {
            TaskID = id;
            int expendAP = BaseData<string, BaitoData>.Data[TaskID].ActionPoint;
            float expendTime = BaseData<string, BaitoData>.Data[TaskID].GameDuration;
            string gameExplain = Localization.Get(BaseData<string, BaitoData>.Data[TaskID].GameSummary);
            SetButtonName(Localization.Get(BaseData<string, BaitoData>.Data[TaskID].Name));
            SetInfo(expendAP, expendTime, gameExplain);
        }

        public void SetButtonName(string name)
        {
            ButtonName.text = name;
        }

        public void SetInfo(int expendAP, float expendTime, string gameExplain)
        {
            APExpend.text = expendAP.ToString();
            // The float is formatted with ToString, so 30 shows as 30 and 1.5 as 1.5, followed by
            // the localized text.
            ExpendTime.text = expendTime.ToString() + Localization.Get("477"); ;
            GameExplain.text = gameExplain;
        }

        public void OnClick()
        {
            string sT = BaitoUIMenu.Instance.SelectedTaskID;
            // Equals is called on the menu's selection, so the selection must hold a string such
            // as "NONE", not null.
            if (sT.Equals(TaskID))
            {
                // Clicking the task that is already selected deselects it.
                BaitoUIMenu.Instance.SelectedTaskID = "NONE";
            }
            else
            {
                BaitoUIMenu.Instance.SelectedTaskID = TaskID;
            }
            BaitoUIMenu.Instance.RefreshMenuPosition();
        }

        void Start()
        {
            ButtonInfo.gameObject.SetActive(false);
        }
    }
}
