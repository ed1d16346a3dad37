// The battle's prefabs as their prefab files would hold them: the mission panel, a mob's model,
// the mobs' HP bar and the intro camera.
using UnityEngine;
using Zenlebex.WB;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string MissionInformation = "ResourcesAB/CommonUINew/MissionInformation";
        public const string TargetHPBar = "ResourcesAB/CommonUI/UITargetHPBar";
        public const string IntroCamera = "ResourcesAB/Camera/IntroCamera";
        public const string MobModel = "ResourcesAB/Mob/50000101";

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

            // A mob's model: its body (with the shader controller over it), the head mount the HP
            // bar follows (Root/A_Icon) and the shadow under it.
            Resources.AddPrefab(MobModel, root =>
            {
                root.AddComponent<Animator>();
                GameObject model = Child(root, "Model");
                model.AddComponent<SkinnedMeshRenderer>().materials = new[] { new Material(Shader.Find("WB_Model/Standard")) };
                root.AddComponent<MobShaderController>().ModelRender = new[] { model };
                Child(Child(root, "Root"), "A_Icon");
                Child(root, "Shadow").AddComponent<ShadowCreator>();
            });

            // The HP bar over a mob: its panel, the HP slider and the name.
            Resources.AddPrefab(TargetHPBar, root =>
            {
                root.AddComponent<UIPanel>();
                OBDATEC.UITargetHPBar bar = root.AddComponent<OBDATEC.UITargetHPBar>();
                bar.BloodScale = Vector3.one;
                bar.CurBloodBar = Child(root, "HPBar").AddComponent<UISlider>();
                bar.HpBarSlider = bar.CurBloodBar.gameObject.AddComponent<UISprite>();
                bar.NearDeathEffectBar = Child(root, "NearDeathBar").AddComponent<UISlider>();
                bar.NearDeathObject = bar.NearDeathEffectBar.gameObject;
                bar.NameGroup = Child(root, "NameGroup").transform;
                bar.NameLabel = Child(bar.NameGroup.gameObject, "Name").AddComponent<UILabel>();
            });

            // The camera that plays a map's intro; it stays off until an intro is set up.
            Resources.AddPrefab(IntroCamera, root =>
            {
                root.AddComponent<Camera>();
                root.AddComponent<IntroCameraController>();
            });
        }
    }
}
