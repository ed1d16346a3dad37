// The battle's prefabs as their prefab files would hold them: the mission panel, a mob's model,
// the mobs' HP bar and the intro camera.
using UnityEngine;
using Zenlebex.WB;

namespace Player
{
    public static partial class GamePrefabs
    {
        /// <summary>A name and a value label under one displayer.</summary>
        private static OBDATEC.AbilityDisplayer Displayer(GameObject go)
        {
            OBDATEC.AbilityDisplayer displayer = go.AddComponent<OBDATEC.AbilityDisplayer>();
            displayer.NameLabel = Child(go, "Name").AddComponent<UILabel>();
            displayer.ValueLabel = Child(go, "Value").AddComponent<UILabel>();
            return displayer;
        }

        /// <summary>A row of one-character labels (the floating text's digits).</summary>
        private static UILabel[] Labels(GameObject set, int count)
        {
            UILabel[] labels = new UILabel[count];
            for (int i = 0; i < count; i++)
            {
                labels[i] = Child(set, set.name + i).AddComponent<UILabel>();
            }
            return labels;
        }

        public const string MissionInformation = "ResourcesAB/CommonUINew/MissionInformation";
        public const string TargetHPBar = "ResourcesAB/CommonUI/UITargetHPBar";
        public const string DamageLabel = "ResourcesAB/CommonUI/Damage Label";
        public const string MobModel = "ResourcesAB/Mob/50000101";
        public const string MissionReward = "ResourcesAB/CommonUINew/UIMissionReward";
        public const string MissionRewardIcon = "ResourcesAB/CommonUINew/UIMissionRewardIcon";
        public const string CountDownSecond = "ResourcesAB/AnimationUI/AnimationUI_CountDown_Second";
        public const string CountDownMinute = "ResourcesAB/AnimationUI/AnimationUI_CountDown_Minute";

        private static void RegisterBattle()
        {
            // The mission panel: the four labels (mission name, progress, time left, wait time)
            // each under its own text object, the start button, and the kill-count target.
            Resources.AddPrefab(MissionInformation, root =>
            {
                UIMissionInformation info = root.AddComponent<UIMissionInformation>();
                string[] labels = { "MissionName", "Process", "RemainTime", "WaitStartTime" };
                info.InformationLabel = new UILabel[labels.Length];
                info.TextObject = new GameObject[labels.Length];
                for (int i = 0; i < labels.Length; i++)
                {
                    info.TextObject[i] = Child(root, labels[i]);
                    info.InformationLabel[i] = info.TextObject[i].AddComponent<UILabel>();
                }
                info.WaitStart = Child(root, "WaitStart");
                info.StartButton = Child(root, "StartButton").AddComponent<UIButton>();
                info.FlashEffect = Child(root, "FlashEffect");
                GameObject kill = Child(root, "TargetKill");
                MissionTargetKillController killTarget = kill.AddComponent<MissionTargetKillController>();
                killTarget.Type = BaseMissionTargetController.MissionTargetType.Kill;
                killTarget.CountLabels = new[] { Child(kill, "Count").AddComponent<UILabel>() };
                killTarget.MaxLabels = new[] { Child(kill, "Max").AddComponent<UILabel>() };
            });

            // The count-down of the last seconds: its animation, the label of any number and one
            // label for each of 9 to 1; and the minutes-left notice, one label.
            Resources.AddPrefab(CountDownSecond, root =>
            {
                root.AddComponent<Animator>();
                MissionCountDownSecondController countDown = root.AddComponent<MissionCountDownSecondController>();
                countDown.CountDownLable = Child(root, "Label").AddComponent<UILabel>();
                UILabel[] nums = new UILabel[10];
                for (int i = 1; i < nums.Length; i++)
                {
                    nums[i] = Child(root, "Num" + i).AddComponent<UILabel>();
                }
                countDown.CountDownNum1 = nums[1];
                countDown.CountDownNum2 = nums[2];
                countDown.CountDownNum3 = nums[3];
                countDown.CountDownNum4 = nums[4];
                countDown.CountDownNum5 = nums[5];
                countDown.CountDownNum6 = nums[6];
                countDown.CountDownNum7 = nums[7];
                countDown.CountDownNum8 = nums[8];
                countDown.CountDownNum9 = nums[9];
            });
            Resources.AddPrefab(CountDownMinute, root =>
                root.AddComponent<OBDATEC.AbilityDisplayerPlus>().Labels = new[] { Child(root, "Label").AddComponent<UILabel>() });

            Resources.AddPrefab(MobModel, BuildMobModel);

            // The HP bar over a mob: its panel, the HP slider, the name and the marks, and the
            // range its detector senses the player in.
            Resources.AddPrefab(TargetHPBar, root =>
            {
                root.AddComponent<UIPanel>();
                OBDATEC.UITargetHPBar bar = root.AddComponent<OBDATEC.UITargetHPBar>();
                bar.BloodScale = Vector3.one;
                bar.MobBaseSphereSensorDefaultRange = 5f;
                bar.CurBloodBar = Child(root, "HPBar").AddComponent<UISlider>();
                bar.HpBarSlider = bar.CurBloodBar.gameObject.AddComponent<UISprite>();
                bar.NearDeathEffectBar = Child(root, "NearDeathBar").AddComponent<UISlider>();
                bar.NearDeathObject = bar.NearDeathEffectBar.gameObject;
                bar.NameGroup = Child(root, "NameGroup").transform;
                bar.NameLabel = Child(bar.NameGroup.gameObject, "Name").AddComponent<UILabel>();
                // The mark over a mob a tutorial lesson points at, and the icons over one in reach.
                bar.TutorialMark = Child(root, "TutorialMark");
                bar.TutorialMarkGroup = new System.Collections.Generic.List<GameObject>();
                bar.ExclamationIcon = Child(root, "ExclamationIcon");
                bar.InteractiveIcon = Child(root, "InteractiveIcon");
            });

            // The floating text over an actor: six digit labels, the critical tag's labels, seven
            // critical digit labels and the buff's label, icon and back, each set fading and rising
            // in its tween group (1 digit, 2 critical tag, 3 buff, 4 critical digit) played by the
            // UIPlayTween, whose end puts the label back; the UIFollowTarget keeps it over its target.
            Resources.AddPrefab(DamageLabel, root =>
            {
                OBDATEC.UIFloatingTweenVersion label = root.AddComponent<OBDATEC.UIFloatingTweenVersion>();
                label.FollowWidget = root.AddComponent<OBDATEC.UIFollowTarget>();
                label.TweenController = root.AddComponent<UIPlayTween>();
                label.TweenController.includeChildren = true;
                label.TweenController.resetOnPlay = true;
                label.TweenController.onFinished.Add(new EventDelegate(label, "OnEndAction"));
                GameObject[] sets = { Child(root, "Digit"), Child(root, "Critical"), Child(root, "Buff"), Child(root, "CriticalDigit") };
                label.DigitLabel = Labels(sets[0], 6);
                label.CriticalLabel = Labels(sets[1], 2);
                label.CriticalDigitLabel = Labels(sets[3], 7);
                label.Buff = sets[2].AddComponent<UIWidget>();
                label.BuffLabel = Child(sets[2], "BuffLabel").AddComponent<UILabel>();
                label.BuffIcon = Child(sets[2], "BuffIcon").AddComponent<UISprite>();
                label.BuffBG = Child(sets[2], "BuffBG").AddComponent<UISprite>();
                TweenAlpha[] alphas = new TweenAlpha[sets.Length];
                TweenPosition[] positions = new TweenPosition[sets.Length];
                for (int i = 0; i < sets.Length; i++)
                {
                    alphas[i] = sets[i].AddComponent<TweenAlpha>();
                    alphas[i].to = 0f;
                    positions[i] = sets[i].AddComponent<TweenPosition>();
                    positions[i].to = new Vector3(0f, 60f, 0f);
                    alphas[i].tweenGroup = positions[i].tweenGroup = i + 1;
                    alphas[i].enabled = positions[i].enabled = false;
                }
                TweenScale scale = sets[3].AddComponent<TweenScale>();
                scale.from = new Vector3(2f, 2f, 1f);
                scale.tweenGroup = 4;
                scale.enabled = false;
                Set(label, "_allTweenAlpha", alphas);
                Set(label, "_allTweenPos", positions);
                Set(label, "_allTweenScale", new[] { scale });
            });

            // The result screen: title, rank, page 1 (the counted values: eleven elements, each with
            // its displayer and bonus icon) and page 2 (the item grid under its three section
            // titles), the skip panel and the tweens between the pages.
            // A reward's icon on the result screen: its sprite, its name and count.
            GameObject rewardIcon = Resources.AddPrefab(MissionRewardIcon, root =>
            {
                OBDATEC.UIMissionRewardIconController icon = root.AddComponent<OBDATEC.UIMissionRewardIconController>();
                icon.IconSprite = Child(root, "Icon").AddComponent<UISprite>();
                icon.IconDisplayer = root.AddComponent<OBDATEC.AbilityDisplayerPlus>();
                icon.IconDisplayer.Labels = new[] { Child(root, "Name").AddComponent<UILabel>(), Child(root, "Count").AddComponent<UILabel>() };
            });
            Resources.AddPrefab(MissionReward, root =>
            {
                UIMissionReward reward = root.AddComponent<UIMissionReward>();
                reward.Title = Child(root, "Title").AddComponent<UILabel>();
                // The counted values' names, by ValueIndex: time, money, RP, exp, kills, hits.
                reward.Localize = new string[19];
                reward.Localize[2] = "RESULT_TIME";
                reward.Localize[3] = "RESULT_MONEY";
                reward.Localize[10] = "RESULT_RP";
                reward.Localize[11] = "RESULT_EXP";
                reward.Localize[13] = "RESULT_KILL";
                reward.Localize[14] = "RESULT_HIT";
                reward.Rank = Child(root, "Rank").AddComponent<UISprite>();
                reward.RankIcon = Child(root, "RankIcon").AddComponent<UITexture>();
                reward.ItemTitle = Child(root, "ItemTitle").AddComponent<UILabel>();
                reward.TweenerSet = Child(root, "TweenerSet");
                reward.SkipPanel = Button(root, "SkipPanel", reward, "OnSkip").gameObject;
                reward.NormalRewardSet = Child(reward.TweenerSet, "NormalRewardSet");
                reward.RaidRewardSet = Child(reward.TweenerSet, "RaidRewardSet");
                reward.TweenPos1 = reward.NormalRewardSet.AddComponent<TweenPosition>();
                reward.TweenPos1.onFinished.Add(new EventDelegate(reward, "StartItemShow"));
                reward.TweenPos2 = reward.RaidRewardSet.AddComponent<TweenPosition>();
                // The page tweens wait for the confirm button (GotoPage2).
                reward.TweenPos1.enabled = false;
                reward.TweenPos2.enabled = false;
                reward.Page1Element = new GameObject[11];
                reward.RewardDisplayerPage1 = new OBDATEC.AbilityDisplayer[11];
                reward.BonusIcon = new GameObject[11];
                for (int i = 0; i < reward.Page1Element.Length; i++)
                {
                    // The last element is the confirm button, shown once a page is done.
                    reward.Page1Element[i] = i == 10 ? Button(reward.NormalRewardSet, "ConfirmButton", reward, "OnConfirm").gameObject : Child(reward.NormalRewardSet, "Element" + i);
                    reward.RewardDisplayerPage1[i] = Displayer(reward.Page1Element[i]);
                    reward.BonusIcon[i] = Child(reward.Page1Element[i], "BonusIcon");
                }
                // The raid set's seven values (RiadRewardDiaplyState).
                reward.RaidTypeRewardDisplayInfo = new OBDATEC.AbilityDisplayer[7];
                for (int i = 0; i < reward.RaidTypeRewardDisplayInfo.Length; i++)
                {
                    reward.RaidTypeRewardDisplayInfo[i] = Displayer(Child(reward.RaidRewardSet, "Raid" + i));
                }
                reward.NextScoreRewardIcon = Child(reward.RaidRewardSet, "NextScoreRewardIcon").AddComponent<UISprite>();
                reward.RewardBar = Child(reward.NormalRewardSet, "RewardBar").AddComponent<UIProgressBar>();
                reward.RewardBar2 = Child(reward.RaidRewardSet, "RewardBar2").AddComponent<UIProgressBar>();
                GameObject page2 = Child(reward.TweenerSet, "Page2");
                reward.Page2Element = new[] { Child(page2, "Frame") };
                reward.Page2PreBackground = new GameObject[0];
                page2.AddComponent<UIPanel>();
                page2.AddComponent<UIScrollView>();
                reward.ItemGrid = Child(page2, "ItemGrid").AddComponent<UIGrid>();
                reward.ItemInfo = Child(page2, "ItemInfo").AddComponent<UILabel>();
                reward.ItemPlayTween = page2.AddComponent<UIPlayTween>();
                reward.ItemPlayTween.onFinished.Add(new EventDelegate(reward, "OnItemShowFinished"));
                reward.ItemNormalIcon = reward.ItemRareIcon = rewardIcon;
                reward.Page2TitleLabel = new UILabel[3];
                reward.Page2TitleLocalize = new[] { "507", "RESULT_ITEMS", "RESULT_BONUS_ITEMS" };
                for (int i = 0; i < reward.Page2TitleLabel.Length; i++)
                {
                    reward.Page2TitleLabel[i] = Child(Child(page2, "Section" + i), "Title").AddComponent<UILabel>();
                }
            });
        }

        /// <summary>
        /// The battle HUD's state parts beside its skill slots (children of the action UI that
        /// UISkills looks up by name): the EXP bar, the state background, the HP, MP and SG bars
        /// (UISlider) with the HP and MP titles and values, the level label, the near-death
        /// marks and the low-HP bar, which UIUserState fills from the player's state; and the
        /// reset, skill page (left and right) and trace buttons.
        /// </summary>
        public static void AddStateParts(GameObject actionUI, MonoBehaviour skills)
        {
            Child(actionUI, "EXPBar").AddComponent<UISlider>();
            Child(actionUI, "BGTotalState").AddComponent<UISprite>();
            foreach (string bar in new[] { "HPBar", "MPBar", "SGBar" })
            {
                Child(actionUI, bar).AddComponent<UISlider>().gameObject.AddComponent<UISprite>();
            }
            Child(actionUI, "LabelHP").AddComponent<UILabel>().text = "HP";
            Child(actionUI, "LabelMP").AddComponent<UILabel>().text = "MP";
            GameObject nearDeath = Child(actionUI, "NearDeath");
            GameObject nearDeathFrame = Child(actionUI, "NearDeathFrame");
            GameObject nearDeathBar = Child(actionUI, "NearDeathBar");
            Zenlebex.Framework.UIUserState state = actionUI.AddComponent<Zenlebex.Framework.UIUserState>();
            state.HPValue = Child(actionUI, "HPValue").AddComponent<UILabel>();
            state.MPValue = Child(actionUI, "MPValue").AddComponent<UILabel>();
            state.SGValue = Child(actionUI, "SGValue").AddComponent<UILabel>();
            state.LVValue = Child(actionUI, "LVValue").AddComponent<UILabel>();
            state.NearDeathTweener = nearDeath.AddComponent<TweenAlpha>();
            state.NearDeathTweenerWidget = nearDeath.AddComponent<UIWidget>();
            state.NearDeathRootFrameUI = nearDeathFrame;
            state.NearDeathRootFrameWidget = nearDeathFrame.AddComponent<UIWidget>();
            state.NearDeathSilder = nearDeathBar.AddComponent<UISlider>();
            state.NearDeathSilderTweener = nearDeathBar.AddComponent<TweenColor>();
            state.NearDeathSilderFrameTweener = nearDeathBar.AddComponent<TweenAlpha>();
            state.NearDeathTweener.enabled = state.NearDeathSilderTweener.enabled = state.NearDeathSilderFrameTweener.enabled = false;
            Set(state, "_lowHpBar", Child(actionUI, "LowHPBar").AddComponent<UISprite>());
            Button(actionUI, "BtnReset");
            Button(actionUI, "BtnSkillPrev", skills, "ClickLeft1Button");
            Button(actionUI, "BtnSkillNext", skills, "ClickRight1Button");
            Button(actionUI, "BtnTrace");
        }

        /// <summary>
        /// A mob's model: its body (with the shader controller over it), the head mount the HP bar
        /// follows (Root/A_Icon), the bar's detector, the shadow under it and its voice (VoiceController,
        /// which finds its voice by the model's name).
        /// </summary>
        private static void BuildMobModel(GameObject root)
        {
            root.AddComponent<Animator>();
            GameObject model = Child(root, "Model");
            model.AddComponent<SkinnedMeshRenderer>().materials = new[] { new Material(Shader.Find("WB_Model/Standard")) };
            root.AddComponent<MobShaderController>().ModelRender = new[] { model };
            Child(Child(root, "Root"), "A_Icon");
            Detector(root);
            Child(root, "Shadow").AddComponent<ShadowCreator>();
            root.AddComponent<OBDATEC.VoiceController>();
        }
    }
}
