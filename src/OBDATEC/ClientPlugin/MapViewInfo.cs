/*
 * Handles the server's calls for the current map on the client: quest events, teleports and
 * tear-down countdown messages. RPC_FromServer_QuestEvent records a quest outcome in
 * _teleportType, with event 7 for clear and event 8 for failure. The next
 * RPC_FromServer_TeleportTo reads that outcome, resets it, and uses it to choose which result
 * animation plays before it switches scene or enters a battle map. Quest events that depend on the
 * intro store their JSON in fields, then run at once or after the intro camera ends. Animation-end
 * callbacks pass control through _nextMapID and afterStandPaintingCallback to SwitchToBattle or
 * SwitchScene, which reset the stand-painting callback to a no-op.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using LitJson;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC.ClientPlugin
{
	public class MapViewInfo : MapInfoBase<ServerPeer, MapView>
	{
	    /// <summary>
	    /// Outcome of the last quest, set by quest events 7 and 8 and used once by the next
	    /// teleport; None means a plain teleport with no result animation.
	    /// </summary>
	    public enum TeleportToTypeIndex
	    {
            QuestFailed,
            QuestClean,
            None,
	    }
        /// <summary>
        /// Localization key of the format string that wraps the localized StartUIShowPara text in
        /// the StartUIShowType 1 warning animation.
        /// </summary>
        const string animationUIWarningAdditionMsg = "Q10000000";

        /// <summary>
        /// Kept in a field so the lambda can unsubscribe itself from OnAllDramaCueFinished after it
        /// runs, which makes the deferred battle switch fire only once.
        /// </summary>
        Action _afterDramaCueCallback;

        public MapViewInfo(int entityID, byte entityType, Dictionary<byte, object> serializedProps)
			: base(entityID, entityType, serializedProps)
		{
		}
        #region event

        public override int MapGroupId
        {
            get { return _syncMapGroupId; }
            set { _syncMapGroupId = value; }
        }
        /// <summary>
        /// Written by quest events and reset to None at the start of every teleport, so an outcome
        /// never carries over to a later teleport.
        /// </summary>
        TeleportToTypeIndex _teleportType = TeleportToTypeIndex.None;
        /// <summary>
        /// Target read by the parameterless SwitchToBattle and SwitchScene; depending on the path
        /// that set it, it holds a map group id or a map id.
        /// </summary>
        int _nextMapID;

        public override void RPC_FromServer_TeleportTo(int mapGroupId, int mapId, int mapIndex)
        {
            // Scene data for the target group; only its SceneType is read, in the default branch,
            // to choose between a scene switch and a battle map.
            var mainCopy = BaseData<int, SceneMain>.Data[mapGroupId];
            CommunityMenu.Instance.Close();
            UIMgrMainUI.Instance.Close();
            // The outcome is copied and cleared before branching, so it applies to this teleport
            // alone even if a callback triggers another teleport later.
            var teleportType = _teleportType;
            _teleportType = TeleportToTypeIndex.None;
            switch (teleportType)
            {
                case TeleportToTypeIndex.QuestFailed:
                    // The QuestAnimationUI block stays on until SwitchToBattle,
                    // DisplayStandPainting or animationEnd turns it off.
                    Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.QuestAnimationUI, 50);
                    _nextMapID = mapGroupId;
                    Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "MapViewInfo.RPC_FromServer_TeleportTo");
                    // The failure animation passes mapGroupId back to SwitchScene(int), which
                    // stores it in _nextMapID and switches by scene main id.
                    UIPlayer.Instance.Play("AnimationUI_missionfial", mapGroupId, new Action<int>(SwitchScene));
                    break;
                case TeleportToTypeIndex.QuestClean:
                    Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.QuestAnimationUI, 50);
                    var finishUIShowType = 0;
                    // FinishUIShowType applies only when there is no condition (0) or the
                    // condition equals LastCompleteQuestComponent from quest event 7; otherwise
                    // the clear animation (0) plays. Example: condition 3 and last component 3 use
                    // the configured type, while last component 2 falls back to 0.
                    if (AvatarHelper.Instance.FinishUIShowCondition == 0)
                    {
                        finishUIShowType = AvatarHelper.Instance.FinishUIShowType;
                    }
                    else if (AvatarHelper.Instance.FinishUIShowCondition == AvatarHelper.Instance.LastCompleteQuestComponent)
                    {
                        finishUIShowType = AvatarHelper.Instance.FinishUIShowType;
                    }
                    // A nonzero mapIndex enters the battle map right after the animation; 0 shows
                    // the stand painting first.
                    if (mapIndex != 0)
                    {
                        Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "MapViewInfo.RPC_FromServer_TeleportTo");
                        // Movement stays ignored until SwitchToBattle sets the player back to
                        // Idle.
                        MainPlayerInfoComponent.Current.SetMovingState(MovingState.Ignored);

                        switch (finishUIShowType)
                        {
                            case 0:
                                // Runs when the clear animation ends. If a drama cue is still
                                // playing, the battle switch waits for OnAllDramaCueFinished;
                                // otherwise it happens at once.
                                Action<int> clearFunction = nextMapId =>
                                {
                                    _afterDramaCueCallback = () =>
                                    {
                                        SwitchToBattle(nextMapId);
                                        DramaCueManager.Instance.OnAllDramaCueFinished -= _afterDramaCueCallback;
                                    };
                                    if (DramaCueManager.Instance.IsPlaying)
                                    {
                                        DramaCueManager.Instance.OnAllDramaCueFinished += _afterDramaCueCallback;
                                    }
                                    else
                                    {
                                        _afterDramaCueCallback();
                                    }
                                };

                                // The drama cue is turned off right after the clear animation
                                // starts, and clearFunction checks IsPlaying again when the
                                // animation ends.
                                if (DramaCueManager.Instance.IsPlaying)
                                {
                                    // mapId is handed back to the end callback, and CurrArea and
                                    // TotalArea are shown as text.
                                    UIPlayer.Instance.Play("AnimationUI_clear", mapId, AvatarHelper.Instance.CurrArea.ToString(), AvatarHelper.Instance.TotalArea.ToString(), string.Empty, clearFunction);
                                    DramaCueManager.Instance.TurnOffImmediate();
                                }
                                else
                                {
                                    UIPlayer.Instance.Play("AnimationUI_clear", mapId, AvatarHelper.Instance.CurrArea.ToString(), AvatarHelper.Instance.TotalArea.ToString(), string.Empty, new Action<int>(SwitchToBattle));
                                }
                                QuestVoiceManager.Instance.PlayMissionClear();
                                break;
                            case 1:
                                UIPlayer.Instance.Play("AnimationUI_missioncomplet", mapId, new Action<int>(SwitchToBattle));
                                QuestVoiceManager.Instance.PlayMissionClear();
                                break;
                            case 2:
                                UIPlayer.Instance.Play("AnimationUI_missionretreat", mapId, new Action<int>(SwitchToBattle));
                                QuestVoiceManager.Instance.PlayMissionClear();
                                break;
                            default:
                                // An unknown type only logs; no animation or map switch is
                                // started.
                                Debug.LogError("[MapViewInfo.RPC_FromServer_TeleportTo]Non-define FinishUIShowType, FinishUIShowType: " + AvatarHelper.Instance.FinishUIShowType + ", MissionElementID: " + Zenlebex.WB.UIMissionInformation.Instance.MissionElementID);
                                break;
                        }
                    }
                    else
                    {
                        // Stand-painting path: the animations receive mapGroupId, which
                        // DisplayStandPainting shows, and when the painting finishes,
                        // afterStandPaintingCallback enters mapId through _nextMapID.
                        _nextMapID = mapId;
                        afterStandPaintingCallback = SwitchToBattle;
                        MainPlayerInfoComponent.Current.StandPaintingType = PlayerInfo.StandPaintingTypeIndex.Start;
                        Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "MapViewInfo.RPC_FromServer_TeleportTo");

                        switch (finishUIShowType)
                        {
                            case 0:
                                UIPlayer.Instance.Play("AnimationUI_clear", mapGroupId, AvatarHelper.Instance.CurrArea.ToString(), AvatarHelper.Instance.TotalArea.ToString(), string.Empty, new Action<int>(DisplayStandPainting));
                                QuestVoiceManager.Instance.PlayMissionClear();
                                break;
                            case 1:
                                UIPlayer.Instance.Play("AnimationUI_missioncomplet", mapGroupId, new Action<int>(DisplayStandPainting));
                                QuestVoiceManager.Instance.PlayMissionClear();
                                break;
                            case 2:
                                UIPlayer.Instance.Play("AnimationUI_missionretreat", mapGroupId, new Action<int>(DisplayStandPainting));
                                QuestVoiceManager.Instance.PlayMissionClear();
                                break;
                            default:
                                Debug.LogError("[MapViewInfo.RPC_FromServer_QuestEvent]Non-define FinishUIShowType, FinishUIShowType: " + AvatarHelper.Instance.FinishUIShowType + ", MissionElementID: " + Zenlebex.WB.UIMissionInformation.Instance.MissionElementID);
                                break;
                        }
                    }
                    break;
                default:
                    {
                        // Scene type 1 switches scene by group id at once, with no block or
                        // animation; other types block input and then enter the map directly if
                        // mapIndex is nonzero, or show the group's stand painting first if it is
                        // 0.
                        if (mainCopy.SceneType == 1)
                        {
                            _nextMapID = mapGroupId;
                            SwitchScene();
                        }
                        else
                        {
                            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.QuestAnimationUI, 50);
                            if (mapIndex != 0)
                            {
                                SwitchToBattle(mapId);
                            }
                            else
                            {
                                _nextMapID = mapId;
                                afterStandPaintingCallback = SwitchToBattle;
                                MainPlayerInfoComponent.Current.StandPaintingType = PlayerInfo.StandPaintingTypeIndex.Start;
                                DisplayStandPainting(mapGroupId);
                            }
                        }
                        break;
                    }
            }

        }
		/// <summary>
		/// Dispatches on eventType. Types 0, 1, 2 and 5 wait for the intro camera, 3 plays the
		/// finish animation and then shows the UI again, 4 and 6 go to the mission UI, 7 and 8 set
		/// the outcome for the next teleport, and 10 and 11 set countdowns; any other value does
		/// nothing.
		/// </summary>
		public override void RPC_FromServer_QuestEvent(byte eventType, string jsonData)
		{
			switch (eventType)
			{
				case 1:
                    // The JSON is stored because the intro-end delegates take no arguments; a
                    // second event of the same type before the intro ends overwrites it.
                    _introEndDisplayWaitStartJsonData = jsonData;
                    // While the main camera is not active the intro is still running, so the
                    // handler is registered to run when it ends; otherwise it runs now.
                    if (!IntroCameraController.Instance.IsMainCameraActive)
                    {
                        IntroCameraController.Instance.AddIntroEndDelegate(_introEndDisplayWaitStart, this);
                    }
                    else
                    {
                        _introEndDisplayWaitStart();
                    }
					break;
                case 0:
                    _introEndDisplayStartCheckedJsonData = jsonData;
                    if (!IntroCameraController.Instance.IsMainCameraActive)
                    {
                        IntroCameraController.Instance.AddIntroEndDelegate(_introEndDisplayStartChecked, this);
                    }
                    else
                    {
                        _introEndDisplayStartChecked();
                    }
					break;
                case 2:
                    _introEndDisplayStandingPaintingJsonData = jsonData;
                    if (!IntroCameraController.Instance.IsMainCameraActive)
                    {
                        IntroCameraController.Instance.AddIntroEndDelegate(_introEndDisplayStandingPainting, this);
                    }
                    else
                    {
                        _introEndDisplayStandingPainting();
                    }
                    break;
                case 5:
                    _introEndQuestStartJsonData = jsonData;
                    if (!IntroCameraController.Instance.IsMainCameraActive)
                    {
                        IntroCameraController.Instance.AddIntroEndDelegate(_introEndQuestStart, this);
                    }
                    else
                    {
                        _introEndQuestStart();
                    }
					break;
				case 6:
                    Zenlebex.WB.UIMissionInformation.Instance.OnChecked(jsonData);
					break;
				case 3:
                    Zenlebex.WB.UIMissionInformation.Instance.OnDisplayPosition(jsonData);
                    Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "MapViewInfo.RPC_FromServer_QuestEvent");

                    // Same selection rule as in the teleport: the configured type only when the
                    // condition is 0 or matches the last completed component.
                    var finishUIShowType = 0;
                    if (AvatarHelper.Instance.FinishUIShowCondition == 0)
                    {
                        finishUIShowType = AvatarHelper.Instance.FinishUIShowType;
                    }
                    else if (AvatarHelper.Instance.FinishUIShowCondition == AvatarHelper.Instance.LastCompleteQuestComponent)
                    {
                        finishUIShowType = AvatarHelper.Instance.FinishUIShowType;
                    }

                    switch (finishUIShowType)
                    {
                        case 0:
                            // Map 0 is passed, and the end callback _battleOn only shows the UI
                            // again.
                            UIPlayer.Instance.Play("AnimationUI_clear", 0, AvatarHelper.Instance.CurrArea.ToString(), AvatarHelper.Instance.TotalArea.ToString(), string.Empty, _battleOn);
                            QuestVoiceManager.Instance.PlayMissionClear();
                            break;
                        case 1:
                            UIPlayer.Instance.Play("AnimationUI_missioncomplet", 0, _battleOn);
                            QuestVoiceManager.Instance.PlayMissionClear();
                            break;
                        case 2:
                            UIPlayer.Instance.Play("AnimationUI_missionretreat", 0, _battleOn);
                            QuestVoiceManager.Instance.PlayMissionClear();
                            break;
                        default:
                            Debug.LogError("[MapViewInfo.RPC_FromServer_QuestEvent]Non-define FinishUIShowType, FinishUIShowType: " + AvatarHelper.Instance.FinishUIShowType + ", MissionElementID: " + Zenlebex.WB.UIMissionInformation.Instance.MissionElementID);
                            break;
                    }
					break;
				case 4:
                    Zenlebex.WB.UIMissionInformation.Instance.OnDisplayTouchPosition(jsonData);
					break;
				case 7:
                    // Event 7's JSON must hold an integer LastCompleteQuestComponent, which the
                    // next teleport compares with FinishUIShowCondition.
                    var jd = JsonMapper.ToObject(jsonData);
                    AvatarHelper.Instance.LastCompleteQuestComponent = (int)jd["LastCompleteQuestComponent"];
                    Zenlebex.WB.UIMissionInformation.Instance.OnFinish();

                    _teleportType = TeleportToTypeIndex.QuestClean;
					break;
				case 8:
                    // A failed quest also clears the interactive reward counters.
                    AvatarHelper.Instance.UIInteractiveRewardCounterDic.Clear();

                    Zenlebex.WB.UIMissionInformation.Instance.OnFinish();

                    _teleportType = TeleportToTypeIndex.QuestFailed;
					break;
				case 10:
                    Zenlebex.WB.UIMissionInformation.Instance.SetCountDownTime(30);
					break;
				case 11:
                    Zenlebex.WB.UIMissionInformation.Instance.SetCountDownTime(10);
					break;
			}
		}

		public override void RPC_FromServer_TearDownMessage(long delayTearDownTime)
		{
			// The incoming value is incremented, then split into whole minutes and remainder once
			// it reaches 60. Example: 59 becomes 60 and sends TearDownMin with 1 and 0, while 30
			// becomes 31 and sends TearDownSec with 31.
			++delayTearDownTime;
			if (delayTearDownTime >= 60)
			{
				var t = delayTearDownTime / 60;
				var s = delayTearDownTime % 60;
				MessageManager.Instance.SendMessage(SystemMessageType.TearDownMin, t, s);
			}
			else
			{
				MessageManager.Instance.SendMessage(SystemMessageType.TearDownSec, delayTearDownTime);
			}
		}

		/// <summary>
		/// The map id is ignored; this only makes the UI visible again and leaves the blocking
		/// panel as it is.
		/// </summary>
		void _battleOn(int i)
		{
			Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, true, "MapViewInfo._battleOn");
		}
		string _introEndDisplayWaitStartJsonData;
		string _introEndDisplayStartCheckedJsonData;
		string _introEndDisplayStandingPaintingJsonData;
		string _introEndQuestStartJsonData;
		/// <summary>
		/// The close time is computed from TotalMilliseconds relative to when this runs, which may
		/// be after the intro ends rather than when the event arrived.
		/// </summary>
		void _introEndDisplayWaitStart()
		{
            var jd = JsonMapper.ToObject(_introEndDisplayWaitStartJsonData);
            Zenlebex.WB.UIMissionInformation.Instance.Option.CloseDateTime = DateTime.Now.AddMilliseconds((int)jd["TotalMilliseconds"]);
            Zenlebex.WB.UIMissionInformation.Instance.OpenMessage(Zenlebex.WB.UIMissionInformation.InformationType.Common, 0);
		}
		/// <summary>
		/// Same behaviour as _introEndDisplayWaitStart, reading its own stored JSON.
		/// </summary>
		void _introEndDisplayStartChecked()
		{
            var jd = JsonMapper.ToObject(_introEndDisplayStartCheckedJsonData);
            Zenlebex.WB.UIMissionInformation.Instance.Option.CloseDateTime = DateTime.Now.AddMilliseconds((int)jd["TotalMilliseconds"]);
            Zenlebex.WB.UIMissionInformation.Instance.OpenMessage(Zenlebex.WB.UIMissionInformation.InformationType.Common, 0);
		}

        void _introEndDisplayStandingPainting()
        {
            var jd = JsonMapper.ToObject(_introEndDisplayStandingPaintingJsonData);
            // Opens the stand-painting message for the MissionID given in the stored JSON.
            Zenlebex.WB.UIMissionInformation.Instance.OpenMessage(Zenlebex.WB.UIMissionInformation.InformationType.StandPainting, (int)jd["MissionID"]);
        }

        void _introEndQuestStart()
        {
            // Input stays blocked and the UI hidden until animationEnd runs at the end of the
            // start animation.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.QuestAnimationUI, 50);
            Zenlebex.WB.UIMissionInformation.Instance.OnStarted(_introEndQuestStartJsonData);
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "MapViewInfo._introEndQuestStart");

            switch (AvatarHelper.Instance.StartUIShowType)
            {
                case 0:
                    UIPlayer.Instance.Play("AnimationUI_start", 0, AvatarHelper.Instance.CurrArea.ToString(), AvatarHelper.Instance.TotalArea.ToString(), Zenlebex.WB.UIMissionInformation.Instance.Option.StartMissionInfo, animationEnd);
                    break;
                case 1:
                    var ws = string.Empty;
                    // An empty or "0" StartUIShowPara gives no extra warning text; otherwise its
                    // localized text is placed into the localized format string.
                    if (!string.IsNullOrEmpty(AvatarHelper.Instance.StartUIShowPara) && AvatarHelper.Instance.StartUIShowPara != "0")
                    {
                        ws = string.Format(Localization.Get(animationUIWarningAdditionMsg), Localization.Get(AvatarHelper.Instance.StartUIShowPara));
                    }
                    UIPlayer.Instance.Play("AnimationUI_warning", 0, string.Empty, ws, Zenlebex.WB.UIMissionInformation.Instance.Option.StartMissionInfo, animationEnd);
                    break;
                case 2:
                    // Type 2 shows the localized StartUIShowPara text as it is, without the format
                    // string.
                    var warningForceMessage = string.Empty;
                    if (!string.IsNullOrEmpty(AvatarHelper.Instance.StartUIShowPara) && AvatarHelper.Instance.StartUIShowPara != "0")
                    {
                        warningForceMessage = Localization.Get(AvatarHelper.Instance.StartUIShowPara);
                    }
                    UIPlayer.Instance.Play("AnimationUI_warning", 0, string.Empty, warningForceMessage, Zenlebex.WB.UIMissionInformation.Instance.Option.StartMissionInfo, animationEnd);
                    break;
                default:
                    // An unknown type only logs, and the start voice below still plays.
                    Debug.LogError("[MapViewInfo._introEndQuestStart]Non-define StartUIShowType, StartUIShowType: " + AvatarHelper.Instance.StartUIShowType + ", MissionElementID: " + Zenlebex.WB.UIMissionInformation.Instance.MissionElementID);
                    break;
            }
            QuestVoiceManager.Instance.PlayMissionStart();
        }

        /// <summary>
        /// The map id is ignored; lifts the animation block and shows the UI again after the start
        /// animation.
        /// </summary>
        void animationEnd(int _mapID)
        {
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.QuestAnimationUI);
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, true, "MapViewInfo.animationEnd");
        }

        /// <summary>
        /// Unblocks input, then hands groupID and the current afterStandPaintingCallback to the
        /// player; if there is no current player, nothing is shown and the callback does not run.
        /// </summary>
        void DisplayStandPainting(int groupID)
        {
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.QuestAnimationUI);
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, true, "MapViewInfo.DisplayStandPainting");
            if (MainPlayerInfoComponent.Current != null)
            {
                MainPlayerInfoComponent.Current.DisplayStandPainting(groupID, afterStandPaintingCallback);
            }
        }

        /// <summary>
        /// Parameterless overload that afterStandPaintingCallback can hold; it enters the map
        /// stored in _nextMapID.
        /// </summary>
        void SwitchToBattle()
        {
            SwitchToBattle(_nextMapID);
        }

        /// <summary>
        /// Restores movement, lifts the block, finishes the mission UI and switches map, then
        /// resets the stand-painting callback to a no-op so a later painting does not switch again.
        /// </summary>
        void SwitchToBattle(int nextMapID)
        {
            MainPlayerInfoComponent.Current.SetMovingState(MovingState.Idle);
            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.QuestAnimationUI);
            if (Zenlebex.WB.UIMissionInformation.Instance != null)
            {
                Zenlebex.WB.UIMissionInformation.Instance.OnFinish();
            }
            SceneSwitcher.Instance.SwitchToBattle(nextMapID);
                afterStandPaintingCallback = () => { };
        }

        /// <summary>
        /// Switches by scene main id using _nextMapID, finishing the mission UI first and then
        /// resetting the stand-painting callback.
        /// </summary>
        void SwitchScene()
        {
            if (Zenlebex.WB.UIMissionInformation.Instance != null)
            {
                Zenlebex.WB.UIMissionInformation.Instance.OnFinish();
            }
            SceneSwitcher.Instance.SwitchBySceneMainID(_nextMapID);
            afterStandPaintingCallback = () => { };
        }
        #endregion event

        /// <summary>
        /// Overload matching Action&lt;int&gt;, so the failure animation can pass the group id
        /// straight in.
        /// </summary>
        void SwitchScene(int sceneID)
        {
            _nextMapID = sceneID;
            SwitchScene();
        }

        /// <summary>
        /// Starts as a no-op so DisplayStandPainting always passes a non-null delegate.
        /// </summary>
        Action afterStandPaintingCallback = () => { };
    }
}
