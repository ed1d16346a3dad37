// The skill pages' prefabs (J08) as their prefab files would hold them: the skill slot page the
// main page's skill button loads (four slots on the left, a faction's skills on the right).
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string SkillSlotPage = "ResourcesAB/CommonUINew/SkillSlotPage";

        private static void RegisterSkills()
        {
            // The skill slot page: the left column's four slots (SlotID 1-4), the right panel's ten
            // skill buttons (BtnID 1-10 by the skill group's order), its faction balls, the
            // selected skill's damage and enchant text and the confirm buttons; one tween turns
            // the page in and out.
            Resources.AddPrefab(SkillSlotPage, root =>
            {
                UIObjSkillSlotPageUnite page = root.AddComponent<UIObjSkillSlotPageUnite>();
                root.AddComponent<TweenAlpha>();
                page.TweenController = root.AddComponent<PlayTweenController>();
                page.TweenController.TweenGroup = new UIPlayTween[] { root.AddComponent<UIPlayTween>() };

                page.SlotLeft = Page<UIObjSkillSlotLeft>(root, "SlotLeft");
                page.SlotLeft.Owner = page;
                page.SlotLeft.LeftSlots = new UIObjSkillSlotLeftSlot[4];
                for (int i = 0; i < 4; i++)
                {
                    UIObjSkillSlotLeftSlot slot = Wired<UIObjSkillSlotLeftSlot>(page.SlotLeft.gameObject, "Slot" + (i + 1));
                    slot.Owner = page.SlotLeft;
                    slot.SlotID = i + 1;
                    page.SlotLeft.LeftSlots[i] = slot;
                }

                UIObjSkillSlotRight right = Page<UIObjSkillSlotRight>(root, "SlotRight");
                page.SlotRight = right;
                right.Owner = page;
                right.FactionBall = new GameObject[4];
                right.RightBtns = new UIObjSkillSlotRightBtn[10];
                right.FactionNameLocalization = new[] { "FACTION_1", "FACTION_2", "FACTION_3", "FACTION_4" };
                right.ExclusiveMsgLocalization = "906";
                Wire(right);
                right.BtnScrollView = Child(right.gameObject, "Scroll").AddComponent<UIScrollView>();
                right.SkillInfo = Wired<UIObjSkillSlotRightDamageInfo>(right.gameObject, "SkillInfo");
                right.SkillAbility = Wired<UIObjSkillSlotRightAccessoryInfo>(right.gameObject, "SkillAbility");
                for (int i = 0; i < 10; i++)
                {
                    UIObjSkillSlotRightBtn button = Wired<UIObjSkillSlotRightBtn>(right.gameObject, "Btn" + (i + 1));
                    button.Owner = right;
                    button.BtnID = i + 1;
                    right.RightBtns[i] = button;
                }
            });
        }
    }
}
