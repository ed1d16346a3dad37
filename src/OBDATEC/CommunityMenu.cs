using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// The community menu of the main interface: one page object per CommunityType, of which Open
    /// shows one and Close hides all; a page of pages (the class page) has its UIGroupManager
    /// opened and closed with it. Instance is the menu shown last (the community page's, or the
    /// main menu's), null while there is none.
    /// </summary>
    public class CommunityMenu : MonoBehaviour
    {
        public enum GroupPage
        {
            Search = CommunityType.Search,
            Class = CommunityType.Class,
            ClassChatBoard = CommunityType.ClassChatBoard,
            Friend = CommunityType.Friend,
            Team = CommunityType.Team
        }

        public static CommunityMenu Instance { get; private set; }

        /// <summary>
        /// The page objects, indexed by CommunityType.
        /// </summary>
        public GameObject[] Pages = new GameObject[0];

        /// <summary>
        /// The open page as int, -1 while closed.
        /// </summary>
        public int CurrentPage = -1;

        /// <summary>
        /// The text the page was opened with (a player name, or empty).
        /// </summary>
        public string Parameter = string.Empty;

        private void OnEnable()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Shows the page and hides the others; the UIObjects of the page left and of the page
        /// opened are turned off and on (so their OnTurnOff/OnTurnOn run).
        /// </summary>
        public void Open(int page, string parameter)
        {
            Turn(CurrentPage, false);
            CurrentPage = page;
            Parameter = parameter;
            for (int i = 0; i < Pages.Length; i++)
            {
                if (Pages[i] != null && i != page)
                {
                    Pages[i].SetActive(false);
                }
            }
            Turn(page, true);
        }

        public void Close()
        {
            Turn(CurrentPage, false);
            CurrentPage = -1;
            for (int i = 0; i < Pages.Length; i++)
            {
                if (Pages[i] != null)
                {
                    Pages[i].SetActive(false);
                }
            }
        }

        private void Turn(int page, bool turnOn)
        {
            if (page < 0 || page >= Pages.Length || Pages[page] == null)
            {
                return;
            }
            Pages[page].SetActive(true);
            foreach (UIObject uiObject in Pages[page].GetComponents<UIObject>())
            {
                uiObject.Turn(turnOn);
            }
            UIGroupManager pages = Pages[page].GetComponent<UIGroupManager>();
            if (pages != null && turnOn)
            {
                // Its groups change within the menu: the pages opened over the main UI keep
                // taking the main UI's manager from the mediator.
                UIGroupManager shown = MainUIMediator.Instance.GroupManager;
                pages.Open();
                MainUIMediator.Instance.GroupManager = shown;
            }
            else if (pages != null)
            {
                pages.Close();
            }
        }
    }
}
