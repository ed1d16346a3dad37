// The raid's pieces as the prefab and scene files would hold them: the mission NPC's raid
// boss button (its task menu opens the mission screen on the raid boss tab), the raid parts of a
// quest's cell in the mission screen (RaidMissionBtnController: the boss's icon, HP bar, HP and
// percent, the time left), the raid's map 40000102, a battle map like 40000101, and the boss's head
// bar (UIBossBar) that the battle maps load.
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GameScenes
    {
        public const string RaidMap = "40000102";
    }

    public static partial class GamePrefabs
    {
        /// <summary>
        /// The task menu's second button: the mission screen on the raid boss tab.
        /// </summary>
        private static void AddRaidEntry(MenuToggle npc)
        {
            npc.ButtonLocalizes.Add("953");
            npc.PrefabName.Add("UIMissionElement");
            npc.MessageName.Add("ClickRaidBossBtn");
        }

        /// <summary>
        /// The boss's head bar (UIBossBar downloads it on first use): the boss's name, its HP slider
        /// and filled sprite, and the fade its tweener plays in and out.
        /// </summary>
        private static void RegisterBossBar()
        {
            Resources.AddPrefab("ResourcesAB/CommonUINew/UIBossHPBar", root =>
            {
                UIBossBar bar = root.AddComponent<UIBossBar>();
                TweenAlpha fade = root.AddComponent<TweenAlpha>();
                fade.from = 0f;
                fade.enabled = false;
                bar.BloodTweener = root.AddComponent<UIPlayTween>();
                bar.NameLabel = Child(root, "BossName").AddComponent<UILabel>();
                bar.BloodSlider = Child(root, "BossHPBar").AddComponent<UISlider>();
                GameObject filled = Child(root, "BossHPFilled");
                bar.FilledController = filled.AddComponent<UIFilledSpriteController>();
                bar.FilledController.FilledSprites = new[] { Child(filled, "Filled").AddComponent<UISprite>() };
            });
        }

        /// <summary>
        /// A quest cell's raid parts, which UIMissionElement fills for a raid boss quest.
        /// </summary>
        private static void AddRaidParts(GameObject cell)
        {
            RaidMissionBtnController raid = cell.AddComponent<RaidMissionBtnController>();
            raid.TimeLabel = Child(cell, "RaidTime").AddComponent<UILabel>();
            raid.RaidIcon = Child(cell, "RaidIcon").AddComponent<UISprite>();
            raid.HpLeft = Child(cell, "RaidHpBar").AddComponent<UISprite>();
            raid.HpLabel = Child(cell, "RaidHp").AddComponent<UILabel>();
            raid.HpPercent = Child(cell, "RaidHpPercent").AddComponent<UILabel>();
        }
    }
}
