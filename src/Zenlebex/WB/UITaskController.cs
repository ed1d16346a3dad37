/*
 * Runs a task menu held as a lazily created singleton; the first Instance access instantiates the
 * TaskUI prefab under UI Root. Visibility is switched by enabling or disabling cached sprites,
 * colliders and labels rather than GameObjects. Start builds those caches once and registers
 * OnUIVisiable, which opens or closes the menu on type 1 visibility events. Opening a category
 * fills the mission grid with one slot per SceneMain row of the chosen MissionType. Clicking a
 * slot parses its name as a map ID for SceneSwitcher. Start, OnEnable, OnSpawned, OnDisable and
 * OnDespawned keep that event registered once across pool reuse.
 */
#region using

using Zenlebex.Framework;
using Zenlebex.Framework.ProtocolContract;
using System;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;
#endregion

namespace Zenlebex.WB
{
    /// <summary>
    ///     任務介面控制
    /// </summary>
    public class UITaskController : MonoBehaviour
    {
        #region fields

        /// <summary>
        /// Indexed by Index: Main holds the category menu, and Mission the grid that receives slot
        /// buttons.
        /// </summary>
        public UIGrid[] Menu;

        /// <summary>
        /// Indexed by Common, so it needs at least Common.Count (4) entries in enum order; Start
        /// reads one entry per value.
        /// </summary>
        public GameObject[] CommonComponent;

        /// <summary>
        /// Template cloned once per matching row in OpenMissionMenu; the clone needs at least one
        /// UILabel.
        /// </summary>
        public GameObject MissionSlot;

        public UISprite[] MainSprites;

        /// <summary>
        ///     目前頁面所擁有的控制物件
        /// </summary>
        public Collider[] MainCollider;

        /// <summary>
        /// Jagged caches filled in Start, with one inner array per Common value.
        /// </summary>
        public UISprite[][] CommonComponentSprites;

        public Collider[][] CommonComponentCollider;

        public UILabel[][] CommonComponentLabel;

        
        /// <summary>
        /// _isVisible holds the last type 1 state seen by OnUIVisiable, so repeated events with the
        /// same value are ignored. _isOpen is cleared by OnClose, OnDisable and the first Start.
        /// </summary>
        private bool _isVisible;
        private bool _isOpen;
        #endregion

        #region properties

        private static UITaskController _instance = null;

        public static UITaskController Instance
        {
            get
            {
                // Unity's overloaded null check treats a destroyed controller as null, so the next
                // access instantiates the prefab again.
                if (_instance == null)
                {
                    var prefab = UIPrefabManager.Instance.InstancePrefab("ResourcesAB/CommonUINew/TaskUI all", "UI Root");
                    _instance = prefab.GetComponent<UITaskController>();
                }
                return _instance;
            }
        }
        #endregion
        #region methods

        public enum Index
        {
            Main = 0,
            Mission = 1,
            /// <summary>
            /// Count evaluates to 2, one past the last page.
            /// </summary>
            Count = Mission + 1
        }

        public enum Common
        {
            Background,
            Name,
            Cancel,
            StandingPainting,
            /// <summary>
            /// Count is 4 and sizes the per-part caches built in Start.
            /// </summary>
            Count
        }

        /// <summary>
        /// 開啟主線任務
        /// </summary>
        public void OpenMainQuest()
        {
            // Each category opener hides the main menu, enables the mission grid and fills it with
            // one MissionType: 1 here, 3 and 5 in the next two.
            SetMainMenuVisible(false);
            Menu[(int) Index.Mission].enabled = true;
            OpenMissionMenu(1);
        }

        /// <summary>
        /// 開啟一般任務
        /// </summary>
        public void OpenCommonQuest()
        {
            SetMainMenuVisible(false);
            Menu[(int)Index.Mission].enabled = true;
            OpenMissionMenu(3);
        }

        /// <summary>
        /// 開啟挑戰任務
        /// </summary>
        public void OpenDetectQuest()
        {
            SetMainMenuVisible(false);
            Menu[(int)Index.Mission].enabled = true;
            OpenMissionMenu(5);
        }

        /// <summary>
        /// 取消
        /// </summary>
        public void OnClose()
        {
            // Slots are detached before Destroy because Destroy only takes effect at the end of
            // the frame, and detaching removes them from the grid at once. Type 0 UI is then made
            // visible again, undoing what Open hid.
            SetAllVisible(false);
            UIButton[] buttons = Menu[(int)Index.Mission].GetComponentsInChildren<UIButton>();
            for (int idx = 0, count = buttons.Length; idx < count; ++idx)
            {
                buttons[idx].transform.parent = null;
                Destroy(buttons[idx].gameObject);
            }
            UserInputManager.Instance.UIEvent.UIVisiable(0, true, "UITaskController.OnClose");
            _isOpen = false;
        }

        /// <summary>
        /// The slot's name is the SceneMain ID set in OpenMissionMenu: a row with ID 1005 becomes
        /// slot 1005 and sets NextMapID to 1005. A name that is not an integer makes int.Parse
        /// throw before SwitchBtnPressed.
        /// </summary>
        public void ClickSlot(GameObject btn)
        {
            //通知Server切換地圖
            SceneSwitcher.Instance.NextMapID = int.Parse(btn.name);
            SceneSwitcher.Instance.SwitchBtnPressed();
        }

        #endregion
        /// <summary>
        /// 打開自己
        /// </summary>
        public void Open()
        {
           
                // Hides type 0 UI and everything here, then shows the main menu and all four
                // common parts; it only runs while _isOpen is false.
                if (!_isOpen)
                {
                    UserInputManager.Instance.UIEvent.UIVisiable(0, false, "UITaskController.Open");
                    SetAllVisible(false);
                    SetMainMenuVisible(true);
                    SetCommonVisible(Common.Background, true);
                    SetCommonVisible(Common.Cancel, true);
                    SetCommonVisible(Common.Name, true);
                    SetCommonVisible(Common.StandingPainting, true);
                }            
        }
        private bool _startFlag = true;
        private void Start()
        {
            // Start also runs from OnSpawned on pool reuse. The flag keeps the component caches
            // from being rebuilt; the event is removed before it is added so it is held once.
            if (_startFlag)
            {
                _startFlag = false;
                // GetComponentsInChildren without includeInactive skips inactive objects.
                // Components under objects that are inactive at this point are never cached, so
                // the visibility methods never toggle them.
                MainSprites = Menu[(int) Index.Main].gameObject.GetComponentsInChildren<UISprite>();
                MainCollider = Menu[(int) Index.Main].gameObject.GetComponentsInChildren<Collider>();
                CommonComponentSprites = new UISprite[(int) Common.Count][];
                CommonComponentCollider = new Collider[(int) Common.Count][];
                CommonComponentLabel = new UILabel[(int)Common.Count][];

                for (int idx = 0, count = (int) Common.Count; idx < count; ++idx)
                {
                    CommonComponentSprites[idx] = CommonComponent[idx].GetComponentsInChildren<UISprite>();
                    CommonComponentCollider[idx] = CommonComponent[idx].GetComponentsInChildren<Collider>();
                    CommonComponentLabel[idx] = CommonComponent[idx].GetComponentsInChildren<UILabel>();
                }
                _isOpen = false;
            }
            UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            UserInputManager.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
        }

        void OnSpawned()
        {
            Start();
        }

        void OnEnable()
        {
            // Unity calls OnEnable before the first Start, while _startFlag is still true, so this
            // only re-registers the event on later enables.
            if (!_startFlag)
            {
                Start();
            }
        }
        #region private methods

        void OnDisable()
        {
            // Touches UserInputManager.Instance only when IsExistInstance is true.
            if (UserInputManager.IsExistInstance)
            {
                UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
            }
            _isOpen = false;
        }

        void OnDespawned()
        {
            OnDisable();
        }

        /// <summary>
        /// 切換主選單的顯示
        /// </summary>
        /// <param name="visible"></param>
        private void SetMainMenuVisible(bool visible)
        {
            // Covers only the components cached in Start from the Main grid.
            for (int idx = 0, count = MainSprites.Length; idx < count; ++idx)
            {
                MainSprites[idx].enabled = visible;
            }

            for (int idx = 0, count = MainCollider.Length; idx < count; ++idx)
            {
                MainCollider[idx].enabled = visible;
            }
        }

        /// <summary>
        /// 切換頁面所擁有的選單顯示
        /// </summary>
        /// <param name="type"></param>
        /// <param name="visible"></param>
        private void SetCommonVisible(Common type, bool visible)
        {
            // The part's three caches are toggled separately, and any that is null is skipped.
            if (CommonComponentSprites[(int) type] != null)
            {
                for (int idx = 0, count = CommonComponentSprites[(int) type].Length; idx < count; ++idx)
                {
                    CommonComponentSprites[(int) type][idx].enabled = visible;
                }
            }

            if (CommonComponentCollider[(int) type] != null)
            {
                for (int idx = 0, count = CommonComponentCollider[(int) type].Length; idx < count; ++idx)
                {
                    CommonComponentCollider[(int) type][idx].enabled = visible;
                }
            }

            if (CommonComponentLabel[(int)type] != null)
            {
                for (int idx = 0, count = CommonComponentLabel[(int)type].Length; idx < count; ++idx)
                {
                    CommonComponentLabel[(int)type][idx].enabled = visible;
                }
            }
        }

        /// <summary>
        /// 切換所有控制項顯示
        /// </summary>
        /// <param name="visible"></param>
        private void SetAllVisible(bool visible)
        {
            SetMainMenuVisible(visible);
            SetCommonVisible(Common.Background, visible);
            SetCommonVisible(Common.Cancel, visible);
            SetCommonVisible(Common.Name, visible);
            SetCommonVisible(Common.StandingPainting, visible);
        }

        

        /// <summary>
        /// 任務表
        /// </summary>
        /// <param name="groupType">1:主線 3:一般 5:挑戰</param>
        void OpenMissionMenu(int groupType)
        {

            // Clears the previous listing the same way OnClose does before refilling.
            UIButton[] buttons = Menu[(int)Index.Mission].GetComponentsInChildren<UIButton>();
            for (int idx = 0, count = buttons.Length; idx < count; ++idx)
            {
                buttons[idx].transform.parent = null;
                Destroy(buttons[idx].gameObject);
            }

            var questList = BaseData<int,SceneMain>.Data;

            // Scans the whole SceneMain table on each call and skips rows of any other
            // MissionType.
            foreach (var quest in questList)
            {
                if (quest.Value.MissionType == groupType)
                {
                    int questID = quest.Value.ID;

                    var missinSlot = (GameObject)Instantiate(MissionSlot);

                    UISprite[] sprites = missinSlot.GetComponentsInChildren<UISprite>();
                    // Every sprite and label on the clone is enabled regardless of how the
                    // template left them.
                    for (int idx = 0, count = sprites.Length; idx < count; ++idx)
                    {
                        sprites[idx].enabled = true;
                    }

                    UILabel[] labels = missinSlot.GetComponentsInChildren<UILabel>();
                    for (int idx = 0, count = labels.Length; idx < count; ++idx)
                    {
                        labels[idx].enabled = true;
                    }
                    // The first label in hierarchy order receives the row's Name.
                    labels[0].text = quest.Value.Name;

                    // The name carries the ID that ClickSlot parses.
                    missinSlot.name = questID.ToString();

                    UIEventListener.Get(missinSlot).onClick = ClickSlot;

                    // Parented to the mission grid with zero position and unit scale;
                    // repositionNow then lets the grid lay the slots out.
                    missinSlot.transform.parent = Menu[(int)Index.Mission].transform;
                    missinSlot.transform.localPosition = Vector3.zero;
                    missinSlot.transform.localScale = Vector3.one;
                }
            }

            Menu[(int)Index.Mission].repositionNow = true;
        }

        private void OnUIVisiable(int type, bool isVisible, string callerName)
        {
            // Only type 1 events that change _isVisible take effect: true opens and false closes,
            // so two true events in a row open only once.
            if (type == 1 && _isVisible != isVisible)
            {
                _isVisible = isVisible;
                if (_isVisible)
                {
                    Open();
                }
                else
                {
                    OnClose();
                }
            }
        }
        #endregion
    }
}
