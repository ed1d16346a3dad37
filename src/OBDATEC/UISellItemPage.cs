/*
 * Confirmation popup for selling. It shows itself with TurnOn. On confirm it sends the mediator's
 * sell request, closes, and hands over to the confirm page, which waits for the result.
 */
using UnityEngine;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class UISellItemPage : UIGroup
    {
        [SerializeField]
        private UISellItemPageCenter _centerArea;

        [SerializeField]
        private UISellItemPageBottom _bottomArea;

        [SerializeField]
        private UIObjStoreConfirmPage _confirmPage;

        public void ShowSellPage()
        {
            gameObject.SetActive(true);

            TurnOn();
        }

        public void CloseUI()
        {
            // The GameObject is hidden only once the group reports ready after TurnOn(false). The
            // handler then resets OnGroupReady, so it does not run on later turn-ons.
            OnGroupReady += uiGroup =>
            {
                gameObject.SetActive(false);
                OnGroupReady = a => { };
            };

            TurnOn(false);
        }

        public void OnClickConfirm()
        {
            BasePlayerInfoMediator<StoreMediator>.Instance.SendRPCStoreSell();
            CloseUI();
            _confirmPage.ShowAndWaitForResult();
        }
    }
}
