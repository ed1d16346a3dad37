using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
    /// <summary>
    /// A list of buttons laid out by a UITable (the quests of the mission screen, a team's
    /// members): each button is a copy of a prefab named by the caller, with its label and info
    /// text and its click handler. The list can be moved so that one cell comes to the top and
    /// moved back.
    /// </summary>
    public class UITableController : MonoBehaviour
    {
        public UITable Table;

        private readonly List<GameObject> _buttons = new List<GameObject>();
        private Vector3 _startPosition;
        private bool _moved;

        /// <summary>
        /// Adds a copy of the prefab named name: the first label shows text, the second info.
        /// </summary>
        public GameObject AddButton(GameObject prefab, UIEventListener.VoidDelegate onClick, string name, string text, string info = "")
        {
            GameObject button = NGUITools.AddChild(Table.gameObject, prefab);
            button.name = name;
            UILabel[] labels = button.GetComponentsInChildren<UILabel>(true);
            if (labels.Length > 0)
            {
                labels[0].text = text;
            }
            if (labels.Length > 1)
            {
                labels[1].text = info;
            }
            if (onClick != null)
            {
                UIEventListener.Get(button).onClick = onClick;
            }
            _buttons.Add(button);
            return button;
        }

        /// <summary>
        /// A raid's button: as AddButton, with the raid's title set up from its scene.
        /// </summary>
        public GameObject AddRaidButton(GameObject prefab, UIEventListener.VoidDelegate onClick, string name, string text, int sceneMainID)
        {
            GameObject button = AddButton(prefab, onClick, name, text);
            RaidMissionBtnController raid = button.GetComponent<RaidMissionBtnController>();
            if (raid != null)
            {
                raid.SetupTitle(sceneMainID);
            }
            return button;
        }

        public void ClearButton()
        {
            foreach (GameObject button in _buttons)
            {
                Object.Destroy(button);
            }
            _buttons.Clear();
        }

        public void Reposition()
        {
            Table.Reposition();
        }

        /// <summary>
        /// Moves the list so that the cell comes to the top.
        /// </summary>
        public void SetPosition(Transform cell)
        {
            if (!_moved)
            {
                _startPosition = Table.transform.localPosition;
                _moved = true;
            }
            Table.transform.localPosition = new Vector3(_startPosition.x, _startPosition.y - cell.localPosition.y, _startPosition.z);
        }

        /// <summary>
        /// Moves the list back to where it was before SetPosition.
        /// </summary>
        public void ReturnPosition(Transform cell)
        {
            if (_moved)
            {
                Table.transform.localPosition = _startPosition;
                _moved = false;
            }
        }
    }
}
