/*
 * Makes a button open an announcement page. ButtonSetting holds the title key, the prefab name,
 * the script name and the content keys, and it can be edited in the inspector. SetData supplies
 * the parent menu and the setting, and Start finds the label and button. Whichever of the two runs
 * last completes TryInit, which shows the localized title and connects the click to the parent's
 * ChangeTo.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace OBDATEC
{
    public class UIOptionAnnounceButton : MonoBehaviour
    {
        [System.Serializable]
        public class ButtonSetting 
        {
            public string TitleKey = string.Empty;
            public string PrefabName = "AnnouncementCommonPage";
            /// <summary>
            /// Type.ToString gives the full name including the namespace, here
            /// "OBDATEC.OptionAnnouncement".
            /// </summary>
            public string ScriptName = typeof(OptionAnnouncement).ToString();
            public List<string> AnnouncementContentKeys = new List<string>();
            public ButtonSetting(string title, string prefabName, string scriptName, string[] announceKeys)
            {
                TitleKey = title;
                // A null prefab or script name keeps the default. A null or empty key array leaves
                // the content list empty.
                if (null != prefabName) PrefabName = prefabName;
                if (null != scriptName) ScriptName = scriptName;
                if (null != announceKeys && 0 < announceKeys.Length) AnnouncementContentKeys.AddRange(announceKeys);
            }
        }
        
        [SerializeField]
        private UIButton _button;
        [SerializeField]
        private UILabel _label;

        private ButtonSetting _setting = null;
        private MenuPage _parentMenu = null;
        

        public ButtonSetting Setting { get { return _setting; } }

        private bool _isInit = false;

        public void SetData(MenuPage parentMenu , ButtonSetting setting)
        {
            _parentMenu = parentMenu;
            _setting = setting;
            TryInit();
        }

        void ClickAnnounceButton() 
        {
            // Clicks are ignored until TryInit has completed.
            if (false == _isInit) return;
            _parentMenu.ChangeTo(_setting.PrefabName , _setting.ScriptName , new object[]{_setting});
        }


        void TryInit() 
        {
            // Runs its body at most once. It needs the parent, the setting, the label and the
            // button, and returns quietly while any of them is missing.
            if (_isInit) return;

            if (null == _parentMenu || null == _setting) return;

            if (null == _label || null == _button) return;
            _label.text = Localization.Get(_setting.TitleKey);
            EventDelegate.Add(_button.onClick, ClickAnnounceButton);
            _isInit = true;
    	}

    	void Start () 
        {
            // Replaces any label or button set in the inspector with the first UILabel among the
            // children and the UIButton on this object.
            _label = gameObject.GetComponentInChildren<UILabel>();
            _button = gameObject.GetComponent<UIButton>();
            TryInit();
    	}	
    }
}
