using System.Collections.Generic;
using UnityEngine;

namespace Zenlebex.WB
{
    /// <summary>
    /// A list of buttons made from a prefab under a grid or table (the quest list's chapters and
    /// quests): each button is named and shown (its prefab may stand off), shows its texts in its
    /// labels (first label first; the first text is a key, the name's, the others are shown as
    /// given) and sends
    /// the clicks of its clickable part (the collider's object) to the given handler; the selected
    /// button is remembered.
    /// </summary>
    public abstract class UIButtonListController : MonoBehaviour
    {
        protected readonly List<GameObject> _buttons = new List<GameObject>();

        public Transform Selected { get; private set; }

        protected abstract GameObject Container { get; }

        public GameObject AddButton(GameObject prefab, UIEventListener.VoidDelegate onClick, string name, params string[] texts)
        {
            GameObject button = NGUITools.AddChild(Container, prefab);
            button.name = name;
            button.SetActive(true);
            UILabel[] labels = button.GetComponentsInChildren<UILabel>(true);
            for (int i = 0; i < texts.Length && i < labels.Length; i++)
            {
                labels[i].text = i == 0 ? Localization.Get(texts[i]) : texts[i];
            }
            if (onClick != null)
            {
                // The clicks come from the object holding the button's collider (the button
                // itself, or a part of it).
                Collider clickable = button.GetComponentInChildren<Collider>();
                UIEventListener.Get(clickable != null ? clickable.gameObject : button).onClick += onClick;
            }
            _buttons.Add(button);
            return button;
        }

        public void ClearButton()
        {
            foreach (GameObject button in _buttons)
            {
                if (button != null)
                    Destroy(button);
            }
            _buttons.Clear();
            Selected = null;
        }

        public void SetPosition(Transform target)
        {
            Selected = target;
        }

        public void ReturnPosition(Transform target)
        {
            if (Selected == target)
                Selected = null;
        }

        public abstract void Reposition();
    }
}
