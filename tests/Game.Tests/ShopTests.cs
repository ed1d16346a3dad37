using System;
using System.Collections.Generic;
using GameServerStandIn;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using CoinType = OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType;

namespace Game.Tests
{
    /// <summary>
    /// The shops from the town: the mall command and the store calls the player sends as the shop
    /// pages do, answered by the game-server stand-in from the purse and the shipped tables.
    /// </summary>
    [Collection("Tables")]
    public class ShopTests : TownSession
    {
        private const int Gacha = 20900403;
        private const int GiftBox = 20900404;
        private const int Potion = 20000001;
        private const int Stone = 20200001;

        private readonly List<long[]> _storeResults = new List<long[]>();

        public ShopTests()
            : base("shop-test")
        {
        }

        /// <summary>
        /// Logs in, makes a role, enters the town and takes the store's answers as StoreMediator does.
        /// </summary>
        private PlayerInfo EnterTown(string account)
        {
            PlayerInfo player = TownSession.EnterTown(account);
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.StoreResult, (args, data) => _storeResults.Add(args));
            return player;
        }

        private Shops.Purse PurseOf(string account)
        {
            return Server.Shops.PurseOf(Server.FindAccount(account).PlayingRole);
        }

        /// <summary>
        /// The mall command as KakinUtility.OKButton sends it: type, mall table version, mall ID, count.
        /// </summary>
        private static void BuyInMall(PlayerInfo player, int type, int mallID, int count)
        {
            long[] aryParams = { type, MallTable.Version, mallID, count };
            player.SendRPC(12, new object[] { 39, aryParams, new LitJson.JsonData().ToJson() });
            FrameLoop.RunFrames(15);
        }

        private static T Shown<T>() where T : Component
        {
            Assert.True(FrameLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, 300));
            FrameLoop.RunFrames(15);
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        private static InfiniteKaKinBehavior Row(UIObjKakinPageUnite page, int mallID)
        {
            return (InfiniteKaKinBehavior)page.LeftObj.ItemPopulator.ItemBehaviorPool.Find(
                c => c.gameObject.activeSelf && ((InfiniteKaKinBehavior)c).KakinDataID == mallID);
        }

        [Fact]
        public void PremiumPageFromTheMainPageListsTheMallAndBuysAGiftBoxAndTenDraws()
        {
            EnterTown("mallgoer");
            Server.Shops.Grant(Server.FindAccount("mallgoer").PlayingRole, CoinType.Diamond, 3600);
            TownMainPage main = new TownMainPage();

            // The premium button opens the page over the main page's empty group; the list holds
            // the goods the server lists on the machine page, in the page's order.
            main.Press("BtnKakin");
            UIObjKakinPageUnite page = Shown<UIObjKakinPageUnite>();
            Assert.Equal("Empty", main.Manager.NowGroup);
            Assert.Equal("3600", page.TopRightObj.DiamondLabel.text);
            Assert.NotNull(Row(page, Gacha));
            Assert.Equal(Localization.Get("MALL_20900404"), Row(page, GiftBox).transform.Find("KaKinName").GetComponent<UILabel>().text);
            Assert.Equal("Free Capsule", Row(page, 20900600).transform.Find("KaKinName").GetComponent<UILabel>().text);
            Assert.Null(Row(page, Potion));

            // The item tab lists the item page's goods, the gacha tab the machines again.
            Click(page.LeftObj.transform.Find("ItemTab"));
            Assert.NotNull(Row(page, Potion));
            Assert.Null(Row(page, Gacha));
            Click(page.LeftObj.transform.Find("GachaTab"));
            Assert.NotNull(Row(page, GiftBox));
            Assert.Null(Row(page, Potion));

            // The machine filter: the CP gacha's lists the gift box alone, All every machine again.
            UIPopupList filter = page.LeftObj.GachaPopUpList;
            Click(filter);
            filter.value = "N20900200";
            FrameLoop.RunFrames(15);
            Assert.NotNull(Row(page, GiftBox));
            Assert.Null(Row(page, Gacha));
            Click(filter);
            filter.value = "129";
            FrameLoop.RunFrames(15);
            Assert.NotNull(Row(page, Gacha));

            // The gift box's side shows its price and the one buy left; buying asks first.
            Click(Row(page, GiftBox));
            UIGachaPay pay = page.RightObj.GachaPay;
            Assert.True(pay.gameObject.activeSelf);
            Assert.Equal("500", pay.BigButtonPriceLabel.text);
            Assert.True(pay.BigButtonRemainGroup.activeSelf);
            Press(pay, "OneButton/Buy");
            InputKakinController check = Shown<InputKakinController>();
            Assert.Equal("500", check.CostWidget.ValueLabel.text);
            Assert.Equal("3600", check.OwnWidget.ValueLabel.text);
            TownSession.Tap(check.GetComponentInParent<InputBaseController>().NextButton.gameObject);

            // The server takes the price and opens the box: its prizes pop up one by one.
            GiftBoxRoot box = Shown<GiftBoxRoot>();
            Assert.True(FrameLoop.RunUntil(() => box.Items[0].gameObject.activeSelf, 900));
            Assert.Equal(Potion, box.Items[0].ItemID);
            Assert.Equal(1, box.Items[0].ItemCount);
            Assert.Equal("3100", page.TopRightObj.DiamondLabel.text);
            // A prize opens its details, which their button closes; the background closes the box.
            Click(box.Items[0]);
            StackableItemInfo info = Shown<StackableItemInfo>();
            Assert.Equal(ItemDataUtility.GetItemName(Potion), info.ItemName.text);
            Assert.Equal("Obtained 1", info.ItemStack.text);
            Click(info.ButtonObject.transform);
            Assert.False(info.gameObject.activeSelf);
            FrameLoop.RunFrames(60);
            Press(box, "Background");
            FrameLoop.RunFrames(2);
            Assert.Null(UnityEngine.Object.FindObjectOfType<GiftBoxRoot>());

            // Ten draws: the gacha plays (the first prize with all ten balls on the ring), skipping
            // shows the ten prizes drawn from the capsule.
            Click(Row(page, Gacha));
            Press(pay, "TwoButtons/TenRound");
            TownSession.Tap(Shown<InputKakinController>().GetComponentInParent<InputBaseController>().NextButton.gameObject);
            Assert.All(Shown<GachaAnimationScript>().Lightball, ball => Assert.True(ball != null && ball.activeSelf));
            // The first prize's play stops at the ring: turned clockwise, it plays on to the light
            // ball, whose tap ends the first prize. The second prize opens on its light ball; a tap
            // shows its last animation, the prize's own.
            GachaAnimationScript draw = Shown<GachaAnimationScript>();
            Assert.True(FrameLoop.RunUntil(() => draw.ControlRing.activeSelf, 300));
            Vector3 centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Input.mousePosition = centre + new Vector3(0, 100, 0);
            Input.PressKey(KeyCode.Mouse0);
            foreach (float angle in new[] { 0f, 10f, 30f })
            {
                Input.mousePosition = centre + 100 * new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad), 0);
                FrameLoop.RunFrames(1);
            }
            Input.ReleaseKey(KeyCode.Mouse0);
            Assert.False(draw.ControlRing.activeSelf);
            Assert.True(FrameLoop.RunUntil(() => draw.IsPlayLightBall, 300));
            Press(draw, "InvisableBtn");
            Func<List<GameObject>> clips = () =>
            {
                List<GameObject> shown = new List<GameObject>();
                foreach (Transform child in draw.Stage.transform)
                {
                    if (!child.name.StartsWith("Lightball"))
                    {
                        shown.Add(child.gameObject);
                    }
                }
                return shown;
            };
            Assert.True(FrameLoop.RunUntil(() => draw.IsPlayLightBall && clips().Count == 2 && clips()[0].activeSelf, 300));
            GameObject secondPrize = clips()[1];
            Assert.False(secondPrize.activeSelf);
            Press(draw, "InvisableBtn");
            FrameLoop.RunFrames(1);
            Assert.True(secondPrize.activeSelf);
            Press(draw, "Skip");
            GachaUIRewardScript reward = Shown<GachaUIRewardScript>();
            Assert.True(reward.gameObject.activeInHierarchy);
            foreach (GameObject prize in reward.GachaItemList)
            {
                Assert.True(prize.activeSelf);
                Assert.Contains(prize.transform.Find("Item_Label").GetComponent<UILabel>().text, new[] { Localization.Get("N20000001"), Localization.Get("N20200001") });
            }
            Assert.Equal("100", page.TopRightObj.DiamondLabel.text);
            Assert.Equal(100, PurseOf("mallgoer")[CoinType.Diamond]);

            // A prize's cell glows and opens the prize's details, which their button closes.
            GameObject first = reward.GachaItemList[0];
            Click(first.transform);
            Assert.True(first.transform.Find("Item_glow").gameObject.activeSelf);
            info = Shown<StackableItemInfo>();
            Assert.Equal(first.transform.Find("Item_Label").GetComponent<UILabel>().text, info.ItemName.text);
            Click(info.ButtonObject.transform);
            Assert.False(info.gameObject.activeSelf);

            // Ten more cost more than the 100 left: the dialog offers diamonds instead of the draw.
            Press(pay, "TwoButtons/TenRound");
            FrameLoop.RunFrames(30);
            check = UnityEngine.Object.FindObjectOfType<InputKakinController>();
            Assert.Equal(Localization.Get("657"), check.ContentLabel.text);
            Assert.Equal(Color.red, check.CostWidget.ValueLabel.color);
            TownSession.Tap(check.GetComponentInParent<InputBaseController>().PrevButton.gameObject);

            // Back to the main page; opened again, the page no longer lists the gift box bought.
            Press(page.TopLeftObj, "Return");
            FrameLoop.RunFrames(15);
            Assert.Equal("MainPage", main.Manager.NowGroup);
            Assert.True(main.Shows(main.Buttons));
            main.Press("BtnKakin");
            page = Shown<UIObjKakinPageUnite>();
            Assert.NotNull(Row(page, Gacha));
            Assert.Null(Row(page, GiftBox));
        }

        [Fact]
        public void AStoreNpcOpensItsStoreWhereABuyAndASellAreAnsweredByTheServer()
        {
            Server.Menus.GmLevels["customer"] = 1;
            TownSession.EnterTown("customer").SendRPCSendGMCommand("additem " + Stone);
            SpendEntryMoney("customer");
            Server.Shops.Grant(Server.FindAccount("customer").PlayingRole, CoinType.GameCoin, 50);
            FrameLoop.RunFrames(15);

            // The town's store NPC opens its store: its talker, then the buy group listing the store's goods.
            MenuToggle npc = TownMainPage.WalkToNpc(GameScenes.StoreNpcID);
            Assert.Same(npc, AvatarHelper.Instance.UIInteractiveMenuToggle);
            TownSession.Tap(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnInteractive"));
            UIObjStoreTalker talker = Shown<UIObjStoreTalker>();
            Assert.True(BusinessMenu.IsOpen);
            Assert.Equal(Localization.Get("NPC_50000001"), talker.NPCNameLabel.text);
            VoiceController voice = npc.GetComponent<VoiceController>();
            Assert.Equal("AO_NPC_01_Greet_01", voice.CurrentPlay);
            Click(talker.transform.Find("Buy"));
            UIObjStoreItemCell[] cells = talker.Manager.GetComponentsInChildren<UIObjStoreItemCell>();
            Assert.Equal(new[] { Potion }, Array.ConvertAll(cells, c => c.ItemID));
            Assert.Equal("20", cells[0].Price.text);
            UILabel money = talker.Manager.transform.Find("Bottom/Money").GetComponent<UILabel>();
            Assert.Equal("50", money.text);

            // The item's page, its count dialog, and the server's answer on the result page.
            TownSession.Tap(cells[0].gameObject);
            UIObjStoreItemPage item = Shown<UIObjStoreItemPage>();
            Press(item, "ItemInfo/Confirm");
            InputValueController count = Shown<InputValueController>();
            InputBaseController dialog = count.GetComponentInParent<InputBaseController>();
            Assert.Equal(new[] { "Price", "Owned", "Next", "Back" }, new[] { count.CostSet.CaptionLabel.text, count.MoneySet.CaptionLabel.text,
                dialog.NextButton.GetComponentInChildren<UILabel>().text, dialog.PrevButton.GetComponentInChildren<UILabel>().text });
            TownSession.Tap(dialog.NextButton.gameObject);
            FrameLoop.RunFrames(30);
            UIObjStoreConfirmPage result = talker.Manager.GetComponentInChildren<UIObjStoreConfirmPage>();
            Assert.Equal(string.Format("Bought {0} x1.", ItemDataUtility.GetItemName(Potion)), result.transform.Find("Info/Label").GetComponent<UILabel>().text);
            Assert.Equal("30", money.text);
            Assert.Equal(1, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Potion, ItemFilterType.All));

            // Selling it back with the stone: the backpack's two stacks, the picks, the page
            // summing them up, the answer.
            Press(result, "Bottom/OK");
            UIObjStoreTopInfo top = talker.Manager.GetComponentInChildren<UIObjStoreTopInfo>();
            Click(top.transform.Find("Close"));
            Click(talker.transform.Find("Sell"));
            // Its sort list names its sort, and the one picked.
            UIPopupList sort = talker.Manager.GetComponentInChildren<UISellItemList>().ItemFilter.PopList;
            Assert.Equal("Default", sort.textLabel.text);
            Click(sort);
            sort.value = "840";
            FrameLoop.RunFrames(15);
            Assert.Equal("Quality", sort.textLabel.text);
            BackPackItemBehaviorNew[] rows = talker.Manager.GetComponentsInChildren<BackPackItemBehaviorNew>();
            Assert.Equal(new[] { Stone.ToString(), Potion.ToString() }, Array.ConvertAll(rows, r => r.ItemID));
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i].ItemButton.gameObject.SendMessage("OnPress", true);
                rows[i].ItemButton.gameObject.SendMessage("OnPress", false);
                Assert.True(rows[i].ItemSelectObject.activeSelf);
                Assert.Equal(((i + 1).ToString(), "1"), (rows[i].OrderNumber.text, rows[i].ItemQuantity.text));
            }
            string value = (20 + ItemDataUtility.GetItemSellSinglePrice(Stone)).ToString();
            Assert.Equal(value, talker.Manager.transform.Find("SellBottom/soldLabel").GetComponent<UILabel>().text);
            Press(talker.Manager, "SellBottom/Sell");
            UISellItemPage sell = Shown<UISellItemPage>();
            Assert.Equal(value, sell.transform.Find("Bottom/sellingValue").GetComponent<UILabel>().text);
            Press(sell, "Bottom/Confirm");
            FrameLoop.RunFrames(30);
            Assert.Equal("Sold.", result.transform.Find("Info/Label").GetComponent<UILabel>().text);
            Assert.Equal((30 + int.Parse(value)).ToString(), talker.Manager.transform.Find("SellBottom/currentMoneyLabel").GetComponent<UILabel>().text);
            Assert.Equal(0, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemCount(ContainerMediator.BackPack));

            // Back to the talker, and leaving closes the store.
            Press(result, "Bottom/OK");
            Click(top.transform.Find("Close"));
            Click(talker.transform.Find("Cancel"));
            Assert.False(BusinessMenu.IsOpen);
            Assert.Equal("AO_NPC_01_Bye_01", voice.CurrentPlay);
            Assert.Empty(LoggedExceptions);
            Assert.Empty(MissingAudio);
        }

        [Fact]
        public void MallTakesThePriceAndGivesTheGoods()
        {
            EnterTown("shopper");
            Shops.Purse purse = PurseOf("shopper");
            Server.Shops.Grant(Server.FindAccount("shopper").PlayingRole, CoinType.Diamond, 300);

            // The premium page lists the mall table's goods (with the tutorial's free gacha
            // 20900600), ordered as the page sorts them.
            List<MallTableList> goods = new List<MallTableList>();
            foreach (MallTable record in BaseData<int, MallTable>.Data.Values)
            {
                // A service on no page (the top bar's AP refill) is not listed.
                if (record.Page != 0)
                {
                    goods.Add(new MallTableList(record));
                }
            }
            System.Collections.ArrayList list = new System.Collections.ArrayList(goods);
            list.Sort(new MallTableComparer());
            Assert.Equal(new object[] { Gacha, 20900600, GiftBox, Potion, 20009005 }, Array.ConvertAll(list.ToArray(), g => (object)((MallTableList)g).ID));

            // One draw from the machine's row: the price taken, the prize put in the bag, and the
            // result's Decision ends the draw.
            TownMainPage main = new TownMainPage();
            main.Press("BtnKakin");
            UIObjKakinPageUnite page = Shown<UIObjKakinPageUnite>();
            Click(Row(page, Gacha));
            Press(page.RightObj.GachaPay, "TwoButtons/OneRound");
            TownSession.Tap(Shown<InputKakinController>().GetComponentInParent<InputBaseController>().NextButton.gameObject);
            GachaAnimationScript draw = Shown<GachaAnimationScript>();
            Press(draw, "Skip");
            GachaUIRewardScript reward = Shown<GachaUIRewardScript>();
            Assert.Equal(0, purse[CoinType.Diamond]);
            Assert.Equal(1, purse.Bought[Gacha]);
            ContainerMediator bag = BasePlayerInfoMediator<ContainerMediator>.Instance;
            Assert.Equal(1, bag.GetItemNum(Potion, ItemFilterType.All) + bag.GetItemNum(20200001, ItemFilterType.All));
            Press(reward, "Decision");
            FrameLoop.RunFrames(2);
            Assert.Null(UnityEngine.Object.FindObjectOfType<GachaAnimationScript>());
        }

        [Fact]
        public void TooFewDiamondsOrASoldOutGoodBuyNothing()
        {
            PlayerInfo player = EnterTown("short");
            Shops.Purse purse = PurseOf("short");
            Server.Shops.Grant(Server.FindAccount("short").PlayingRole, CoinType.Diamond, 799);

            BuyInMall(player, (int)CoinType.Diamond, Gacha, 10);
            Assert.Equal(799, purse[CoinType.Diamond]);
            Assert.False(purse.Bought.ContainsKey(Gacha));

            // The gift box may be bought once.
            BuyInMall(player, (int)CoinType.Diamond, GiftBox, 1);
            BuyInMall(player, (int)CoinType.Diamond, GiftBox, 1);
            Assert.Equal(299, purse[CoinType.Diamond]);
            Assert.Equal(1, purse.Bought[GiftBox]);

            // The mall status KakinMediator asks for then shows the gift box closed.
            StatusTable status = null;
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.ShopMallStatus, (args, data) => status = DataStatus.Decode(data));
            player.SendRPC((byte)PlayerInfoRPC.MiscCmd, (int)PlayerInfoRPC_MiscCmd.ShopMallStatus, new long[0], "0");
            FrameLoop.RunFrames(15);
            Assert.True(status.IsEnabled);
            Assert.True(status[Gacha].IsOpen);
            Assert.False(status[GiftBox].IsOpen);
        }

        [Fact]
        public void StoreRefusesABuyThePlayerCannotPay()
        {
            PlayerInfo player = EnterTown("poor");
            SpendEntryMoney("poor");
            player.SendRPCStoreShop(70000011, Potion, 1);
            FrameLoop.RunFrames(15);
            Assert.Equal(new long[] { Shops.StoreBuy, 0, Potion, 1 }, _storeResults[0]);
        }

        [Fact]
        public void TheTopBarsAPPlusBuysFullAPForDiamondsOrOffersTheDiamondShop()
        {
            Server.Menus.GmLevels["topper"] = 1;
            PlayerInfo player = EnterTown("topper");
            // Missions spend all but four ("ap 4").
            player.SendRPCSendGMCommand("ap 4");
            FrameLoop.RunFrames(15);
            UILabel ap = GameObject.Find("UI Root/TopInfomation/APLabel").GetComponent<UILabel>();
            Transform apPlus = GameObject.Find("UI Root/TopInfomation/AP/BtnPlus").transform;

            // The AP purchase shows its price (in red, the player has no diamonds) and the
            // player's diamonds; its cancel opens the main menu's bag page.
            Click(apPlus);
            KakinCheckInfo check = Shown<KakinCheckInfo>();
            Assert.Equal(Localization.Get("667"), check.UITitle.text);
            Assert.Equal("[DC0300]100[-]", check.UIInfo01CostNumber.text);
            Assert.Equal("0", check.UIInfo01OwnNumbe.text);
            Click(check.KakinCancelBtnController);
            Assert.Null(UnityEngine.Object.FindObjectOfType<KakinCheckInfo>());
            Assert.Equal("BagPage", UIMgrMainUI.Instance.NowGroup);
            Assert.NotNull(Shown<UIObjItemList>());
            Click(UIMgrMainUI.Instance.GetComponentInChildren<UIObjPlayerInfoTop>().transform.Find("CloseButton"));
            FrameLoop.RunFrames(15);
            Assert.False(UIMgrMainUI.Instance.IsOpened);

            // Short of diamonds, OK offers the diamond shop, and its OK opens it.
            Click(apPlus);
            check = Shown<KakinCheckInfo>();
            Click(check.KakinOKBtnController);
            Assert.Equal(Localization.Get("657"), check.UIInfo03.text);
            Click(check.KakinOKBtnController);
            Press(Shown<UIObjKaKinDiamondList>(), "Close");
            FrameLoop.RunFrames(30);
            Assert.Equal("4/110", ap.text);

            // With the price, OK takes it and fills the AP.
            Server.Shops.Grant(Server.FindAccount("topper").PlayingRole, CoinType.Diamond, 150);
            FrameLoop.RunFrames(15);
            Click(apPlus);
            check = Shown<KakinCheckInfo>();
            Assert.Equal("100", check.UIInfo01CostNumber.text);
            Assert.Equal("150", check.UIInfo01OwnNumbe.text);
            Click(check.KakinOKBtnController);
            Assert.Equal("110/110", ap.text);
            Assert.Equal(50, PurseOf("topper")[CoinType.Diamond]);
            Assert.Equal(50, MainUIMediator.Instance.Diamond);
            Assert.Empty(LoggedExceptions);
        }

        [Fact]
        public void TheDiamondShopOpensFromTheDrawDialogAndThePurseAndItsPurchaseEndsUnpaid()
        {
            PlayerInfo player = EnterTown("payer");
            TownMainPage main = new TownMainPage();
            main.Press("BtnKakin");
            UIObjKakinPageUnite page = Shown<UIObjKakinPageUnite>();

            // Ten draws with no diamonds: the dialog's OK leads to the diamond shop, which lists the
            // store's products.
            Click(Row(page, Gacha));
            Press(page.RightObj.GachaPay, "TwoButtons/TenRound");
            FrameLoop.RunFrames(30);
            Click(Shown<InputKakinController>().GetComponentInParent<InputBaseController>().NextButton);
            FrameLoop.RunFrames(30);
            DiamondBehaviour product = Shown<DiamondBehaviour>();
            Assert.Equal(Localization.Get("DIAMOND_100"), product.ItemName.text);

            // A tap on the product: the store takes no payment, so nothing is bought or given.
            Click(product);
            Assert.True(BasePlayerInfoMediator<KakinMediator>.Instance.IsCacheDataEmpty());
            Assert.Equal(0, PurseOf("payer")[CoinType.Diamond]);
            Press(Shown<UIObjKaKinDiamondList>(), "Close");
            FrameLoop.RunFrames(30);
            Assert.Null(UnityEngine.Object.FindObjectOfType<UIObjKaKinDiamondList>());

            // The premium page's diamond button opens it again. Back on the main page after it,
            // the premium page opens over the main page again, and its close closes the menu.
            Click(page.TopRightObj.DiamondPlusButtom.transform);
            Press(Shown<UIObjKaKinDiamondList>(), "Close");
            FrameLoop.RunFrames(30);
            Press(page.TopLeftObj, "Return");
            FrameLoop.RunFrames(15);
            main.Press("BtnKakin");
            page = Shown<UIObjKakinPageUnite>();
            Assert.Equal("Empty", main.Manager.NowGroup);
            Click(page.TopRightObj.CloseObj.transform);
            FrameLoop.RunFrames(30);
            Assert.False(main.Manager.IsOpened);

            // The town's top bar opens the diamond shop too (closed again: the store's events
            // outlive the scene).
            Click(GameObject.Find("UI Root/TopInfomation/Diamond/BtnPlus").transform);
            Assert.NotNull(Shown<DiamondBehaviour>());
            Press(Shown<UIObjKaKinDiamondList>(), "Close");

            // A receipt sent anyway (as the debug window's test purchase does), past the age gate,
            // is not paid out.
            player.SendRPC((byte)PlayerInfoRPC.Above20);
            player.SendRPCPurchase("<receipt>", 1, "0");
            FrameLoop.RunFrames(15);
            Assert.True(PurseOf("payer").Above20);
            Assert.Equal(0, PurseOf("payer")[CoinType.Diamond]);
        }
    }
}
