// The town places' prefabs as their prefab files would hold them: a town NPC (BusinessNpc), an NPC's task menu
// (UIAllTaskMenuController, loaded by itself the first time an NPC opens it): the three tags, the
// NPC's picture and the five option buttons, which fade in and out with the menu's tween.
using OBDATEC;
using UnityEngine;
using Zenlebex.WB;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string AllTaskMenu = "ResourcesAB/CommonUINew/UIAllTaskMenuController";

        /// <summary>
        /// A town NPC on its model (the object the auto-walk finds by name): the model's renderer
        /// and the NPC's prefab, named as UINPCIconHelper names the prefab of its type (MenuName),
        /// with its collider (clicked), its MenuToggle (opens its menu), the head point its bar
        /// follows (Root/A_Icon) and its bar's detector (GameScenes.NpcBars), which offers the HUD's
        /// interact button to the toggle while the player is in reach, and its voice (VoiceController,
        /// which finds its voice by the prefab's name), which greets and says goodbye as its menu opens and closes.
        /// </summary>
        internal static MenuToggle BusinessNpc(GameObject model, string menuName, MenuToggle.UIType type)
        {
            Child(model, "Model").AddComponent<SkinnedMeshRenderer>();
            GameObject npc = Child(model, UINPCIconHelper.GetNpcPerfabName((int)System.Enum.Parse(typeof(NpcType), menuName)));
            npc.AddComponent<CapsuleCollider>();
            Child(Child(npc, "Root"), "A_Icon");
            Detector(npc);
            npc.AddComponent<VoiceController>();
            MenuToggle toggle = npc.AddComponent<MenuToggle>();
            toggle.MenuName = menuName;
            toggle.Type = type;
            return toggle;
        }

        private static void RegisterTownPlaces()
        {
            Resources.AddPrefab(AllTaskMenu, root =>
            {
                UIAllTaskMenuController menu = root.AddComponent<UIAllTaskMenuController>();
                root.AddComponent<TweenAlpha>().duration = 0.3f;
                menu.PlayTween = root.AddComponent<UIPlayTween>();
                menu.PlayTween.onFinished.Add(new EventDelegate(menu, "OnFinish"));
                // The menu's parts sit under Menu/Panel in the order its code counts them:
                // tags, buttons, picture, background, close button.
                GameObject panel = Child(Child(root, "Menu"), "Panel");
                GameObject tags = Child(panel, "Tags");
                menu.MenuTag = new UILabel[3];
                for (int i = 0; i < menu.MenuTag.Length; i++)
                {
                    menu.MenuTag[i] = Child(tags, "Tag" + i).AddComponent<UILabel>();
                }
                GameObject buttons = Child(panel, "Buttons");
                menu.MenuButton = new GameObject[5];
                menu.ButtonNames = new OBDATEC.AbilityDisplayerPlus[5];
                for (int i = 0; i < menu.MenuButton.Length; i++)
                {
                    menu.MenuButton[i] = Child(buttons, "Button" + (i + 1));
                    Tappable(menu.MenuButton[i], menu, "OnClickButton" + (i + 1));
                    menu.ButtonNames[i] = menu.MenuButton[i].AddComponent<OBDATEC.AbilityDisplayerPlus>();
                    menu.ButtonNames[i].Labels = new[] { Child(menu.MenuButton[i], "Name").AddComponent<UILabel>() };
                }
                menu.NPC = Child(panel, "NPC").AddComponent<UITexture>();
                menu.Background = Child(panel, "Background").AddComponent<UITexture>();
                GameObject close = Child(panel, "Close");
                Tappable(close, menu, "OnClose");
            });
        }
    }
}
