using System;
using System.Collections;
using System.Linq;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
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
            Item potion = ItemCodec.Decode("{\"Type\":2,\"ItemID\":20000001,\"Stack\":4,\"Bind\":true}", ItemCodecType.JSON) as Item;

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
            backpack.Add(new Item { ItemID = 20000001, StackNum = 2 }, 2);
            backpack.Add(equip, 0);
            backpack.Add(new UnUsableltem { ItemID = 20200001, StackNum = 1 }, 1);
            backpack.Add(new Item { ItemID = 20000001, StackNum = 5 }, 2);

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
        private const int Potion = 20000001;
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
            Server.Menus.GmLevels["bagger"] = 1;
            PlayerInfo player = TownSession.EnterTown("bagger");
            UIObjItemList bag = OpenBag(player, "additem " + Stone, "additem " + Potion + " 3", "additem " + Ring);
            // By default the page's own order, by kind: equips, usables, materials.
            Assert.Equal(new[] { Ring, Potion, Stone }, RowIDs(bag));
            // The page shows texts, not keys: the top bar's title, the All filter, the sort.
            Assert.Equal("Items", UIMgrMainUI.Instance.GetComponentInChildren<UIObjPlayerInfoTop>().InfoLabel.text);
            Assert.Equal("All", bag.ItemFilter.AllButtonLabel.text);

            // The filter's third button (materials) keeps the stone; All shows everything again.
            TownSession.Tap(bag.transform.Find("ItemFilter/Buttons/2"));
            FrameLoop.RunFrames(15);
            Assert.Equal(new[] { Stone }, RowIDs(bag));
            TownSession.Tap(bag.transform.Find("ItemFilter/-1"));
            FrameLoop.RunFrames(15);
            Assert.Equal(3, RowIDs(bag).Length);
            // Sorted by quality (all alike), then by kind: equips, usables, materials.
            Click(bag.ItemFilter.PopList);
            bag.ItemFilter.PopList.value = "840";
            FrameLoop.RunFrames(15);
            Assert.Equal(new[] { Ring, Potion, Stone }, RowIDs(bag));
            Assert.Equal("Quality", bag.ItemFilter.PopList.textLabel.text);

            // The potion's detail; its use button, confirmed, uses one.
            Press(bag, Potion);
            StackableItemInfo info = GameObject.Find("UI Root/ItemInfo(Clone)").GetComponent<StackableItemInfo>();
            Assert.True(info.gameObject.activeSelf);
            Assert.Equal(ItemDataUtility.GetItemName(Potion), info.ItemName.text);
            Assert.Equal("Owned 3", info.ItemStack.text);
            TownSession.Tap(info.ButtonUse);
            Confirm();
            Assert.Equal(2, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Potion, ItemFilterType.All));

            // The stone's detail; its drop button, confirmed, drops it from the bag.
            Press(bag, Stone);
            TownSession.Tap(info.ButtonDrop);
            Confirm();
            Assert.Equal(0, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Stone, ItemFilterType.All));
            Assert.Equal(new[] { Ring, Potion }, RowIDs(bag));

            // The ring's detail: its equip button wears it (the row and the detail show it worn,
            // and a worn equip offers no drop); pressed again, it comes off.
            Press(bag, Ring);
            AccessoryItemInfo ring = GameObject.Find("UI Root/ItemInfo_accessory(Clone)").GetComponent<AccessoryItemInfo>();
            Assert.True(ring.ButtonDrop.gameObject.activeSelf);
            TownSession.Tap(ring.ButtonEquip);
            FrameLoop.RunFrames(15);
            Assert.NotNull(BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(EquipPosType.AccNeck));
            Assert.True(Rows(bag)[0].ItemEquipObject.activeSelf);
            Assert.True(ring.EquippingLabel.activeSelf);
            Assert.False(ring.ButtonDrop.gameObject.activeSelf);
            TownSession.Tap(ring.ButtonEquip);
            FrameLoop.RunFrames(15);
            Assert.Null(BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(EquipPosType.AccNeck));
            Assert.False(Rows(bag)[0].ItemEquipObject.activeSelf);

            // The top bar's close button leaves the menu and the list with it; reopened, the bag
            // shows one list.
            Click(UIMgrMainUI.Instance.GetComponentInChildren<UIObjPlayerInfoTop>().transform.Find("CloseButton"));
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIObjItemList>());
            Assert.Equal(new[] { Ring, Potion }, RowIDs(OpenBag(player)));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UIObjItemList>());
        }
    
        [Fact]
        public void JewelryCellOfAnEmptyPositionListsTheEquipsToWearAndThenShowsTheWornOne()
        {
            Server.Menus.GmLevels["jeweller"] = 1;
            PlayerInfo player = TownSession.EnterTown("jeweller");
            player.SendRPCSendGMCommand("additem " + Ring);
            FrameLoop.RunFrames(15);
            TownMainPage main = new TownMainPage();
            main.Press("BtnEquip");
            FrameLoop.RunFrames(30);
            AccessoryLeft left = main.Manager.GetComponentInChildren<AccessoryLeft>();
            TownSession.Tap(left.transform.Find(((int)EquipPosType.AccNeck).ToString()));
            FrameLoop.RunFrames(30);
            Assert.Equal("JewelryItemPage", main.Manager.NowGroup);
            AccessoryItemList list = UnityEngine.Object.FindObjectOfType<AccessoryItemList>();
            BackPackItemBehaviorNew row = list.GetComponentInChildren<BackPackItemBehaviorNew>();
            Assert.Equal(Ring.ToString(), row.ItemID);
            row.ItemButton.gameObject.SendMessage("OnPress", true);
            row.ItemButton.gameObject.SendMessage("OnPress", false);
            FrameLoop.RunFrames(15);
            AccessoryItemInfo picked = GameObject.Find("UI Root/ItemInfo_accessory(Clone)").GetComponent<AccessoryItemInfo>();
            TownSession.Tap(picked.ButtonEquip);
            FrameLoop.RunFrames(15);
            Assert.True(row.ItemEquipObject.activeSelf);
            // The detail's background closes it.
            TownSession.Tap(picked.ButtonObject);
            FrameLoop.RunFrames(15);
            Assert.False(picked.gameObject.activeSelf);

            // The top bar's return leads back to the jewelry page, where the position's cell
            // names the worn ring; pressed, the right side shows its detail.
            Transform top = main.Manager.GetComponentInChildren<UIObjPlayerInfoTop>().transform;
            Click(top.Find("ReturnButton"));
            Assert.Equal("JewelryPage", main.Manager.NowGroup);
            Assert.Equal(Localization.Get("291"), left.LeftTitle.text);
            Transform cell = left.transform.Find(((int)EquipPosType.AccNeck).ToString());
            Assert.Equal(Localization.Get("N" + Ring), cell.Find("Name").GetComponent<UILabel>().text);
            TownSession.Tap(cell);
            FrameLoop.RunFrames(15);
            AccessoryItemInfo detail = main.Manager.GetComponentInChildren<AccessoryRight>().AccessoryItemInfo;
            Assert.Equal(ItemDataUtility.GetItemName(Ring), detail.ItemName.text);
            Assert.True(detail.EquippingLabel.activeSelf);
            Click(top.Find("ReturnButton"));
            Assert.Equal("MainPage", main.Manager.NowGroup);
        }
    
        [Fact]
        public void AnEquipOfAnotherClassOpensNoDetailButSaysSo()
        {
            const int OtherClassRing = 20010002;
            Server.Menus.GmLevels["classless"] = 1;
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
            Server.Menus.GmLevels["swapper"] = 1;
            UIObjItemList bag = OpenBag(TownSession.EnterTown("swapper"), "additem " + Ring, "additem " + OtherRing);
            Press(bag, Ring);
            TownSession.Tap(GameObject.Find("UI Root/ItemInfo_accessory(Clone)").GetComponent<AccessoryItemInfo>().ButtonEquip);
            FrameLoop.RunFrames(15);

            Press(bag, OtherRing);
            AccessoryComparedController compare = GameObject.Find("UI Root/AccessoryComparedController(Clone)").GetComponent<AccessoryComparedController>();
            Assert.Equal(ItemDataUtility.GetItemName(Ring), compare.AccessoryItemInfoLeft.ItemName.text);
            Assert.Equal(ItemDataUtility.GetItemName(OtherRing), compare.AccessoryItemInfoRight.ItemName.text);
            Click(compare.transform.Find("EquipButton"));
            Assert.Equal(OtherRing, BasePlayerInfoMediator<EquipMediator>.Instance.GetEquipInPos(EquipPosType.AccNeck).ItemID);
            Assert.Equal(new[] { false, true }, Array.ConvertAll(Rows(bag), row => row.ItemEquipObject.activeSelf));
            Assert.True(compare.RightEquipSet.activeSelf);
        }
    
        [Fact]
        public void DroppingPartOfAStackAsksHowManyAndKeepsTheRest()
        {
            Server.Menus.GmLevels["dropper"] = 1;
            UIObjItemList bag = OpenBag(TownSession.EnterTown("dropper"), "additem " + Potion + " 3");
            Press(bag, Potion);
            // The first potion went onto the empty quick slot, which offers no drop: it comes off first.
            StackableItemInfo info = GameObject.Find("UI Root/ItemInfo(Clone)").GetComponent<StackableItemInfo>();
            Assert.False(info.ButtonDrop.gameObject.activeSelf);
            Click(info.ButtonSet);
            TownSession.Tap(info.ButtonDrop);
            FrameLoop.RunFrames(15);
            InputValueController count = UnityEngine.Object.FindObjectOfType<InputValueController>();
            count.InputController.value = "2";
            TownSession.Tap(count.GetComponentInParent<InputBaseController>().NextButton.gameObject);
            FrameLoop.RunFrames(15);
            Confirm();
            Assert.Equal(1, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Potion, ItemFilterType.All));
            Assert.Equal(new[] { Potion }, RowIDs(bag));
        }
    
        /// <summary>
        /// An avatar piece's row opens the avatar detail, whose opening makes the piece's model;
        /// its equip button wears the piece and, tapped again, takes it off (the player's avatar
        /// follows); its break-down button, confirmed, breaks the piece down.
        /// </summary>
        [Fact]
        public void AnAvatarPiecesDetailWearsItTakesItOffAndBreaksItDown()
        {
            const int Hat = 60400001;
            const int Shirt = 60400002;
            Server.Menus.GmLevels["dresser"] = 1;
            PlayerInfo player = TownSession.EnterTown("dresser");
            int ownShirt = player.AvatarBodyUpper;
            UIObjItemList bag = OpenBag(player, "additem " + Shirt, "additem " + Hat);
            Assert.Equal(new[] { Shirt, Hat }, RowIDs(bag));
            Press(bag, Shirt);
            AvatarItemInfoNew info = GameObject.Find("UI Root/ItemInfo_avatar(Clone)").GetComponent<AvatarItemInfoNew>();
            Assert.Equal(ItemDataUtility.GetItemName(Shirt), info.ItemName.text);
            Assert.True(info.RotationArrow.activeSelf);

            // The own model is dressed anew in the piece's part, and the server's player shows it.
            Func<string> wornPart = () => AvatarEquipHelper.Instance.HumanCurrentData[(int)AvatarPosType.BodyUpper].name;
            Click(info.ButtonEquip);
            Assert.Equal(0, BasePlayerInfoMediator<AvatarMediator>.Instance.AvatarEquipInfo[(int)AvatarPosType.BodyUpper]);
            Assert.Equal(AvatarGroupData.GetAvatarDataByGender(Shirt, player.PlayerGender).PrefabID.ToString(), wornPart());
            Assert.Equal(Shirt, player.AvatarBodyUpper);
            Assert.True(info.EquippingLabel.activeSelf);
            Assert.False(info.ButtonDrop.gameObject.activeSelf);
            Click(info.ButtonEquip);
            Assert.Equal(ownShirt, player.AvatarBodyUpper);
            Assert.Equal(AvatarGroupData.GetAvatarDataByGender(ownShirt, player.PlayerGender).PrefabID.ToString(), wornPart());
            Assert.False(info.EquippingLabel.activeSelf);
            // The background closes the detail; the row opens it again.
            Click(info.ButtonObject.transform);
            Assert.False(info.gameObject.activeSelf);
            Press(bag, Shirt);
            Assert.True(info.gameObject.activeSelf);

            Click(info.ButtonDrop);
            Confirm();
            Assert.Equal(new[] { Hat }, RowIDs(bag));
            // The exchange points the dialog promised are the player's.
            Assert.Equal(1, AvatarGroupData.GetAvatarDataByGender(Shirt, player.PlayerGender).DecomposeNum);
            Assert.Equal(1, BasePlayerInfoMediator<MainUIMediator>.Instance.Exchange);
        }

        /// <summary>
        /// The bag's plus asks to buy more slots for diamonds; the dialog's Next buys them and the
        /// top bar counts the new size.
        /// </summary>
        [Fact]
        public void TheBagsPlusBuysMoreSlotsForDiamonds()
        {
            PlayerInfo player = TownSession.EnterTown("packer");
            MallTable plus = BaseData<int, MallTable>.Data[(int)Const.KakinService.BaggageSize];
            Server.Shops.Grant(Server.FindAccount("packer").PlayingRole, PlayerAccumulatePropBase.CoinType.Diamond, plus.CurrencyValue);
            OpenBag(player);
            UIObjPlayerInfoTop top = UIMgrMainUI.Instance.GetComponentInChildren<UIObjPlayerInfoTop>();
            Click(top.TopRightSet.transform.Find("PlusButton"));
            Assert.True(FrameLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<InputKakinController>() != null, 300));
            FrameLoop.RunFrames(15);
            InputKakinController check = UnityEngine.Object.FindObjectOfType<InputKakinController>();
            Assert.Equal(string.Format(Localization.Get("SYS000956"), plus.GoodsCount), check.ContentLabel.text);
            TownSession.Tap(check.GetComponentInParent<InputBaseController>().NextButton.gameObject);
            FrameLoop.RunFrames(15);
            int size = GameServerStandIn.Inventory.BaggageNum + plus.GoodsCount;
            Assert.Equal(size, BasePlayerInfoMediator<ContainerMediator>.Instance.BaggageNum);
            Assert.Equal("0/" + size, top.BagItemCountLabel.text);
            Assert.Equal(0, BasePlayerInfoMediator<MainUIMediator>.Instance.Diamond);
        }

        /// <summary>
        /// A player who enters the town after another has put on an avatar piece sees him in it.
        /// </summary>
        [Fact]
        public void APlayerEnteringLaterSeesTheCostumeAnotherWears()
        {
            const int Shirt = 60400002;
            Server.Menus.GmLevels["dressed"] = 1;
            OtherClient dressed = new OtherClient("dressed");
            dressed.Call(PlayerInfoRPC.SendGMCommand, "additem " + Shirt);
            dressed.Call(PlayerInfoRPC.AvatarOperation, (int)EquipOperation.On, "BodyUpper", 0);
            TownSession.EnterTown("onlooker");
            PlayerInfoComponent shown = null;
            Assert.True(FrameLoop.RunUntil(() => (shown = Spawned("dressed")) != null, 100));
            Assert.Equal(Shirt, ((PlayerInfo)shown.Info).AvatarBodyUpper);
        }

        /// <summary>
        /// Two avatar pieces another player puts on in the same update dress his shown model
        /// through one download and one rebuild; a piece taken off once it is done rebuilds it again.
        /// </summary>
        [Fact]
        public void TwoPiecesAnotherPutsOnInOneUpdateRebuildHisModelOnce()
        {
            const int Hat = 60400001;
            const int Shirt = 60400002;
            Server.Menus.GmLevels["changer"] = 1;
            OtherClient changer = new OtherClient("changer");
            changer.Call(PlayerInfoRPC.SendGMCommand, "additem " + Hat);
            changer.Call(PlayerInfoRPC.SendGMCommand, "additem " + Shirt);
            TownSession.EnterTown("watcher");
            PlayerInfoComponent shown = null;
            Assert.True(FrameLoop.RunUntil(() => (shown = Spawned("changer")) != null, 100));

            // Both wear requests leave his client together, so their updates reach the onlooker in one frame.
            changer.Post(PlayerInfoRPC.AvatarOperation, (int)EquipOperation.On, "Hair", 0);
            changer.Post(PlayerInfoRPC.AvatarOperation, (int)EquipOperation.On, "BodyUpper", 1);
            int downloads = 0;
            PlayerInfoComponent rebuilt = null;
            Assert.True(FrameLoop.RunUntil(() =>
            {
                downloads = Math.Max(downloads, UnityEngine.Object.FindObjectsOfType<AvatarSetLoginProperty>().Length);
                return (rebuilt = Spawned("changer")) != null && rebuilt != shown;
            }, 100));
            FrameLoop.RunFrames(30);
            Assert.Equal(1, downloads);
            Assert.Same(rebuilt, Spawned("changer"));
            Assert.Equal(Hat, ((PlayerInfo)rebuilt.Info).AvatarHeadWear);
            Assert.Equal(Shirt, ((PlayerInfo)rebuilt.Info).AvatarBodyUpper);

            changer.Call(PlayerInfoRPC.AvatarOperation, (int)EquipOperation.Off, "Hair", 0);
            PlayerInfoComponent undressed = Spawned("changer");
            Assert.NotNull(undressed);
            Assert.NotSame(rebuilt, undressed);
            Assert.Equal(0, ((PlayerInfo)undressed.Info).AvatarHeadWear);
            Assert.Equal(Shirt, ((PlayerInfo)undressed.Info).AvatarBodyUpper);
        }

        /// <summary>
        /// A potion picked up goes into the item slot of its kind (HP first) when that is empty
        /// (and into the open bag's list);
        /// its detail's quick-slot button takes it out and, tapped again, puts it back, and the
        /// server's slot holds what the detail shows.
        /// </summary>
        [Fact]
        public void APotionsDetailTakesItOutOfItsItemSlotAndPutsItBack()
        {
            // Picked up while the bag is open: the list shows it.
            Server.Menus.GmLevels["slotter"] = 1;
            PlayerInfo player = TownSession.EnterTown("slotter");
            UIObjItemList bag = OpenBag(player);
            player.SendRPCSendGMCommand("additem " + Potion + " 3");
            FrameLoop.RunFrames(15);
            Assert.Equal(new[] { Potion }, RowIDs(bag));
            int[] slots = Server.Skills.BookOf(Server.FindAccount("slotter").PlayingRole).ItemSlots;
            Assert.Equal(Potion, slots[(int)PotionType.HPPotion]);
            Press(bag, Potion);
            StackableItemInfo info = GameObject.Find("UI Root/ItemInfo(Clone)").GetComponent<StackableItemInfo>();
            Assert.True(info.EquippingIcon.activeSelf);

            Click(info.ButtonSet);
            Assert.Equal(0, slots[(int)PotionType.HPPotion]);
            Assert.False(info.EquippingIcon.activeSelf);
            Assert.Equal(Localization.Get("141"), info.ButtonSetLabel.text);
            Click(info.ButtonSet);
            Assert.Equal(Potion, slots[(int)PotionType.HPPotion]);
            Assert.Equal(Potion, BasePlayerInfoMediator<SkillMediator>.Instance.GetItemBySlot((int)PotionType.HPPotion));
            Assert.True(info.EquippingIcon.activeSelf);

            // Pressed again and the bag closed: the closed detail hears no more slot changes.
            Press(bag, Potion);
            Click(UIMgrMainUI.Instance.GetComponentInChildren<UIObjPlayerInfoTop>().transform.Find("CloseButton"));
            Assert.DoesNotContain(BasePlayerInfoMediator<SkillMediator>.Instance.OnItemSlotChangedCallback.GetInvocationList(), d => d.Target is StackableItemInfo);
        }
    }
}
