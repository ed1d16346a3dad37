/*
 * Opens an accessory's info panel or a side-by-side comparison. DownloadInstance checks the item
 * against EquipData and the player's career. For an equipped item, or when the slot is empty, it
 * opens the single info panel. Otherwise it loads the comparison prefab asynchronously and TurnOn
 * fills it, with the chosen accessory on the right and the slot's current one on the left. The
 * equip button swaps between the two, and each slot update from the equip mediator redraws both
 * sides. TurnOff undoes TurnOn's registrations before the destroy.
 */
using UnityEngine;
using System.Collections;

namespace OBDATEC
{
    using Protocol;
    using Zenlebex.Framework;

    public class AccessoryComparedController : MonoBehaviour
    {
        /// <summary>
        /// The path and the name are joined to form the prefab's load path.
        /// </summary>
        private const string _downloadPrefabPath = "ResourcesAB/CommonUINew/";
        private const string _downloadPrefabName = "AccessoryComparedController";

        public AccessoryItemInfo AccessoryItemInfoLeft;
        public AccessoryItemInfo AccessoryItemInfoRight;
        public GameObject Arrow;
        public GameObject LeftCenterSet;
        public GameObject RightCenterSet;
        public GameObject RightEquipSet;
        public GameObject BlackButton;
        public PlayTweenController TweenController;
        public UILabel EquipLabel;
        public UILabel EnchantLabel;

        // equip
        private EquipOperation _equipOperation;
        // ability
        private AccessoryInfoUIType _abilityInfoType;

        private Equip _currentEquip;
        private Equip _previosEquip;

        /// <summary>
        /// Returns early without calling callback when the ID is unknown or the career differs.
        /// Otherwise callback runs after the info panel opens or after the prefab load finishes.
        /// </summary>
        public static void DownloadInstance(int itemID, int career, Equip equipCur, Equip equipPre, MonoBehaviour mono, AccessoryItemInfo itemInfo, System.Action callback)
        {
            if (!Common.BaseData<int, Common.EquipData>.Data.ContainsKey(itemID))
            {
                Zenlebex.Framework.Logging.CommonLogger.Error("[AccessoryComparedController.DownloadInstance] EquipData not contain key [" + itemID + "]");
                return;
            }
            if (Common.BaseData<int, Common.EquipData>.Data[itemID].CareerLimit != career)
            {
                MessageManager.Instance.SendMessage(Common.SystemMessageType.CareerNotInvalid);
                return;
            }
            // if the equip is equipping , open only block
            if (equipCur.IsEquiping() || equipPre == null)
            {
                // if entry from backpack , we can using the board manager to call drop and equip
                bool isRightBoardManager = mono.GetComponent<UIObjItemList>();
                // isRightBoardManager uses the bool conversion of a Unity object: it is true when
                // mono has a UIObjItemList. The drop button shows only for an unequipped item
                // opened from such a list.
                AccessoryInitParam param = new AccessoryInitParam();
                param.IsOpenNextBtn = true;
                param.IsOpenPrevBtn = equipCur.IsEquiping() ? false : isRightBoardManager;
                param.PrevBtnCallback = itemInfo.OnDropItemClicked;
                param.NextBtnCallback = itemInfo.OnEquipItemClicked;
                itemInfo.TurnOn(equipCur, -1, param);
                callback();
            }
            else
            {
                // This static method has no instance of its own, so the load runs as a coroutine
                // on the caller; stopping or destroying mono ends it.
                mono.StartCoroutine(SetComparedController(mono, equipCur, callback));
            }
        }

        private static System.Collections.IEnumerator SetComparedController(MonoBehaviour mono, Equip equip, System.Action callback)
        {
            // If the instance or its component is missing, the callback logs and skips TurnOn, but
            // the outer callback still runs after the coroutine.
            ResourceManager.GameObjectCallback downloadCallback = (instance, listParam) =>
            {
                if (instance == null)
                {
                    Zenlebex.Framework.Logging.CommonLogger.Error("[AccessoryComparedController.SetComparedController] downloadedGameObject is null");
                    return;
                }
                AccessoryComparedController controller = instance.GetComponent<AccessoryComparedController>();
                if (controller == null)
                {
                    Zenlebex.Framework.Logging.CommonLogger.Error("[AccessoryComparedController.SetComparedController] compared controller is null");
                    return;
                }
                controller.TurnOn(equip);
            };
            yield return mono.StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(mono.gameObject, downloadCallback,
                _downloadPrefabPath + _downloadPrefabName, "UI Root"));
            // Runs only after InstancePrefabAsync has finished.
            callback();
        }

        public void TurnOn(Equip equip)
        {
            _currentEquip = equip;
            // The previous equip is looked up again from the slot type of the chosen item;
            // equipPre from DownloadInstance is not passed in. It may be null, and
            // SetLeftAccessoryItemInfo then hides the left side.
            _previosEquip = BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipPosTypeByItemID(equip.ItemID));
            // Opens with the chosen item not yet equipped and the Detail page showing, and sets
            // both button labels from those states.
            _equipOperation = EquipOperation.Off;
            _abilityInfoType = AccessoryInfoUIType.Detail;
            EquipLabel.text = Localization.Get(_equipOperation == EquipOperation.Off ? "938" : "944");
            EnchantLabel.text = Localization.Get(_abilityInfoType == AccessoryInfoUIType.Detail ? "848" : "143");
            // set
            Arrow.SetActive(true);
            RightEquipSet.SetActive(false);
            RightCenterSet.SetActive(true);

            TweenController.PlayTweeners(true);

            AccessoryItemInfoRight.TurnOn(_currentEquip, false, true);
            AccessoryItemInfoRight.SetCurrentPage(_abilityInfoType);
            AccessoryItemInfoLeft.SetCurrentPage(_abilityInfoType);

            SetLeftAccessoryItemInfo(_previosEquip);

            // The record is keyed by gameObject.name, with TurnOff as its callback; TurnOff
            // removes it by the same name.
            UIStateRecorder.Instance.Add(new UIStateRecord(gameObject.name, TurnOff));
            // Paired with the removal in TurnOff; each TurnOn without a TurnOff adds one more
            // registration.
            BasePlayerInfoMediator<EquipMediator>.Instance.OnEquipSlotUpdateIncludeItemPosCallback += OnEquipSlotUpdateCallback;

            SetUpClickBlackEvent();
        }

        public void TurnOff()
        {
            // The object is destroyed only when the closing tween finishes, so the reverse
            // animation can play to the end.
            System.Action onFinished = () => 
            {
                gameObject.SetActive(false);
                Destroy(gameObject);
            };
            UIStateRecorder.Instance.Remove(gameObject.name);
            BasePlayerInfoMediator<EquipMediator>.Instance.OnEquipSlotUpdateIncludeItemPosCallback -= OnEquipSlotUpdateCallback;

            TweenController.SetOnFinishedEvent(onFinished);
            TweenController.PlayTweeners(false);
        }

        public void OnEquipBtnClicked()
        {
            // Going from Off to On equips the chosen item; going back to Off re-equips the
            // previous one. The panels change only when the mediator reports the slot update.
            _equipOperation = _equipOperation == EquipOperation.Off ? EquipOperation.On : EquipOperation.Off;
            EquipLabel.text = Localization.Get(_equipOperation == EquipOperation.Off ? "938" : "944");
            Arrow.SetActive(_equipOperation != EquipOperation.On);
            if (_equipOperation == EquipOperation.On)
            {
                BasePlayerInfoMediator<EquipMediator>.Instance.SendEquipOperation(_equipOperation, _currentEquip);
            }
            else
            {
                BasePlayerInfoMediator<EquipMediator>.Instance.SendEquipOperation(EquipOperation.On, _previosEquip);
            }
        }

        public void OnEnchantBtnClicked()
        {
            // Switches between Detail and Ability; the enchant lists are rebuilt only when
            // entering Ability.
            _abilityInfoType = _abilityInfoType == AccessoryInfoUIType.Detail ? AccessoryInfoUIType.Ability : AccessoryInfoUIType.Detail;
            EnchantLabel.text = Localization.Get(_abilityInfoType == AccessoryInfoUIType.Detail ? "848" : "143");
            AccessoryItemInfoLeft.SetCurrentPage(_abilityInfoType);
            AccessoryItemInfoRight.SetCurrentPage(_abilityInfoType);
            if (_abilityInfoType == AccessoryInfoUIType.Ability)
            {
                AccessoryItemInfoLeft.SetEnchantList();
                AccessoryItemInfoRight.SetEnchantList();
            }
        }

        /// <summary>
        /// The callback arguments are ignored; the layout follows _equipOperation. After the chosen
        /// item is equipped, the right equip set shows and the left side shows the chosen item;
        /// after swapping back, the left side shows the previous one.
        /// </summary>
        private void OnEquipSlotUpdateCallback(EquipPosType posType, EquipOperation op, int itemPos)
        {
            RightCenterSet.SetActive(_equipOperation != EquipOperation.On);
            RightEquipSet.SetActive(_equipOperation == EquipOperation.On);
            SetLeftAccessoryItemInfo(_equipOperation == EquipOperation.On ? _currentEquip : _previosEquip);
            AccessoryItemInfoLeft.SetCurrentPage(_abilityInfoType);
            AccessoryItemInfoRight.SetCurrentPage(_abilityInfoType);
        }

        private void SetLeftAccessoryItemInfo(Equip equip)
        {
            if (equip == null)
            {
                LeftCenterSet.SetActive(false);
            }
            else
            {
                AccessoryItemInfoLeft.TurnOn(equip, false, false);
                LeftCenterSet.SetActive(true);
            }
        }

        private void SetUpClickBlackEvent()
        {
            if (BlackButton != null)
            {
                // Assigning with = replaces any earlier onClick on this listener, so repeated
                // TurnOn calls do not stack close handlers.
                UIEventListener.Get(BlackButton).onClick = (buttonObject) =>
                {
                    TurnOff();
                };
            }
            else
            {
                Debug.LogError("[AccessoryComparedController.SetUpClickBlackEvent] BlackButton is null");
            }
        }
    }
}
