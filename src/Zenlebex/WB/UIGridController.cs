using UnityEngine;

namespace Zenlebex.WB
{
    /// <summary>
    /// The buttons of a grid (the quest list's chapters).
    /// </summary>
    public class UIGridController : UIButtonListController
    {
        public UIGrid Grid;

        protected override GameObject Container { get { return Grid.gameObject; } }

        public override void Reposition()
        {
            Grid.Reposition();
        }
    }
}
