/*
 * Drives the overhead bar for the main player, other players and menu-toggle NPCs such as teleport
 * points, choosing its content in TurnOn from what the owner carries. An owner without a
 * PlayerInfoComponent is shown as an NPC read from its MenuToggle. A MainPlayerInfoComponent gets
 * the self style, or a stripped bar on a battle map. Any other player gets name, guild and state,
 * and in battle is hidden unless on the main player's team. Most paths end in the shared
 * loadAction, which registers the bar with UINPCIconHelper under a key. Release destroys the
 * object instead of pooling it.
 */
using System;
using Zenlebex.Framework;
using UnityEngine;
using Zenlebex.Framework.Logging;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using System.Collections.Generic;

namespace OBDATEC
{
    /// <summary>
    /// 自己和玩家的頭項
    /// </summary>
    public class UITargetPlayerBar : UIBaseBar
    {
        /// <summary>
        /// Matched as a substring of the owner's name to tell teleport points from business NPCs,
        /// both for styling and for the sensor range.
        /// </summary>
        private const string _telePortKey = "CT";
        public UILabel PlayerName;
        public UILabel GuildName;
        public UILabel NPCName;
        public UISlider Slider;
        public UISprite NPCIconSprite;
        public Color MainPlayerNameColor;
        /// <summary>
        /// Teleport styling copied onto NPCName by SetTeleport when the owner's name contains the
        /// key.
        /// </summary>
        public Color TelePortGradientTopColor;
        public Color TelePortGradientBottomColor;
        public Color TelePortEffectColor;
        public Color TelePortBackgroundColor;
        public Vector2 TelePortEffectDistance;
        public bool IsTelePortGradientOpen;
        public int TeleportFontSize;
        /// <summary>
        /// Sensor ranges handed to SetBloodBarColliderController: the teleport and business ranges
        /// for NPC owners, and the player range for other players.
        /// </summary>
        public float TelePortIconSensorRange;
        public float BusinessIconSensorRange;
        public float PlayerIconSensorRange;
        public GameObject SurpriseIcon;
        public GameObject TutorialMark;
        public List<GameObject> TutorialMarkGroup;
        public GameObject ExclamationIcon;
        public GameObject InteractiveIcon;
        public GameObject PhantomTargetIcon;
        /// <summary> ///跟隨Info的PrefabName改變的NPC
        /// </summary>
        public GameObject NPCIcon;

        public int BusinessNpcFontSize; // 商人 TargetBar 文字大小
        public int PlayerFontSize; // 其他玩家 TargetBar 文字大小
        public int SelfFontSize; // 自己角色 TargetBar 文字大小


        /// <summary>
        /// Name visibility also governs the detector, the overall visibility and the guild name,
        /// while the HP bar follows its own flag.
        /// </summary>
        public override void SetDisplayInfo(UINPCDisplayInfo info)
        {
            SetDetecterState(info.IsDisplayName);
            SetVisiable(info.IsDisplayName);
            PlayerName.gameObject.SetActive(info.IsDisplayName);
            GuildName.gameObject.SetActive(info.IsDisplayName);
            CurBloodBar.gameObject.SetActive(info.IsDisplayHPBar);
        }

        public override void SetTutorialMarkActive(bool value, bool isMarkOpen = true)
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
            // NPCIcon and InteractiveIcon are shown alternately: turning the interactive icon on
            // hides the NPC icon, and turning it off shows the NPC icon again. NPCIcon may be
            // absent.
            if (NPCIcon != null)
                NPCIcon.SetActive(!value);
            InteractiveIcon.SetActive(value);
        }

        public override void SetPhantomTargetIconActive(bool value)
        {
            if (PhantomTargetIcon != null)
                PhantomTargetIcon.SetActive(value);
        }

        public override void CheckNearDeadCondition(float sliderValue, PlayerInfoComponent infoComp)
        {
            // infoComp is only checked here, not read; if it or the current main player is
            // missing, nothing is updated.
            if (infoComp == null || MainPlayerInfoComponent.Current == null)
            {
                CommonLogger.Error("[UITargetPlayerBar.CheckNearDeadCondition] Info is null");
                return;
            }

            SetSilderValue(NearDeathEffectBar, sliderValue);
            SetNearDeathUIActive(NearDeathObject, sliderValue);
        }

        public override void Release()
        {
            // SetActive(false) hides the bar at once, since Destroy only takes effect at the end
            // of the frame; base.Release then still runs on the live object.
            RemoveOnDataChangedEvent();
            gameObject.SetActive(false);
            Destroy(gameObject);

            base.Release();
        }

        public void SetGuildName(string value)
        {
            GuildName.text = value;
        }

        /// <summary>
        /// 復活讀條完成後UI再次顯示
        /// </summary>
        public void OnUseRevival()
        {
            SetVisiable(true);
        }

        public override void TurnOn(Renderer render)
        {
            // Owner is read before Initialize and checked after it, so a missing owner or renderer
            // is logged and the bar is destroyed through Release.
            var bloodParentTrans = Owner;

            Initialize();

            if (bloodParentTrans == null || render == null)
            {
                CommonLogger.Error("[UITargetPlayerBar.Start] transform.parent is null");
                Release();
                return;
            }
            var infoComponent = Owner.GetComponent<PlayerInfoComponent>();
            var toggle = bloodParentTrans.GetComponent<MenuToggle>();
            // Shared finish for the NPC, self and other-player paths. It sets the key, visibility,
            // position, info and change events, and sensing with the given range, then registers
            // this bar under the same key. It captures infoComponent, which is null on the NPC
            // path.
            Action<string, float> loadAction = (key, sensorRange) =>
              {
                  SetDestroyKey(key);
                  SetVisiable(true);
                  SetBloodBarPosition(bloodParentTrans);
                  SetCurrentInfoAndDataChangeEvent(infoComponent);
                  SetBloodBarColliderController(infoComponent, render, sensorRange);
                  UINPCIconHelper.UpdateInstanceDict(key, this);
              };

            if (infoComponent == null)
            {
                SetNPCInfo(toggle, bloodParentTrans);
                // NPC owners are keyed by the toggle's name. An owner whose name contains the
                // teleport key uses TelePortIconSensorRange, and any other uses
                // BusinessIconSensorRange.
                loadAction(toggle.name, bloodParentTrans.name.Contains(_telePortKey) ? TelePortIconSensorRange : BusinessIconSensorRange);
                return;
            }

            var info = infoComponent.Info as PlayerInfo;
            if (infoComponent is MainPlayerInfoComponent)
            { 
                // On a battle map the main player's bar keeps its name text and registry entry but
                // skips info events and sensing. It deactivates every active descendant except
                // objects named Locked. GetComponentsInChildren also returns this transform, which
                // is skipped so the root stays active. Children of a Locked object are still
                // deactivated unless they are also named Locked.
                if (SceneManager.Instance.IsBattleMap())
                {
                    SetDestroyKey(info.PlayerName);
                    SetVisiable(true);
                    SetUserInfo(info);
                    SetBloodBarPosition(bloodParentTrans);
                    UINPCIconHelper.UpdateInstanceDict(info.PlayerName, this);

                    Transform[] children = this.GetComponentsInChildren<Transform>();
                    for (var i = 0; i < children.Length; ++i)
                    {
                        if (children[i] == this.transform || children[i].name == "Locked")
                        {
                            continue;
                        }
                        children[i].gameObject.SetActive(false);
                    }
                    return;
                }
                // Outside battle the main player's name uses SelfFontSize and MainPlayerNameColor,
                // and the sensor range passed is -1 rather than a configured field.
                PlayerName.fontSize = SelfFontSize;
                PlayerName.color = MainPlayerNameColor;
                SetUserInfo(info);
                loadAction(info.PlayerName, -1);
                return;
            }

            ChangeStateRate(info);
            SetUserInfo(info);
            // This check uses CurrentSceneType, not IsBattleMap as the main-player path does. In a
            // battle scene the name and guild are hidden and the bar turns red when the main
            // player has no team data or its MemberList lacks this PlayerName.
            if (SceneManager.Instance.CurrentSceneType == SceneType.Battle)
            {
                if (MainPlayerInfoComponent.Current.PlayerInfo.TeamData == null ||
                    !MainPlayerInfoComponent.Current.PlayerInfo.TeamData.MemberList.Contains(info.PlayerName))
                {
                    PlayerName.gameObject.SetActive(false);
                    GuildName.gameObject.SetActive(false);
                    if (CurBloodBar.foregroundWidget != null)
                    {
                        CurBloodBar.foregroundWidget.color = Color.red;
                    }
                }
            }
            loadAction(info.PlayerName, PlayerIconSensorRange);
        }

        protected override void ChangeStateRate(ICharacterBase info)
        {
            base.ChangeStateRate(info);
            // After the base update the main UI mediator is always told of the change, and the PVP
            // mediator only when info is a PlayerInfo.
            BasePlayerInfoMediator<MainUIMediator>.Instance.OnChangeStateRate(info);
            if (info is PlayerInfo)
                BasePlayerInfoMediator<PVPMediator>.Instance.PlayerStateChange((info as PlayerInfo));
        }

        protected void Awake()
        {

            // Subscribed in Awake and removed in OnDestroy so the intro camera's delegate does not
            // keep calling a destroyed bar.
            IntroCameraController.Instance.IntroLastEndDelegate += SetLayerToNGUI;
        }

        protected void OnDestroy()
        {
            IntroCameraController.Instance.IntroLastEndDelegate -= SetLayerToNGUI;

        }

        /// <summary>
        /// 設置玩家的資訊
        /// </summary>
        /// <param name="info"></param>
        private void SetUserInfo(PlayerInfo info)
        {
            PlayerName.text = info.PlayerName;
            GuildName.text = info.GuildName;
        }
        /// <summary>
        /// 設置NPC的資訊
        /// 目前為：傳送點
        /// </summary>
        /// <param name="toggle"></param>
        /// <param name="bloodParentTrans"></param>
        private void SetNPCInfo(MenuToggle toggle, Transform bloodParentTrans)
        {
            // The NPC view hides the slider and the player and guild names and shows NPCName,
            // localized with M plus MenuName (a MenuName of Shop reads the key MShop).
            // BusinessNpcFontSize is set before SetTeleport so a teleport can override it.
            Slider.gameObject.SetActive(false);
            PlayerName.gameObject.SetActive(false);
            GuildName.gameObject.SetActive(false);
            NPCName.gameObject.SetActive(true);
            NPCName.fontSize = BusinessNpcFontSize;
            NPCName.text = Localization.Get("M" + toggle.MenuName);
            SetTeleport(bloodParentTrans.name);
            SetNPCIcon(toggle.MenuName);
        }
        /// <summary>
        /// 設置傳送點的資訊
        /// </summary>
        /// <param name="parentsName"></param>
        private void SetTeleport(string parentsName)
        {
            //是否為傳送點(以名稱來分別)
            if (parentsName.Contains(_telePortKey))
            {
                // Overrides the business font size set by SetNPCInfo and applies the gradient,
                // effect and colour taken from the teleport fields.
                NPCName.fontSize = TeleportFontSize;
                NPCName.applyGradient = IsTelePortGradientOpen;
                NPCName.gradientTop = TelePortGradientTopColor;
                NPCName.gradientBottom = TelePortGradientBottomColor;
                NPCName.effectColor = TelePortEffectColor;
                NPCName.effectDistance = TelePortEffectDistance;
                NPCName.color = TelePortBackgroundColor;
            }
        }
        /// <summary>
        ///     設置NPC的Icon
        /// </summary>
        /// <param name="iconName"></param>
        private void SetNPCIcon(string iconName)
        {
            // MenuName is used as the Icontable key. The icon object is activated only when both
            // the sprite and the key exist; otherwise it stays as the prefab left it.
            if (NPCIconSprite == null)
            {
                CommonLogger.Error("[UITargetPlayerBar.SetNPCIcon] NPCIconSprite is null");
                return;
            }
            if (!BaseData<string, Icontable>.Data.ContainsKey(iconName))
            {
                CommonLogger.Error("[UITargetPlayerBar.SetNPCIcon] Icontable not contain [ " + iconName + " ]");
                return;
            }
            NPCIconSprite.gameObject.SetActive(true);
            NPCIconSprite.spriteName = BaseData<string, Icontable>.Data[iconName].IconID;
        }

        /// <summary>
        /// 當圖片加載完之後設置圖層(為了讓玩家血條能在正確的圖層呈現)
        /// </summary>
        private void SetLayerToNGUI()
        {
            UIlayerSettingHelper.SettingLayer(gameObject, "NGUI", true);
        }
    }
}
