/*
 * Page wrapper for the sub-avatar list. Turning it on initialises SubAvatarList for the selected
 * avatar position and raises the list-populator blocking panel, which is lifted after 0.1 s.
 * Turning it off closes the list.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class UIObjSubAvatarListPage : UIObject
    {
        public override void OnTweenerForwardFinished()
        {
            base.OnTweenerForwardFinished();
        }

        protected override void OnTurnOn()
        {
            SubAvatarList.Instance.Init(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectAvatarPos);
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.InfiniteListPopulator, 50);
            StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.1f, () =>
            {
                Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.InfiniteListPopulator);
            }));
        }

        protected override void OnTurnOff()
        {
            SubAvatarList.Instance.TurnOff();
        }
    }
}
