using System;
using System.Collections;
using System.Linq;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The backpack's item model: the items the server sends (ItemCodec) and the slots and lists
    /// of the backpack container.
    /// </summary>
    public class InventoryTests
    {
        [Fact]
        public void CodecReadsAWornEquipWithItsEnchantsAndAStack()
        {
            Equip equip = ItemCodec.Decode("{\"Type\":1,\"ItemID\":20010001,\"GetTime\":5247073869855161088,\"EnhanceLevel\":3,\"ReforgeNum\":1,"
                + "\"EquipingPos\":[\"AccNeck\"],\"Enchants\":[[7,2]]}", ItemCodecType.JSON) as Equip;
            Item potion = ItemCodec.Decode("{\"Type\":2,\"ItemID\":20100001,\"Stack\":4,\"Bind\":true}", ItemCodecType.JSON) as Item;

            Assert.True(equip.IsEquiping());
            Assert.Equal(3, equip.EnhanceLevel);
            Assert.Equal(5247073869855161088L, equip.ItemGetTime);
            Assert.Equal(7, equip.EnchantOnEquipData[0].EnchantID);
            Assert.Equal(2, equip.EnchantOnEquipData[0].EnchantLV);
            Assert.Equal(1, equip.GetItemNum());
            Assert.Equal(4, potion.GetItemNum());
            Assert.True(potion.IsBind());
        }

        [Theory]
        [InlineData("{\"Type\":9,\"ItemID\":1}")]
        [InlineData("{\"ItemID\":1}")]
        [InlineData("not json")]
        [InlineData("")]
        public void CodecGivesNullForWhatIsNoItem(string data)
        {
            Assert.Null(ItemCodec.Decode(data, ItemCodecType.JSON));
        }

        [Fact]
        public void CodecReadsOnlyTheJsonForm()
        {
            Assert.Null(ItemCodec.Decode("{\"Type\":2,\"ItemID\":1}", ItemCodecType.Client));
        }

        [Fact]
        public void BackpackSlotsAndFilteredLists()
        {
            BackpackContainer backpack = new BackpackContainer();
            backpack.Init("BackPack");
            backpack.MaxSize = 3;
            Equip equip = new Equip { ItemID = 20010001 };
            backpack.Add(new Item { ItemID = 20100001, StackNum = 2 }, 2);
            backpack.Add(equip, 0);
            backpack.Add(new UnUsableltem { ItemID = 20200001, StackNum = 1 }, 1);
            backpack.Add(new Item { ItemID = 20100001, StackNum = 5 }, 2);

            Assert.Equal(3, backpack.CurItemCount);
            Assert.False(backpack.HasEmptySpace());
            Assert.Equal("BackPack", equip.Container.ContainerName);
            Assert.Equal(0, equip.Container.ContainerPos);
            Assert.Equal(5, backpack.GetItem(2).GetItemNum());
            Assert.Equal(new ArrayList { equip }, backpack.GetItemList(ItemFilterType.Decoration));
            Assert.Single(backpack.GetItemList(ItemFilterType.Usable));
            Assert.Empty(backpack.GetItemList(ItemFilterType.Avatar));

            backpack.Remove(1);
            Assert.Null(backpack.GetItem(1));
            Assert.True(backpack.HasEmptySpace());
            Assert.Equal(2, backpack.GetItemList(ItemFilterType.All).Count);
        }
    }

    /// <summary>
    /// The bag as the town's main page opens it (the bag button: BaseItemPage with UIObjItemList):
    /// its rows, filter and sort, an item's detail, and what the detail's buttons send.
    /// </summary>
    public class BagTests : TownSession
    {
        private const int Potion = 20100001;
        private const int Stone = 20200001;
        private const int Ring = 20010001;

        public BagTests()
            : base("bag-test")
        {
        }

        private static UIObjItemList OpenBag(PlayerInfo player, params string[] gmCommands)
        {
            foreach (string command in gmCommands)
            {
                player.SendRPCSendGMCommand(command);
            }
            FrameLoop.RunFrames(15);
            TownMainPage main = new TownMainPage();
            main.Press("BtnItem");
            FrameLoop.RunFrames(30);
            Assert.Equal("BagPage", main.Manager.NowGroup);
            return UnityEngine.Object.FindObjectOfType<UIObjItemList>();
        }

        /// <summary>The rows the list shows, in its order.</summary>
        private static BackPackItemBehaviorNew[] Rows(UIObjItemList bag)
        {
            return bag.GetComponentsInChildren<BackPackItemBehaviorNew>().OrderBy(row => row.ItemDataIndex).ToArray();
        }

        private static int[] RowIDs(UIObjItemList bag)
        {
            return Array.ConvertAll(Rows(bag), row => int.Parse(row.ItemID));
        }

        private static void Press(UIObjItemList bag, int itemID)
        {
            BackPackItemBehaviorNew row = Rows(bag).First(r => r.ItemID == itemID.ToString());
            row.ItemButton.gameObject.SendMessage("OnPress", true);
            row.ItemButton.gameObject.SendMessage("OnPress", false);
            FrameLoop.RunFrames(15);
        }

        private static void Confirm()
        {
            TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            FrameLoop.RunFrames(15);
        }

        [Fact]
        public void BagListsFiltersAndSortsTheItemsItsDetailUsesDropsAndWearsThem()
        {
            PlayerInfo player = TownSession.EnterTown("bagger");
            UIObjItemList bag = OpenBag(player, "additem " + Stone, "additem " + Potion + " 3", "additem " + Ring);
            Assert.Equal(new[] { Stone, Potion, Ring }, RowIDs(bag));

            // The filter's third button (materials) keeps the stone; All shows everything again.
            bag.transform.Find("ItemFilter/Buttons/2").SendMessage("OnClick");
            FrameLoop.RunFrames(15);
            Assert.Equal(new[] { Stone }, RowIDs(bag));
            bag.transform.Find("ItemFilter/-1").SendMessage("OnClick");
            FrameLoop.RunFrames(15);
            Assert.Equal(3, RowIDs(bag).Length);
            // Sorted by quality (all alike), then by kind: equips, usables, materials.
            bag.ItemFilter.OnPoplistClicked();
            bag.ItemFilter.PopList.value = "840";
            FrameLoop.RunFrames(15);
            Assert.Equal(new[] { Ring, Potion, Stone }, RowIDs(bag));

            // The potion's detail; its use button, confirmed, uses one.
            Press(bag, Potion);
            StackableItemInfo info = GameObject.Find("UI Root/ItemInfo(Clone)").GetComponent<StackableItemInfo>();
            Assert.True(info.gameObject.activeSelf);
            Assert.Equal(ItemDataUtility.GetItemName(Potion), info.ItemName.text);
            info.ButtonUse.SendMessage("OnClick");
            Confirm();
            Assert.Equal(2, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Potion, ItemFilterType.All));

            // The stone's detail; its drop button, confirmed, drops it from the bag.
            Press(bag, Stone);
            info.ButtonDrop.SendMessage("OnClick");
            Confirm();
            Assert.Equal(0, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Stone, ItemFilterType.All));
            Assert.Equal(new[] { Ring, Potion }, RowIDs(bag));

            // The ring's detail: its equip button wears it (the row and the detail show it worn,
            // and a worn equip offers no drop); pressed again, it comes off.
            Press(bag, Ring);
            AccessoryItemInfo ring = GameObject.Find("UI Root/ItemInfo_accessory(Clone)").GetComponent<AccessoryItemInfo>();
            Assert.True(ring.ButtonDrop.gameObject.activeSelf);
            ring.ButtonEquip.SendMessage("OnClick");
            FrameLoop.RunFrames(15);
            Assert.NotNull(BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(EquipPosType.AccNeck));
            Assert.True(Rows(bag)[0].ItemEquipObject.activeSelf);
            Assert.True(ring.EquippingLabel.activeSelf);
            Assert.False(ring.ButtonDrop.gameObject.activeSelf);
            ring.ButtonEquip.SendMessage("OnClick");
            FrameLoop.RunFrames(15);
            Assert.Null(BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(EquipPosType.AccNeck));
            Assert.False(Rows(bag)[0].ItemEquipObject.activeSelf);
        }
    
        [Fact]
        public void JewelryCellOfAnEmptyPositionListsTheEquipsToWearAndThenShowsTheWornOne()
        {
            PlayerInfo player = TownSession.EnterTown("jeweller");
            player.SendRPCSendGMCommand("additem " + Ring);
            FrameLoop.RunFrames(15);
            TownMainPage main = new TownMainPage();
            main.Press("BtnEquip");
            FrameLoop.RunFrames(30);
            AccessoryLeft left = main.Manager.GetComponentInChildren<AccessoryLeft>();
            left.transform.Find(((int)EquipPosType.AccNeck).ToString()).SendMessage("OnClick");
            FrameLoop.RunFrames(30);
            Assert.Equal("JewelryItemPage", main.Manager.NowGroup);
            AccessoryItemList list = UnityEngine.Object.FindObjectOfType<AccessoryItemList>();
            BackPackItemBehaviorNew row = list.GetComponentInChildren<BackPackItemBehaviorNew>();
            Assert.Equal(Ring.ToString(), row.ItemID);
            row.ItemButton.gameObject.SendMessage("OnPress", true);
            row.ItemButton.gameObject.SendMessage("OnPress", false);
            FrameLoop.RunFrames(15);
            GameObject.Find("UI Root/ItemInfo_accessory(Clone)").GetComponent<AccessoryItemInfo>().ButtonEquip.SendMessage("OnClick");
            FrameLoop.RunFrames(15);
            Assert.True(row.ItemEquipObject.activeSelf);

            // Back on the jewelry page the position's cell names the worn ring; pressed, the
            // right side shows its detail.
            TownSession.Press(main.Manager.GetComponentInChildren<UIObjItemPageButtons>(), "BtnJewelry");
            FrameLoop.RunFrames(30);
            Transform cell = left.transform.Find(((int)EquipPosType.AccNeck).ToString());
            Assert.Equal(Localization.Get("N" + Ring), cell.Find("Name").GetComponent<UILabel>().text);
            cell.SendMessage("OnClick");
            FrameLoop.RunFrames(15);
            AccessoryItemInfo detail = main.Manager.GetComponentInChildren<AccessoryRight>().AccessoryItemInfo;
            Assert.Equal(ItemDataUtility.GetItemName(Ring), detail.ItemName.text);
            Assert.True(detail.EquippingLabel.activeSelf);
        }
    
        [Fact]
        public void AnEquipOfAnotherClassOpensNoDetailButSaysSo()
        {
            const int OtherClassRing = 20010002;
            UIObjItemList bag = OpenBag(TownSession.EnterTown("classless"), "additem " + OtherClassRing);
            Press(bag, OtherClassRing);
            Assert.Null(GameObject.Find("UI Root/ItemInfo_accessory(Clone)"));
            Assert.Equal(Localization.Get(MessageManager.Instance.GetSysMsgID((int)SystemMessageType.CareerNotInvalid)), UIWarningInfo.Instance.DialogueLabel.text);
            Assert.True(UIWarningInfo.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void AnEquipForAWornPositionOpensTheCompareScreenWhoseEquipButtonSwapsThem()
        {
            const int OtherRing = 20010003;
            UIObjItemList bag = OpenBag(TownSession.EnterTown("swapper"), "additem " + Ring, "additem " + OtherRing);
            Press(bag, Ring);
            GameObject.Find("UI Root/ItemInfo_accessory(Clone)").GetComponent<AccessoryItemInfo>().ButtonEquip.SendMessage("OnClick");
            FrameLoop.RunFrames(15);

            Press(bag, OtherRing);
            AccessoryComparedController compare = GameObject.Find("UI Root/AccessoryComparedController(Clone)").GetComponent<AccessoryComparedController>();
            Assert.Equal(ItemDataUtility.GetItemName(Ring), compare.AccessoryItemInfoLeft.ItemName.text);
            Assert.Equal(ItemDataUtility.GetItemName(OtherRing), compare.AccessoryItemInfoRight.ItemName.text);
            compare.OnEquipBtnClicked();
            FrameLoop.RunFrames(15);
            Assert.Equal(OtherRing, BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(EquipPosType.AccNeck).ItemID);
            Assert.Equal(new[] { false, true }, Array.ConvertAll(Rows(bag), row => row.ItemEquipObject.activeSelf));
            Assert.True(compare.RightEquipSet.activeSelf);
        }
    
        [Fact]
        public void DroppingPartOfAStackAsksHowManyAndKeepsTheRest()
        {
            UIObjItemList bag = OpenBag(TownSession.EnterTown("dropper"), "additem " + Potion + " 3");
            Press(bag, Potion);
            GameObject.Find("UI Root/ItemInfo(Clone)").GetComponent<StackableItemInfo>().ButtonDrop.SendMessage("OnClick");
            FrameLoop.RunFrames(15);
            InputValueController count = UnityEngine.Object.FindObjectOfType<InputValueController>();
            count.InputController.value = "2";
            count.GetComponentInParent<InputBaseController>().NextButton.gameObject.SendMessage("OnClick");
            FrameLoop.RunFrames(15);
            Confirm();
            Assert.Equal(1, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Potion, ItemFilterType.All));
            Assert.Equal(new[] { Potion }, RowIDs(bag));
        }
    
        /// <summary>
        /// An avatar piece's row opens the avatar detail, offering to wear it (wearing waits for
        /// the main avatar's model, AvatarManager.IsMainAvatarCreated); its break-down button,
        /// confirmed, breaks the piece down.
        /// </summary>
        [Fact]
        public void AnAvatarPiecesRowOpensTheAvatarDetailWhichBreaksItDown()
        {
            const int Shirt = 60400002;
            UIObjItemList bag = OpenBag(TownSession.EnterTown("dresser"), "additem " + Shirt);
            Press(bag, Shirt);
            AvatarItemInfoNew info = GameObject.Find("UI Root/ItemInfo_avatar(Clone)").GetComponent<AvatarItemInfoNew>();
            Assert.Equal(ItemDataUtility.GetItemName(Shirt), info.ItemName.text);
            Assert.True(info.ButtonEquip.gameObject.activeSelf);
            Assert.False(info.EquippingLabel.activeSelf);
            info.ButtonDrop.SendMessage("OnClick");
            Confirm();
            Assert.Null(BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, 0));
        }
    }
}
