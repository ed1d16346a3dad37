/*
 * Runs a tutorial step in which the player must kill one particular mob. TurnOn finds the sibling
 * SkillPage, sets the title, reads the mob ID and plays an intro drama; the drama's end shows a
 * step window whose confirm calls _onKillTask. That method restores the task UI, sends a MiscCmd
 * RPC if the mob is not yet present, and starts a one-second polling coroutine. Polling waits for
 * the mob to appear and then vanish, after which a success animation plays, the closing drama runs
 * and _onFinish raises PageFinish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Framework;
using OBDATEC.ClientPlugin;
using LitJson;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework.SyncEntityFramework;

namespace OBDATEC
{
    public class KillPage : BaseEventPage
    {
        // kill task mob
        private int killTaskMobId;

        /// <summary>
        /// Replaced in TurnOn by the component found at Step10/SkillPage; its slot and cooldown
        /// handlers are removed from UIEvent in OnDestroy and _onFinish.
        /// </summary>
        public SkillPage SkillPage;

        public UISprite SkillIcon;

        /// <summary>
        /// Delay in seconds between creating the success animation and the invoked call to
        /// _animationEnd.
        /// </summary>
        public float AnimationLiveSecond = 2.5f;

        /// <summary>
        /// DramaID plays before the task and leads to _stepInfo; PostDramaID plays after the
        /// success animation and leads to _onFinish.
        /// </summary>
        public int DramaID = 91200100;
        public int PostDramaID = 91200110;

        public string EventTitleID = "90000531-1";

        public string WindowTextID = "90000531-2";

        public Vector3 TargetOffset = new Vector3(0, 0, 0);

        private PanelBlocking _panelBlocking;
        private bool _uictiveFlag;
        /// <summary>
        /// Becomes true once the target mob has been seen alive; the next poll that finds it gone
        /// ends the task.
        /// </summary>
        private bool _killTask;
        /// <summary>
        /// Armed by _onDisplayStandPaintingPre and cleared by _onKillTask, so the confirm callback
        /// starts the task only once per arming.
        /// </summary>
        private bool _killTaskFlag;
        private GameObject _animation;
        private Coroutine _killCheckCoroutine;

        public override void TurnOn()
        {
            base.TurnOn();

            // The SkillPage lives under the Step10 child of this object's grandparent;
            // SetUPSkillBtn is called only while its SkillIconFlag is false.
            Transform rootTr = this.gameObject.GetComponent<Transform>().parent.parent;

            if (rootTr != null)
            {
                Transform ChildStep = rootTr.Find("Step10");

                Transform SkillIconT = ChildStep.Find("SkillPage");

                SkillPage skillpage = SkillIconT.GetComponent<SkillPage>();

                if (skillpage!=null)
                {
                    this.SkillPage = skillpage;
                    if (!this.SkillPage.SkillIconFlag)
                    {
                        this.SkillPage.SetUPSkillBtn();
                    }
                }
            }
            if (EventTitle != null)
            {
                // GetComponentInParent<Transform> checks the label's own object first, so on an
                // active label this activates its direct parent before the text is set.
                EventTitle.gameObject.GetComponentInParent<Transform>().parent.gameObject.SetActive(true);
                EventTitle.text = Localization.Get(EventTitleID);
            }

            _panelBlocking = this.gameObject.GetComponent<PanelBlocking>();
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }

            // The mob to kill comes from field Value06 of the "TutorialPara" row of the constant
            // table.
            killTaskMobId = OBDATEC.Common.BaseData<string, OBDATEC.Common.Constant>.Data["TutorialPara"].Value06;

            _uictiveFlag = true;
            _killTaskFlag = false;
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "KillPage.TurnOn");

            _onDisplayStandPaintingPre();
        }

        public override void TurnOff()
        {
            base.TurnOff();
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }

            if ((SkillIcon != null)&&(!(this.SkillPage.SkillIconFlag)))
            {
                SkillIcon.gameObject.SetActive(false);
            }

            if (_uictiveFlag)
            {
                _uictiveFlag = false;
            }
            _killTask = false;
        }

        protected override void _refreshInfo()
        {
            base._refreshInfo();
        }

        /// <summary>
        /// Removes the SkillPage's slot and cooldown-button handlers from UIEvent when this page is
        /// destroyed.
        /// </summary>
        void OnDestroy()
        {
            StopCoroutine(_onKillCheckFade());

            if (this.SkillPage != null)
            {
                Singleton<UserInputManager>.Instance.UIEvent.RemoveClickSkillSlotEvent(this.SkillPage._onSkillSlot);
                Singleton<UserInputManager>.Instance.UIEvent.RemoveClickCDButtonEvent(this.SkillPage._onSkillSlotState);
            }

        }

        private void _onKillTask()
        {
            if (_killTaskFlag)
            {
                _killTaskFlag = false;

                if (_panelBlocking != null)
                {
                    _panelBlocking.SetPanelActive(true);
                }

                if (SkillIcon != null)
                {
                    SkillIcon.gameObject.SetActive(true);
                }
                Singleton<EventRegister>.Instance.TriggerTitle.Invoke(true);
                Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "KillPage._onKillTask");
                Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(3, true, "KillPage._onKillTask");
                Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(4, true, "KillPage._onKillTask");
                Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(8, false, "KillPage._onKillTask");
                Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(7, false, "KillPage._onKillTask");
                Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(6, false, "KillPage._onKillTask");

                // The MiscCmd RPC is sent only when no spawned object currently carries the target
                // mob ID, with an empty JsonData serialized as its condition.
                if (!_onAliveCheck(killTaskMobId))
                {
                    long[] targetInsId = new long[] { 13 };

                    JsonData condition = new JsonData();

                    ((PlayerInfo)MainPlayerInfoComponent.Current.Info).SendRPC((byte)Protocol.EntityBase.PlayerInfoRPC.MiscCmd, 8, targetInsId, condition.ToJson());
                }
                // Polling starts whether or not the RPC was sent, so a mob that is already present
                // is tracked as well.
                _killCheckCoroutine = this.StartCoroutine(_onKillCheckFade());
            }
        }

        /// <summary>
        /// Two-phase check run once per second. Example: poll 1 finds no mob, nothing changes; poll
        /// 2 finds it, so _killTask turns true and the second block, rescanning in the same call,
        /// still sees it alive; poll 3 finds it gone, so polling stops and _onAnimation runs. A mob
        /// that is never seen alive leaves polling running.
        /// </summary>
        private void _onKillCheck()
        {
            if (!_killTask)
            {
                if (_onAliveCheck(killTaskMobId))
                {
                    _killTask = true;
                }
            }
            if (_killTask)
            {
                if (!_onAliveCheck(killTaskMobId))
                {
                    _killTask = false;
                    if (_killCheckCoroutine != null)
                    {
                        StopCoroutine(_killCheckCoroutine);
                        _killCheckCoroutine = null;
                    }
                    _onAnimation();
                }
            }
        }

        /// <summary>
        /// Scans every object in the spawn container and returns true if any MobInfo has the given
        /// MobID; it does not stop at the first match, and an empty container yields false.
        /// </summary>
        private bool _onAliveCheck(int mobID)
        {
            
            bool mobFlag = false;

            foreach (GameObject go in Singleton<UnitySpawnContainer>.Instance.GameObjects.Values)
            {
                MobInfoComponent m = go.GetComponent<MobInfoComponent>();

                if (m != null)
                {
                    MobInfo mob = m.Info as MobInfo;
                    if (mob != null)
                    {
                        if (mob.MobID == mobID)
                        {
                            mobFlag = true;
                        }
                    }
                    else
                    {
                        Debug.LogWarning("[KillPage._onAliveCheck] MobInfo null referance ");
                    }
                }
            }

            return mobFlag;
        }

        /// <summary>
        /// The first check comes one second after starting, then one every second; the loop has no
        /// exit of its own and ends only when stopped.
        /// </summary>
        IEnumerator _onKillCheckFade()
        {
            yield return new WaitForSeconds(1.0f);

            while (true)
            {
                this._onKillCheck();
                yield return new WaitForSeconds(1.0f);
            }

        }

        private void _onDisplayStandPaintingPre()
        {
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }

            if (SkillIcon != null)
            {
                SkillIcon.gameObject.SetActive(false);
            }
            Singleton<EventRegister>.Instance.TriggerTitle.Invoke(false);
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "KillPage._onDisplayStandPaintingPre");
            DramaManager.DelayTurnOffTime = 0.01f;
            // The drama's completion callback is _stepInfo, which opens the window that starts the
            // task.
            DramaManager.Instance.SetGroup(DramaID, _stepInfo, true);

            // offset
            Singleton<EventRegister>.Instance.ResetPlayerPosition(TargetOffset);
            Singleton<EventRegister>.Instance.FaceToPosOffset(TargetOffset);

            _killTaskFlag = true;


        }

        private void _stepInfo()
        {
            // The window shows the WindowTextID text and the string keyed "188", and calls
            // _onKillTask as its callback.
            UIStepInfo.Instance.Show(Localization.Get(WindowTextID), Localization.Get("188"), this._onKillTask);
        }

        private void _onAnimation()
        {
            if (SkillIcon != null)
            {
                SkillIcon.gameObject.SetActive(false);
            }
            // Blocking of type SuccessAnime is turned on here and turned off with the same type in
            // _animationEnd.
            Singleton<BlockingPanel>.Instance.TurnOn(BlockingPanel.BlockingType.SuccessAnime, 50);
            Singleton<EventRegister>.Instance.TriggerTitle.Invoke(false);
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "KillPage._onAnimation");
            _animation = Singleton<UIPrefabManager>.Instance.InstancePrefab("ResourcesAB/AnimationUI/AnimationUI_success", "UI Root");

            SetPlayerMovingState(MovingState.Ignored);

            // Invoke calls the method by its name string, so renaming _animationEnd would leave
            // this schedule calling nothing.
            Invoke("_animationEnd", AnimationLiveSecond);

        }

        /// <summary>
        /// Undoes each _onAnimation step (prefab, moving state, blocking, title, UIVisiable index
        /// 0) before starting the closing drama.
        /// </summary>
        private void _animationEnd()
        {

            if (_animation != null)
            {
                Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(_animation, false);
                _animation = null;
            }

            SetPlayerMovingState(MovingState.Idle);

            Singleton<BlockingPanel>.Instance.TurnOff(BlockingPanel.BlockingType.SuccessAnime);
            Singleton<EventRegister>.Instance.TriggerTitle.Invoke(true);
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, true, "KillPage._animationEnd");

            _onDisplayStandPaintingPost();
        }

        private void _onDisplayStandPaintingPost()
        {
            if (_panelBlocking != null)
            {
                _panelBlocking.SetPanelActive(false);
            }


            if (SkillIcon != null)
            {
                SkillIcon.gameObject.SetActive(false);
            }

            Singleton<EventRegister>.Instance.TriggerTitle.Invoke(false);
            DramaManager.DelayTurnOffTime = 0.01f;
            Singleton<UserInputManager>.Instance.UIEvent.UIVisiable(0, false, "KillPage._onDisplayStandPaintingPost");
            DramaManager.Instance.SetGroup(PostDramaID, _onFinish, true);
        }

        private void _onFinish()
        {
            StopCoroutine(_onKillCheckFade());

            if (this.SkillPage != null)
            {
                Singleton<UserInputManager>.Instance.UIEvent.RemoveClickSkillSlotEvent(this.SkillPage._onSkillSlot);
                Singleton<UserInputManager>.Instance.UIEvent.RemoveClickCDButtonEvent(this.SkillPage._onSkillSlotState);
            }

            PageFinish.Invoke();
        }

        /// <summary>
        /// Ignored clears pending touch input and sets the state before disabling
        /// MovingStateActive; Idle enables MovingStateActive before setting the state; other states
        /// are set directly. No branch touches the player when MainPlayerInfoComponent.Current is
        /// null.
        /// </summary>
        private void SetPlayerMovingState(MovingState state)
        {
            if (state == MovingState.Ignored)
            {
                Zenlebex.Framework.Singleton<Zenlebex.Framework.UserInputManager>.Instance.TouchScriptMediator.Clear();
                if (MainPlayerInfoComponent.Current != null)
                {
                    MainPlayerInfoComponent.Current.SetMovingState(state);
                    MainPlayerInfoComponent.Current.MovingStateActive = false;
                }
            }
            else if (state == MovingState.Idle)
            {
                if (MainPlayerInfoComponent.Current != null)
                {
                    MainPlayerInfoComponent.Current.MovingStateActive = true;

                    MainPlayerInfoComponent.Current.SetMovingState(state);
                }
            }
            else
            {
                if (MainPlayerInfoComponent.Current != null)
                {
                    MainPlayerInfoComponent.Current.SetMovingState(state);
                }
            }
        }
    }
}
