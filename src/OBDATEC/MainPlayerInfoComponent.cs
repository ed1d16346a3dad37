using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol.EntityBase;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// The own player's component. The one made last is Current until it is destroyed.
    /// </summary>
    public class MainPlayerInfoComponent : PlayerInfoComponent
    {
        private static MainPlayerInfoComponent _current;

        /// <summary>
        /// Which stand painting (a drama group) MapViewInfo has asked for last.
        /// </summary>
        public PlayerInfo.StandPaintingTypeIndex StandPaintingType;

        /// <summary>
        /// Plays a stand painting's drama group; the callback runs when it ends.
        /// </summary>
        public void DisplayStandPainting(int groupID, System.Action callback)
        {
            DramaManager.Instance.SetGroup(groupID, callback);
        }

        /// <summary>
        /// While false, SetMovingState leaves the moving state as it is.
        /// </summary>
        public bool MovingStateActive = true;

        private MovingState _movingState;

        /// <summary>
        /// Set while the player stands in an enemy's skill range and has been warned once.
        /// </summary>
        private bool _isSurprise;

        public static MainPlayerInfoComponent Current
        {
            get { return _current; }
        }

        public static bool IsCurrentNull()
        {
            return _current == null;
        }

        public PlayerInfo PlayerInfo
        {
            get { return Info as PlayerInfo; }
        }

        /// <summary>
        /// The main player's character is always its PlayerInfo.
        /// </summary>
        public new PlayerInfo Info
        {
            get { return base.Info as PlayerInfo; }
        }

        protected override void Awake()
        {
            base.Awake();
            _current = this;
            Singleton<UserInputManager>.Instance.UIEvent.AddClickSkillSlotEvent(OnClickSkillSlot);
            Singleton<UserInputManager>.Instance.UIEvent.AddPressCDButtonEvent(OnPressCDButton);
        }

        /// <summary>
        /// The own player's actor is linked before it spawns, so its setup handlers (position,
        /// target, facing and the rest) are run at once, as the spawner does for other players.
        /// </summary>
        public override void Init(ICharacterBase info)
        {
            base.Init(info);
            info.Setup();
        }

        /// <summary>
        /// The own player carries the camera that follows it and the touch input that turns that
        /// camera (ChatList and BattleChatList look the touch controller up on "MainPlayerInfo"),
        /// the auto-walk (MainPlayerAutoMove with the path seeker it asks) that steers its
        /// movement controller to a target and sends where it stopped, and the controller that
        /// walks it by the joystick.
        /// </summary>
        protected override void Start()
        {
            // Its voice reads the player's info as it wakes, and the base Start registers it for a
            // quest's start voices.
            gameObject.AddComponent<VoiceController>();
            base.Start();
            gameObject.AddComponent<ThreePersonCameraController>();
            gameObject.AddComponent<TouchScriptController>();
            gameObject.AddComponent<Seeker>();
            MainPlayerAutoMove autoMove = gameObject.AddComponent<MainPlayerAutoMove>();
            autoMove.Controller = _navi;
            autoMove.Dummy = CharacterParament.CreateDummy(transform);
            autoMove.Info = Info;
            gameObject.AddComponent<MainPlayerCharacterController>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (UserInputManager.IsExistInstance)
            {
                UserInputManager.Instance.UIEvent.RemoveClickSkillSlotEvent(OnClickSkillSlot);
                UserInputManager.Instance.UIEvent.RemovePressCDButtonEvent(OnPressCDButton);
            }
            if (_current == this)
                _current = null;
        }

        public void SetMovingState(MovingState state)
        {
            if (!MovingStateActive)
                return;
            _movingState = state;
        }

        /// <summary>
        /// The NPC store's price text for the player. No discount applies to the player: the
        /// server takes the table price (StoreData.MoneyVal).
        /// </summary>
        public string SetPriceTextAfterDiscount(long price)
        {
            return price.ToString();
        }

        /// <summary>
        /// Shows the player's weapon state on the battle HUD's weapon button, when there is one.
        /// </summary>
        public void SetWeaponStateIcon()
        {
            if (UIRootUISkillController.Instance != null && UIRootUISkillController.Instance.WeaponState != null)
                UIRootUISkillController.Instance.WeaponState.SetIcon(PlayerInfo.CurrnetWeaponState);
        }

        /// <summary>
        /// The spawned mob nearest to the player. mobID 0 takes any mob and mobType -1 any type.
        /// Null when none fits.
        /// </summary>
        public GameObject FindNearestMobByID(int mobID, int mobType)
        {
            GameObject nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (MobInfoComponent mob in Singleton<UnitySpawnContainer>.Instance.MobComponents.Values)
            {
                if (mob == null)
                    continue;
                MobInfo info = mob.Info as MobInfo;
                if (info == null || (mobID != 0 && info.MobID != mobID))
                    continue;
                if (mobType != -1 && (!MobMainData.Data.ContainsKey(info.MobID) || MobMainData.Data[info.MobID].MobType != mobType))
                    continue;
                float distance = (mob.transform.position - transform.position).sqrMagnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = mob.gameObject;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Shakes the view by the CameraShakeData row after the delay in seconds.
        /// </summary>
        public void ScreenShake(int screenShakeID, float screenShakeDelay)
        {
            StartCoroutine(ShakeLater(screenShakeID, screenShakeDelay));
        }

        private IEnumerator ShakeLater(int screenShakeID, float screenShakeDelay)
        {
            if (screenShakeDelay > 0f)
                yield return new WaitForSeconds(screenShakeDelay);
            SimpleShakeCameraController shaker = GetComponent<SimpleShakeCameraController>();
            if (shaker == null)
                shaker = gameObject.AddComponent<SimpleShakeCameraController>();
            shaker.ShakeByID(screenShakeID);
        }

        public bool IsSurprise()
        {
            return _isSurprise;
        }

        public void SetSurprise(bool isSurprise)
        {
            _isSurprise = isSurprise;
        }

        /// <summary>
        /// The server reset the skill cool-downs: the skill buttons start over.
        /// </summary>
        public void ResetCD()
        {
            UIRootUISkillController.Instance.ActionUI.ResetCDButton();
        }

        /// <summary>
        /// The server reports a dodged hit: the player plays the dodge motion.
        /// </summary>
        public void ShowDodge()
        {
            OnDodge();
        }

        /// <summary>
        /// Keeps the player turned toward its target for the given seconds.
        /// </summary>
        public void LookAtTarget(float timeToLookAtTarget)
        {
            StartCoroutine(LookAtTargetFor(timeToLookAtTarget));
        }

        private IEnumerator LookAtTargetFor(float time)
        {
            float end = Time.time + time;
            do
            {
                CheckAndFaceToTarget();
                yield return null;
            }
            while (Time.time < end);
        }

        public bool IsAlive()
        {
            return PlayerInfo.DeadFlag == (int)DeadFlagIndex.Live;
        }

        /// <summary>
        /// Skill buttons act while the player is alive and its movement is not held by a scripted
        /// scene (MovingStateActive).
        /// </summary>
        public bool IsCanUseCDButton
        {
            get { return MovingStateActive && IsAlive(); }
        }

        /// <summary>
        /// A key stands for a skill button: the press goes the way a touch on the button goes.
        /// </summary>
        public void KeybroadPressCDButton(int skillID, bool isPress)
        {
            if (isPress && !IsCanUseCDButton)
                return;
            Singleton<UserInputManager>.Instance.UIEvent.PressCDButton(skillID, isPress, false, false);
        }

        /// <summary>
        /// Turns the player to its current target, if that target is spawned.
        /// </summary>
        public void CheckAndFaceToTarget()
        {
            GameObject target;
            if (Singleton<UnitySpawnContainer>.Instance.GameObjects.TryGetValue(_targetID, out target) && target != null)
            {
                Vector3 to = target.transform.position;
                to.y = transform.position.y;
                transform.LookAt(to);
            }
        }

        /// <summary>
        /// A skill slot tapped (1 to 9, as UISkills numbers them) while the player may act casts
        /// the slot's skill at the current target.
        /// </summary>
        private void OnClickSkillSlot(int slot)
        {
            int skillID = BasePlayerInfoMediator<SkillMediator>.Instance.GetSkillBySlot(slot - 1);
            if (skillID != 0 && IsCanUseCDButton)
                PlayerInfo.SendRPCCastSkill(skillID, _targetID);
        }

        /// <summary>
        /// The attack (the attack button's skill, which the keyboard's Space presses) pressed down
        /// while the player may act attacks the current target.
        /// </summary>
        private void OnPressCDButton(int skillID, bool isPressed, bool isDragOut, bool isCD)
        {
            if (skillID == AttackSkillID && isPressed && !isCD && IsCanUseCDButton)
                PlayerInfo.SendRPCCastSkill(skillID, _targetID);
        }

        public const int AttackSkillID = 10000000;

        /// <summary>
        /// The server launched one of the player's skills: the skill buttons holding it (or its
        /// group) go into the skill's cool-down (Skill_Damage CDTime).
        /// </summary>
        protected override void OnSkillLaunching(int skillID)
        {
            base.OnSkillLaunching(skillID);
            float cdTime = global::Common.SkillCommon.FindParam(BaseData<int, SkillDamageData>.Data[skillID].CDTime, BasePlayerInfoMediator<EquipMediator>.Instance.EnchantTable);
            UserInputManager.Instance.UIEvent.ClickCDButton(skillID, BaseData<int, SkillMainData>.Data[skillID].GroupID, cdTime);
        }

        /// <summary>
        /// The player's HP and SP (current and most), as the server sends them, go to the HUD (UserState: the bars, and
        /// the skill buttons' cost checks); so does the savior gauge, full at the constant SaviorEnergy.
        /// </summary>
        protected override void OnDataChange(string type, int attackerID, int prevData, int afterData, bool isCrit, bool needShowDigit, bool ignoreHitTag, int healHP, int healSP)
        {
            base.OnDataChange(type, attackerID, prevData, afterData, isCrit, needShowDigit, ignoreHitTag, healHP, healSP);
            Dictionary<string, int> data = PlayerInfo.CombatInfo.FinalAttrData;
            if (type == "HP_CUR" || type == "HP_MAX")
                UserInputManager.Instance.UserState.HpChange(data["HP_CUR"], data["HP_MAX"]);
            else if (type == "SP_CUR" || type == "SP_MAX")
                UserInputManager.Instance.UserState.MpChange(data["SP_CUR"], data["SP_MAX"]);
            else if (type == "SAVIOR_CUR")
                UserInputManager.Instance.UserState.SGChange(data["SAVIOR_CUR"], BaseData<string, Constant>.Data["SaviorEnergy"].Value01);
        }

        /// <summary>
        /// Dead and waiting for the player's choice (DeadNeedShowUI), the death menu opens; alive
        /// again, it closes.
        /// </summary>
        protected override void OnDeadFlagChanged(byte property, object value)
        {
            base.OnDeadFlagChanged(property, value);
            if ((int)value == (int)DeadFlagIndex.DeadNeedShowUI && DeadMenu.Instance != null)
                DeadMenu.Instance.Open();
            else if ((int)value == (int)DeadFlagIndex.Live)
                DeadMenu.Close();
        }

        public void SendGMMessage(string command)
        {
            PlayerInfo.SendRPCSendGMCommand(command);
        }

        private System.Action<string> _displayMessageEvent;

        /// <summary>
        /// The GM window hangs here to show what the server answers to GM commands.
        /// </summary>
        public void AddDisplayMessageEvent(System.Action<string> action) { _displayMessageEvent += action; }
        public void RemoveDisplayMessageEvent(System.Action<string> action) { _displayMessageEvent -= action; }

        protected override void OnReceiveGMMessage(string message)
        {
            if (_displayMessageEvent != null)
            {
                _displayMessageEvent(message);
            }
        }

        /// <summary>
        /// Shows or hides the battle interface (the UIType.Battle channel).
        /// </summary>
        public void OnDisplayBattleUI(bool isShow)
        {
            UserInputManager.Instance.UIEvent.UIVisiable((int)UIType.Battle, isShow, "MainPlayerInfoComponent.OnDisplayBattleUI");
        }

        /// <summary>
        /// Closes the screens opened over the game (those UIStateRecorder keeps).
        /// </summary>
        public void OnCloseOtherUI()
        {
            UIStateRecorder.Instance.TurnOffAllOpenedUI();
        }
    }
}
