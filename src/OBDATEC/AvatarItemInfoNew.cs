/*
 * Item-info window for avatar items: it fills name, icon, type, description, stars, binding and
 * gender labels, and shows a rotatable model rendered into AvatarTexture. TurnOn(ItemBase) is the
 * owned-item path, where Equip and Drop buttons are chosen from career, equip and sub-equip state;
 * TurnOn(int, int), and the overloads that forward to it, show the item read-only with both
 * buttons hidden. The model is built in OnTweenerForwardFinished, and FinishUpdateCallback stores
 * it, shows the texture and lifts the input block that model creation and equip updates set.
 * OnInfoUpdate reacts to equip results by re-dressing the model, and to stackable results by
 * playing the exchange animation and closing.
 */
using UnityEngine;
using Zenlebex.Framework.Logging;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    /// <summary>
    /// 角色道具資訊
    /// </summary>
    public class AvatarItemInfoNew : BaseItemInfoNew
    {
        /// <summary>
        /// Trigger set on the model's Animator the first time FinishUpdateCallback runs.
        /// </summary>
        private const string _animatorTrigger = "Avatar";
        /// <summary>
        /// Found by name in TurnOn; its rotation is saved there and restored in TurnOff.
        /// </summary>
        private const string _mainCameraName = "Main Camera";
        #region Public Property
        /// <summary>
        /// Drag events from this listener rotate the model through OnInstanceDrag; the handler is
        /// added in TurnOn and removed in TurnOff.
        /// </summary>
        public UIEventListener Listener;
        public UILabel ItemDescription;         //物品的描述
        public UILabel ItemTransacation;        //交易

        public UILabel PosType;//角色.飾品類

        public UISprite TypeIcon;               //類型的圖

        /// <summary>
        /// TurnOn hides every entry, then SetGenderInfo decides which to show for the item's
        /// gender.
        /// </summary>
        public UISprite[] GenderType;           //Male,Female都用的圖片

        public UITexture AvatarTexture;

        public UILabel ButtonEquipLabel;
        public UIButton ButtonEquip;

        public UIButton ButtonDrop;

        public GameObject EquippingLabel;
        public GameObject SubAvatarEquipLabel;
        
        public GameObject RotationArrow;

        public GameObject WarningInfo;

        public bool IsOpenItemID = false;  // 是否顯示ItemID  開啟改為PC gui 

        #endregion

        #region Private Property

        /// <summary>
        /// Avatar data for the player's gender. When null, the Equip button is hidden and
        /// OnTweenerForwardFinished shows WarningInfo instead of building a model.
        /// </summary>
        private AvatarData _curAvatarData;

        /// <summary>
        /// Set only by TurnOn(ItemBase); OnInfoUpdate uses its container position to re-read the
        /// item, and the equip requests send it.
        /// </summary>
        private AvatarEquip _curEquip;                   //載具

        /// <summary>
        /// Model delivered by FinishUpdateCallback. While null, drags do nothing; TurnOff and
        /// stackable updates release it.
        /// </summary>
        private GameObject _windowInstance;

        private PlayerInfo _curPlayerInfo;

        private Transform _mainCamera;

        private Quaternion _mainCameraQuate;

        /// <summary>
        /// True when the item is in the main avatar slot; it decides whether the equip button sends
        /// On or Off.
        /// </summary>
        private bool _curOperation;

        private bool _curSubOperation;

        /// <summary>
        /// Set when the item table's IsDrop value is 1; it gates whether the Drop button can
        /// appear.
        /// </summary>
        private bool _isDrop;

        /// <summary>
        /// Starts true and is only ever set to false, so the "Avatar" trigger plays on the first
        /// model this component receives.
        /// </summary>
        private bool _isDisplayLookAtMeAnimation = true;

        //GetFromTurnOn會出現ItemInfo
        private int _idGetFromTurnOn;

        /// <summary>
        /// DecomposeNum saved when decompose is confirmed, and shown by the exchange animation when
        /// the stackable update arrives.
        /// </summary>
        private int _showExchangeNum;

        #endregion

        #region Public Method
        /// <summary>
        /// 更新的Item資訊
        /// </summary>
        /// <param name="item"></param>
        public override void TurnOn(ItemBase item)
        {
            // Rejects anything that is not an AvatarEquip or has no AvatarGroupData entry, before
            // any state or widget is touched.
            if (!(item is AvatarEquip))
            {
                CommonLogger.Error("[AvatarItemInfoNew.TurnOn] Invalid Item");
                return;
            }

            if (!BaseData<int, AvatarGroupData>.Data.ContainsKey(item.ItemID))
            {
                CommonLogger.Error("[AvatarItemInfoNew.TurnOn] avatarData not have this item");
                return;
            }

            // The camera rotation is captured on each open so TurnOff can undo any rotation that
            // happens while the window is up.
            _mainCamera = GameObject.Find(_mainCameraName).transform;
            _mainCameraQuate = _mainCamera.transform.rotation;

            _selectItemInfo = item;
            _curEquip = item as AvatarEquip;
            _curPlayerInfo = (MainPlayerInfoComponent.Current.Info as PlayerInfo) as PlayerInfo;
            _curOperation = _curEquip.IsEquiping();
            _curSubOperation = ItemDataUtility.IsSubEquipping(_selectItemInfo);
            _curAvatarData = AvatarGroupData.GetAvatarDataByGender(item.ItemID, _curPlayerInfo.PlayerGender);
            _isDrop = ItemDataUtility.IsDrop(item.ItemID) == 1 ? true : false;

            EquippingLabel.SetActive(_curEquip.IsEquiping());
            UIUtility.ObjectSetActive(SubAvatarEquipLabel, ItemDataUtility.IsSubEquipping(item));
            ItemName.text = ItemDataUtility.GetItemName(item.ItemID);
            ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(item.ItemID);
            // With a filter type of 0 the default ItemFilterType is passed; otherwise Avatar is
            // passed.
            TypeIcon.spriteName = ItemDataUtility.GetTypeIconSpriteName(_currentFilterUIType, item.SrcType, _currentFilterUIType == 0 ? default(ItemFilterType) : ItemFilterType.Avatar, item.ItemID);
            ItemDescription.text = ItemDataUtility.GetSubAvatarDescription(item.ItemID, ", ");

            // The texture stays hidden until FinishUpdateCallback has a model ready.
            UIUtility.ObjectSetActive(AvatarTexture.gameObject, false, this);
            if (Listener != null)
            {
                // TurnOff removes this with a new delegate, which works because delegates for the
                // same method and target compare equal.
                Listener.onDrag += new UIEventListener.VectorDelegate(OnInstanceDrag);
            }

            for (int i = 0; i < GenderType.Length; i++)
            {
                GenderType[i].gameObject.SetActive(false);
            }

            // True when data exists and Career is 0 or equals the player's class: Career 3 with
            // class 3 gives true, Career 0 gives true, Career 2 with class 3 gives false.
            bool isCareerNull = _curAvatarData == null ? false : _curAvatarData.Career == _curPlayerInfo.PlayerClass || _curAvatarData.Career == 0 ? true : false;

            ButtonEquip.gameObject.SetActive((_curAvatarData == null) ? false : isCareerNull);
            // Hidden unless droppable. When droppable and not sub-equipped, it is shown if there
            // is no avatar data or the item is not main-equipped; a sub-equipped item never shows
            // it.
            ButtonDrop.gameObject.SetActive(_isDrop? (_curAvatarData == null) && !_curSubOperation ? true : !_curOperation && !_curSubOperation : false);

            base.TurnOn(item);

            int avatarGender = AvatarGroupData.GetAvatarGender(item.ItemID);
            int avatarPosType = AvatarGroupData.GetAvatarPosType(item.ItemID);
            PosType.text = Localization.Get(ItemDataUtility.GetAvatarItemEquipPosLocalizeID(avatarPosType));

            // The equip label reflects the main-slot state captured above.
            ItemDataUtility.SetButtonEquipLabel(_curOperation, ButtonEquipLabel);

            ItemDataUtility.SetStar(ItemStars,ItemDataUtility.GetItemQuality(item.SrcType,item.ItemID));

            ItemDataUtility.SetBindSetting(item, ItemTransacation);

            ItemDataUtility.SetGenderInfo(avatarGender, GenderType);
        }
        /// <summary>
        /// 從getItemID和TurnOn叫的
        /// 不會有Drop and Equip
        /// 不會有穿載但是會顯示目前可以拿的裝備
        /// </summary>
        /// <param name="itemID"></param>
        /// <param name="count"></param>
        public override void TurnOn(int itemID, int count)
        {
            // Read-only path: _selectItemInfo and _curEquip are not set here, so the equip,
            // decompose and update handlers rely on an earlier TurnOn(ItemBase).
            if (!BaseData<int, AvatarGroupData>.Data.ContainsKey(itemID))
            {
                CommonLogger.Error("[AvatarItemInfoNew.TurnOn] avatarData not have this item");
                return;
            }

            ItemType itemType = ItemDataUtility.GetItemType(itemID);

            _idGetFromTurnOn = itemID;

            _curPlayerInfo = (MainPlayerInfoComponent.Current.Info as PlayerInfo) as PlayerInfo;
            // Treated as not equipped, so the equipping label and both buttons are hidden below.
            _curOperation = false;
            _curAvatarData = AvatarGroupData.GetAvatarDataByGender(itemID, _curPlayerInfo.PlayerGender);

            EquippingLabel.SetActive(false);
            ItemName.text = ItemDataUtility.GetItemName(itemID);
            ItemIcon.spriteName = ItemDataUtility.GetIconSpriteName(itemID);
            TypeIcon.spriteName = ItemDataUtility.GetTypeIconSpriteName(_currentFilterUIType, itemType, ItemFilterType.Avatar, itemID);
            ItemDescription.text = ItemDataUtility.GetSubAvatarDescription(itemID, ", ");

            UIUtility.ObjectSetActive(AvatarTexture.gameObject, false, this);
            if (Listener != null)
            {
                Listener.onDrag += new UIEventListener.VectorDelegate(OnInstanceDrag);
            }
            // No equip or drop actions on this path; the trade label is hidden a few lines later
            // as well.
            ButtonDrop.gameObject.SetActive(false);
            ButtonEquip.gameObject.SetActive(false);
            for (int i = 0; i < GenderType.Length; i++)
            {
                GenderType[i].gameObject.SetActive(false);
            }

            int avatarGender = AvatarGroupData.GetAvatarGender(itemID);
            int avatarPosType = AvatarGroupData.GetAvatarPosType(itemID);
            PosType.text = Localization.Get(ItemDataUtility.GetAvatarItemEquipPosLocalizeID(avatarPosType));

            ItemTransacation.gameObject.SetActive(false);

            ItemDataUtility.SetStar(ItemStars,ItemDataUtility.GetItemQuality(itemType, itemID));

            ItemDataUtility.SetGenderInfo(avatarGender, GenderType);

            UIUtility.ObjectSetActive(SubAvatarEquipLabel, false, this);
            base.TurnOn(itemID, count);
        }
        /// <summary>
        /// 開啟背包及尋找道具子視窗
        /// <para>一定要有Item</para>
        /// </summary>
        /// <param name="itemID">UI參數</param>
        /// <param name="count">UI參數</param>
        /// <param name="localString">交易要求</param>
        public override void TurnOn(int itemID, int count, string localString)
        {
            // The localString argument is not used; the call forwards to the read-only path.
            TurnOn(itemID, count);
        }

        public override void TurnOn(ItemBase item, bool setButton, bool isSetUpDiff = true)
        {
            // Opens the read-only path for the item's ID with a count of 1; setButton and
            // isSetUpDiff are not used.
            TurnOn(item.ItemID, 1);
        }
        /// <summary>
        /// Releases the model, restores the saved camera rotation, unsubscribes the drag handler,
        /// and hides the warning and rotation arrow.
        /// </summary>
        public override void TurnOff()
        {
            if (_windowInstance != null)
            {
                AvatarManager.Instance.CleanInstance(ref _windowInstance);
            }
            if (_mainCamera != null)
            {
                _mainCamera.transform.rotation = _mainCameraQuate;
            }
            if (Listener != null)
            {
                Listener.onDrag -= new UIEventListener.VectorDelegate(OnInstanceDrag);
            }
            WarningInfo.SetActive(false);
            RotationArrow.SetActive(false);
            base.TurnOff();
        }
        /// <summary>
        /// Update通知裝備更新並且獲得更新UI的資料
        /// 包含Avatar和Equip的更新
        /// </summary>
        /// <param name="infoData"></param>
        public override void OnInfoUpdate(BaseItemInfoData infoData)
        {
            // Stackable result: the model is released and the exchange animation shows
            // _showExchangeNum, then TurnOff closes the window.
            if (infoData is StackableInfoData)
            {
                AvatarManager.Instance.CleanInstance(ref _windowInstance);
                WarningInfo.SetActive(false);
                AnimationSpecialGet.ShowAnimation(AnimationSpecialGet.RewardType.Exchange, 0, 
                    _showExchangeNum);

                TurnOff();
            }
            else if (infoData is AvatarInfoData)
            {
                // 鎖住操作，等model get以及initial animation做完
                BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.AvatarItemInfoNew, 50);

                // The block set above is lifted in FinishUpdateCallback once EquipOn or EquipOff
                // finishes.
                AvatarInfoData avatarUpdate = infoData as AvatarInfoData;

                EquippingLabel.SetActive(avatarUpdate.IsEquipping);
                ItemDataUtility.SetButtonEquipLabel(avatarUpdate.IsEquipping, ButtonEquipLabel);
                // The item is re-read from the "BackPack" container at _curEquip's position to get
                // its current equip and bind state, and is cast to AvatarEquip.
                ItemBase item = BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem("BackPack", _curEquip.Container.ContainerPos);
                AvatarEquip avatarEquip = (AvatarEquip) item;
                ItemDataUtility.SetBindSetting(avatarEquip, ItemTransacation);


                _curOperation = avatarEquip.IsEquiping();
                _curSubOperation = ItemDataUtility.IsSubEquipping(_selectItemInfo);

                // Only the value of (int)EquipOperation.On equips. Any other value unequips: Drop
                // is hidden after equipping and set from _isDrop after unequipping.
                if (avatarUpdate.EquipOperation == (int)EquipOperation.On)
                {
                    AvatarEquipHelper.Instance.EquipOn
                        (_curAvatarData,
                        true,
                        FinishUpdateCallback);
                    ButtonDrop.gameObject.SetActive(false);
                }
                else
                {
                    AvatarEquipHelper.Instance.EquipOff
                        (_curAvatarData,
                        FinishUpdateCallback);
                    ButtonDrop.gameObject.SetActive(_isDrop);
                }
            }

            base.OnInfoUpdate(infoData);
        }
        /// <summary>
        /// 裝備技能道具的Button
        /// </summary>
        public void OnEquipItemClicked()
        {
            // A sub-equipped item goes through a confirmation dialog handled by EquipSubAvatar;
            // otherwise the request toggles the main slot, provided the main avatar exists.
            if (!ItemDataUtility.IsSubEquipping(_selectItemInfo))
            {
                if (!CanChangeAvatar())
                {
                    return;
                }
                BasePlayerInfoMediator<AvatarMediator>.Instance.SendEquipOperation(
                    !_curOperation ? EquipOperation.On : EquipOperation.Off,
                       _curEquip
                       );
            }
            else
            {
                Message2ButtonManager.Instance.Init("SYS000224", "141", EquipSubAvatar);
            }
        }

        public void OnDecomposeAvatarClicked()
        {
            // The avatar data is looked up by gender, with gender 2 replaced by the player's
            // gender. DecomposeNum is stored for the later animation, and the dialog's callback is
            // RemoveAvatarItem.
            if (BaseData<int, AvatarGroupData>.Data.ContainsKey(_selectItemInfo.ItemID))
            {
                AvatarEquip avatarEquip = (AvatarEquip)_selectItemInfo;

                int avatarGender = AvatarGroupData.GetAvatarGender(avatarEquip.ItemID);
                if (avatarGender == 2)    // both 作別類型的道具
                {
                    avatarGender = _curPlayerInfo.PlayerGender;
                }
                AvatarData avatarData = AvatarGroupData.GetAvatarDataByGender(avatarEquip.ItemID, avatarGender);
                _showExchangeNum = avatarData.DecomposeNum;
                Message2ButtonManager.Instance.Init("SYS000961", "1048", RemoveAvatarItem, ItemDataUtility.GetItemName(_selectItemInfo.ItemID), avatarData.DecomposeNum, BasePlayerInfoMediator<MainUIMediator>.Instance.Exchange);
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// New Model
        /// </summary>
        protected override void OnTweenerForwardFinished()
        {
            // Uses the same career rule as the Equip button: a matching or 0 career builds a
            // model, anything else shows WarningInfo.
            if (_curAvatarData != null && (_curAvatarData.Career == _curPlayerInfo.PlayerClass || _curAvatarData.Career == 0))
            {
                CreateRoleAvatar(_curAvatarData);
            }
            else
            {
                WarningInfo.SetActive(true);
            }
            base.OnTweenerForwardFinished();
        }
        /// <summary>
        /// 創造新的Model
        /// </summary>
        private void CreateRoleAvatar(AvatarData avatarData)
        {
            // 鎖住操作，等model get以及initial animation做完
            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.AvatarItemInfoNew, 50);

            // Input is blocked before the manager and helper are initialised, and stays blocked
            // until FinishUpdateCallback runs.
            if (AvatarTexture != null)
            {
                AvatarManager.Instance.Init(AvatarTexture, _curPlayerInfo, AvatarManager.RenderTextureAsset.Avatar);
            }
            AvatarEquipHelper.Instance.Init();
            AvatarEquipHelper.Instance.EquipOn(avatarData, false, FinishUpdateCallback);
        }
        /// <summary>
        /// 動畫以及Instance做完以後會叫這個
        /// </summary>
        private void FinishUpdateCallback(GameObject newWindowInstance)
        {
            // Plays the initial animation once, then stores the model so drags and TurnOff can
            // reach it.
            if (_isDisplayLookAtMeAnimation)
            {
                _isDisplayLookAtMeAnimation = false;
                newWindowInstance.GetComponent<Animator>().SetTrigger(_animatorTrigger);
            }
            _windowInstance = newWindowInstance;
            RotationArrow.SetActive(true);
            UIUtility.ObjectSetActive(AvatarTexture.gameObject, true, this);

            // 動畫和更換外觀做完了，才會打開Blocking(開放操作)
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.AvatarItemInfoNew);
        }
        /// <summary>
        /// DragRotation 旋轉2D的UI
        /// </summary>
        /// <param name="go"></param>
        /// <param name="delta"></param>
        private void OnInstanceDrag(GameObject go, Vector2 delta)
        {
            // Must check TurnOff and TurnOn check if null
            if (_windowInstance == null)
            {
                return;
            }
            // Yaws the model around its own position by -delta.x * deltaTime * RotationSpeed
            // degrees: a 10 px rightward drag at deltaTime 0.02 and speed 100 turns it -20
            // degrees.
            _windowInstance.transform.RotateAround(_windowInstance.transform.position,
                                                   Vector3.up,
                                                   -delta.x * Time.deltaTime * AvatarManager.Instance.RotationSpeed);
        }

        /// <summary>
        /// 移除飾品
        /// </summary>
        /// <param name="isOK"></param>
        private void RemoveAvatarItem(bool isOK)
        {
            // The remove request is sent only when the dialog is confirmed.
            if (isOK)
            {
                BasePlayerInfoMediator<ContainerMediator>.Instance.SendRemoveAvatarItem(_selectItemInfo);
            }
        }
        private void EquipSubAvatar(bool result)
        {
            // On confirmation, and once the main avatar exists, it sends the sub-avatar RPC for
            // the slot key built from the item's equip position, then an equip On for the same
            // item.
            if (result)
            {
                if (!CanChangeAvatar())
                {
                    return;
                }
                _curPlayerInfo.SendRPCSubAvatarEquipOperation
                    (0, "SubAvatar" + AvatarDataType.PosTypeToMapKey[_curAvatarData.EquipPos], "SubAvatar0", _selectItemInfo.Container.ContainerPos);
                BasePlayerInfoMediator<AvatarMediator>.Instance.SendEquipOperation(EquipOperation.On, _curEquip);
            }
        }
        /// <summary>
        /// Returns false until AvatarManager reports the main avatar as created; both equip paths
        /// stop silently in that case.
        /// </summary>
        private bool CanChangeAvatar()
        {
            if (!AvatarManager.Instance.IsMainAvatarCreated)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
