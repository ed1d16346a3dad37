/*
 * Drives a popup that compares a backpack sub-avatar item with whatever sits in the slot chosen on
 * the main UI, and sends the matching equip request when its button is pressed. The Instance
 * getter hands out a bare dummy component until the real popup exists. Init on that dummy loads
 * the prefab asynchronously. The load callback stores the real instance, re-runs Init on it and
 * destroys the dummy. BaseDataSetUp fills the pages and sets _changeMethod, which both
 * OnClickEquipButton and UpdateSubAvatar switch on. GetTime counts requests still waiting for
 * their update event.
 */
using UnityEngine;
using Zenlebex.Framework;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;

namespace OBDATEC
{
    public class SubAvatarCompareController : MonoBehaviour
    {
        /// <summary>
        /// BaseDataSetUp picks the Swap cases and TakeOff when the selected slot holds an item
        /// (ItemPos not -1), and the Equip cases when it is empty; None is only the starting value
        /// and triggers nothing.
        /// </summary>
        private enum ChangeMethod
        {
            None,
            SwapEmpty,
            SwapSubAvatar,
            SwapAvatar,
            TakeOff,
            Equip,
            EquipSubAvatar,
            EquipAvatar
        }

        [HideInInspector]
        public int GetTime = 0 ;
        /// <summary>
        /// _instance is the controller on the loaded prefab; _dummyInstance exists only to start
        /// that load through Init.
        /// </summary>
        private static SubAvatarCompareController _instance = null;
        private static SubAvatarCompareController _dummyInstance = null;

        [SerializeField]
        private GameObject _doublePageObject;

        [SerializeField]
        private GameObject _singlePageObject;

        [SerializeField]
        private GameObject _blackbutton;

        [SerializeField]
        private SubAvatarItemInfo _currentEquipPage;

        [SerializeField]
        private SubAvatarItemInfo _selectPage;

        [SerializeField]
        private SubAvatarItemInfo _singlePage;

        [SerializeField]
        private UILabel _buttonLabel;

        [SerializeField]
        private GameObject _noEquipObject;

        [SerializeField]
        private GameObject _equipPageBase;

        [SerializeField]
        private GameObject _equipObject;

        [SerializeField]
        private GameObject _selectPageBase;

        private ItemBase _equipedItemBase;
        private ItemBase _selectedItemBase;
        private PlayerInfo _currentPlayerInfo;
        /// <summary>
        /// Backpack position given to Init; the callback passes it on to the real instance, and
        /// EquipAvatar sends it directly.
        /// </summary>
        private int _currentItemPos;
        private ChangeMethod _changeMethod = ChangeMethod.None;

        /// <summary>
        /// Returns the loaded instance when there is one, otherwise creates the dummy on first use
        /// and returns it, so the first Init runs on the dummy.
        /// </summary>
        public static SubAvatarCompareController Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                if (_dummyInstance == null)
                {
                    GameObject tmpGameObject = new GameObject("SubAvatarCompare_dummyInstance");
                    _dummyInstance = tmpGameObject.AddComponent<SubAvatarCompareController>();
                }

                return _dummyInstance;
            }
        }

        /// <summary>
        /// Does nothing until BaseDataSetUp has set _currentPlayerInfo. Direct cases send one
        /// request built from the slot's EquipPos/SubPos and the selected item's backpack position.
        /// The two avatar cases open a confirmation whose answer goes to EquipAvatar. SwapSubAvatar
        /// only shows a system message and sends nothing.
        /// </summary>
        public void OnClickEquipButton()
        {
            if (_currentPlayerInfo != null)
            {
                switch (_changeMethod)
                {
                    case ChangeMethod.Equip:
                        SendRpc(BackPack.CMD_SUB_EQUIP, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.SubPos, _selectedItemBase.Container.ContainerPos);
                        break;

                    case ChangeMethod.SwapSubAvatar:
                        MessageManager.Instance.SendMessage(SystemMessageType.SUBAVATAR_SYSTEM_000001);
                        break;

                    case ChangeMethod.SwapEmpty:
                        SendRpc(BackPack.CMD_SUB_EQUIP, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.SubPos, _selectedItemBase.Container.ContainerPos);
                        break;

                    case ChangeMethod.SwapAvatar:
                        Message2ButtonManager.Instance.Init("SYS000223", "141", EquipAvatar);
                        break;

                    case ChangeMethod.EquipAvatar:
                        Message2ButtonManager.Instance.Init("SYS000223", "141", EquipAvatar);
                        break;

                    case ChangeMethod.EquipSubAvatar:
                        SendRpc(BackPack.CMD_AVATAR_EQUIP, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.SubPos, _selectedItemBase.Container.ContainerPos);
                        break;

                    case ChangeMethod.TakeOff:
                        SendRpc(BackPack.CMD_AVATAR_EQUIP, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.SubPos, _selectedItemBase.Container.ContainerPos);
                        break;

                }
            }
        }

        /// <summary>
        /// itemPos is stored first so the load callback can forward it. On the dummy, and only
        /// while no real instance exists, this starts the prefab load under UI Root. On the real
        /// instance it shows the single page for an empty slot (ItemPos -1) or the double page
        /// otherwise, looks the item up in the backpack and rebuilds the view.
        /// </summary>
        public void Init(int itemPos)
        {
            _currentItemPos = itemPos;
            if (this == _dummyInstance && _instance == null)
            {
                StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, SubAvatarCompareCallback, "ResourcesAB/CommonUINew/SubAvatarCompareController", "UI Root"));
            }
            else if (this == _instance)
            {
                if (BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.ItemPos == -1)
                {
                    UIUtility.ObjectSetActive(_singlePageObject, true, this);
                    UIUtility.ObjectSetActive(_doublePageObject, false, this);
                    _selectedItemBase = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, _currentItemPos);
                    BaseDataSetUp();
                    TurnOn();
                }
                else
                {
                    UIUtility.ObjectSetActive(_singlePageObject, false, this);
                    UIUtility.ObjectSetActive(_doublePageObject, true, this);
                    _selectedItemBase = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, _currentItemPos);
                    BaseDataSetUp();
                    TurnOn();
                }
            }
        }

        public void TurnOn()
        {
        }

        /// <summary>
        /// Destroys the whole popup through the prefab manager; Start wires the background button
        /// to this.
        /// </summary>
        public void TurnOff()
        {
            UIPrefabManager.Instance.DestroyPrefabObj(gameObject, false);
        }

        /// <summary>
        /// Without an item the equip page is turned on empty and replaced by the no-equip
        /// placeholder.
        /// </summary>
        public void SetUpEquipPage(ItemBase itemBase = null)
        {
            if (itemBase != null)
            {
                _currentEquipPage.TurnOn(itemBase);
            }
            else
            {
                _currentEquipPage.TurnOn();
                ShowEquipPage(false);
            }
        }

        /// <summary>
        /// Both page setups also overwrite _selectedItemBase, from which later requests read
        /// ContainerPos.
        /// </summary>
        public void SetUpSelectPage(ItemBase itemBase)
        {
            _selectedItemBase = itemBase;
            _selectPage.TurnOn(itemBase);
        }

        public void SetUpSinglePage(ItemBase itemBase)
        {
            _selectedItemBase = itemBase;
            _singlePage.TurnOn(itemBase);
        }

        /// <summary>
        /// Only the real instance hooks the background click and the update event; the dummy
        /// subscribes to nothing.
        /// </summary>
        private void Start()
        {
            if (this == _instance)
            {
                UIEventListener.Get(_blackbutton).onClick = (GameObject blackButton)=>{TurnOff();};
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnSubAvatarUpdate += UpdateSubAvatar;
            }
        }

        /// <summary>
        /// Mirrors Start so the mediator's event no longer calls into a destroyed controller.
        /// </summary>
        private void OnDestroy()
        {
            if (this == _instance)
            {
                BasePlayerInfoMediator<MainUIMediator>.Instance.OnSubAvatarUpdate -= UpdateSubAvatar;
            }
        }

        /// <summary>
        /// The loaded copy becomes _instance before Init is called on it, so Init's this ==
        /// _instance check takes the display branch. The dummy is destroyed only afterwards. On a
        /// failed load an error is logged and the dummy is kept.
        /// </summary>
        private void SubAvatarCompareCallback(GameObject downloadedGameObject, System.Collections.Generic.List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                _instance = downloadedGameObject.GetComponent<SubAvatarCompareController>();
                _instance.Init(_currentItemPos);
                UIPrefabManager.Instance.DestroyPrefabObj(_dummyInstance.gameObject, false);
            }
            else
            {
                Debug.LogError("[SubAvatarCompareController.SubAvatarCompareCallback] downloadedGameObject is null.");
            }
        }

        /// <summary>
        /// Each branch sets _changeMethod and the button label: key "142" in the take-off case and
        /// "141" otherwise.
        /// </summary>
        private void BaseDataSetUp()
        {

            _currentPlayerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.ItemPos != -1)
            {
                _equipedItemBase = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.ItemPos);
                _currentPlayerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                SetUpEquipPage(_equipedItemBase);
                SetUpSelectPage(_selectedItemBase);
                SetUpSinglePage(_selectedItemBase);
                // IsEquiping is consulted only after IsSubEquipping returns false, so an item
                // already worn as a sub-avatar always takes the SwapSubAvatar path.
                bool isEquiping = (_selectedItemBase as AvatarEquip).IsEquiping();
                // A different backpack position means a swap. The same position means the slot
                // already holds the selected item, so the action becomes TakeOff and only the
                // equip side is shown.
                if (BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.ItemPos != _selectedItemBase.Container.ContainerPos)
                {
                    ShowEquipPage(true);
                    ShowSelectPage(true);
                    if (ItemDataUtility.IsSubEquipping(_selectedItemBase))
                    {
                        _changeMethod = ChangeMethod.SwapSubAvatar;
                        UIUtility.SetLabelText(_buttonLabel, Localization.Get("141"), this);
                    }
                    else if (isEquiping)
                    {
                        _changeMethod = ChangeMethod.SwapAvatar;
                        UIUtility.SetLabelText(_buttonLabel, Localization.Get("141"), this);
                    }
                    else
                    {
                        _changeMethod = ChangeMethod.SwapEmpty;
                        UIUtility.SetLabelText(_buttonLabel, Localization.Get("141"), this);
                    }
                }
                else
                {
                    _changeMethod = ChangeMethod.TakeOff;
                    ShowEquipPage(true);
                    ShowSelectPage(false);
                    _singlePage.SetEquipLabelText(true);
                    UIUtility.SetLabelText(_buttonLabel, Localization.Get("142"), this);
                }
            }
            else
            {
                // Same precedence as above for an empty slot: sub-equipped first, then equipped,
                // then a plain Equip.
                bool isEquiping = (_selectedItemBase as AvatarEquip).IsEquiping();
                if (ItemDataUtility.IsSubEquipping(_selectedItemBase))
                {
                    _changeMethod = ChangeMethod.EquipSubAvatar;
                }
                else if (isEquiping)
                {
                    _changeMethod = ChangeMethod.EquipAvatar;
                }
                else
                {
                    _changeMethod = ChangeMethod.Equip;
                }

                SetUpEquipPage();
                SetUpSelectPage(_selectedItemBase);
                SetUpSinglePage(_selectedItemBase);
                ShowEquipPage(false);
                ShowSelectPage(true);
                UIUtility.SetLabelText(_buttonLabel, Localization.Get("141"), this);
            }
        }

        /// <summary>
        /// Each event cancels one pending request. For example, after one SendRpc GetTime is 1, and
        /// the event takes it to 0 and the refresh runs. An event with nothing pending takes it to
        /// -1, still passes the check and is clamped back to 0.
        /// </summary>
        private void UpdateSubAvatar()
        {
            --GetTime;
            if (GetTime <= 0)
            {
                switch (_changeMethod)
                {
                    case ChangeMethod.Equip:
                        ResetSelectItem(_selectedItemBase.Container.ContainerPos);
                        BaseDataSetUp();
                        break;
                    case ChangeMethod.SwapSubAvatar:
                        ResetSelectItem(_selectedItemBase.Container.ContainerPos);
                        BaseDataSetUp();
                        break;
                    case ChangeMethod.SwapAvatar:
                        // In the avatar cases the selected item's avatar data is looked up by the
                        // player's gender and taken off. The avatar manager instance is cleared
                        // when that finishes, and the selection is reset and rebuilt as in the
                        // other cases.
                        AvatarData avatarData = AvatarGroupData.GetAvatarDataByGender(_selectedItemBase.ItemID, (int)_currentPlayerInfo.PlayerGender);
                        AvatarEquipHelper.Instance.EquipOff(avatarData, (GameObject GameObject) =>
                        {
                            AvatarManager.Instance.CleanInstance();
                        });
                        ResetSelectItem(_selectedItemBase.Container.ContainerPos);
                        BaseDataSetUp();
                        break;
                    case ChangeMethod.SwapEmpty:
                        ResetSelectItem(_selectedItemBase.Container.ContainerPos);
                        BaseDataSetUp();
                        break;
                    case ChangeMethod.TakeOff:
                        // -1 marks the slot as empty, so the rebuild takes the empty-slot branch.
                        ResetSelectItem(-1);
                        BaseDataSetUp();
                        break;
                    case ChangeMethod.EquipAvatar:
                        AvatarData avatarData2 = AvatarGroupData.GetAvatarDataByGender(_selectedItemBase.ItemID, (int)_currentPlayerInfo.PlayerGender);
                        AvatarEquipHelper.Instance.EquipOff(avatarData2, (GameObject GameObject) =>
                        {
                            AvatarManager.Instance.CleanInstance();
                        });
                        ResetSelectItem(_selectedItemBase.Container.ContainerPos);
                        BaseDataSetUp();
                        break;
                    case ChangeMethod.EquipSubAvatar:
                        ResetSelectItem(_selectedItemBase.Container.ContainerPos);
                        BaseDataSetUp();
                        break;
                }

                GetTime = 0;
                // Invokes the mediator's list-update delegate, to which UIObjSubAvatarList
                // subscribes its Refresh.
                BasePlayerInfoMediator<MainUIMediator>.Instance.UpdateSubAvatarList();
            }

        }

        /// <summary>
        /// The slot's old item is read into _selectedItemBase before ItemPos is overwritten,
        /// because the lookup uses the old ItemPos. Example: for a slot at position 3 and itemPos
        /// 7, the item at 3 becomes selected and the slot's ItemPos becomes 7.
        /// </summary>
        private void ResetSelectItem(int itemPos)
        {
            if(BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.ItemPos != -1)
            {
                _selectedItemBase = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.ItemPos);
            }

            BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.ItemPos = itemPos;
        }

        /// <summary>
        /// true shows the equip page base and hides the no-equip placeholder; false does the
        /// reverse.
        /// </summary>
        private void ShowEquipPage(bool isHide)
        {
            UIUtility.ObjectSetActive(_equipPageBase, isHide, this);
            UIUtility.ObjectSetActive(_noEquipObject, !isHide, this);
        }

        /// <summary>
        /// true shows the select page base and hides _equipObject; false does the reverse.
        /// </summary>
        private void ShowSelectPage(bool isHide)
        {
            UIUtility.ObjectSetActive(_selectPageBase, isHide, this);
            UIUtility.ObjectSetActive(_equipObject, !isHide, this);
        }

        /// <summary>
        /// Each sub-avatar request goes through here so that GetTime counts it; _currentPlayerInfo
        /// must already be set by BaseDataSetUp.
        /// </summary>
        private void SendRpc(int cmdID, string equipPos, string subPos, int itemPos)
        {
            _currentPlayerInfo.SendRPCSubAvatarEquipOperation(cmdID, equipPos, subPos, itemPos);
            ++GetTime;
        }

        /// <summary>
        /// A false result sends nothing. The first request drops the first POS_SUB_AVATAR.Length
        /// characters of EquipPos (a 4-character prefix on a 9-character EquipPos leaves the last
        /// 5). Only the second request, sent through SendRpc, is counted in GetTime. Both use
        /// _currentItemPos rather than _selectedItemBase.
        /// </summary>
        private void EquipAvatar(bool result)
        {
            if (result == true)
            {
                switch (_changeMethod)
                {
                    // 先置換主裝再置換副裝
                    case ChangeMethod.SwapAvatar:
                        _currentPlayerInfo.SendRPCAvatarEquipOperation(BackPack.CMD_AVATAR_EQUIP, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos.Substring(BackPack.POS_SUB_AVATAR.Length, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos.Length - BackPack.POS_SUB_AVATAR.Length), _currentItemPos);
                        SendRpc(BackPack.CMD_SUB_EQUIP, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.SubPos, _currentItemPos);
                        break;
                    // 脫裝備再裝副裝
                    case ChangeMethod.EquipAvatar:
                        _currentPlayerInfo.SendRPCAvatarEquipOperation(BackPack.CMD_AVATAR_EQUIP, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos.Substring(BackPack.POS_SUB_AVATAR.Length, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos.Length - BackPack.POS_SUB_AVATAR.Length), _currentItemPos);
                        SendRpc(BackPack.CMD_SUB_EQUIP, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.EquipPos, BasePlayerInfoMediator<MainUIMediator>.Instance.SelectedSlotSubAvatarItemPos.SubPos, _currentItemPos);
                        break;

                }
            }
        }

    }

}
