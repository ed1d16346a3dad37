// The town's prefabs as their prefab files would hold them: the intro camera, and the name and HP
// bar over a player (PlayerInfoComponent spawns it from the CommonUI pool under the HUD).
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string PlayerTargetHPBar = "ResourcesAB/CommonUI/UIPlayerTargetHPBar";
        public const string IntroCamera = "ResourcesAB/Camera/IntroCamera";

        private static void RegisterTown()
        {
            // The camera the scene intros fly; it stands switched off until a path plays.
            Resources.AddPrefab(IntroCamera, root =>
            {
                root.AddComponent<Camera>();
                root.AddComponent<IntroCameraController>();
            });

            Resources.AddPrefab(PlayerTargetHPBar, root =>
            {
                root.AddComponent<UIPanel>();
                UITargetPlayerBar bar = root.AddComponent<UITargetPlayerBar>();
                bar.BloodScale = Vector3.one;
                bar.CurBloodBar = Child(root, "HPBar").AddComponent<UISlider>();
                bar.Slider = bar.CurBloodBar;
                bar.NearDeathEffectBar = Child(root, "NearDeathBar").AddComponent<UISlider>();
                bar.NearDeathObject = Child(root, "NearDeath");
                bar.NameGroup = Child(root, "NameGroup").transform;
                bar.PlayerName = Child(bar.NameGroup.gameObject, "PlayerName").AddComponent<UILabel>();
                bar.GuildName = Child(bar.NameGroup.gameObject, "GuildName").AddComponent<UILabel>();
                bar.NPCName = Child(bar.NameGroup.gameObject, "NPCName").AddComponent<UILabel>();
            });
        }
    }
}
