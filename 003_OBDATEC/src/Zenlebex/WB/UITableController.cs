using UnityEngine;

namespace Zenlebex.WB
{
    /// <summary>
    /// The buttons of a table (the quest list's quests).
    /// </summary>
    public class UITableController : UIButtonListController
    {
        public UITable Table;

        protected override GameObject Container { get { return Table.gameObject; } }

        public GameObject AddRaidButton(GameObject prefab, UIEventListener.VoidDelegate onClick, string name, string text, int sceneMainID)
        {
            return AddButton(prefab, onClick, name, text);
        }

        public override void Reposition()
        {
            Table.Reposition();
        }
    }
}
