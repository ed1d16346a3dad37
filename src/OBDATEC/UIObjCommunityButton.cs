/*
 * Handles the community screen's buttons: each tab button asks the shared community menu to open
 * one page, and the return button switches to MainPage. Turning on subscribes to the chat event,
 * caches the main player info once and opens the Search page; turning off unsubscribes and closes
 * the menu. _curOpenedMenu holds the last page opened, with -1 meaning none.
 */
namespace OBDATEC
{
    using Zenlebex.Framework;
    using OBDATEC.ClientPlugin;
    using OBDATEC.Protocol;

    public class UIObjCommunityButton : UIObject
    {
        private PlayerInfo _currentPlayer;
        private bool _isInitCurrentPlayer;
        private int _curOpenedMenu;

        public void OnSearchPressed()
        {
            CheckOutClickedMenu(ref _curOpenedMenu, CommunityType.Search);
        }

        public void OnClassPressed()
        {
            CheckOutClickedMenu(ref _curOpenedMenu, CommunityType.Class);
        }

        public void OnClassChatBoardPressed()
        {
            CheckOutClickedMenu(ref _curOpenedMenu, CommunityType.ClassChatBoard);
        }

        public void OnFriendPressed()
        {
            CheckOutClickedMenu(ref _curOpenedMenu, CommunityType.Friend);
        }

        public void OnTeamPressed()
        {
            CheckOutClickedMenu(ref _curOpenedMenu, CommunityType.Team);
        }

        public void OnReturnPressed()
        {
            _curOpenedMenu = -1;
            Manager.Change("MainPage");
        }

        protected override void OnTurnOn()
        {
            Singleton<UserInputManager>.Instance.UIEvent.AddChatEvent(ChatEvent);

            if (!_isInitCurrentPlayer)
            {
                _currentPlayer = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                _isInitCurrentPlayer = true;
            }

            _curOpenedMenu = -1;
            OnSearchPressed();
        }

        protected override void OnTurnOff()
        {
            Singleton<UserInputManager>.Instance.UIEvent.RemoveChatEvent(ChatEvent);

            CommunityMenu.Instance.Close();
            _curOpenedMenu = -1;
        }

        /// <summary>
        /// Opening is skipped when the menu already shows the requested page, so pressing the
        /// current tab again does nothing.
        /// </summary>
        void CheckOutClickedMenu(ref int curType, CommunityType compareType)
        {
            int compareInt = (int)compareType;
            // The menu may have changed its page itself (leaving a class opens the friends).
            curType = CommunityMenu.Instance.CurrentPage;
            if (curType == compareInt)
                return;

            CommunityMenu.Instance.Open(compareInt, string.Empty);
            curType = compareInt;
        }

        /// <summary>
        /// A chat request closes both the community menu and the screen.
        /// </summary>
        void ChatEvent(string tarName)
        {
            CommunityMenu.Instance.Close();
            _curOpenedMenu = -1;

            Manager.Close();
        }
    }
}
