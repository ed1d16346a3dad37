/*
 * Shows a popup for a received reward. It fills the title and message, and shows either a texture
 * or an icon depending on the reward type, then lets the player close it. Callers use static
 * ShowAnimation, which reuses the shared instance or loads the prefab asynchronously and starts it
 * once loaded. Update connects the background click only after AnimationLength seconds have built
 * up. Closing hides the object and calls the callback from ShowAnimation once. That callback sits
 * in a static field that every call overwrites.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class AnimationSpecialGet : MonoBehaviour
    {
        /// <summary>
        /// Seconds, summed from RealTime.deltaTime in Update, that must pass before a background
        /// click can close the popup.
        /// </summary>
        public const float AnimationLength = 2.5f;

        /// <summary>
        /// The integer values matter. The default display branch uses (int) of the type as a lookup
        /// key in UIAccumulateBaseHelper, so changing a number changes which localized name and
        /// icon are found.
        /// </summary>
        public enum RewardType
        {
            None = 0,
            Diamond = 1,
            Money = 2,
            RP = 3,
            Character = 997,
            Baggage = 998,
            Item = 999,
            MemoryFragment = 4,//カケラ表示
            MfRedS = 5,
            MfRedM = 6,
            MfRedL = 7,
            MfYellowS = 8,
            MfYellowM = 9,
            MfYellowL = 10,
            MfPurpleS = 11,
            MfPurpleM = 12,
            MfPurpleL = 13,
            MfGreenS = 14,
            MfGreenM = 15,
            MfGreenL = 16,
            MfBlueS = 17,
            MfBlueM = 18,
            MfBlueL = 19,
            Exchange = 20,
            ActiveTicket = 50,
        }

        [SerializeField]
        private UILabel _title = null;
        [SerializeField]
        private UILabel _receiveMsg = null;
        [SerializeField]
        private UIButton _clickableBG = null; // 時間切れか、押せられるのを制御する
        [SerializeField]
        private UITexture _rewardTexture = null;
        [SerializeField]
        private UISprite _rewardIcon = null;
        [SerializeField]
        private List<Texture2D> _textures = new List<Texture2D>();

        [SerializeField]
        private RewardType _rewardType = RewardType.Diamond;
        [SerializeField]
        private int _itemID = 0;
        [SerializeField]
        private int _rewardAmount = 0;

        private float _timer = 0;
        /// <summary>
        /// True from StartAnimation until the delay has passed or the popup is stopped; while it is
        /// false, Update returns at once.
        /// </summary>
        private bool _countingDown = false; // Update呼ぶを停止するため
        private EventDelegate clickDelegate = null;
        public static event System.Action OnAnimationFinished;

        /// <summary>
        /// Set when the prefab finishes loading and reused by later ShowAnimation calls; while it
        /// is still null, each call requests another prefab load.
        /// </summary>
        private static AnimationSpecialGet _instance = null;
		// charid と bagnum は AnimationSpecialGet に扱うのは適当でないので、
		// アニメーションの終了は start時に 渡されるコールバックに任せる！
        public static void ShowAnimation(RewardType type, int itemID, int amount, System.Action callback = null)
        {
			// Plain assignment keeps only the latest callback, so a callback passed with an
			// earlier display that is still open is dropped without being called.
			OnAnimationFinished = callback;

			if (_instance)
			{
				_instance.StartAnimation(type, itemID, amount);
				return;
			}

            // Packed in the order type, itemID, amount; OnPrefabLoaded reads them back by index
            // and casts them, so this order and these boxed types must match.
            List<object> paraObj = new List<object>();
            paraObj.Add(type);
            paraObj.Add(itemID);
            paraObj.Add(amount);
            Singleton<UIPrefabManager>.Instance.StartInstancePrefabAsync(OnPrefabLoaded, paraObj, "ResourcesAB/AnimationUI/AnimationUI_SpecialGet", "UI Root", true);
        }

        public static void InterruptAnimation()
        {
            if (_instance)
                _instance.StopAnimation();
        }

        public void OnClickBG()
        {
            StopAnimation();
        }

        private static void OnPrefabLoaded(GameObject loadedObj, List<object> paraObj)
        {
            // If loading fails, the callback is cleared and then invoked once, so the caller
            // is not left waiting.
            if (loadedObj == null || paraObj == null)
            {
                System.Action finished = OnAnimationFinished;
                OnAnimationFinished = null;
                if (finished != null)
                {
                    finished();
                }
                return;
            }
            // From here on, ShowAnimation takes the reuse path instead of loading the prefab
            // again.
            _instance = loadedObj.GetComponent<AnimationSpecialGet>();
            _instance.StartAnimation((RewardType)paraObj[0], (int)paraObj[1], (int)paraObj[2]); 
        }

        private void StartAnimation(RewardType type, int itemID, int amount)
        {
            _rewardType = type;
            _itemID = itemID;
            _rewardAmount = amount;

            // Activating runs OnEnable, which clears the background's click handlers, so the popup
            // cannot be closed until Update adds the handler again.
            _instance.gameObject.SetActive(true);

            ApplySettingToDisplay();
            _countingDown = true;
        }

        private void StopAnimation()
        {
            // The callback is cleared before it is invoked, so stopping a second time does not call
            // it again.
            _timer = 0f;
            _countingDown = false;
            gameObject.SetActive(false);
            System.Action finished = OnAnimationFinished;
            OnAnimationFinished = null;
            if (finished != null)
            {
                finished();
            }
        }
        		
		/// <summary>
		/// Can also be run from the Inspector context menu to preview the serialized reward
		/// settings.
		/// </summary>
		[ContextMenu("ApplySettingToDisplay")]
        private void ApplySettingToDisplay()
        {
            bool texShow = false;
            bool iconShow = false;
            // The Diamond, Item and default branches fill this same localized format with a name
            // followed by the reward amount.
            string from = Localization.Get("SYS000567");
            switch (_rewardType)
            {
                case RewardType.Diamond:
                    _title.text = "GET MEDAL!!";
					from = string.Format(from, Localization.Get("278"), _rewardAmount);
                    _receiveMsg.text = from;

                    // Each texture branch checks its index first, so if _textures is too short the
                    // previously set texture stays in place.
                    if (_textures.Count > 0)
                        _rewardTexture.mainTexture = _textures[0];

                    texShow = true;
                    break;

                case RewardType.Item:
                    _title.text = "GET ITEM!!";
					from = string.Format(from, ItemDataUtility.GetItemName(_itemID), _rewardAmount);
                    _rewardIcon.spriteName = ItemDataUtility.GetIconSpriteName(_itemID);
                    UIAtlasLoader.LoadAtlas(_itemID, _rewardIcon, this);					
                    _receiveMsg.text = from;
                    iconShow = true;
                    break;

                case RewardType.Baggage:
                    _title.text = string.Empty;
                    string temp = Localization.Get("SYS000955");
                    // Filled with the received amount and the player's current baggage count from
                    // the container mediator.
                    _receiveMsg.text = string.Format(temp, _rewardAmount,
                                                     BasePlayerInfoMediator<ContainerMediator>.Instance.BaggageNum);
                    if (_textures.Count > 1)
                        _rewardTexture.mainTexture = _textures[1];
                    texShow = true;
                    break;

                case RewardType.Character:
                    _title.text = string.Empty;
                    string temp2 = Localization.Get("SYS000954");
                    // Called with no arguments, so the localized text is used as it is.
                    _receiveMsg.text = string.Format(temp2);
                    if (_textures.Count > 2)
                        _rewardTexture.mainTexture = _textures[2];
                    texShow = true;
                    break;
                //見えるメッセージはここに入れる
                default:
                    // Handles every type without its own case, such as None, Money, RP, the memory
                    // fragment types, Exchange and ActiveTicket. The name argument starts as the
                    // string "278" and is replaced only when the helper has a localize ID for the
                    // type's integer value, for example 5 for MfRedS.
                    _title.text = "GET ITEM!!";                
                    string temp3 = "278";
                    if(UIAccumulateBaseHelper.IsContainKey(UIAccumulateBaseHelper.CheckType.NumberKeyToLocalizeID, (int) _rewardType))
                    {
                        temp3 = Localization.Get(UIAccumulateBaseHelper.GetLocalizeID((int) _rewardType));
                    }
                    // When no icon is mapped, the sprite keeps whatever name it had before.
                    if (UIAccumulateBaseHelper.IsContainKey(UIAccumulateBaseHelper.CheckType.NumberKeyToAccumulateIcon, (int) _rewardType))
                    {
                        _rewardIcon.spriteName = UIAccumulateBaseHelper.GetIconID((int) _rewardType);
                        UIAtlasLoader.LoadAtlas("UIicon_01", _rewardIcon, this); //icon_01に表示はあるから
                    }
                    _receiveMsg.text = string.Format(from, temp3, _rewardAmount);
                    iconShow = true;
                    break;
            }

            // Each branch sets exactly one of the two flags, so either the texture or the icon is
            // shown, never both.
            _rewardTexture.gameObject.SetActive(texShow);
            _rewardIcon.gameObject.SetActive(iconShow);
        }

        void Awake()
        {
            // Bound by method name, so renaming OnClickBG silently breaks the close click without
            // a compile error.
            clickDelegate = new EventDelegate(this, "OnClickBG");
        }

        void OnEnable()
        {
            // Clearing on each enable removes the handler added during the previous showing, so
            // every showing starts out unable to be closed.
            _clickableBG.onClick.Clear();
        }

        void Update()
        {
            if (!_countingDown)
                return;
               
            _timer += RealTime.deltaTime;
            // The check is strict: with 0.5 s frames the total reaches 2.5 without passing it, and
            // the handler is added on the frame the total reaches 3.0.
            if (_timer > AnimationLength)
            {
                _clickableBG.onClick.Add(clickDelegate);
                // Stopping the count here ensures the handler is added only once per showing.
                _countingDown = false;
            }
        }
    }
}
