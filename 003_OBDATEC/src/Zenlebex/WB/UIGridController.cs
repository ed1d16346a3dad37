using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
    /// <summary>
    /// A list of buttons laid out by a UIGrid (the mission screen's chapters): each button is a
    /// copy of a prefab named by the caller, with its label and its click handler.
    /// </summary>
    public class UIGridController : MonoBehaviour
    {
        public UIGrid Grid;

        private readonly List<GameObject> _buttons = new List<GameObject>();

        public GameObject AddButton(GameObject prefab, UIEventListener.VoidDelegate onClick, string name, string text)
        {
            GameObject button = NGUITools.AddChild(Grid.gameObject, prefab);
            button.name = name;
            UILabel label = button.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = text;
            }
            if (onClick != null)
            {
                UIEventListener.Get(button).onClick = onClick;
            }
            _buttons.Add(button);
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
            Grid.Reposition();
        }
    }
}
