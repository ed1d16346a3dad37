/*
 * Shows the detail panel for one selected awakening vertex: the fragment cells it consumes, a
 * centre section chosen by its upgrade property (attribute change, skill preview or weapon
 * preview) and the awaken button. TurnOn builds the property-to-handler table, subscribes to the
 * mediator's update and icon-click events and shows the first vertex. Each icon click looks the
 * vertex up by a string key made of vertex ID and UID, fills the pieces, then the centre, then
 * sets button visibility from predecessor vertices. A confirmed awaken sends an RPC, and the
 * update event re-runs the same refresh after a short wait. TurnOff unsubscribes and hides the set
 * once the closing tween ends.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Zenlebex.Framework.Logging;

namespace OBDATEC 
{
    /// <summary>
    /// UIAwakeInfo 負責的內容跟 UIAwakeList 的 Info 很像，主要差異在於：
    /// <br />1. 內容是放在 Tween 動畫播放的同一組內
    /// <br />2. 與會變動的地方多了一個輔助性顯示的 Value 變更相關介面
    /// <br />等一系列差異，這些主要是為了接下來即將會出現的突破動畫顯示所需使用的內容
    /// <br />提供代號 48 的介面資訊做拆分合併與顯示使用
    /// </summary>
    public class UIAwakeInfo : MonoBehaviour
    {
        /// <summary>
        /// Fixed UID paired with predecessor vertex IDs when IsOpenOneLastVertex builds keys for
        /// DataType 0 entries.
        /// </summary>
        private const int _openNextVertexUID = 10;

        public UIPanel Panel;
        public GameObject DisplaySet;
        public PlayTweenController TweenController;
        public UIButton AwakeButton;
        public UISprite AwakeButtonSprite;
        public BoxCollider AwakeButtonCollider;
        public Color EnableColor;
        public Color DisableColor;
        public UIWidget WeaponRootWidget;
        public UIExmemoryWeaponAniInfo WeaponRoot;
        public UIButton SkillInfoButton;
        public UISprite VertexIcon;
        public UILabel VertexName;
        public GameObject ValueSet;
        public UISprite ValueSprite;
        public UILabel ValueName;
        public UILabel ValueBefore;
        public UILabel ValueAfter;
        public UILabel ValueInfo;
        public UILabel SkillInfo;
        public UIObjSkillSlotRightDamageInfo DamageInfo;
        public UIAwakeSkillInfo SkillInfoPage;

        // 拼圖相關資料
        public UIAwakePieceCell[] AwakePieces;

        // 上面元件內容為固定代號 48 需要顯示之元件與介面顯示使用
        // ------------------------------ ------------------------------ 
        // 底下部分則目前看起來只有硬體空間之 Box Collider 需求預留的按鈕

        public GameObject BlackButton;

        /// <summary>
        /// Maps the attribute codes carried in UpgradeParam1 to localization keys for the attribute
        /// name; a code not listed here makes OnAwakeSelfAttrValue log and stop before showing
        /// values.
        /// </summary>
        private static readonly Dictionary<string, string> AwakeCombatTypeToCombatNameDict = new Dictionary<string, string>
        {
            {"HP_MAX", "145"},
            {"SP_MAX", "146"},
            {"ATK_LIGHT", "148"},
            {"ATK_DARK", "149"},
            {"DEF_LIGHT", "150"},
            {"DEF_DARK", "151"},
            {"CRITICAL", "155"},
        };

        private int _curSearchingSkillID = -1;
        /// <summary>
        /// Vertex ID and UID of the last shown vertex; OnAwakeUpdate shows them again and
        /// OnAwakeResult sends them in the awaken RPC.
        /// </summary>
        private int _clickedVertexID;
        private int _clickedUID;
        private int _curSkillGroupID;
        private int _curSkillID;
        /// <summary>
        /// Updated only after the property handler is found; OnAwakeButtonClicked refuses to open
        /// the confirm dialog while it is false.
        /// </summary>
        private bool _isAllPieceEnough;
        /// <summary>
        /// Vertex ID and UID joined as text (vertex 5, UID 1 gives "51"); the handlers test it
        /// against the mediator's opened-vertex dictionary to tell an awakened vertex from a
        /// preview.
        /// </summary>
        private string _combineKey;
        private PlayerInfo _curInfo;

        /// <summary>
        /// Handler per UpgradeProperty value, rebuilt on each TurnOn.
        /// </summary>
        private Dictionary<int, Action<AwakeInsideData>> _awakeTypeToActionDict;

        public void OnAwakeButtonClicked()
        {
            // The button can be visible while fragments are short, because OnAwakeIconClicked sets
            // visibility from predecessors only; this check is what blocks the request.
            if (!_isAllPieceEnough)
            {
                MessageManager.Instance.SendMessage(SystemMessageType.MemoryFragmentNotEnough);
                return;
            }

            // Set before the dialog opens; OnAwakeResult clears it whichever answer is chosen, and
            // OnDestroy clears it if the panel goes away first.
            MainUIMediator.Instance.IsAwakeButtonClicked = true;

            // Opens a two-button confirm dialog with two localization keys and the vertex name;
            // the answer arrives in OnAwakeResult.
            Message2ButtonManager.Instance.Init("888", "887", OnAwakeResult, VertexName.text);
        }

        public void OnSkillInfoButtonClicked()
        {
            if (SkillInfoPage == null)
            {
                CommonLogger.Error("[UIAwakeInfo.OnSkillInfoButtonClicked] SkillInfoPage is null");
                return;
            }

            // Opens the skill page with the base skill stored by OnAwakeSkill, not the previewed
            // next level.
            SkillInfoPage.TurnOn(_curSkillID, _curSkillGroupID);
        }

        public void SetSearchingSkillID(int skillID)
        {
            _curSearchingSkillID = skillID;
        }

        public void TurnOn(int curUID, Action setIconInstanceAction)
        {
            if (_awakeTypeToActionDict == null)
            {
                _awakeTypeToActionDict = new Dictionary<int, Action<AwakeInsideData>>();
            }
            // Cleared and refilled so a repeated TurnOn does not hit the duplicate-key exception
            // of Dictionary.Add. Properties 0 and 1 share the attribute handler, which tells flat
            // from proportional by the property value.
            _awakeTypeToActionDict.Clear();
            
            _awakeTypeToActionDict.Add(0, OnAwakeSelfAttrValue);
            _awakeTypeToActionDict.Add(1, OnAwakeSelfAttrValue);
            _awakeTypeToActionDict.Add(2, OnAwakeSkill);
            _awakeTypeToActionDict.Add(3, OnAwakeWeapon);

            _curInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;

            // Unsubscribed again in TurnOff and OnDestroy.
            MainUIMediator.Instance.OnAwakeUpdate += OnAwakeUpdate;
            MainUIMediator.Instance.OnAwakeIconClicked += OnAwakeIconClicked;

            DisplaySet.SetActive(true);

            // Stays hidden until OnAwakeIconClicked has checked the first vertex.
            AwakeButton.gameObject.SetActive(false);

            setIconInstanceAction.Invoke();
            SkillInfoButton.gameObject.SetActive(false);

            // The caller's value is used as the vertex ID, with the UID fixed at 1.
            OnAwakeIconClicked(curUID, 1);

            TweenController.PlayTweeners(true);

            if (BlackButton != null)
            {
                // A click on BlackButton closes the panel with no callback.
                UIEventListener.Get(BlackButton).onClick = (GameObject blackButton) =>
                {
                    TurnOff();
                };
            }
        }

        public void TurnOff()
        {
            TurnOff(null);
        }

        /// <summary>
        /// 因為關閉時有 Tween 動畫 ，為了避免錯過動畫顯示，請盡量使用參數回報的關閉方式<br />
        /// 這樣才能確保關閉行程不會跟後續的通知行程有所衝突，導致 UIStateRecorder 中不一定正確的狀態
        /// </summary>
        public void TurnOff(Action callback)
        {
            // Unsubscribing first stops icon clicks or updates from refreshing the panel while it
            // fades out.
            MainUIMediator.Instance.OnAwakeUpdate -= OnAwakeUpdate;
            MainUIMediator.Instance.OnAwakeIconClicked -= OnAwakeIconClicked;

            MainUIMediator.Instance.OnAwakeInfoTurnOff();
            // DisplaySet stays active until the reverse tween finishes, so the closing animation
            // stays visible; the caller's callback runs after that.
            TweenController.SetOnFinishedEvent(() =>
            {
                DisplaySet.SetActive(false);

                if (callback != null)
                {
                    callback();
                }
            });
            TweenController.PlayTweeners(false);
        }

        private void OnDestroy()
        {
            MainUIMediator.Instance.OnAwakeUpdate -= OnAwakeUpdate;
            MainUIMediator.Instance.OnAwakeIconClicked -= OnAwakeIconClicked;

            // Clears the flag in case the panel is destroyed while the confirm dialog is pending.
            MainUIMediator.Instance.IsAwakeButtonClicked = false;
        }

        private void OnAwakeIconClicked(int curVertexID, int curUID)
        {
            string combieKey = curVertexID.ToString() + curUID;
            
            // Looks the key up in the player's class table; an unknown key logs and leaves the
            // panel as it was.
            if (!BaseData<int, AwakeUpgradeData>.Data[(int)_curInfo.PlayerClass].GroupPlusUIDToAwakeDataDict.ContainsKey(combieKey))
            {
                CommonLogger.Error("[UIAwakeList.OnAwakeIconClicked] GroupPlusUIDToAwakeDataDict not contain key [" + combieKey + "]");
                return;
            }

            AwakeInsideData curInsideData = BaseData<int, AwakeUpgradeData>.Data[(int) _curInfo.PlayerClass].GroupPlusUIDToAwakeDataDict[combieKey] as AwakeInsideData;
            if (curInsideData == null)
            {
                CommonLogger.Error("[UIAwakeList.OnAwakeIconClicked] GroupPlusUIDToAwakeDataDict Key [" + combieKey + "] 's Data is null");
                return;
            }

            // Read again so the values reflect the latest player info, such as after an awaken
            // update.
            _curInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;

            _clickedVertexID = curVertexID;
            _clickedUID = curUID;
            _combineKey = curVertexID.ToString() + curUID;

            // Runs before the predecessor check, so if the group lookups below fail, the button
            // keeps the piece-based state that SetCenterInfoAndButtonState gave it.
            SetAwakeInfo(curInsideData);

            if (!BaseData<int, AwakeGroupData>.Data.ContainsKey((int) _curInfo.PlayerClass))
            {
                CommonLogger.Error("[UIAwakeInfo.IsOpenOneLastVertex] AwakeGroupData not contain key [" + _curInfo.PlayerClass + "]");
                return;
            }

            if (!BaseData<int, AwakeGroupData>.Data[(int)_curInfo.PlayerClass].VertexIDToAwakeDataDict.ContainsKey(curVertexID.ToString()))
            {
                CommonLogger.Error("[UIAwakeInfo.IsOpenOneLastVertex] AwakeGroupData.VertexIDToAwakeDataDict not contain key [" + curVertexID + "]");
                return;
            }
            AwakeData curPrefabData = BaseData<int, AwakeGroupData>.Data[(int)_curInfo.PlayerClass].VertexIDToAwakeDataDict[curVertexID.ToString()];

            // Shown only when both the vertex's group entry and this inside entry have an opened
            // predecessor (or none) and this vertex key is not yet opened; fragment counts are
            // checked later, on click.
            AwakeButton.gameObject.SetActive(IsOpenOneLastVertex(curPrefabData)
                && IsOpenOneLastVertex(curInsideData)
                && !MainUIMediator.Instance.AwakeOpenVertexDict.ContainsKey(combieKey)
                ? true
                : false);
        }

        private void OnAwakeUpdate()
        {
            // NOTE: 若直接影響到的是左側按下的 Button ，玩家一次無法突破多次。應該要經過稍微等待，重新更新介面，才能開放下一次突破的性質
            StartCoroutine(FpsChecker.WaitTimeThenExecute(this, 0.3f, () =>
            {
                // Uses the stored IDs, so the refresh shows whichever vertex was last selected.
                OnAwakeIconClicked(_clickedVertexID, _clickedUID);
            }));
        }

        private void OnAwakeResult(bool result)
        {
            if (result)
            {
                // Only a confirmed answer sends the request; the panel itself refreshes through
                // OnAwakeUpdate, not here.
                _curInfo.SendRPCAwakeUpdate(_clickedVertexID, _clickedUID);
            }

            MainUIMediator.Instance.IsAwakeButtonClicked = false;
        }

        private void SetAwakeInfo(AwakeInsideData curInsideData)
        {
            // Pieces are filled first so that IsAllPieceEnough queries cells that already hold
            // this vertex's consume entries.
            SetPieceInfo(curInsideData.ConsumeList);
            SetCenterInfoAndButtonState(curInsideData, IsAllPieceEnough(curInsideData.ConsumeList.Count));
        }

        private void SetPieceInfo(List<AwakeInsideConsumeData> curConsumeList)
        {
            // Cells past the consume list are hidden; ConsumeList must not be longer than
            // AwakePieces, since IsAllPieceEnough indexes cells by list position.
            for (int index = 0; index < AwakePieces.Length; ++index)
            {
                if (index < curConsumeList.Count)
                {
                    AwakePieces[index].TurnOn(curConsumeList[index]);
                }
                else
                {
                    AwakePieces[index].gameObject.SetActive(false);
                }
            }
        }

        private void SetCenterInfoAndButtonState(AwakeInsideData insideData, bool isAllPieceEnough)
        {
            // Clears the previous weapon preview before a new vertex is shown; Destroy is deferred
            // to the end of the frame, so childCount stays stable during the loop.
            for (int index = 0; index < WeaponRoot.transform.childCount; ++index)
            {
                Destroy(WeaponRoot.transform.GetChild(index).gameObject);
            }
            WeaponRoot.DestroyWeapon();
            
            AwakeButtonSprite.color = isAllPieceEnough ? EnableColor : DisableColor;
            // Provisional visibility; OnAwakeIconClicked replaces it after its predecessor check.
            AwakeButton.gameObject.SetActive(isAllPieceEnough ? true : false);

            VertexIcon.spriteName = insideData.VertexIcon.ToString();
            UIAtlasLoader.LoadAtlas(insideData.VertexAtlas, VertexIcon, this);

            // The skill info button appears only for skill vertices (property 2).
            SkillInfoButton.gameObject.SetActive(insideData.UpgradeProperty == 2 ? true : false);

            // An unknown property logs and returns before _isAllPieceEnough is updated.
            if (!_awakeTypeToActionDict.ContainsKey(insideData.UpgradeProperty))
            {
                CommonLogger.Error("[UIAwakeInfo.SetCenterInfoAndButtonState] AwakeTypeToActionDict not contain key [" + insideData.UpgradeProperty + "]");
                return;
            }

            _isAllPieceEnough = isAllPieceEnough;
            _awakeTypeToActionDict[insideData.UpgradeProperty](insideData);
        }

        /// <summary>
        /// 僅檢視本顆頂點 uid 10 的部分，思考本顆頂點的認定狀態<br />
        /// 若本顆頂點未測 return false；<br />
        /// 若探其內容為測 AwakePhase 的行程，則依照玩家是否有開啟數大於 0 決定開啟與否<br />
        /// 若其內容為其他，則依照玩家是否有開啟前置項目決定是否開啟<br />
        /// 若有無前置項目或部分開啟都是 return true
        /// </summary>
        private bool IsOpenOneLastVertex(AwakeData curAwakeData)
        {
            // With no predecessor, the vertex is reachable at once.
            if (curAwakeData.LastVertextList.Count == 0)
            {
                return true;
            }

            for (int index = 0; index < curAwakeData.LastVertextList.Count; ++index)
            {
                // DataType 0 keys a predecessor by its ID plus UID 10 (predecessor 3 gives "310");
                // other types key it by VertexGroup followed by the list entry (group 4, entry 2
                // gives "42"). Any one opened predecessor is enough.
                if (MainUIMediator.Instance.AwakeOpenVertexDict.ContainsKey(
                    curAwakeData.DataType == 0
                    ? curAwakeData.LastVertextList[index] + _openNextVertexUID.ToString()
                    : curAwakeData.VertexGroup + curAwakeData.LastVertextList[index].ToString()))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsAllPieceEnough(int consumeListCount)
        {
            // Checks only the first consumeListCount cells, the ones SetPieceInfo filled; an empty
            // consume list counts as enough.
            for (int index = 0; index < consumeListCount; ++index)
            {
                if (!AwakePieces[index].IsPieceEnough())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// <see cref="AwakeData"/> 的 UpgradeProperty 為 0 表示屬性增減，其內容說明如下（其他較不相關，故在此仍直接略過）
        /// <br />Param1 為表格 GroupPlus.xml 中對應的 CombatType
        /// <br />Param2 為 玩家最初開始時該數值的數值乘上 Param2 / 10000
        /// <br />isMaxLvReaching 的部分則是描述突破第二次的前置資料，若達成則按下按鈕完成突破，若沒達成則增加需求顯示
        /// <br />順便注意 LastVertexList 如果是 0，則表示候補開啟後可開啟本顆頂點；1 的話則是連動開啟後方下一個頂點項目
        /// </summary>
        /// <param name="insideData"></param>
        private void OnAwakeSelfAttrValue(AwakeInsideData insideData)
        {
            ValueSet.SetActive(true);
            ValueInfo.gameObject.SetActive(true);
            ValueBefore.gameObject.SetActive(true);
            ValueSprite.gameObject.SetActive(true);
            SkillInfo.gameObject.SetActive(false);
            
            if (_curInfo.CombatInfo == null)
            {
                CommonLogger.Error("[UIAwakeInfo.OnAwakeSelfAttrValue] Player's CombatInfo is null");
                return;
            }
            // UpgradeParam1 must name an attribute present both in the player's final attributes
            // and in AwakeCombatTypeToCombatNameDict.
            if (!_curInfo.CombatInfo.FinalAttrData.ContainsKey(insideData.UpgradeParam1))
            {
                CommonLogger.Error("[UIAwakeInfo.OnAwakeSelfAttrValue] CombatInfo.FinalAttrData not contain key [" + insideData.UpgradeParam1 + "]");
                return;
            }
            if (!AwakeCombatTypeToCombatNameDict.ContainsKey(insideData.UpgradeParam1))
            {
                CommonLogger.Error("[UIAwakeInfo.OnAwakeSelfAttrValue] AwakeCombatTypeToCombatNameDict not contain key [" + insideData.UpgradeParam1 + "]");
                return;
            }

            int curCombatValue = _curInfo.CombatInfo.FinalAttrData[insideData.UpgradeParam1];
            // Property 0 adds UpgradeParam2 as a flat amount; otherwise UpgradeParam2 is a rate in
            // ten-thousandths with integer truncation: 2000 with 500 gives 2000 + 1000000 / 10000
            // = 2100, while 999 with 15 gives 999 + 1 = 1000.
            int newCombatValue = insideData.UpgradeProperty == 0 ? curCombatValue + insideData.UpgradeParam2 : curCombatValue + curCombatValue * insideData.UpgradeParam2 / 10000;
            string curContent = Localization.Get(AwakeCombatTypeToCombatNameDict[insideData.UpgradeParam1]);

            // When already awakened, only the current value is shown, in white, with the before
            // label and sprite hidden; otherwise the before value and a green after value preview
            // the gain.
            if (MainUIMediator.Instance.AwakeOpenVertexDict.ContainsKey(_combineKey))
            {
                ValueAfter.text = curCombatValue.ToString();
                ValueAfter.color = Color.white;
                ValueBefore.gameObject.SetActive(false);
                ValueSprite.gameObject.SetActive(false);
            }
            else
            {
                ValueBefore.text = curCombatValue.ToString();
                ValueAfter.text = newCombatValue.ToString();
                ValueAfter.color = Color.green;
            }

            ValueName.text = curContent;

            // The title shows the gain, so 2000 rising to 2100 reads as the name followed by " +
            // 100".
            VertexName.text = curContent + " + " + (newCombatValue - curCombatValue);
            ValueInfo.text = string.Empty;
        }

        private void OnAwakeSkill(AwakeInsideData insideData)
        {
            ValueSet.SetActive(false);
            SkillInfo.gameObject.SetActive(true);

            // Returns the skill to preview: the group ID itself when the group has no
            // highest-level entry, the highest level when this vertex is already awakened, or the
            // next ID otherwise (highest 501 previews 502).
            Func<int, string, int> searchSkillID = (skillGroup, combineKey) =>
            {
                if (!BasePlayerInfoMediator<SkillMediator>.Instance.SkillGroupIDToHighestLevelSkillID.ContainsKey(skillGroup))
                {
                    return skillGroup;
                }

                int resultSkillID = BasePlayerInfoMediator<SkillMediator>.Instance.SkillGroupIDToHighestLevelSkillID[skillGroup];
                return MainUIMediator.Instance.AwakeOpenVertexDict.ContainsKey(combineKey) ? resultSkillID : resultSkillID + 1;
            };

            // A missing ID logs and yields a default SkillMainData, so the display falls back to
            // default fields instead of throwing.
            Func<int, SkillMainData> getSkillMainData = skillID =>
            {
                if (!BaseData<int, SkillMainData>.Data.ContainsKey(skillID))
                {
                    CommonLogger.Error("[UIAwakeInfo.OnAwakeSkill] SkillMainData not contain key [" + skillID + "]");
                    return new SkillMainData();
                }

                return BaseData<int, SkillMainData>.Data[skillID];
            };

            // UpgradeParam1 holds the base skill ID as text; int.Parse throws FormatException on
            // non-numeric data.
            SkillMainData preSkillData = getSkillMainData(int.Parse(insideData.UpgradeParam1));
            SkillMainData curSkillData = getSkillMainData(searchSkillID(preSkillData.GroupID, _combineKey));

            // The damage info and the title use the previewed skill, while the stored IDs below
            // keep the base skill for the info page.
            DamageInfo.SkillID = curSkillData.ID;
            VertexName.text = Localization.Get("N" + curSkillData.ID) + " Lv." + curSkillData.Level;

            _curSkillID = preSkillData.ID;
            _curSkillGroupID = preSkillData.GroupID;
        }

        private void OnAwakeWeapon(AwakeInsideData insideData)
        {
            int weaponInitID = GetAwakeWeaponInitID(_combineKey);

            VertexName.text = Localization.Get("510");
            ValueSet.SetActive(false);
            SkillInfo.gameObject.SetActive(false);

            // The third argument is true only while this vertex is not yet awakened.
            WeaponRoot.Init(weaponInitID, 1, MainUIMediator.Instance.AwakeOpenVertexDict.ContainsKey(_combineKey) ? false : true, null);
        }

        private int GetAwakeWeaponInitID(string combineKey)
        {
            // When PlayerWeapon is an AvatarGroupData key, the awakened weapon field is the
            // starting point; otherwise PlayerWeapon is.
            int curWeaponID = BaseData<int, AvatarGroupData>.Data.ContainsKey(_curInfo.PlayerWeapon) ? _curInfo.AwakeWeapon : _curInfo.PlayerWeapon;

            if (MainUIMediator.Instance.AwakeOpenVertexDict.ContainsKey(combineKey))
            {
                return curWeaponID;
            }

            // If not yet awakened, previews the next ID when UIAwakeWeaponData.AwakeWeaponSet
            // contains it; UIAwakeController loads that list before the vertex list opens. Weapon
            // 1200 with 1201 in the set previews 1201; otherwise 1200 stays.
            int awakedWeaponID = curWeaponID + 1;

            return UIAwakeWeaponData.AwakeWeaponSet.Contains(awakedWeaponID) ? awakedWeaponID : curWeaponID;
        }
    }
}
