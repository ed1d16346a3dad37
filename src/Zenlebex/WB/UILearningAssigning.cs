/*
 * Drives a Unity/NGUI panel where the player picks one of four profession groups, browses its
 * mastery families in a table, and raises the selected family by one level. Opening a group
 * rebuilds the button list (OnSetupCell), and selecting a cell fills the current-level and
 * next-level panels (OnSetupInfo). Both steps share AssignIndex, FamilyIndex and PrevInfoBtn. A
 * level-up first asks the player object whether the exp cost can be paid, then blocks input, loads
 * an animation prefab asynchronously, and after LevelUpLiveSecond sends the assign RPC. When a
 * JSON update arrives, the list is rebuilt around the same family, and a notice appears if the new
 * level lets the player learn a course.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OBDATEC;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using Zenlebex.Framework;

namespace Zenlebex.WB
{
    using Zenlebex.Framework.Logging;

    /// <summary>
    /// OnSetupAssigning must run before any view is opened, because OnSetupInfo writes into the two
    /// Infos slots it creates.
    /// </summary>
    public class UILearningAssigning : MonoBehaviour
    {
        /// <summary>
        /// Slots of AssigningTween; the Info slot's transform also holds the label hierarchy read
        /// in OnSetupAssigning, and Count is not a tween slot.
        /// </summary>
        public enum AssigningTweenIndex
        {
            Top,
            List,
            Info,
            Bottom,
            Count,
        }

        /// <summary>
        /// The first four values index PropertyIndex, PropertyLocalize and PropertyID in parallel,
        /// so None (4) must never reach OnSetupCell or OnSetupProf; it only marks the panel as
        /// closed.
        /// </summary>
        public enum ProfIndex
        {
            Battle,
            Heath,
            Savior,
            Common,
            None,
        }

        /// <summary>
        /// Current and Next correspond to Infos[0] and Infos[1].
        /// </summary>
        public enum InfoIndex
        {
            Current,
            Next,
            Count,
        }

        /// <summary>
        /// Count sets how many NextObject entries OnSetupInfo toggles, so NextObject needs at least
        /// three elements.
        /// </summary>
        public enum NextIndex
        {
            Info,
            Arrow,
            Button,
            Count
        }

        public UITweener[] AssigningTween;
        public UILearningController Controller;
        public UITableController View;
        public UnityEngine.GameObject AssigningObject;
        /// <summary>
        /// The profession currently listed; reset to None on close, which OnCloseFinished checks
        /// before handing control back.
        /// </summary>
        public ProfIndex AssignIndex = ProfIndex.None;
        /// <summary>
        /// Family ID of the selected cell, written by OnSetupInfo and read as the base ID by the
        /// confirm window and the level-up request.
        /// </summary>
        public int FamilyIndex = -1;
        /// <summary>
        /// Seconds the level-up animation stays up before the RPC is sent and the prefab is
        /// destroyed.
        /// </summary>
        public float LevelUpLiveSecond = 5.0f;

        public InfoData[] Infos;
        public UILabel ItemDesc;
        public UILabel ItemTitle;
        public UILabel ProfExpName;
        public UILabel ProfExpValue;
        public UnityEngine.GameObject CurrentInfo;
        public UnityEngine.GameObject[] NextObject;
        public UnityEngine.GameObject[] CurrentObject;
        /// <summary>
        /// Last highlighted cell; its child 3 is the highlight object.
        /// </summary>
        public UnityEngine.GameObject PrevInfoBtn;

        public UnityEngine.GameObject CheckWindow;
        public UILabel CheckInfo;
        public UnityEngine.GameObject NotifyWindow;
        public UILabel NotifyInfo;
        /// <summary>
        /// Instance of the level-up animation prefab; it stays null if loading failed, and DelayEnd
        /// then skips the RPC.
        /// </summary>
        UnityEngine.GameObject _levelUP;

        /// <summary>
        /// Player property keys holding the exp for each profession, in ProfIndex order.
        /// </summary>
        public string[] PropertyIndex = new string[]
        {
            "BattleExp",
            "HeathExp",
            "SaviorExp",
            "CommonExp",
        };

        /// <summary>
        /// Localization keys for profession names, indexed by ProfIndex and by the 0 to 3 type
        /// chosen in OnOpenDoubleWindow.
        /// </summary>
        public string[] PropertyLocalize = new string[]
        {
            "206",
            "207",
            "208",
            "209",
        };

        /// <summary>
        /// Keys into CharacterMastery.GroupIDs giving the family IDs listed for each profession.
        /// </summary>
        public int[] PropertyID = new int[]
        {
            10500000,
            10500300,
            10500400,
            10500500,
        };

        /// <summary>
        /// Each InfoData takes labels from Info tween → child 0 → child 0 → child i, with child 0
        /// as the level label and child 1 as the description; i = 0 is the current panel and i = 1
        /// the next.
        /// </summary>
        public void OnSetupAssigning()
        {
            Infos = new InfoData[2];
            for (int i = 0; i < 2; ++i)
            {
                Infos[i] = new InfoData();
                Infos[i].LV = AssigningTween[(int)AssigningTweenIndex.Info].transform.GetChild(0).GetChild(0).GetChild(i).GetChild(0).GetComponent<UILabel>();
                Infos[i].Desc = AssigningTween[(int)AssigningTweenIndex.Info].transform.GetChild(0).GetChild(0).GetChild(i).GetChild(1).GetComponent<UILabel>();
            }

            CheckWindow.SetActive(false);
            NotifyWindow.SetActive(false);
        }

        /// <summary>
        /// Slot 1 of the controller's main object and background is enabled, and the Battle list is
        /// filled before the tweens play forward.
        /// </summary>
        public void OnAssigning()
        {
            Controller.LearningMainObject[1].SetActive(true);
            Controller.Background[1].SetActive(true);
            
            OnOpenBattleView();

            for (int i = 0; i < AssigningTween.Length; ++i)
            {
                AssigningTween[i].Play(true);
            }
        }

        public void OnOpenBattleView()
        {
            OnSetupCell(ProfIndex.Battle);
        }

        public void OnOpenHeathView()
        {
            OnSetupCell(ProfIndex.Heath);
        }

        public void OnOpenSaviorView()
        {
            OnSetupCell(ProfIndex.Savior);
        }

        public void OnOpenCommonView()
        {
            OnSetupCell(ProfIndex.Common);
        }

        public void OnAssigningClose()
        {
            // Clearing AssignIndex first is what lets OnCloseFinished tell a real close from a
            // view that was reopened afterwards.
            AssignIndex = ProfIndex.None;
            for (int i = 0; i < AssigningTween.Length; ++i)
            {
                AssigningTween[i].Play(false);
            }

            OnCloseDoubleWindow();
            OnCloseInfoWindow();
        }

        public void OnCloseFinished()
        {
            // If a view was opened again after the close began, AssignIndex is no longer None and
            // the controller is left alone.
            if (AssignIndex == ProfIndex.None)
            {
                Controller.OnOpenTalker();
                Controller.OnCloseFinished();
            }
        }

        /// <summary>
        /// The button's name is the family ID passed to AddButton in OnSetupCell, so int.Parse
        /// relies on that naming.
        /// </summary>
        public void ClickMasteryCell(UnityEngine.GameObject btn)
        {
            SwitchInfoBtn(btn);

            int nextFamilyID = int.Parse(btn.transform.name);
            OnSetupInfo(nextFamilyID);
        }

        /// <summary>
        /// The target level is the player's current mastery ID for FamilyIndex plus one, or
        /// FamilyIndex itself when nothing is learned; for example, current 10500003 gives target
        /// 10500004. If the target is not in the table, the window opens with its previous text.
        /// </summary>
        public void OnOpenDoubleWindow()
        {
            CheckWindow.SetActive(true);
            int next = 0;
            if (MainPlayerInfoComponent.Current != null &&
                MainPlayerInfoComponent.Current.Info != null)
            {
                var player = (MainPlayerInfoComponent.Current.Info as PlayerInfo);
                next = GetMasteryID(player, FamilyIndex);
            }

            if (next == 0)
            {
                next = FamilyIndex;
            }
            else
            {
                next++;
            }

            if (BaseData<int, CharacterMastery>.Data.ContainsKey(next))
            {
                var data = BaseData<int, CharacterMastery>.Data[next];
                int bonus = 0;
                int type = 0;
                // Later checks overwrite earlier ones, so when several exp costs are set, Savior
                // beats Heath, Heath beats Common, and Common beats Battle; type follows ProfIndex
                // order to pick the PropertyLocalize key.
                if(data.BattleExp > 0)
                {
                    bonus = data.BattleExp;
                    type = 0;
                }

                if(data.CommonExp > 0)
                {
                    bonus = data.CommonExp;
                    type = 3;
                }

                if(data.HeathExp > 0)
                {
                    bonus = data.HeathExp;
                    type = 1;
                }

                if(data.SaviorExp > 0)
                {
                    bonus = data.SaviorExp;
                    type = 2;
                }

                // Fills "496" with the target's name, the profession label and the exp cost.
                CheckInfo.text = string.Format(Localization.Get("496"),
                    Localization.Get("N" + next),
                    Localization.Get(PropertyLocalize[type]),
                    bonus);
            }
        }

        public void OnCloseDoubleWindow()
        {
            CheckWindow.SetActive(false);
        }

        public void OnCloseInfoWindow()
        {
            NotifyWindow.SetActive(false);
        }

        /// <summary>
        /// Computes the same target ID as OnOpenDoubleWindow; CheckAsiginningExp returning 0 starts
        /// the level-up, and any other code is shown as a system message.
        /// </summary>
        public void SendMasteryLevelUp()
        {
            int next = 0;
            if (MainPlayerInfoComponent.Current != null &&
                MainPlayerInfoComponent.Current.Info != null)
            {
                var player = (MainPlayerInfoComponent.Current.Info as PlayerInfo);
                next = GetMasteryID(player, FamilyIndex);
            }

            if (next == 0)
            {
                next = FamilyIndex;
            }
            else
            {
                next++;
            }

            if (BaseData<int, CharacterMastery>.Data.ContainsKey(next) &&
                MainPlayerInfoComponent.Current != null &&
                MainPlayerInfoComponent.Current.Info != null)
            {
                var data = BaseData<int, CharacterMastery>.Data[next];
                var player = (MainPlayerInfoComponent.Current.Info as PlayerInfo);
                var type = player.CheckAsiginningExp(data);
                if (type == 0)
                {
                    StartCoroutine(levelUp(next));
                    CheckWindow.SetActive(false);
                }
                else
                {
                    // Enum.Parse on a numeric string yields the enum value with that number, even
                    // if no member is defined for it.
                    var exceptionType = (SystemMessageType)System.Enum.Parse(typeof(SystemMessageType), type.ToString());
                    MessageManager.Instance.SendMessage(exceptionType);
                }
            }
        }

        /// <summary>
        /// FamilyIndex is captured before OnSetupCell because that call changes it through
        /// OnSetupInfo; passing it back keeps the same family selected after the rebuild.
        /// </summary>
        public void OnDisplayAssigningUpdate(LitJson.JsonData data)
        {
            int modifyFamilyID = FamilyIndex;
            if (AssignIndex != ProfIndex.None)
                OnSetupCell(AssignIndex, modifyFamilyID);

            // The explicit cast from JsonData requires MasteryID to be an integer in the update.
            int masteryID = (int)data["MasteryID"];
            if (BaseData<int, CharacterMastery>.Data.ContainsKey(masteryID))
            {
                var dataNow = BaseData<int, CharacterMastery>.Data[masteryID];
                if (MainPlayerInfoComponent.Current != null &&
                    MainPlayerInfoComponent.Current.Info != null)
                {
                    var selfPlayer = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                    // Only the first learnable course is announced; the return skips the second
                    // check.
                    if (BaseData<int, CourseData>.Data.ContainsKey(dataNow.EffectCourseID1))
                    {
                        var courseData = BaseData<int, CourseData>.Data[dataNow.EffectCourseID1];
                        if (selfPlayer.CanLearning(courseData))
                        {
                            NotifyWindow.SetActive(true);
                            NotifyInfo.text = string.Format(Localization.Get("498"),
                                Localization.Get("N" + dataNow.EffectCourseID1));
                            return;
                        }
                    }

                    if (BaseData<int, CourseData>.Data.ContainsKey(dataNow.EffectCourseID2))
                    {
                        var courseData = BaseData<int, CourseData>.Data[dataNow.EffectCourseID2];
                        if (selfPlayer.CanLearning(courseData))
                        {
                            NotifyWindow.SetActive(true);
                            NotifyInfo.text = string.Format(Localization.Get("498"),
                                Localization.Get("N" + dataNow.EffectCourseID2));
                            return;
                        }
                    }
                }
            }
        }

        protected void Start()
        {
            OnSetupAssigning();
        }

        protected void OnDisable()
        {
        }

        // When a prefab is spawned, this callback gets triggered.
        protected void OnSpawned()
        {
            Start();
        }

        // When a prefab is despawned, this callback gets triggered.
        protected void OnDespawned()
        {
            OnDisable();
        }

        /// <summary>
        /// Input is blocked with the LVUPAnime type before the load starts; paraObj carries the
        /// mastery ID through to _levelUpCallback.
        /// </summary>
        IEnumerator levelUp(int masterIndex)
        {
            var paraObj = new List<object>();
            paraObj.Add(masterIndex);

            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.LVUPAnime, 50);
            yield return StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject,
                _levelUpCallback, paraObj, "ResourcesAB/AnimationUI/AnimationUI_LearnSkill", "UI Root", true));
        }

        /// <summary>
        /// DelayEnd is started even when the download failed, so the blocking panel is always
        /// turned off.
        /// </summary>
        void _levelUpCallback(UnityEngine.GameObject downloadedGameObject, List<object> paraObj)
        {
            int masterIndex = (int)paraObj[0];
            if (downloadedGameObject != null)
            {
                _levelUP = downloadedGameObject;

                // The ID came from a ContainsKey check in SendMasteryLevelUp, so the direct lookup
                // finds a row.
                var npcData = BaseData<int, CharacterMastery>.Data[masterIndex];
                var showInfo = string.Format(Localization.Get("792"),
                    Localization.Get("N"+masterIndex), npcData.LV);
                _levelUP.GetComponent<AbilityDisplayer>().Show(showInfo);
            }

            StartCoroutine(DelayEnd(masterIndex));
        }

        /// <summary>
        /// The RPC carries the new level's FamilyID and is sent only if the animation instance
        /// exists; the blocking panel is released in both cases.
        /// </summary>
        IEnumerator DelayEnd(int masterIndex)
        {
            yield return new WaitForSeconds(LevelUpLiveSecond);

            if (_levelUP != null)
            {
                var data = BaseData<int, CharacterMastery>.Data[masterIndex];
                var info = (MainPlayerInfoComponent.Current.Info as PlayerInfo);
                info.SendRPCAssignLearning(data.FamilyID);
                UIPrefabManager.Instance.DestroyPrefabObj(_levelUP, false);
            }

            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.LVUPAnime);
        }

        /// <summary>
        /// Reads the player property "Class_" + id; any value of 0 or below returns 0, meaning the
        /// family is not learned.
        /// </summary>
        int GetMasteryID(PlayerInfo info, int id)
        {
            int retv = 0;
            var index = "Class_" + id;
            var mastery = info.GetCurPropVal(index);
            if (mastery > 0)
                retv = (int)mastery;
            return retv;
        }

        /// <summary>
        /// For each family in the group, uses the player's current mastery row if one exists,
        /// otherwise the family's base row at level 0. Rows whose Job matches neither the player's
        /// class nor 3 are skipped. The button is named by family ID but labelled with the current
        /// ID's name.
        /// </summary>
        void OnSetupCell(ProfIndex index, int familyID = -1)
        {
            bool doFirst = true;
            AssignIndex = index;
            int groupID = PropertyID[(int)index];
            View.ClearButton();
            foreach (var groupMasterID in CharacterMastery.GroupIDs[groupID])
            {
                int masterIndex = groupMasterID;
                int nextMasterID = masterIndex;
                // With no player info, class 1 is assumed for the Job filter.
                int currentPlayerJob = 1;
                int currentMasterID = 0;
                int currentLv = 0;
                if (MainPlayerInfoComponent.Current != null &&
                    MainPlayerInfoComponent.Current.Info != null)
                {
                    var player = (MainPlayerInfoComponent.Current.Info as PlayerInfo);
                    currentPlayerJob = player.PlayerClass;
                    currentMasterID = GetMasteryID(player, masterIndex);
                }

                CharacterMastery data;
                if (currentMasterID != 0)
                {
                    data = BaseData<int, CharacterMastery>.Data[currentMasterID];
                    currentLv = data.LV;

                    masterIndex = currentMasterID;
                }
                else
                {
                    data = BaseData<int, CharacterMastery>.Data[nextMasterID];
                }

                if (data.Job != currentPlayerJob && data.Job != 3)
                {
                    continue;
                }

                var btnMastery = View.AddButton(AssigningObject, ClickMasteryCell, nextMasterID.ToString(),
                    "N" + masterIndex);
                btnMastery.transform.GetChild(1).GetComponent<UILabel>().text = "LV " + currentLv;

                // The first shown cell is always selected through doFirst; a later cell matching
                // familyID is selected again and overrides it, so the requested family ends up
                // highlighted.
                if (familyID != -1 &&
                    familyID == nextMasterID)
                {
                    doFirst = false; // just skip default first.
                    OnSetupInfo(nextMasterID);
                    SwitchInfoBtn(btnMastery);
                }
                else if (doFirst)
                {
                    doFirst = false; // just skip default first.
                    OnSetupInfo(nextMasterID);
                    SwitchInfoBtn(btnMastery);
                }
            }

            // Reposition lays out the new buttons; OnSetupProf then shows the exp of the
            // profession just listed.
            View.Reposition();
            OnSetupProf(AssignIndex);
        }

        /// <summary>
        /// Turns off the previous cell's highlight (child 3) and turns on the new one's.
        /// </summary>
        void SwitchInfoBtn(UnityEngine.GameObject current)
        {
            if (PrevInfoBtn != null)
            {
                PrevInfoBtn.transform.GetChild(3).gameObject.SetActive(false);
            }

            PrevInfoBtn = current;
            PrevInfoBtn.transform.GetChild(3).gameObject.SetActive(true);
        }

        /// <summary>
        /// The target level is the next consecutive ID after the current one, or the family ID when
        /// nothing is learned, in which case the current panel is hidden; the next panel is hidden
        /// when that ID is missing from the table, for example at the top level.
        /// </summary>
        void OnSetupInfo(int familyID)
        {
            FamilyIndex = familyID;
            int currentID = 0;
            if (MainPlayerInfoComponent.Current != null &&
                MainPlayerInfoComponent.Current.Info != null)
            {
                var player = (MainPlayerInfoComponent.Current.Info as PlayerInfo);
                currentID = GetMasteryID(player, FamilyIndex);
            }
            int next = currentID + 1;

            if (currentID == 0)
            {
                next = FamilyIndex;
                CurrentInfo.SetActive(false);
            }
            else
            {
                var dataNow = BaseData<int, CharacterMastery>.Data[currentID];
                CurrentInfo.SetActive(true);
                Infos[0].LV.text = "LV " + dataNow.LV;
                // The "C" + FamilyID text is a format string that takes the scaled attribute
                // value.
                Infos[0].Desc.text = string.Format(Localization.Get("C" + dataNow.FamilyID),
                    GetAttrValue(dataNow));
            }

            ItemTitle.text = Localization.Get("N" + FamilyIndex);
            ItemDesc.text = Localization.Get("E" + FamilyIndex);

            if (BaseData<int, CharacterMastery>.Data.ContainsKey(next))
            {
                for (int i = 0; i < (int)NextIndex.Count; ++i)
                {
                    NextObject[i].SetActive(true);
                }

                var dataNext = BaseData<int, CharacterMastery>.Data[next];
                Infos[1].LV.text = "LV " + dataNext.LV;
                Infos[1].Desc.text = string.Format(Localization.Get("C" + dataNext.FamilyID),
                    GetAttrValue(dataNext));
            }
            else
            {
                for (int i = 0; i < (int)NextIndex.Count; ++i)
                {
                    NextObject[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Scales the row's raw AttributeValue by the controller's learning divisor for display.
        /// </summary>
        float GetAttrValue(CharacterMastery data)
        {
            return data.AttributeValue / UILearningController.Instance.GetLearningDivisor();
        }

        /// <summary>
        /// Shows the profession name and its exp property, or "0" when no player info is available.
        /// </summary>
        void OnSetupProf(ProfIndex index)
        {
            ProfExpName.text = Localization.Get(PropertyLocalize[(int)index]);
            ProfExpValue.text = "0";
            if (MainPlayerInfoComponent.Current != null &&
                MainPlayerInfoComponent.Current.Info != null)
            {
                var player = (MainPlayerInfoComponent.Current.Info as PlayerInfo);
                string key = PropertyIndex[(int)index];
                var prop = player.GetCurPropVal(key);

                ProfExpValue.text = prop.ToString();
            }
        }

        /// <summary>
        /// Holds the level and description labels for one side of the info panel.
        /// </summary>
        public class InfoData
        {
            public UILabel LV;
            public UILabel Desc;
        }
    }
}
