using UnityEngine;

namespace Zenlebex.WB
{
    /// <summary>
    /// The buttons of a table (the quest list's quests). A raid's button is made from the raid
    /// button prefab, which holds the raid's parts (RaidMissionBtnController), when there is one.
    /// </summary>
    public class UITableController : UIButtonListController
    {
        public UITable Table;
        public GameObject RaidButton;

        protected override GameObject Container { get { return Table.gameObject; } }

        public GameObject AddRaidButton(GameObject prefab, UIEventListener.VoidDelegate onClick, string name, string text, int sceneMainID)
        {
            return AddButton(RaidButton != null ? RaidButton : prefab, onClick, name, text);
        }

        public override void Reposition()
        {
            Table.Reposition();
        }
    }
}
