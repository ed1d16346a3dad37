// The bag's prefabs as their prefab files would hold them: the item page the main page's
// bag button, the item tabs and the avatar pages load (BaseItemPage: the filter bar and buttons,
// the list of backpack rows; the page's loader adds the list's script), the stackable item's
// detail (ItemInfo), the avatar piece's (ItemInfo_avatar) and the equip compare screen (AccessoryComparedController); the main menu's
// jewelry page (the worn equip of each position on the left, the chosen one's detail on the
// right) and its equip list group, and the top bar of the menu's pages.
using System.Collections.Generic;
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string BaseItemPage = "ResourcesAB/CommonUINew/BaseItemPage";
        public const string StackableInfo = "ResourcesAB/CommonUINew/ItemInfo";
        public const string AccessoryCompared = "ResourcesAB/CommonUINew/AccessoryComparedController";
        public const string AvatarInfo = "ResourcesAB/CommonUINew/ItemInfo_avatar";

        /// <summary>The main menu's groups that show the top bar (UIObjPlayerInfoTop names their titles).</summary>
        private static readonly string[] TopBarGroups = { "BagPage", "JewelryPage", "JewelryItemPage", "AvatarPosPage", "AvatarEquipPage", "SubAvatarCheckEquipPage",
            "SubAvatarEmptyCheckEquipPage", "SubAvatarEquipSelectPage", "SubAvatarEquipPage", "PlayerInfoPage", "SkillInfoPage", "SkillSlotPage1", "SkillSlotPage2", "Exmemory" };

        private static void RegisterBag()
        {
            // The item page: its tween (no tweens: it ends at once), the filter (the sort list,
            // the All button and six filter buttons, each named by the index it reports) and the
            // list of backpack rows.
            Resources.AddPrefab(BaseItemPage, root =>
            {
                root.AddComponent<UIPlayTween>().tweenGroup = 1;
                GameObject filterGo = Child(root, "ItemFilter");
                UIItemFilterNew filter = filterGo.AddComponent<UIItemFilterNew>();
                filter.PopList = Button(filterGo, "PopList", filter, "OnPoplistClicked").gameObject.AddComponent<UIPopupList>();
                filter.PopList.isLocalized = true;
                filter.PopList.textLabel = Child(filter.PopList.gameObject, "Label").AddComponent<UILabel>();
                filter.FilterBtnGrid = Child(filterGo, "Buttons").AddComponent<UIGrid>();
                filter.AllButton = Child(filterGo, "-1");
                filter.AllButton.AddComponent<UIJewerlyPageButton>();
                filter.AllButtonCollider = filter.AllButton.AddComponent<BoxCollider>();
                filter.AllButtonLabel = Caption(Child(filter.AllButton, "Label").AddComponent<UILabel>(), "FILTER_ALL");
                filter.AllButtonSelction = Child(filter.AllButton, "Selection");
                filter.FilterButton = new GameObject[6];
                filter.FilterButtonSprite = new UISprite[6];
                filter.FilterButtonSelectSprite = new UISprite[6];
                filter.FilterButtonCollider = new BoxCollider[6];
                for (int i = 0; i < 6; i++)
                {
                    GameObject button = Child(filter.FilterBtnGrid.gameObject, i.ToString());
                    button.AddComponent<UIJewerlyPageButton>();
                    filter.FilterButton[i] = button;
                    filter.FilterButtonSprite[i] = button.AddComponent<UISprite>();
                    filter.FilterButtonSelectSprite[i] = Child(button, "Selection").AddComponent<UISprite>();
                    filter.FilterButtonCollider[i] = button.AddComponent<BoxCollider>();
                }

                GameObject list = Child(root, "List");
                list.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 900, 500);
                InfiniteScrollView view = list.AddComponent<InfiniteScrollView>();
                view.movement = UIScrollView.Movement.Vertical;
                view.verticalScrollBar = Child(list, "ScrollBar").AddComponent<UIScrollBar>();
                InfiniteListPopulator populator = list.AddComponent<InfiniteListPopulator>();
                populator.Table = Child(list, "Table").AddComponent<UITable>();
                populator.Table.columns = 1;
                populator.DraggablePanel = view;
                populator.ItemPrefab = Resources.Load<GameObject>(CommonUINew + BagCell).transform;
                populator.CellHeight = 120;
            });

            // The stackable item's detail: name, icon, stars, stack, text, marks and its use,
            // drop and quick-slot buttons.
            Resources.AddPrefab(StackableInfo, root =>
            {
                StackableItemInfo info = root.AddComponent<StackableItemInfo>();
                info.Type = InfoUIType.Stackable;
                info.ButtonUse = Button(root, "ButtonUse", info, "OnUseItemClicked");
                info.ButtonDrop = Button(root, "ButtonDrop", info, "OnDropItemClicked");
                // The quick-slot button's handler (set or unset) is chosen by the detail.
                info.ButtonSet = Button(root, "ButtonSet");
                info.ButtonObject = Button(root, "ButtonObject").gameObject;
                Wire(info);
            });

            // The avatar piece's detail: its opening tween (whose end makes the model), its texts,
            // the model window (dragged to turn it), the equip (take off) and break-down buttons.
            Resources.AddPrefab(AvatarInfo, root =>
            {
                AvatarItemInfoNew info = root.AddComponent<AvatarItemInfoNew>();
                info.Type = InfoUIType.Avatar;
                info.PlayTween = root.AddComponent<UIPlayTween>();
                info.PlayTween.disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterReverse;
                info.ButtonEquip = Button(root, "ButtonEquip", info, "OnEquipItemClicked");
                info.ButtonDrop = Button(root, "ButtonDrop", info, "OnDecomposeAvatarClicked");
                info.ButtonObject = Button(root, "ButtonObject").gameObject;
                Wire(info);
                info.Listener = UIEventListener.Get(info.AvatarTexture.gameObject);
            });

            // The equip compare screen: the worn equip (left) beside the chosen one (right).
            Resources.AddPrefab(AccessoryCompared, root =>
            {
                AccessoryComparedController compare = root.AddComponent<AccessoryComparedController>();
                compare.EquipLabel = Child(Button(root, "EquipButton", compare, "OnEquipBtnClicked").gameObject, "Label").AddComponent<UILabel>();
                compare.EnchantLabel = Child(Button(root, "EnchantButton", compare, "OnEnchantBtnClicked").gameObject, "Label").AddComponent<UILabel>();
                compare.BlackButton = Button(root, "BlackButton").gameObject;
                Wire(compare);
                compare.AccessoryItemInfoLeft = Wired<AccessoryItemInfo>(root, "Left");
                compare.AccessoryItemInfoRight = Wired<AccessoryItemInfo>(root, "Right");
                compare.TweenController = Tweens(root);
            });
        }
    
        /// <summary>
        /// The jewelry page of the main menu (the main page's equip button, the item tabs' jewelry
        /// tab): the left column's cells, one an equip position, each named by its position and
        /// pressed as its filter index (UIJewerlyPageButton), and the right's status and detail of
        /// the worn equip pressed; JewelryItemPage, where an empty cell's list of equips opens; the
        /// top bar of the pages its titles name (title, bag count, the return and close buttons,
        /// the plus button that buys bag room).
        /// </summary>
        private static void AddJewelryPages(GameObject mainUI)
        {
            AccessoryLeft left = Piece<AccessoryLeft>(mainUI, "AccessoryLeft");
            left.LeftTitleID = "291";
            left.LeftTitle = Child(left.gameObject, "Title").AddComponent<UILabel>();
            left.LeftCells = new AccessoryLeftCell[5];
            for (int i = 0; i < 5; i++)
            {
                GameObject go = Child(left.gameObject, (i + 1).ToString());
                go.AddComponent<BoxCollider>();
                go.AddComponent<UIJewerlyPageButton>();
                AccessoryLeftCell cell = go.AddComponent<AccessoryLeftCell>();
                cell.Toggle = Child(go, "Toggle");
                cell.LabelTweener = go.AddComponent<UIPlayTween>();
                cell.Icon = Child(go, "Icon").AddComponent<UISprite>();
                cell.Name = Child(go, "Name").AddComponent<UILabel>();
                left.LeftCells[i] = cell;
            }
            AccessoryRight right = Piece<AccessoryRight>(mainUI, "AccessoryRight");
            right.StatusTweener = right.gameObject.AddComponent<UIPlayTween>();
            right.StatusWidget = Child(right.gameObject, "Status").AddComponent<UIWidget>();
            right.ItemInfoWidget = Child(right.gameObject, "ItemInfo").AddComponent<UIWidget>();
            right.AccessoryItemInfo = Wired<AccessoryItemInfo>(right.ItemInfoWidget.gameObject, "AccessoryItemInfo");
            right.AbilityInfoSeek = Child(right.StatusWidget.gameObject, "AbilityInfoSeek").AddComponent<UIObjAbliltyInfoSeek>();
            int count = (int)UIObjAbliltyInfoSeek.Index.Count;
            right.AbilityInfoSeek.Abilitys = new AbilityDisplayerPlus[count];
            right.AbilityInfoSeek.AbilityLocalize = new string[count];
            for (int i = 0; i < count; i++)
            {
                right.AbilityInfoSeek.Abilitys[i] = Wired<AbilityDisplayerPlus>(right.AbilityInfoSeek.gameObject, ((UIObjAbliltyInfoSeek.Index)i).ToString());
                right.AbilityInfoSeek.AbilityLocalize[i] = ((UIObjAbliltyInfoSeek.Index)i).ToString();
            }
            UIObjPlayerInfoTop top = PlayerInfoTop(mainUI);
            foreach (UIGroup group in mainUI.GetComponents<UIGroup>())
            {
                if (group.GroupName == "JewelryPage")
                {
                    group.UIObjects = new List<UIObject>(group.UIObjects) { left, right }.ToArray();
                    Group(mainUI, "JewelryItemPage", group.UIObjects[0], left);
                }
            }
            // The top bar is up in each page its titles name.
            foreach (UIGroup group in mainUI.GetComponents<UIGroup>())
            {
                if (System.Array.IndexOf(TopBarGroups, group.GroupName) >= 0)
                {
                    group.UIObjects = new List<UIObject>(group.UIObjects) { top }.ToArray();
                }
            }
            // The item-set pages the tab bar's BtnItemSet opens (the top bar's return leads from
            // the second back to the first).
            Group(mainUI, "ItemSlotPage1", top, mainUI.GetComponentInChildren<UIObjItemPageButtons>(true));
            Group(mainUI, "ItemSlotPage2", top);
        }

        /// <summary>A page's top bar: its title, the return and close buttons and the top-right set (bag count, plus).</summary>
        private static UIObjPlayerInfoTop PlayerInfoTop(GameObject parent)
        {
            UIObjPlayerInfoTop top = Piece<UIObjPlayerInfoTop>(parent, "PlayerInfoTop");
            Button(top.gameObject, "ReturnButton", top, "OnReturnBtnPressed");
            Button(top.gameObject, "CloseButton", top, "OnClosedBtnClicked");
            Wire(top);
            Button(top.TopRightSet, "PlusButton", top, "OnClickPlus");
            return top;
        }
    }
}
