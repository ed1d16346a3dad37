/*
 * Opens and closes the community page, a prefab loaded on first use. Until it exists, Instance
 * hands out a placeholder component on an empty GameObject. Calling Init on that placeholder
 * starts an asynchronous load, and the callback stores the loaded component as the instance, opens
 * it through Init and destroys the placeholder. Opening registers a close action with
 * UIStateRecorder, hides Effect UI (the battle chat, special effects and savior button react to
 * this) and shows the class chat board; closing undoes each step. Menu buttons set the title from
 * a localization key and switch CommunityMenu to the matching page.
 */
using Zenlebex.Framework;
using System;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public class CommunityPageController : MonoBehaviour
    {
        private static CommunityPageController _instance = null;
        /// <summary>
        /// Placeholder created by Instance while no loaded page exists; Init and OnClickCloseUI
        /// branch on _instance being null to tell the two apart.
        /// </summary>
        private static CommunityPageController _dummyInstance;
        /// <summary>
        /// Localization keys for the title shown with each menu, set in the Inspector.
        /// </summary>
        [SerializeField]
        private string _chatBoardTextID = "311";
        [SerializeField]
        private string _classTextID = "374";
        [SerializeField]
        private string _searchTextID = "703";
        [SerializeField]
        private string _friendTextID = "535";
        [SerializeField]
        private string _teamTextID = "373";

        [SerializeField]
        private PlayTweenController _tweenController;
        [SerializeField]
        private UILabel _topLabel;

        private PlayerInfo _currentPlayerInfo;

        private bool _isOpen;

        /// <summary>
        /// Page last opened through CheckOutClickedMenu, or -1 when none is recorded.
        /// </summary>
        private int _curOpenedMenu;

        public static CommunityPageController Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                else
                {
                    if (_dummyInstance == null)
                    {
                        GameObject dummyInstance = new GameObject("CommunityPage_dummyInstance");
                        _dummyInstance = dummyInstance.AddComponent<CommunityPageController>();
                    }
                    // Reactivated on each access, since StartCoroutine, which Init uses, needs an
                    // active GameObject.
                    _dummyInstance.gameObject.SetActive(true);
                    return _dummyInstance;
                }
            }
        }

        public void Init()
        {
            if (_instance == null)
            {
                // No page is loaded yet, so this runs on the placeholder, and
                // InitCommunityPageCallback finishes the setup when the prefab arrives.
                StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(this.gameObject, InitCommunityPageCallback, "ResourcesAB/CommonUINew/CommunityPage", "UI Root", true));
            }
            else
            {
                _isOpen = true;
                gameObject.SetActive(true);
                // Opening sets an empty finished action, while closing sets one that deactivates
                // the object after the reverse tween.
                _tweenController.SetOnFinishedEvent(delegate { });
                _tweenController.PlayTweeners(true);
                TurnOn();
            }
        }

        public void OnClickCloseUI()
        {
            // The placeholder (no page loaded yet: a whisper from the main menu's community
            // group) has nothing to close.
            if (_instance == null)
            {
                return;
            }
            _isOpen = false;
            _tweenController.SetOnFinishedEvent(delegate 
            {
                gameObject.SetActive(false);
            });
            _tweenController.PlayTweeners(false);
            TurnOff();
        }

        public void OnSearchPressed()
        {
            UIUtility.SetLabelText(_topLabel, Localization.Get(_searchTextID), this);
            CheckOutClickedMenu(ref _curOpenedMenu, CommunityType.Search);
            // Search, Class, Friend and Team request the full friend list on every press, even
            // when the page does not change; the chat board does not.
            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendGetAllFriendList();
        }

        public void OnClassChatBoardPressed()
        {
            UIUtility.SetLabelText(_topLabel, Localization.Get(_chatBoardTextID), this);
            CheckOutClickedMenu(ref _curOpenedMenu, CommunityType.ClassChatBoard);
        }

        public void OnClassPressed()
        {
            UIUtility.SetLabelText(_topLabel, Localization.Get(_classTextID), this);
            CheckOutClickedMenu(ref _curOpenedMenu, CommunityType.Class);
            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendGetAllFriendList();
        }

        public void OnFriendPressed()
        {
            UIUtility.SetLabelText(_topLabel, Localization.Get(_friendTextID), this);
            CheckOutClickedMenu(ref _curOpenedMenu, CommunityType.Friend);
            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendGetAllFriendList();
        }

        public void OnTeamPressed()
        {
            UIUtility.SetLabelText(_topLabel, Localization.Get(_teamTextID), this);
            CheckOutClickedMenu(ref _curOpenedMenu, CommunityType.Team);
            BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendGetAllFriendList();
        }

        private void TurnOn()
        {
            // The record is keyed by the GameObject name, and TurnOff removes it by that same
            // name.
            UIStateRecorder.Instance.Add(new UIStateRecord(this.gameObject.name, new Action(OnClickCloseUI)));
            UserInputManager.Instance.UIEvent.AddChatEvent(ChatEvent);
            UserInputManager.Instance.UIEvent.UIVisiable((int)UIVisiableType.Effect, false, "[MailPageController.TurnOn]");
            // CheckOutClickedMenu overwrites this with CommunityMenu's current page before it
            // compares.
            _curOpenedMenu = -1;
            // Every opening lands on the class chat board.
            OnClassChatBoardPressed();
        }

        private void TurnOff()
        {
            UIStateRecorder.Instance.Remove(this.gameObject.name);
            UserInputManager.Instance.UIEvent.RemoveChatEvent(ChatEvent);
            // CommunityMenu is closed along with the page.
            CommunityMenu.Instance.Close();
            UserInputManager.Instance.UIEvent.UIVisiable((int)UIVisiableType.Effect, true, "[MailPageController.TurnOff]");
            _curOpenedMenu = -1;
        }

        private void InitCommunityPageCallback(GameObject downloadedGameObject, List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                // Init now finds _instance set and takes the opening branch.
                _instance = downloadedGameObject.GetComponent<CommunityPageController>();
                _instance.Init();
                // The placeholder is destroyed only on success; on a null result it stays, and
                // Instance keeps returning it.
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_dummyInstance.gameObject, false);
            }
            else
            {
                Debug.LogError("[CommunityPageController.InitItemListCallback] downloadedGameObject is null.");
            }
        }

        private void CheckOutClickedMenu(ref int curType, CommunityType compareType)
        {
            int iType = (int)compareType;
            // The menu may have changed its view itself (leaving a class opens the friends).
            curType = CommunityMenu.Instance.CurrentPage;
            // If CommunityMenu already shows the Friend page and Friend is pressed, nothing
            // reopens. Otherwise Open is called with an empty string and the new page is recorded.
            if (curType == iType)
            {
                return;
            }
            else
            {
                CommunityMenu.Instance.Open(iType, string.Empty);
                curType = iType;
            }
        }

        private void SetUpPlayerInfo()
        {
            // Caches the main player's info on the first call and keeps it afterwards; the cast
            // gives null if that info is not a PlayerInfo.
            if (_currentPlayerInfo == null)
            {
                _currentPlayerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            }
        }

        private void ChatEvent(string tarName)
        {
            // Registered only between TurnOn and TurnOff; any chat event in that time forgets the
            // recorded page.
            _curOpenedMenu = -1;
        }

    }
}
