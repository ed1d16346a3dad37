/*
 * A button for a task type. Every click removes the menu's type buttons. The first click also
 * creates a task button for each BaitoData entry whose ID equals this type. Each new button
 * becomes a child of the menu's table, is named after its data key and is registered in the menu's
 * TaskButton collection under that key. The menu then lays out again and switches to the task list
 * state.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDATEC.Common;

namespace Zenlebex.WB
{
    public class BaitoTypeButton : MonoBehaviour 
    {

        public UILabel ButtonName;

        private string _typeID;

        private BaitoTaskButton _taskButtonPrefab;

        private bool _isClicked = false;

        public void SetTypeID(string typeID)
        {
            _typeID = typeID;
        }
        
        public void SetButtonName(string name)
        {
            ButtonName.text = name;
        }

        public void OnClick()
        {
            // Runs on every click, before the first-click check.
            BaitoUIMenu.Instance.RemoveAllTypeButton();

            if (!_isClicked)
                LoadTaskButton();

            // Set after loading, so later clicks only remove type buttons and create nothing.
            _isClicked = true;
        }

        private void LoadTaskButton()
        {
            GameObject obj;
            BaitoTaskButton bt;
            // Keys are copied into a list so they can be indexed. The match is made on each
            // entry's ID field, not on its key.
            List<string> dataKeys = new List<string>(BaseData<string, BaitoData>.Data.Keys);
            string typeID, name;
            for (int i = 0; i < dataKeys.Count; i++)
            {
                typeID = BaseData<string, BaitoData>.Data[dataKeys[i]].ID;
                if (typeID.Equals(_typeID))
                {
                    name = Localization.Get(BaseData<string, BaitoData>.Data[dataKeys[i]].Name);
                    obj = NGUITools.AddChild(BaitoUIMenu.Instance.ButtonTable.gameObject, _taskButtonPrefab.gameObject);
                    obj.SetActive(true);
                    bt = obj.GetComponent<BaitoTaskButton>();
                    bt.gameObject.name = dataKeys[i];
                    bt.SetTaskID(dataKeys[i]);
                    bt.SetButtonName(name);
                    BaitoUIMenu.Instance.TaskButton.Add(dataKeys[i], bt);
                    
                }
            }
            BaitoUIMenu.Instance.RefreshMenuPosition();
            BaitoUIMenu.Instance.CurrentMenuState = BaitoUIMenu.BaitoMenuState.TaskList;
        }

        void Start()
        {
            // The prefab is read from the menu here, so LoadTaskButton depends on Start having
            // run.
            _taskButtonPrefab = BaitoUIMenu.Instance.TaskButtonPrefab;
        }
    }
}
