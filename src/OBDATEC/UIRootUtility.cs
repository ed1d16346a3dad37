/*
 * Drives the startup of a scene's UI root. Start restores the audio volumes, hides and deactivates
 * the UI behind a GuidePreLoading blocking panel, and runs the intro camera with an end callback
 * that depends on the scene type. The intro polls every 0.5 s for up to about 60 s until
 * AvatarManager's combine-finished event sets IsServerSetupFinished and a weapon-state value
 * arrives, then runs an FPS check. In the Classroom scene the end callback checks the client
 * version by RPC, shows the login reward on first login, may send a setup GM command, and then
 * picks and accepts the next guide quest before advancing the camera.
 */
using Zenlebex.Framework;
using LitJson;
using Pathfinding;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol.EntityBase;

namespace OBDATEC
{
    public class UIRootUtility : MonoBehaviour
    {
        /// <summary>
        /// Seconds to wait before playing the intro, used only while IntroCameraController reports
        /// itself active.
        /// </summary>
        public float IntroCameraDelayTime = 1.0f;
        /// <summary>
        /// Passed as the frame-rate threshold to FpsChecker.FpsChecke.
        /// </summary>
        public float MinPassFps = 20f;

        /// <summary>
        /// The first guide quest. Start replaces it with _trialVersionfirstQuestID when
        /// ConfigManager.IsTrialVersion parses as true.
        /// </summary>
        private int _firstQuestID = 40101001;
        private int _trialVersionfirstQuestID = 40105999;

        /// <summary>
        /// These two values set every polling loop in the class: 60 / 0.5 = 120 as the loop bound,
        /// with one 0.5 s wait per pass.
        /// </summary>
        private float _gapTime = 0.5f;
        private float maxWaitingTime = 60f;

        private const string BGMVolumn = "BGMVolumn";
        private const string SEVolumn = "SEVolumn";
        private const string VoiceVolumn = "VoiceVolumn";

        private GameObject rootInstance;
        /// <summary>
        /// Set when the tutorial state is OnFirstQuest or when the player has not finished
        /// _firstQuestID, and it makes _firstQuestID the next guide quest.
        /// </summary>
        private bool _onFirstQuest = false;
        private LoginBounsRoot _loginReward;
        private bool _isServerSetupFinished = false;
        private bool _versionCheck = false;

        /* <20000000 ~ 20000099 > G0
         * <20000100 ~ 20000199 > G1
         */
        private int _itemIDG0 = 20000000;
        private int _itemIDG1 = 20000100;

        private bool IsServerSetupFinished
        {
            set { _isServerSetupFinished = value; }
            get { return _isServerSetupFinished; }
        }

        void Start()
        {
            // Falls back to the intro camera's own camera when no camera is tagged main at Start.
            Camera _camera = (Camera.main == null) ? IntroCameraController.Instance.MainCamera : Camera.main;
            // XOR flips the LoadingResource layer bit: it shows the layer if the mask lacked it
            // and hides it if the mask had it. NameToLayer returns -1 for an unknown name, and -1
            // & 31 = 31, so bit 31 would be flipped instead.
            _camera.cullingMask ^= 1 << (LayerMask.NameToLayer("LoadingResource") & 31);  

            rootInstance = this.gameObject;
            SetupWBAudioVolume();

            // bool.Parse throws unless the config string is "True" or "False", ignoring case and
            // surrounding spaces.
            if (bool.Parse(ConfigManager.IsTrialVersion))
            {
                _firstQuestID = _trialVersionfirstQuestID;
            }

            SelectCircle2D.Instance.Init();
            // The handler sets IsServerSetupFinished, which WaitingForPlayerInfo polls. OnDestroy
            // removes it again so the event does not keep a destroyed object subscribed.
            AvatarManager.Instance.OnTotallyCombineFinishedEvent += OnTotallyCombineFinished;

            // The panel and the hidden, inactive UI stay until _guidePreLoadingEnd or the
            // version-failure branch of _checkGuideAcceptQuest restores them.
            BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.GuidePreLoading, 50);

            UserInputManager.Instance.UIEvent.UIVisiable(0, false, "UIRootUtility.Start");
            ((BaseUIEventMeditaor)UserInputManager.Instance.UIEvent).IsActive = false;

            // ready to Quest
            IsServerSetupFinished = false;

            BundleVersionUpdate.BundleVersionCheck();

            // The callback is built before the coroutine starts, so RunIntroCamera can register it
            // with the intro camera right away.
            Action _callback;
            SetupCallback(out _callback);
            StartCoroutine(RunIntroCamera(_callback));
        }

        void OnDestroy()
        {
            AvatarManager.Instance.OnTotallyCombineFinishedEvent -= OnTotallyCombineFinished;
        }

        void OnTotallyCombineFinished()
        {
            QuestVoiceManager.Instance.Init();
            IsServerSetupFinished = true;
        }

        private void SetupCallback(out Action callback)
        {
            // In the Classroom scene the intro end starts the version and quest check, which later
            // calls _guidePreLoadingEnd and GoNext itself. In other scenes the multicast delegate
            // runs _guidePreLoadingEnd first and then GoNext, in the order they were added.
            if (SceneManager.Instance.CurrentSceneType == SceneType.Classroom)
            {               
                callback = _doCheckGuideAcceptQuest;
            }
            else
            {
                callback = _guidePreLoadingEnd;
                callback += IntroCameraController.Instance.GoNext;
            }
        }

        void OnLevelWasLoaded(int index)
        {
            // Restores normal game speed after every level load, whatever time scale the previous
            // scene left.
            Time.timeScale = 1f;
        }

        /**
         *  endDelegate : IntroCamera over invoke endDelegate
         */
        IEnumerator RunIntroCamera(Action endDelegate)
        {
            bool _isCheckedFpsPass = false;
            IntroCameraController.Instance.SetUPSceneIntroCamera();
            // The end delegate is registered before any wait, so the intro camera holds it
            // whenever it finishes.
            IntroCameraController.Instance.AddIntroEndDelegate(endDelegate, this.gameObject);

            // If WaitingForPlayerInfo times out, it disconnects and ends, and this coroutine still
            // goes on to the FPS check.
            yield return StartCoroutine(WaitingForPlayerInfo());

            yield return StartCoroutine(FpsChecker.FpsChecke(MinPassFps, (int)(maxWaitingTime / _gapTime)));

            WaitForSeconds _skipTime = new WaitForSeconds(IntroCameraDelayTime);
            if (IntroCameraController.Instance.IsActive)
            {
                yield return _skipTime;
            }

            // In LocalAB resource mode, completed download requests are unloaded just before the
            // intro event fires. The handler is added each time this coroutine runs.
            if (ConfigManager.ResourceMode == global::Common.ResourceModeType.LocalAB)
            {
                IntroCameraController.Instance.BeforeIntroEvent += DownloadManager.Instance.UnloadSucceedRequest;
            }
            IntroCameraController.Instance.IntroCameraPlay(_isCheckedFpsPass);
        }

        private void _doCheckGuideAcceptQuest()
        {
            // Unity's overloaded == makes this false once the GameObject is destroyed, and the
            // field is also null before Start has run.
            if (this.rootInstance != null)
            {
                StartCoroutine(_checkGuideAcceptQuest());
            }
        }

        private IEnumerator _checkVersion()
        {
            _versionCheck = false;
            // -999 marks that no reply has arrived. Resetting it before the RPC keeps an earlier
            // result from being read as this check's answer.
            AvatarHelper.Instance.VersionResult = -999;

            PlayerInfo player = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            player.SendRPCVersionCheck(ConfigManager.VersionID, ConfigManager.FixVersionID);

            WaitForSeconds _updateCheck = new WaitForSeconds(_gapTime);
            int maxWaitingCount = (int)(maxWaitingTime / _gapTime);
            // With i running from 0 to 120, the loop waits after each -999 reading and times out
            // at i = 120, so it allows at most 121 waits of 0.5 s, about 60.5 s.
            for (int i = 0; i <= maxWaitingCount; i++)
            {
                if (AvatarHelper.Instance.VersionResult == -999)
                {
                    yield return _updateCheck;

                    if (i == maxWaitingCount)
                    {
                        Debug.LogError("[UIRootUtility._checkVersion] waitingFor AvatarHelper.Instance.VersionResult TimeOut", this.gameObject);

                        LoginController.Instance.ManualDisconected();
                        yield break;
                    }
                }
                else
                {
                    break;
                }
            }

            // Only a result of 1 passes. Any other reply goes to ShowLoginFailedMsg and leaves
            // _versionCheck false.
            if ( AvatarHelper.Instance.VersionResult == 1 )
            {
                _versionCheck = true;
            }
            else
            {
                // 如果有 Error 要顯示並改 EventHandler 等 Coroutine't quit
                LoginController.ShowLoginFailedMsg(AvatarHelper.Instance.VersionResult);
            }
        }

        private IEnumerator _checkGuideAcceptQuest()
        {
            yield return StartCoroutine(_checkVersion());
            // On failure the UI is made active and visible again, and the coroutine stops without
            // advancing the intro camera. The GuidePreLoading panel is not turned off on this
            // path.
            if (!_versionCheck)
            {
                ((BaseUIEventMeditaor)UserInputManager.Instance.UIEvent).IsActive = true;
                UserInputManager.Instance.UIEvent.UIVisiable(0, true, "UIRootUtility._checkGuideAcceptQuest");
                yield break;
            }

            // The login reward runs only on first login in the Classroom scene. The panel is
            // dropped while the reward plays, and LoginRewardInit turns it back on.
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.IsFirstTimeLogin &&
                SceneManager.Instance.CurrentSceneType == SceneType.Classroom)
            {
                // First time In MainTown, First login
                BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.GuidePreLoading);

                LoginBounsRoot.Instance.Init();
                yield return StartCoroutine(LoginRewardInit());
            }

            // Moving the tutorial state on from OnFirstQuest is what marks the first quest. In
            // every other state the next guide quest is reset to -1, so the code below fetches it
            // again.
            if (AvatarHelper.Instance.OnTutorial == (int)(GuidePlotState.OnFirstQuest))
            {
                AvatarHelper.Instance.OnTutorial = (int)(GuidePlotState.OnGameplayTutorial1);
                _onFirstQuest = true;
            }
            else
            {
                AvatarHelper.Instance.NextGuideSceneGroupID = -1;
            }

            // Using GM command to accept Quest or set Player status that must be set at start.
            _specialVersionGMCmd();

            // Next quest selection runs only when MissionElementID is -1. Otherwise preloading
            // ends and the intro camera advances straight away.
            if (AvatarHelper.Instance.MissionElementID == -1) // That means start a new quest or accept a new one -> in the Main Town
            {
                PlayerInfo _player = MainPlayerInfoComponent.Current.Info as PlayerInfo;
                // A player who has not finished the first quest normally is sent to it, whatever
                // the tutorial state.
                if (_player.IsFinishedNormal(_firstQuestID) == false)
                {
                    _onFirstQuest = true;
                }

                if ( _onFirstQuest )
                {
                    AvatarHelper.Instance.NextGuideSceneGroupID = _firstQuestID;
                }
                else
                {
                    // The value is requested only while it is unknown. The loop below waits for
                    // NextGuideSceneGroupID to leave -1, with the same limit of 121 waits of 0.5
                    // s.
                    if (AvatarHelper.Instance.NextGuideSceneGroupID == -1)
                    {
                        _player.SendRPCGetValue("NextGuideQuestID");
                    }

                    WaitForSeconds _checkQuestID = new WaitForSeconds(_gapTime);
                    int maxWaitingCount = (int)(maxWaitingTime / _gapTime);
                    for (int i = 0; i <= maxWaitingCount; i++)
                    {
                        if (AvatarHelper.Instance.NextGuideSceneGroupID == -1)
                        {
                            yield return _checkQuestID; 
                            if (i == maxWaitingCount)
                            {
                                Debug.LogError("[UIRootUtility._checkGuideAcceptQuest] waitingFor AvatarHelper.Instance.NextGuideSceneGroupID TimeOut", this.gameObject);

                                LoginController.Instance.ManualDisconected();
                                yield break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // The UI is restored before the go-next callback is installed and fired.
                _guidePreLoadingEnd();

                // This lambda captures _player and runs when the intro camera goes next. A
                // NextGuideSceneGroupID of 0 means there is nothing to accept, so it only logs.
                IntroCameraController.Instance.SetGoNextCallback(
                    () => 
                    {
                        if (AvatarHelper.Instance.NextGuideSceneGroupID != 0)
                        {
                            if (AvatarHelper.Instance.NextGuideSceneGroupID == _firstQuestID)
                            {
                                // The first quest is accepted through MiscCmd Quest, with
                                // TutorialAcceptQuest and the quest ID as arguments and an empty
                                // JSON object as data.
                                long[] _sendLongArgs = new long[] { (long)MissionStateIndex.TutorialAcceptQuest, (long)_firstQuestID };
                                JsonData data = new JsonData();
                                _player.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd,
                                                new object[] { (int)OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.Quest, _sendLongArgs, data.ToJson() });
                            }
                            else
                            {
                                SceneMain sceneMain = BaseData<int, SceneMain>.Data[AvatarHelper.Instance.NextGuideSceneGroupID];
                                SceneMain FirstSceneMain = null;
                                int _missionElementID = (-1);

                                // 挑戰節水關卡特例
                                if ( sceneMain.MissionGroup == 100 &&
                                    ( sceneMain.QuestBehavior == 6 || sceneMain.QuestBehavior == 10 ))
                                {
                                    // For this MissionGroup and QuestBehavior combination, the
                                    // scene itself and the current MissionElementID are used as
                                    // they are.
                                    FirstSceneMain = sceneMain;
                                    _missionElementID = AvatarHelper.Instance.MissionElementID;
                                }
                                else
                                {
                                    // Otherwise the quest starts from the scene's FailNextQuestID.
                                    // The mission element comes from the last level group in that
                                    // scene's order set, taking the last random sample's
                                    // MissionElementID.
                                    FirstSceneMain = BaseData<int, SceneMain>.Data[sceneMain.FailNextQuestID];
                                    SceneOrderSet sosd = BaseData<int, SceneOrderSet>.Data[FirstSceneMain.ID];
                                    int sgid = sosd.LevelGroups[sosd.LevelGroups.Count - 1];
                                    SceneGroup sgd = BaseData<int, SceneGroup>.Data[sgid];
                                    _missionElementID = sgd.RandomDataSamples[sgd.RandomDataSamples.Count - 1].MissionElementID;
                                }
                                long[] longargs = new long[] { (long)MissionStateIndex.AcceptQuest };
                                JsonData _questData = new JsonData();
                                _questData["SceneMainID"] = FirstSceneMain.ID;
                                _questData["IsAutoParty"] = 1;
                                _questData["MissionElementID"] = _missionElementID;
                                // The quest is accepted with IsAutoParty set to 1, and the mission
                                // element is then recorded as played under the player's name.
                                _player.SendRPCQuest(longargs, _questData.ToJson());

                                PlayedListUtility.AddSceneToPlayedList(_missionElementID, _player.PlayerName);
                            }
                        }
                        else
                        {
                            Debug.Log("[UIRootUtility._checkGuideAcceptQuest] NextGuideSceneGroupID is 0.");
                        }
                    });
                // GoNext is what triggers the callback installed just above.
                IntroCameraController.Instance.GoNext();
            }
            else
            {
                _guidePreLoadingEnd();
                IntroCameraController.Instance.GoNext();
            }
        }

        // 等待所有需求內容(PlayerInfo)準備完畢後會走到此
        private IEnumerator WaitingForPlayerInfo()
        {
            // In this first loop the timeout check comes before the flag check, so after 120 waits
            // of 0.5 s it disconnects at i = 120.
            WaitForSeconds _checkPlayerInfo = new WaitForSeconds(_gapTime);
            int maxWaitingCount = (int)(maxWaitingTime / _gapTime);
            for (int i = 0; i <= maxWaitingCount; i++)
            {
                if ( i == maxWaitingCount )
                {
                    Debug.LogError("[UIRootUtility.WaitingForPlayerInfo] Time out, Server setup not finished", this.gameObject);

                    LoginController.Instance.ManualDisconected();
                    yield break;
                }

                if (!IsServerSetupFinished)
                {
                    yield return _checkPlayerInfo;
                }
                else
                {
                    break;
                }
            }

            // The second loop waits for IntroCheckWeaponState to leave -1 and allows at most 121
            // waits before it disconnects.
            for (int i = 0; i <= maxWaitingCount; i++)
            {
                if (AvatarHelper.Instance.IntroCheckWeaponState == -1 )
                {
                    yield return _checkPlayerInfo;

                    //檢查裝備是否有找到(AvatarHelper.Instance.IntroCheckWeaponState)
                    if (i == maxWaitingCount)
                    {
                        Debug.LogError("[UIRootUtility._waitingForPlayerInfo] waitingFor AvatarHelper.Instance.IntroCheckWeaponState TimeOut", this.gameObject);

                        LoginController.Instance.ManualDisconected();
                        yield break;
                    }
                }
                else
                {
                    break;
                }
            }
        }


        /// <summary>
        /// Undoes the UI hiding and blocking done in Start. In the InBeginTutorial1 state it also
        /// sets quest info for a fixed quest ID and starts the Tutorial event.
        /// </summary>
        private void _guidePreLoadingEnd()
        {
            ((BaseUIEventMeditaor)UserInputManager.Instance.UIEvent).IsActive = true;
            UserInputManager.Instance.UIEvent.UIVisiable(0, true, "UIRootUtility._guidePreLoadingEnd");
            BlockingPanel.Instance.TurnOff(BlockingPanel.BlockingType.GuidePreLoading);
            if (AvatarHelper.Instance.OnTutorial == (int)(GuidePlotState.InBeginTutorial1))
            {
                UIMissionPartyRootContriller.Instance.SetQuestInfoSetting(40101000, -1);
                EventRegister.Instance.TriggerStart(EventRegister.EventState.Tutorial);
            }
        }

        private void _specialVersionGMCmd()
        {
            // SetupCommand only decides whether a command is sent. The RPC below carries empty
            // long arguments and an empty string.
            if ( ConfigManager.SetupCommand == string.Empty )
            {
                Debug.Log("[UIRootUtility.specialVersionGMCmd] no SetupCommand");
                return;
            }

            PlayerInfo _player = null;
            if ( MainPlayerInfoComponent.Current != null)
            {
                _player = MainPlayerInfoComponent.Current.Info as PlayerInfo;
            }

            if ( _player == null )
            {
                Debug.Log("[UIRootUtility.specialVersionGMCmd] no player");
                return;
            }

            // if marketing version use SetupGMCommand
            if (bool.Parse(ConfigManager.IsMarketVersion))
            {
                // In market builds MarketVersionGMFlag works as a one-shot: the first call clears
                // it and sends, and later calls stop here until something sets it again.
                if (AvatarHelper.Instance.MarketVersionGMFlag == true)
                {
                    AvatarHelper.Instance.MarketVersionGMFlag = false;
                }
                else
                {
                    Debug.Log("[UIRootUtility.specialVersionGMCmd] MarketVersionGMFlag block");
                    return;
                }
            }

            _player.SendRPC((byte)OBDATEC.Protocol.EntityBase.PlayerInfoRPC.MiscCmd,
                            new object[] { (int)OBDATEC.Protocol.EntityBase.PlayerInfoRPC_MiscCmd.TrialGMCmd, new long[] { },string.Empty });
        }

        private IEnumerator LoginRewardInit()
        {
            // IsFirstTimeLogin is cleared once the reward finishes, so later runs take the else
            // branch. Both branches turn the blocking panel back on.
            if (BasePlayerInfoMediator<MainUIMediator>.Instance.IsFirstTimeLogin)
            {
                yield return StartCoroutine(FinishLoginReward());

                BasePlayerInfoMediator<MainUIMediator>.Instance.IsFirstTimeLogin = false;
                BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.GuidePreLoading, 50);
            }
            else
            {
                BlockingPanel.Instance.TurnOn(BlockingPanel.BlockingType.GuidePreLoading, 50);
                yield break;
            }
        }

        private void LoginRewardCallback(
            GameObject downloadedGameObject,
            List<object> paraObj)
        {
            if (downloadedGameObject != null)
            {
                downloadedGameObject.GetComponent<LoginBounsRoot>().Init();
                _loginReward = downloadedGameObject.GetComponent<LoginBounsRoot>();
            }
            else
            {
                Debug.LogError("[UIRootUtility.LoginRewardCallback]downloadedGameObject is nill");
            }
        }

        private IEnumerator FinishLoginReward()
        {
            WaitForSeconds _checkLoginReward = new WaitForSeconds(_gapTime);
            // 60 × 360 / 0.5 = 43,200 polls of 0.5 s, up to about six hours, before
            // ManualTweenFinishEvent forces the reward to finish.
            int maxWaitingCount = (int)((maxWaitingTime * 360)/ _gapTime);
            for (int i = 0; i <= maxWaitingCount; i++)
            {
                if (!LoginBounsRoot.IsOver)
                {
                    yield return _checkLoginReward;
                    if (i == maxWaitingCount)
                    {
                        // Random Delayed ,小保底，不應進到此處
                        // Warning 並直接讓 _loginReward Fade out
                        Debug.LogWarning("[UIRootUtility.FinishLoginReward] Watiing TimeOut, AutoFinish _loginReward", this.gameObject);
                        LoginBounsRoot.Instance.ManualTweenFinishEvent();

                        yield break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        private void SetupWBAudioVolume()
        {
            // Each volume defaults to 1.0 when nothing is saved under its key.
            AudioPrefabController.Instance.SetMusicVolume(PlayerPrefs.GetFloat(BGMVolumn, 1.0f));
            AudioPrefabController.Instance.SetSoundVolume(PlayerPrefs.GetFloat(SEVolumn, 1.0f));
            AudioPrefabController.Instance.SetVoiceVolume(PlayerPrefs.GetFloat(VoiceVolumn, 1.0f));
        }
    }
    // end of UIRootUtility
}
