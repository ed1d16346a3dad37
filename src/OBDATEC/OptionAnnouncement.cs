/*
 * Fills an announcement page when it opens. The page gets a ButtonSetting, shows its localized
 * title, and adds one label for each content key to a table, then lays the table out again.
 */
using UnityEngine;

namespace OBDATEC
{
    public class OptionAnnouncement : MenuPage
    {
        [SerializeField]
        private UILabel _title;
        [SerializeField]
        private UIScrollView _scrollView;
        [SerializeField]
        private UITable _table;
        [SerializeField]
        private UILabel _contentPrefab;

        protected string _titleID;
        protected string _textID;
        protected float _para;

        public override void Init(object param)
        {
            // The null check covers a null param. A param of any other type makes the cast throw
            // before the check runs.
            UIOptionAnnounceButton.ButtonSetting setting = (UIOptionAnnounceButton.ButtonSetting)param;
            if (null == setting) 
            {
                Debug.LogError("Invalid Setting!!!");
                return;
            }

            _title.text = Localization.Get(setting.TitleKey);

            foreach (var key in setting.AnnouncementContentKeys)
            {
                // Each content line is a clone of _contentPrefab under the table, so the order of
                // the keys is the order of the lines.
                UILabel tmpContent = NGUITools.AddChild(_table.gameObject, _contentPrefab.gameObject).GetComponent<UILabel>();
                tmpContent.text = Localization.Get(key);
                tmpContent.gameObject.SetActive(true);
                // Gives the label a collider sized to its widget, so it can receive NGUI touch
                // events.
                NGUITools.AddWidgetCollider(tmpContent.gameObject);
            }
            // Called once, after every label has been added, so the table lays out the full list
            // in one pass.
            _table.Reposition();
        }
    }
}
