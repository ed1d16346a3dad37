/*
 * Drives a full-screen mission browser: a top menu opens a chapter list for a mission group,
 * picking a chapter lists its quests, picking a quest expands it with details and rewards, and
 * confirming sends a quest request for that scene over RPC. Start finds panels by child name and
 * caches them in arrays indexed by the nested enums. Each screen change first hides everything and
 * then shows only its own panels. _state and _group record the current screen and group, and
 * OnReturnMainBtn uses them to step back. A bonus mode shows a win panel filled by InitBonus, and
 * flags decide when game UI and camera input are switched off and on.
 */
using System;
using Zenlebex.Framework;
using Zenlebex.WB;
using UnityEngine;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using LitJson;

namespace Zenlebex.WB
{
	public class UIAllTaskController : MonoBehaviour
	{
		/// <summary>
		/// Replaced in Start by the children named after the ElementIndex members, so values set in
		/// the inspector do not survive.
		/// </summary>
		public GameObject[] Element;
        /// <summary>
        /// Indexed [MissionGroup][MissionIndex]: each entry is the child named after a MissionIndex
        /// member, under the child named after a MissionGroup member, giving 2 by 3 panels.
        /// </summary>
        public GameObject[][] QuestElement;
        /// <summary>
        /// Children of the mission panel's "Bottom" child, named after the BottomIndex members.
        /// </summary>
        public GameObject[] BottomElement;
        public UIGridController Chapter;
        /// <summary>
        /// Start reassigns Quest and Chapter from the Center Story and Center Chapters panels.
        /// </summary>
        public UITableController Quest;
        public GameObject StoryPlayableCarrout;
        public GameObject ChapterPlayableSlot;
        public GameObject StoryNonePlayableCarrout;
        public GameObject ChapterNonePlayableSlot;
        public GameObject QuestCheckedBtn;

        private static UIAllTaskController _instance;
        /// <summary>
        /// Last visibility received for GameUIEvent.AllTask in OnUIVisiable, so a repeated value
        /// does not reopen or reclose the window; OnClose also clears it.
        /// </summary>
        private bool _isVisible;
        private bool _isOpen;
        private MissionState _state;
        private SceneMain.MissionGroupIndex _group;
        private int _chapterID;
        /// <summary>
        /// Tween of the quest row that is currently expanded, or null; ClickCheckedQuestBtn and
        /// OnReturnMainBtn play it backwards to collapse the row.
        /// </summary>
        private UIPlayTween _prevTweenBtn;
        /// <summary>
        /// True from OpenBonus until OnClose; it blocks Open and OpenBonus and makes OnClose
        /// re-enable camera events.
        /// </summary>
        private bool _isBonus;
        /// <summary>
        /// Children of the Center Win panel named after the WinInfoIndex members; InitBonus writes
        /// into their first child.
        /// </summary>
        private Transform[] winInfo;
        /// <summary>
        /// Localization keys in InfoTextIndex order, used as line prefixes in the expanded quest
        /// details.
        /// </summary>
        private string[] infoText = new string[] { "173", "180", "172", "174" };
        /// <summary>
        /// Lets Start run its setup only once, whether Unity, Instance or OnSpawned calls it;
        /// OnEnable also reads it.
        /// </summary>
        private bool _startFlag = true;

		/// <summary>
		/// Localization keys passed to UIConfirmWindow in OnCheckedPlay: the title, then the
		/// message for a player without a team and with one.
		/// </summary>
		public static readonly string AUTOPARTYTITLE = "468";
        public static readonly string AUTOPARTYINFONOTEAM = "469";
        public static readonly string AUTOPARTYINFOTEAM = "470";

        public static UIAllTaskController Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject prefab = Singleton<UIPrefabManager>.Instance.InstancePrefab("ResourcesAB/CommonUINew/AllTaskUI", "UI Root");
                    if (prefab != null)
                    {
                        _instance = prefab.GetComponent<UIAllTaskController>();
                        // Start runs at once so the panel arrays exist before the caller uses the
                        // instance; _startFlag stops Unity's own later Start call from repeating
                        // the setup.
                        _instance.Start();
                    }
                    else
                    {
                        // The property then returns null.
                        Debug.LogError("[UIAllTaskController.Instance] Not find prefab : AllTaskUI");
                    }
                }
                return _instance;
            }
        }

        public override string ToString()
        {
            return "UIAllTaskController";
        }

		#region UI Call back
		/// <summary>
		/// Each group button hides everything, shows the mission panel and opens the group's first
		/// screen; main and common quests start at the chapter list.
		/// </summary>
		public void OnMainQuestBtn()
		{
			this.SetAllVisible(false);
			this.Element[(int)ElementIndex.MissionElement].SetActive(true);
			this.SetSubPanelInvisible();
			this._group = SceneMain.MissionGroupIndex.MainQuest;
            this.OpenChapterMenu(SceneMain.MissionGroupIndex.MainQuest);
            this._chapterID = 0;
		}

		public void OnCommonQuestBtn()
		{
			this.SetAllVisible(false);
			this.Element[(int)ElementIndex.MissionElement].SetActive(true);
			this.SetSubPanelInvisible();
			this._group = SceneMain.MissionGroupIndex.Common;
            this.OpenChapterMenu(SceneMain.MissionGroupIndex.Common);
            this._chapterID = 0;
		}

		/// <summary>
		/// Repeat quests go straight to the quest list, which is built from the current _chapterID,
		/// so going back from it returns to the top menu.
		/// </summary>
		public void OnRepeatQuestBtn()
		{
			this.SetAllVisible(false);
			this.Element[(int)ElementIndex.MissionElement].SetActive(true);
			this._group = SceneMain.MissionGroupIndex.Repeat;
			this.SetSubPanelInvisible();
            this.OpenQuestMenu(SceneMain.MissionGroupIndex.Repeat);
            this._chapterID = 0;
		}

		/// <summary>
		/// Steps back one screen using _state and _group. From a chapter list it goes to the top
		/// menu. From a quest list or an expanded quest it reopens the group's chapter list, or the
		/// top menu for Repeat. In any other state, such as CheckedAutoParty, it does nothing.
		/// </summary>
		public void OnReturnMainBtn()
		{

			if (this._state == MissionState.Chapter)
			{
				// OpenDetect and OpenTrain reach these lists directly with _state left at Chapter,
				// so going back from them closes the whole window.
				if (this._group == SceneMain.MissionGroupIndex.Treasure || this._group == SceneMain.MissionGroupIndex.Bounty)
				{
					this.OnClose();
					return;
				}

				this.SetAllVisible(false);
				this.Element[(int)ElementIndex.TopRight].SetActive(true);
				this.Element[(int)ElementIndex.Bottom].SetActive(true);
			}
			else if (this._state == MissionState.Quest)
			{
				if (this._group == SceneMain.MissionGroupIndex.MainQuest)
				{
					this.OnMainQuestBtn();
				}
				else if (this._group == SceneMain.MissionGroupIndex.Common)
				{
					this.OnCommonQuestBtn();
				}
				else if(this._group == SceneMain.MissionGroupIndex.Treasure)
				{
	                this.OpenDetect();
	            }
	            else if(this._group == SceneMain.MissionGroupIndex.Bounty)
				{
	                this.OpenTrain();
	            }
	            else if (this._group == SceneMain.MissionGroupIndex.Repeat)
	            {
	            	this.SetAllVisible(false);
					this.Element[(int)ElementIndex.TopRight].SetActive(true);
					this.Element[(int)ElementIndex.Bottom].SetActive(true);
	            }
			}
			else if (this._state == MissionState.CheckedPlay)
			{
				// Collapse the expanded row and hide the confirm button that ClickCheckedQuestBtn
				// showed before the list is rebuilt.
				if(this._prevTweenBtn != null)
				{
					this._prevTweenBtn.Play(false);
					this._prevTweenBtn = null;
				}

				this.QuestCheckedBtn.SetActive(false);

				if(this._group == SceneMain.MissionGroupIndex.MainQuest)
				{
	                this.OnMainQuestBtn();
	            }
	            else if (this._group == SceneMain.MissionGroupIndex.Common)
				{
	                this.OnCommonQuestBtn();
	            }
	            else if(this._group == SceneMain.MissionGroupIndex.Treasure)
				{
	                this.OpenDetect();
	            }
	            else if(this._group == SceneMain.MissionGroupIndex.Bounty)
				{
	                this.OpenTrain();
	            }
	            else if (this._group == SceneMain.MissionGroupIndex.Repeat)
	            {
	            	this.SetAllVisible(false);
					this.Element[(int)ElementIndex.TopRight].SetActive(true);
					this.Element[(int)ElementIndex.Bottom].SetActive(true);
	            }
			}
		}

		/// <summary>
		/// Hides all panels and shows the rest of the game UI again. Camera events are re-enabled
		/// only in bonus mode, the one place that turns them off. BusinessMenu.Close pairs with the
		/// SetOpen calls in Open, InitBonus and OpenBonus.
		/// </summary>
		public void OnClose()
		{
			this.SetAllVisible(false);
			UserInputManager.Instance.UIEvent.UIVisiable((int)GameUIEvent.All, true, "UIAllTaskController.OnClose");
			if (this._isBonus)
			{
				CameraManager.SetCameraCanReceiveEvent(Camera.main, true);
			}
			this._isOpen = false;
			this._isBonus = false;
			this._isVisible = false;
			BusinessMenu.Close();
		}

		/// <summary>
		/// Reads the scene chosen in ClickCheckedQuestBtn from NextMapID, and does nothing if that
		/// id was cleared to -1 or is unknown. For a team of 2 and MaxPlayer 4, 2 &lt; 4 shows the
		/// confirm window with the team message; a team of 4 starts directly through NonAutoParty.
		/// </summary>
		public void OnCheckedPlay()
		{
			// 是否要弹出確認視窗
			if (SceneMain.Data.ContainsKey(SceneSwitcher.Instance.NextMapID))
			{
				SceneMain m = SceneMain.Data[SceneSwitcher.Instance.NextMapID];
				// 「不是多人副本」或者「最大人數為1人」則直接出擊。
				if (m.SceneType == (int)SceneMainType.Main || m.MaxPlayer == 1)
				{
					this.NonAutoParty();
				}
				else
				{	
					//判斷目前的玩家是否有隊伍
					if ((MainPlayerInfoComponent.Current != null) && (MainPlayerInfoComponent.Current.Info != null))
					{
						var playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
						// 沒有隊伍
						if (playerInfo.TeamData == null)
						{
							// Marks that the confirm window is up until AutoParty or NonAutoParty
							// runs.
							this._state = MissionState.CheckedAutoParty;

							UIConfirmWindow.Instance.Show(
								AUTOPARTYTITLE,
								AUTOPARTYINFONOTEAM,
								this.AutoParty,
								this.NonAutoParty);
						}
						// 隊伍人數 < 關卡最大人數
						else
						{
							if (playerInfo.TeamData.MemberList.Count < m.MaxPlayer)
							{
								this._state = MissionState.CheckedAutoParty;

								UIConfirmWindow.Instance.Show(
								AUTOPARTYTITLE,
								AUTOPARTYINFOTEAM,
								this.AutoParty,
								this.NonAutoParty);
							}
							// 否則直接出擊
							else
							{
								this.NonAutoParty();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Acts only in the chapter list. The chapter id is the button name, which OpenChapterMenu
		/// sets to the chapter key; the chapter panels are hidden before the quest list is built.
		/// </summary>
		public void ClickSlot(GameObject btn)
		{
			if (this._state == MissionState.Chapter)
			{
				this._chapterID = int.Parse(btn.name);
				this.QuestElement[((int)MissionGroup.Top)][((int)MissionIndex.Chapters)].SetActive(false);
				this.QuestElement[((int)MissionGroup.Center)][((int)MissionIndex.Chapters)].SetActive(false);
				this.OpenQuestMenu(this._group);
			}
		}

		/// <summary>
		/// Toggles a quest row. Clicking the row that is already expanded collapses it, clears
		/// NextMapID to -1 and returns to the Quest state; clicking another row first plays the old
		/// row's tween backwards.
		/// </summary>
		public void ClickCheckedQuestBtn(GameObject btn)
		{
			if(this._prevTweenBtn != null)
			{
				if(this._prevTweenBtn == btn.GetComponent<UIPlayTween>())
				{
					this.Quest.ReturnPosition(btn.transform.parent.parent);
					this.QuestCheckedBtn.SetActive(false);
					this._state = MissionState.Quest;
					SceneSwitcher.Instance.NextMapID = -1;
					this._prevTweenBtn = null;
					return;
				}
				else
				{
					this._prevTweenBtn.Play(false);
					this._prevTweenBtn = null;
				}
			}

			// The button sits two levels below its row, whose name is the scene id set by
			// OpenQuestMenu. The goal text comes from the last level group of the scene's order
			// set and that group's last random sample; each lookup throws if its key is missing,
			// and both lists need at least one entry.
			SceneSwitcher.Instance.NextMapID = int.Parse(btn.transform.parent.parent.name);
			SceneMain sceneData = SceneMain.Data[SceneSwitcher.Instance.NextMapID];
            SceneOrderSet order = SceneOrderSet.Data[sceneData.ID];
            int groupId = order.LevelGroups[order.LevelGroups.Count - 1];
            SceneGroup group = SceneGroup.Data[groupId];
            var missionElementID = group.RandomDataSamples[group.RandomDataSamples.Count - 1].MissionElementID;
            MissionElement m = MissionElement.Data[missionElementID];

			this.QuestCheckedBtn.SetActive(true);
			this._state = MissionState.CheckedPlay;

			// Lines follow InfoTextIndex order, each as the localized label, a colon, then the
			// value.
			string[] arr = new string[]{
				Localization.Get(this.infoText[(int)InfoTextIndex.LV]) + ":" + sceneData.RecommendedLV,
				Localization.Get(this.infoText[(int)InfoTextIndex.AP]) + ":" + MainPlayerInfoComponent.Current.PlayerInfo.GetConsumeAP(sceneData.ID),
				Localization.Get(this.infoText[(int)InfoTextIndex.Goal]) + ":" + Localization.Get(m.Goal),
				Localization.Get(this.infoText[(int)InfoTextIndex.Desc]) + ":" + Localization.Get(sceneData.MissionDesc)
			};

			// Both row components are optional; a row without one simply skips that part.
			var ad = btn.transform.parent.parent.GetComponent<AbilityDisplayerPlus>();
			if(ad != null)
			{ad.Show(arr);}

			var cr = btn.transform.parent.parent.GetComponent<UICarryoutReward>();
			if(cr != null)
			{cr.SetUpReward(SceneSwitcher.Instance.NextMapID);}

			// Remembered so the next click can tell whether to collapse this row or a different
			// one.
			this._prevTweenBtn = btn.GetComponent<UIPlayTween>();
			this.Quest.SetPosition(btn.transform.parent.parent);
		}
	    #endregion

		/// <summary>
		/// Hides the rest of the game UI and shows the top menu. The guard makes repeat calls and
		/// calls during bonus mode do nothing, so OpenDetect and OpenTrain can call it even when
		/// the window is already open.
		/// </summary>
		public void Open()
		{
            if (this._isOpen == false && this._isBonus == false)
            {
	            UserInputManager.Instance.UIEvent.UIVisiable((int)GameUIEvent.All, false, "UIAllTaskController.Open");

	            this.SetAllVisible(false);
	            this.SetSubPanelInvisible();
		        this.Element[(int)ElementIndex.TopRight].SetActive(true);
	            this.Element[(int)ElementIndex.Bottom].SetActive(true);
				this._isOpen = true;
				BusinessMenu.SetOpen();
			}
		}

		/// <summary>
		/// Opens straight into the Treasure chapter list. After Open everything is hidden again and
		/// only the mission panel shows; OpenChapterMenu then replaces DetectMenuState with
		/// Chapter.
		/// </summary>
		public void OpenDetect()
		{
            this.Open();
            this.SetAllVisible(false);

            this.Element[(int)ElementIndex.MissionElement].SetActive(true);
            this.SetSubPanelInvisible();

            this._group = SceneMain.MissionGroupIndex.Treasure;
            this._state = MissionState.DetectMenuState;
            this.OpenChapterMenu(this._group);
            this._chapterID = 0;
		}

		/// <summary>
		/// Same path as OpenDetect for the Bounty group; TrainMenuState is likewise replaced with
		/// Chapter.
		/// </summary>
		public void OpenTrain()
		{
            this.Open();
            this.SetAllVisible(false);

            this.Element[(int)ElementIndex.MissionElement].SetActive(true);
            this.SetSubPanelInvisible();

            this._group = SceneMain.MissionGroupIndex.Bounty;
            this._state = MissionState.TrainMenuState;
            this.OpenChapterMenu(this._group);
            this._chapterID = 0;
		}

		/// <summary>
		/// Fills the win panel from a result object. Exp, JobExp, Diamond and Coin are each cast to
		/// int, so they must hold ints; the Time and Reached labels are blanked. _isOpen and
		/// _isBonus are left unchanged.
		/// </summary>
		public void InitBonus(JsonData data)
		{
			UserInputManager.Instance.UIEvent.UIVisiable((int)GameUIEvent.All, false, "UIAllTaskController.InitBonus");
			this.SetAllVisible(false);
			this.SetSubPanelInvisible();

			BusinessMenu.SetOpen();

			this.winInfo[((int)WinInfoIndex.Exp)].GetChild(0).GetComponent<UILabel>().text = ((int)data["Exp"]).ToString();
			this.winInfo[((int)WinInfoIndex.JExp)].GetChild(0).GetComponent<UILabel>().text = ((int)data["JobExp"]).ToString();
			this.winInfo[((int)WinInfoIndex.Diamond)].GetChild(0).GetComponent<UILabel>().text = ((int)data["Diamond"]).ToString();
			this.winInfo[((int)WinInfoIndex.Coin)].GetChild(0).GetComponent<UILabel>().text = ((int)data["Coin"]).ToString();
            this.winInfo[((int)WinInfoIndex.Time)].GetChild(0).GetComponent<UILabel>().text = string.Empty;
            this.winInfo[((int)WinInfoIndex.Reached)].GetChild(0).GetComponent<UILabel>().text = string.Empty;
			// With 3 rewards, slots 0 to 2 are shown and 3 and 4 hidden; with more than five, only
			// five show. The Fixed child needs at least five children.
			int rewardNum = 5;
            for (int i = 0; i < rewardNum; i++)
            {
                if (i < data["Reward"].Count)
                {
                    UISprite tempItem = this.winInfo[((int)WinInfoIndex.Fixed)].GetChild(i).GetChild(0).GetComponent<UISprite>();
                    tempItem.enabled = true;
                }else
                {this.winInfo[((int)WinInfoIndex.Fixed)].GetChild(i).GetChild(0).GetComponent<UISprite>().enabled = false;}
            }
		}

		/// <summary>
		/// Enters bonus mode: hides game UI, stops camera events, then shows the mission panel, the
		/// bottom Win panel and the Win panel in both the Top and Center groups. It is ignored
		/// while the window is already open or in bonus mode.
		/// </summary>
		public void OpenBonus()
		{
            if (this._isOpen == false && this._isBonus == false)
            {
				UserInputManager.Instance.UIEvent.UIVisiable((int)GameUIEvent.All, false, "UIAllTaskController.OpenBonus");

				BusinessMenu.SetOpen();

				CameraManager.SetCameraCanReceiveEvent(Camera.main, false);
	            this.SetAllVisible(false);
	            this.SetSubPanelInvisible();

	            this.Element[(int)ElementIndex.MissionElement].SetActive(true);
	            this.BottomElement[(int)BottomIndex.Win].SetActive(true);

	            for(int i = 0; i < (int)MissionGroup.Count; i ++)
	            {
	            	this.QuestElement[i][((int)MissionIndex.Win)].SetActive(true);
	            }

	            this._isOpen = true;
	            this._isBonus = true;
			}
		}

        #region MonoBehaviour method
        /// <summary>
        /// Builds the panel arrays from children whose names equal enum member names. Enum.Parse of
        /// i.ToString() yields the member with value i, so each enum must run from 0 without gaps
        /// up to Count; a missing child makes .gameObject throw. Setup ends by subscribing
        /// OnUIVisiable.
        /// </summary>
        private void Start()
		{
			if (this._startFlag)
			{
				this._startFlag = false;

				this.Element = new GameObject[(int)ElementIndex.Count];
				for(int i = 0; i < (int)ElementIndex.Count; i ++)
				{
					var elementIndex = (ElementIndex)System.Enum.Parse(typeof(ElementIndex), i.ToString());
		            this.Element[i] = base.transform.FindChild(elementIndex.ToString()).gameObject;
		        }

		        #region MissionElement
		        this.QuestElement = new GameObject[(int)MissionGroup.Count][];
	            Transform tempMisE = this.Element[(int)ElementIndex.MissionElement].transform;

	            for (int i = 0; i < (int)MissionGroup.Count; i++)
	            {
	                this.QuestElement[i] = new GameObject[(int)MissionIndex.Count];

					var missionGroup = (MissionGroup)System.Enum.Parse(typeof(MissionGroup), i.ToString());
	                Transform tempMis = tempMisE.FindChild(missionGroup.ToString());

	                for (int j = 0; j < (int)MissionIndex.Count; j++)
	                {
						var missionIndex = (MissionIndex)System.Enum.Parse(typeof(MissionIndex), j.ToString());
	                    this.QuestElement[i][j] = tempMis.FindChild(missionIndex.ToString()).gameObject;
	                }
	            }
	            #endregion

	            #region BottomElement
	            Transform tempBE = tempMisE.FindChild("Bottom");
	            this.BottomElement = new GameObject[(int)BottomIndex.Count];

	            for (int i = 0; i < (int)BottomIndex.Count; i++)
	            {
					var bottomIndex = (BottomIndex)System.Enum.Parse(typeof(BottomIndex), i.ToString());
	                this.BottomElement[i] = tempBE.FindChild(bottomIndex.ToString()).gameObject;
	            }
	            #endregion

	            #region QusetBonus
	            this.winInfo = new Transform[(int)WinInfoIndex.Count];

				for (int i = 0; i < (int)WinInfoIndex.Count; i++)
	            {
					var winInfoIndex = (WinInfoIndex)System.Enum.Parse(typeof(WinInfoIndex), i.ToString());
	                this.winInfo[i] = this.QuestElement[(int)MissionGroup.Center][(int)MissionIndex.Win].transform.FindChild(winInfoIndex.ToString());
				}
				#endregion

				// These overwrite any inspector values for Quest and Chapter.
				this.Quest = this.QuestElement[(int)MissionGroup.Center][(int)MissionIndex.Story].GetComponent<UITableController>();
				this.Chapter = this.QuestElement[(int)MissionGroup.Center][(int)MissionIndex.Chapters].GetComponent<UIGridController>();

				UserInputManager.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);

				this._isOpen = false;
				this._isBonus = false;
			}
		}

        /// <summary>
        /// After the first setup, _startFlag makes this call do nothing.
        /// </summary>
        private void OnSpawned()
		{
			this.Start();
		}

        /// <summary>
        /// Unsubscribes only while the input manager still exists, and clears the flags so the next
        /// Open runs its full setup.
        /// </summary>
        private void OnDisable()
		{
			if (UserInputManager.IsExistInstance)
			{
				UserInputManager.Instance.UIEvent.RemoveUIVisiableEvent(OnUIVisiable);
			}

	        this._isOpen = false;
	        this._isBonus = false;
		}

        /// <summary>
        /// Before the first Start, Start itself subscribes, so skipping here avoids a second
        /// subscription.
        /// </summary>
        private void OnEnable()
		{
			if (!this._startFlag)
			{
				UserInputManager.Instance.UIEvent.AddUIVisiableEvent(OnUIVisiable);
			}
		}

        private void OnDespawned()
		{
	        this.OnDisable();
		}
		#endregion

        #region private method
        /// <summary>
        /// Rebuilds the chapter list and sets _state to Chapter. Each chapter's quests are checked
        /// in order: the first Success adds a playable slot and stops, CannotRepeat marks the
        /// chapter unplayable and goes on, any other result stops. [CannotRepeat, Success] gives a
        /// playable slot, [CannotRepeat, other] an unplayable one, [other] or no quests no slot.
        /// </summary>
        private void OpenChapterMenu(SceneMain.MissionGroupIndex type)
        {
            this._state = MissionState.Chapter;
            this.QuestElement[((int)MissionGroup.Top)][((int)MissionIndex.Chapters)].SetActive(true);
            this.QuestElement[((int)MissionGroup.Center)][((int)MissionIndex.Chapters)].SetActive(true);
            // The decision button stays hidden until the list is built; without player info the
            // method returns with the list cleared and the button still hidden.
            this.BottomElement[((int)BottomIndex.DecisionButton)].SetActive(false);

            var chapter = this.Chapter;
            chapter.ClearButton();

            PlayerInfo playerInfo = null;
            if ((MainPlayerInfoComponent.Current != null) && (MainPlayerInfoComponent.Current.Info != null))
            {
                playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            }
            if (playerInfo == null)
            {
                return;
            }

            if (SceneMain.SceneGroupTypes.ContainsKey((int)type))
            {
                var chapters = SceneMain.SceneGroupTypes[(int)type];

                foreach (var c in chapters)
                {
                    bool isNoPlayable = false;

                    foreach (var q in c.Value)
                    {
                        var state = playerInfo.CanCreateQuest(q, 0);
                        if (state == CreateQuestResult.Success)
                        {
                            var id = c.Key;
                            chapter.AddButton(this.ChapterPlayableSlot, ClickSlot, id.ToString(), "CH" + id.ToString());
                            isNoPlayable = false;
                            break;
                        }else if (state == CreateQuestResult.CannotRepeat)
                        {
                            isNoPlayable = true;
                        }else
                        {
                            break;
                        }
                    }

                    if(isNoPlayable)
                    {
                    	var id = c.Key;
                        // Unplayable slots get a callback that does nothing.
                        chapter.AddButton(this.ChapterNonePlayableSlot, (o) => {}, id.ToString(), "CH" + id.ToString());
                    }
                    
                }
            }

            chapter.Reposition();
            this.BottomElement[(int)BottomIndex.DecisionButton].SetActive(true);
        }

        /// <summary>
        /// Rebuilds the quest list for _chapterID and sets _state to Quest. Success adds a
        /// clickable row, CannotRepeat adds an inert row, and any other result adds nothing; row
        /// names are scene ids that ClickCheckedQuestBtn reads back.
        /// </summary>
        private void OpenQuestMenu(SceneMain.MissionGroupIndex type)
        {
            this._state = MissionState.Quest;
            this.QuestElement[((int)MissionGroup.Top)][((int)MissionIndex.Story)].SetActive(true);
            this.QuestElement[((int)MissionGroup.Center)][((int)MissionIndex.Story)].SetActive(true);
            this.BottomElement[((int)BottomIndex.DecisionButton)].SetActive(false);

            var table = this.Quest;
            table.ClearButton();

            PlayerInfo playerInfo = null;
            if ((MainPlayerInfoComponent.Current != null) && (MainPlayerInfoComponent.Current.Info != null))
            {
                playerInfo = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            }
            if (playerInfo == null)
            {
                return;
            }

            if (SceneMain.SceneGroupTypes.ContainsKey((int)type))
            {
                var chapters = SceneMain.SceneGroupTypes[(int)type];

                if(chapters.ContainsKey(this._chapterID))
                {
                    foreach (var q in chapters[this._chapterID])
                    {
                        var state = playerInfo.CanCreateQuest(q, 0);
                        if (state == CreateQuestResult.Success)
                        {
                            table.AddButton(this.StoryPlayableCarrout, ClickCheckedQuestBtn, q.ToString(), SceneMain.Data[q].Name);
                        }else if (state == CreateQuestResult.CannotRepeat)
                        {
                            table.AddButton(this.StoryNonePlayableCarrout, (o) => {}, q.ToString(), SceneMain.Data[q].Name);
                        }
                    }
                }
            }

            table.Reposition();
            this.BottomElement[((int)BottomIndex.DecisionButton)].SetActive(true);
        }

        /// <summary>
        /// Loops stop before Count, so only the three real top-level elements are touched.
        /// </summary>
        private void SetAllVisible(bool visible)
		{
			// 设置元素Active
			for (int i = 0; i < (int)ElementIndex.Count; i++)
			{
                this.Element[i].SetActive(visible);
            }
        }

        /// <summary>
        /// Hides both bottom panels and all six quest panels, leaving the top-level elements as
        /// they were.
        /// </summary>
        private void SetSubPanelInvisible()
        {
            for (int i = 0; i < (int)BottomIndex.Count ; i++)
            {
                this.BottomElement[i].SetActive(false);
            }

            for (int i = 0; i < (int)MissionGroup.Count ; i++)
            {
                for (int j = 0; j < (int)MissionIndex.Count; j++)
                {
                    this.QuestElement[i][j].SetActive(false);
                }
            }
        }

		//callback
		private void OnUIVisiable(int type, bool isVisible, string callerName)
		{
			// Only GameUIEvent.AllTask is handled. The All broadcasts from Open and OnClose carry
			// a different type, so this handler ignores them if they reach it.
			if (type == (int)GameUIEvent.AllTask)
			{
				if (this._isVisible != isVisible)
				{
					this._isVisible = isVisible;
					if (this._isVisible)
					{
						this.Open();
					}
					else
					{
						this.OnClose();
					}
				}
			}
		}

		/// <summary>
		/// Closes the window before sending; OnClose leaves NextMapID untouched, so AcceptQuest
		/// still reads the chosen scene. AutoParty passes 0 as isAutoParty.
		/// </summary>
		private void AutoParty()
		{
			this.QuestCheckedBtn.SetActive(false);
			Debug.LogError("[UIAllTaskController.AutoParty] 1");
			this.OnClose();
			Debug.LogError("[UIAllTaskController.AutoParty] 2");
			this.AcceptQuest(SceneSwitcher.Instance.NextMapID, 0);
			Debug.LogError("[UIAllTaskController.AutoParty] 3");
		}

		/// <summary>
		/// Same steps as AutoParty but passes 1 as isAutoParty.
		/// </summary>
		private void NonAutoParty()
		{
			this.QuestCheckedBtn.SetActive(false);
			Debug.LogError("[UIAllTaskController.NonAutoParty] 1");
			this.OnClose();
			Debug.LogError("[UIAllTaskController.NonAutoParty] 2");
			this.AcceptQuest(SceneSwitcher.Instance.NextMapID, 1);
			Debug.LogError("[UIAllTaskController.NonAutoParty] 3");
		}

		/// <summary>
		/// Sends SceneMainID, IsAutoParty and the MissionElementID from AvatarHelper as JSON
		/// through SendRPCQuest with target 7; it logs and stops if player info is missing.
		/// </summary>
		private void AcceptQuest(int sceneID, int isAutoParty)
		{
			if (MainPlayerInfoComponent.Current == null)
			{
				Debug.LogError("[UIAllTaskController.AcceptQuest] MainPlayerInfoComponent.Current = null");
				return;
			}
			if (MainPlayerInfoComponent.Current.Info == null)
			{
				Debug.LogError("[UIAllTaskController.AcceptQuest] MainPlayerInfoComponent.Current.Info = null");
				return;
			}

			PlayerInfo pi = MainPlayerInfoComponent.Current.Info as PlayerInfo;
			var target = new long[] { 7L };
			var data = new JsonData();
			data["SceneMainID"] = sceneID;
			data["IsAutoParty"] = isAutoParty;
			data["MissionElementID"] = AvatarHelper.Instance.MissionElementID;

			pi.SendRPCQuest(target, data.ToJson());
		}
        #endregion

        /// <summary>
        /// Member names must match child object names, and values must run from 0 with Count last,
        /// because Start finds children by name and every loop stops at Count.
        /// </summary>
        public enum BottomIndex
        {
            Win = 0,
            DecisionButton = 1,
            Count = 2,
        }

        public enum ElementIndex
        {
            TopRight = 0,
            Bottom = 1,
            MissionElement = 2,
            Count = 3,
        }

        /// <summary>
        /// Has no Count member; it only indexes infoText and the detail lines.
        /// </summary>
        public enum InfoTextIndex
        {
            LV = 0,
            AP = 1,
            Goal = 2,
            Desc = 3,
        }

        public enum MissionGroup
        {
            Top = 0,
            Center = 1,
            Count = 2,
        }

        public enum MissionIndex
        {
            Chapters = 0,
            Story = 1,
            Win = 2,
            Count = 3,
        }

        /// <summary>
        /// OnReturnMainBtn acts only on Chapter, Quest and CheckedPlay.
        /// </summary>
        public enum MissionState
        {
            Chapter = 0,
            Quest = 1,
            CheckedPlay = 2,
            CheckedAutoParty = 3,
            DetectMenuState = 4,
            TrainMenuState = 5,
            Count = 6,
        }

        /// <summary>
        /// Names of the children under the Center Win panel; Fixed holds the five reward slots.
        /// </summary>
        public enum WinInfoIndex
        {
            Fixed = 0,
            Reached = 1,
            Coin = 2,
            Diamond = 3,
            Time = 4,
            Exp = 5,
            JExp = 6,
            Count = 7,
        }
	}
}
