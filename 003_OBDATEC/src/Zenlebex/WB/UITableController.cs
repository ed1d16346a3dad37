using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
    /// <summary>
    /// A scrolling list of buttons under a UITable. Each button is a copy of a prefab, named by
    /// the caller (handlers parse the name back), with its first label localized from a key and its
    /// click routed to the given handler.
    /// </summary>
    public class UITableController : MonoBehaviour
    {
        public UITable Table;

        private List<GameObject> _buttons = new List<GameObject>();

        void Awake()
        {
            if (Table == null)
            {
                Table = GetComponentInChildren<UITable>();
            }
        }

        private GameObject Parent
        {
            get { return Table != null ? Table.gameObject : gameObject; }
        }

        public GameObject AddButton(GameObject prefab, UIEventListener.VoidDelegate onClick, string name, string labelKey)
        {
            GameObject btn = NGUITools.AddChild(Parent, prefab);
            btn.name = name;
            UILabel[] labels = btn.GetComponentsInChildren<UILabel>(true);
            if (!string.IsNullOrEmpty(labelKey) && labels.Length > 0)
            {
                labels[0].text = Localization.Get(labelKey);
            }
            if (onClick != null)
            {
                UIEventListener.Get(btn).onClick += onClick;
            }
            _buttons.Add(btn);
            return btn;
        }

        public GameObject AddButton(GameObject prefab, UIEventListener.VoidDelegate onClick, string name, string labelKey, string subText)
        {
            GameObject btn = AddButton(prefab, onClick, name, labelKey);
            UILabel[] labels = btn.GetComponentsInChildren<UILabel>(true);
            if (labels.Length > 1)
            {
                labels[1].text = subText;
            }
            return btn;
        }

        public GameObject AddRaidButton(GameObject prefab, UIEventListener.VoidDelegate onClick, string name, string labelKey, int sceneMainID)
        {
            return AddButton(prefab, onClick, name, labelKey);
        }

        public void ClearButton()
        {
            for (int i = 0; i < _buttons.Count; i++)
            {
                if (_buttons[i] != null)
                {
                    _buttons[i].transform.parent = null;
                    Destroy(_buttons[i]);
                }
            }
            _buttons.Clear();
        }

        public void Reposition()
        {
            if (Table != null)
            {
                Table.Reposition();
            }
        }

        /// <summary>
        /// An opened (SetPosition) or closed (ReturnPosition) button changes its height, so the
        /// table is laid out again.
        /// </summary>
        public void SetPosition(Transform item)
        {
            Reposition();
        }

        public void ReturnPosition(Transform item)
        {
            Reposition();
        }
    }
}
