/*
 * Drives the overhead name and HP bar for an object whose PlayerInfoComponent carries a MobInfo,
 * styled from the MobMainData row for its MobID. TurnOn prepares a pooled bar. It clears the
 * release guard, checks the owner, info and table row, then applies faction colours and name,
 * position, collider sensing and ObjCtrl flags in that order. Release tears the bar down once and
 * returns it to the CommonUI pool, and TurnOn must run again before the bar is reused. The other
 * overrides only switch child objects on or off for the shared UIBaseBar logic.
 */
#region

using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Framework.ProtocolContract;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;

#endregion

namespace OBDATEC
{
    /// <summary>
    ///     怪物血量
    /// </summary>
    public class UITargetHPBar : UIBaseBar
    {
        /// <summary>
        /// Colour pairs chosen in SetBloodBarInfo by faction: the Npc pair for faction 1, the Mob
        /// pair for 0 and the Interactive pair for 2. All default to yellow until set in the
        /// inspector.
        /// </summary>
        public Color AccompanyNpcNameColor = Color.yellow;
        public Color AccompanyNpcHpBarColor = Color.yellow;
        public Color AccompanyMobNameColor = Color.yellow;
        public Color AccompanyMobHpBarColor = Color.yellow;
        public Color AccompanyInteractiveNameColor = Color.yellow;
        public Color AccompanyInteractiveHpBarColor = Color.yellow;

        /// <summary>
        /// Runtime state: IsOpenNameLabel is set true on every TurnOn, and IsRealMob is true only
        /// when the mob's faction is 1.
        /// </summary>
        [HideInInspector] public bool IsOpenNameLabel;

        [HideInInspector] public bool IsRealMob;

        public UILabelLocalize LabelLocalize;

        public UILabel TutorialMaskLabel;

        public UILabel NameLabel;
        public UISprite HpBarSlider;

        public GameObject TutorialMark;
        public List<GameObject> TutorialMarkGroup;
        public GameObject ExclamationIcon;
        public GameObject InteractiveIcon;
        public GameObject PhantomTargetIcon;

        /// <summary>
        /// Passed as the sensor range to SetBloodBarColliderController in TurnOn.
        /// </summary>
        public float MobBaseSphereSensorDefaultRange = 0;
        /// <summary>
        /// 是否已經開始釋放
        /// </summary>
        private bool _isStartRelease = false;

        /// <summary>
        /// Name visibility drives the detector, the bar's overall visibility and the name label
        /// together. The HP bar follows IsDisplayHPBar on its own, so a bar can show HP without a
        /// name.
        /// </summary>
        public override void SetDisplayInfo(UINPCDisplayInfo info)
        {
            SetDetecterState(info.IsDisplayName);
            SetVisiable(info.IsDisplayName);
            NameLabel.gameObject.SetActive(info.IsDisplayName);
            CurBloodBar.gameObject.SetActive(info.IsDisplayHPBar);
        }

        /// <summary>
        /// TutorialMark follows value while every object in TutorialMarkGroup follows isMarkOpen,
        /// so a call that passes only value turns the whole group on.
        /// </summary>
        public override void SetTutorialMarkActive(bool value,bool isMarkOpen = true)
        {
            TutorialMark.SetActive(value);
            for (var i = 0; i < TutorialMarkGroup.Count; i++)
                TutorialMarkGroup[i].SetActive(isMarkOpen);
        }

        public override void SetExclamationIconActive(bool value)
        {
            ExclamationIcon.SetActive(value);
        }

        public override void SetInteractiveIconActive(bool value)
        {
            InteractiveIcon.SetActive(value);
        }

        public override void SetPhantomTargetIconActive(bool value)
        {
            // PhantomTargetIcon is optional on the prefab; without it the call does nothing.
            if (PhantomTargetIcon != null)
                PhantomTargetIcon.SetActive(value);
        }

        public override void CheckNearDeadCondition(float sliderValue, PlayerInfoComponent infoComp)
        {
            //非Mob不作處理
            var info = infoComp.Info as MobInfo;
            // Only faction 1 mobs get the near-death slider and UI; for any other faction both are
            // left as they were.
            if (BaseData<int, MobMainData>.Data[info.MobID].Faction != 1) return;           

            SetSilderValue(NearDeathEffectBar, sliderValue);
            SetNearDeathUIActive(NearDeathObject, sliderValue);
        }

        public override void Release()
        {
            // The guard makes Release act once per TurnOn, so a second call before the next TurnOn
            // does nothing and cannot despawn the same object twice.
            if (!_isStartRelease)
            {
                _isStartRelease = true;
                SetDetecterState(false);
                RemoveOnDataChangedEvent();
                base.Release();
                // Back under the pool, which outlives the map (the bars' parent goes with it).
                PoolHelper.Despawn("CommonUI", gameObject);
            }
        }

        public override void TurnOn(Renderer render)
        {
            IsOpenNameLabel = true;
            // A pooled bar keeps this flag from its last Release; clearing it here lets the next
            // Release run.
            _isStartRelease = false;
            var bloodParentTrans = Owner;
            
            Initialize();

            // Initialize has already run at this point. On this path the bar is released back to
            // the pool, whereas the later failed checks only log and return.
            if (bloodParentTrans == null || render == null)
            {
                CommonLogger.Error("[UITargetHPBar.Start] transform.parent is null");
                Release();
                return;
            }
            var infoComp = bloodParentTrans.GetComponent<PlayerInfoComponent>();
            if (infoComp == null)
            {
                CommonLogger.Error("[UITargetHPBar.Start] infoComp is null");
                return;
            }
            var info = infoComp.Info as MobInfo;
            if (info == null)
            {
                CommonLogger.Error("[UITargetHPBar.SetAccompanyNpcSetting] MobInfo is null");
                return;
            }

            if (!BaseData<int, MobMainData>.Data.ContainsKey(info.MobID))
            {
                CommonLogger.Error("[UITargetHPBar.SetAccompanyNpcSetting] MobID not exist");
                return;
            }
            var mobMain = BaseData<int, MobMainData>.Data[info.MobID];
            transform.localScale = BloodScale;
            SetCurrentInfoAndDataChangeEvent(infoComp);

            SetBloodBarInfo(mobMain, info);
            SetBloodBarPosition(bloodParentTrans);
            SetBloodBarColliderController(infoComp, render, MobBaseSphereSensorDefaultRange);
            SetVisiable(true);

            // SetBloodBarInfo switches the name label and HP bar on, so this call must come after
            // it for the ObjCtrl flags to hide them again.
            SetBloodBarObjectControlSetting(mobMain, info);
            ChangeStateRate(info);
            SetDestroyKey(info.ActorInfoID.ToString());

            UINPCIconHelper.UpdateInstanceDict(info.ActorInfoID, null);
        }

        /// <summary>
        ///     設置Bar的訊息
        /// </summary>
        /// <param name="mobMain"></param>
        private void SetBloodBarInfo(MobMainData mobMain, MobInfo info)
        {

            // Faction picks the colour pair; any other value leaves both colours as they were.
            if (mobMain.Faction == 1)
            {
                NameLabel.color = AccompanyNpcNameColor;
                HpBarSlider.color = AccompanyNpcHpBarColor;
            }
            else if (mobMain.Faction == 0)
            {
                NameLabel.color = AccompanyMobNameColor;
                HpBarSlider.color = AccompanyMobHpBarColor;
            }
            else if (mobMain.Faction == 2)
            {
                NameLabel.color = AccompanyInteractiveNameColor;
                HpBarSlider.color = AccompanyInteractiveHpBarColor;
            }
            NameLabel.text = Localization.Get(mobMain.MobName);

            NameLabel.gameObject.SetActive(true);
            CurBloodBar.gameObject.SetActive(true);
            // Reads the same table row as mobMain, so IsRealMob is true exactly when the faction
            // is 1.
            IsRealMob = (BaseData<int, MobMainData>.Data[info.MobID].Faction == 1);
        }
        /// <summary>
        ///     設置Bar的物件控制
        /// </summary>
        /// <param name="mobMain"></param>
        private void SetBloodBarObjectControlSetting(MobMainData mobMain, MobInfo info)
        {

            // Each ObjCtrl bit is tested on its own, so several can apply. Bit 128 hides the HP
            // bar and 256 the name, and both also disable the detect controller. Bit 512 shows the
            // localized MobTargetID on the tutorial mark. For example, ObjCtrl 384 (128 + 256)
            // hides both the bar and the name.
            if ((mobMain.ObjCtrl & 128) != 0)
            {
                _detectController.enabled = false;//關閉CT判斷
                CurBloodBar.gameObject.SetActive(false);
            }
            if ((mobMain.ObjCtrl & 256) != 0)
            {
                _detectController.enabled = false;//關閉CT判斷
                NameLabel.gameObject.SetActive(false);
            }
            if ((mobMain.ObjCtrl & 512) != 0)
            {
                LabelLocalize.enabled = false;
                TutorialMaskLabel.text = Localization.Get(mobMain.MobTargetID);
                TutorialMark.SetActive(true);
            }
        }
    }
}
