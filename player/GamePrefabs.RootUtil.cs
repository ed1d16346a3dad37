// The prefabs the town's post-load sequence (UIRootUtility) loads as their prefab files would hold
// them: the target ring (SelectCircle2D, set up at town entry) and the reward pop-up
// (AnimationSpecialGet, which the login bonus shows for the day's reward).
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        private static void RegisterRootUtil()
        {
            Resources.AddPrefab("ResourcesAB/CommonUINew/SelectCircle2D", root =>
            {
                root.AddComponent<SelectCircle2D>().Circle = Child(root, "Circle").transform;
            });

            // Its background takes the tap that closes it once the animation has run.
            Resources.AddPrefab("ResourcesAB/AnimationUI/AnimationUI_SpecialGet", root =>
            {
                root.SetActive(false);
                AnimationSpecialGet get = root.AddComponent<AnimationSpecialGet>();
                Set(get, "_title", Child(root, "Title").AddComponent<UILabel>());
                Set(get, "_receiveMsg", Child(root, "Message").AddComponent<UILabel>());
                GameObject background = Child(root, "BG");
                background.AddComponent<BoxCollider>();
                Set(get, "_clickableBG", background.AddComponent<UIButton>());
                Set(get, "_rewardTexture", Child(root, "Texture").AddComponent<UITexture>());
                Set(get, "_rewardIcon", Child(root, "Icon").AddComponent<UISprite>());
                root.SetActive(true);
            });
        }
    }
}
