// The bag's prefabs (J06) as their prefab files would hold them: the item page the main page's
// bag button, the item tabs and the avatar pages load (BaseItemPage: the filter bar and buttons,
// the list of backpack rows; the page's loader adds the list's script), the stackable item's
// detail (ItemInfo) and the equip compare screen (AccessoryComparedController).
using OBDATEC;
using UnityEngine;

namespace Player
{
    public static partial class GamePrefabs
    {
        public const string BaseItemPage = "ResourcesAB/CommonUINew/BaseItemPage";
        public const string StackableInfo = "ResourcesAB/CommonUINew/ItemInfo";
        public const string AccessoryCompared = "ResourcesAB/CommonUINew/AccessoryComparedController";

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
                filter.PopList = Child(filterGo, "PopList").AddComponent<UIPopupList>();
                filter.PopList.isLocalized = true;
                filter.FilterBtnGrid = Child(filterGo, "Buttons").AddComponent<UIGrid>();
                filter.AllButton = Child(filterGo, "-1");
                filter.AllButton.AddComponent<UIJewerlyPageButton>();
                filter.AllButtonCollider = filter.AllButton.AddComponent<BoxCollider>();
                filter.AllButtonLabel = Child(filter.AllButton, "Label").AddComponent<UILabel>();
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
                Wire(info);
                info.ButtonUse.onClick.Add(new EventDelegate(info.OnUseItemClicked));
                info.ButtonDrop.onClick.Add(new EventDelegate(info.OnDropItemClicked));
            });

            // The equip compare screen: the worn equip (left) beside the chosen one (right).
            Resources.AddPrefab(AccessoryCompared, root =>
            {
                AccessoryComparedController compare = root.AddComponent<AccessoryComparedController>();
                Wire(compare);
                compare.AccessoryItemInfoLeft = Wired<AccessoryItemInfo>(root, "Left");
                compare.AccessoryItemInfoRight = Wired<AccessoryItemInfo>(root, "Right");
                compare.TweenController = Tweens(root);
            });
        }
    }
}
