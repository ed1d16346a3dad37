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
using Zenlebex.WB;
using CoinType = OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType;

namespace Game.Tests
{
    /// <summary>
    /// Skills and equipment growth from the town: the smith's menu (enhance, recast, max-up,
    /// enchant, manufacture) and the skill page's learn and slot pages, driven through their own
    /// buttons and answered by the game-server stand-in from the tables; the rules under them (the
    /// recast limit, evolution's level, the server's refusals) and the learned state the skill
    /// pages read (SkillLearnInfo).
    /// </summary>
    [Collection("Tables")]
    public class GrowthTests : TownSession
    {
        private const int Slash = 10000101;
        private const int Slash2 = 10000102;
        private const int Derived = 10000301;

        private readonly List<int> _learned = new List<int>();

        public GrowthTests()
            : base("growth-test")
        {
        }

        /// <summary>
        /// Logs in, makes a class-1 role, enters the town and takes the learned-skill answers as
        /// SkillMediator.ReceiveAddUsableSkill does (SkillLearnInfo.SetLearned).
        /// </summary>
        private PlayerInfo EnterTown(string account)
        {
            PlayerInfo player = TownSession.EnterTown(account);
            SpendEntryMoney(account);
            SkillLearnInfo.InitLearnInfoMap();
            SkillLearnInfo.InitSkillDemanders();
            player.SetMiscAckHandler(PlayerInfoRPC_MiscAck.SkillLearnAdd, (args, data) =>
            {
                _learned.Add((int)args[0]);
                SkillLearnInfo.SetLearned((int)args[0]);
            });
            return player;
        }

        private static void Learn(PlayerInfo player, int skillID)
        {
            player.SendRPCLearnSkill(skillID);
            FrameLoop.RunFrames(15);
        }

        [Fact]
        public void LearningASkillOpensItsDerivedSkill()
        {
            PlayerInfo player = EnterTown("learner");
            Assert.Equal(new[] { Slash }, SkillLearnInfo.GetLearnableSkill(player));

            Learn(player, Slash);
            Assert.Equal(new[] { Slash }, _learned);
            Assert.True(SkillLearnInfo.LearnInfoMap[Slash].Learned);
            // The derived skill needs only the first; the second level needs level 3 as well.
            Assert.Equal(new[] { Derived }, SkillLearnInfo.GetLearnableSkill(player));
            Assert.Contains(Slash2, SkillLearnInfo.LearnableSkills);
        }

        private const int Ring = 20010001;
        private const int Stone = 20200001;

        /// <summary>
        /// The enhance call as ContainerMediator.SendStrengEquip sends it: the equip's slot, then
        /// (slot, count) pairs of materials.
        /// </summary>
        private static void Enhance(PlayerInfo player, int equipPos, params int[] materials)
        {
            player.SendRPC((byte)PlayerInfoRPC.EnhanceEquip, equipPos, materials);
            FrameLoop.RunFrames(15);
        }

        [Fact]
        public void EnhancingTakesMaterialsAndMoneyAndRaisesTheLevel()
        {
            Server.Menus.GmLevels["smith"] = 1;
            PlayerInfo player = EnterTown("smith");
            player.SendRPCSendGMCommand("additem " + Ring);
            player.SendRPCSendGMCommand("additem " + Stone + " 3");
            FrameLoop.RunFrames(15);
            WBAvatarData role = Server.FindAccount("smith").PlayingRole;
            Inventory.Bag bag = Server.Items.BagOf(Server.FindClient(role));
            Shops.Purse purse = Server.Shops.PurseOf(role);

            // Two stones give 100 exp, which costs 100 money: too little money first.
            Server.Shops.Grant(role, CoinType.GameCoin, 99);
            Enhance(player, 0, 1, 2);
            Assert.Equal(0, bag.Items[0].EnhanceLevel);
            Assert.Equal(3, bag.Items[1].Stack);

            Server.Shops.Grant(role, CoinType.GameCoin, 1);
            Enhance(player, 0, 1, 2);
            Assert.Equal(1, bag.Items[0].EnhanceLevel);
            Assert.Equal(0, bag.Items[0].EnhanceExp);
            Assert.Equal(1, bag.Items[1].Stack);
            Assert.Equal(0, purse[CoinType.GameCoin]);

            // Level 1 is the first recast's limit: no more enhancing until the equip is recast.
            Server.Shops.Grant(role, CoinType.GameCoin, 100);
            Enhance(player, 0, 1, 1);
            Assert.Equal(1, bag.Items[0].EnhanceLevel);
            Assert.Equal(1, bag.Items[1].Stack);
        }

        /// <summary>
        /// Gives the role money and tells its client (PropMiscUpdate), as a reward would.
        /// </summary>
        private void GiveMoney(string account, int amount)
        {
            WBAvatarData role = Server.FindAccount(account).PlayingRole;
            Server.Shops.Grant(role, CoinType.GameCoin, amount);
            FrameLoop.RunFrames(15);
        }

        private static void GiveItems(PlayerInfo player, params string[] commands)
        {
            foreach (string command in commands)
            {
                player.SendRPCSendGMCommand("additem " + command);
            }
            FrameLoop.RunFrames(15);
        }

        private static Equip ClientItem(int pos)
        {
            return BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, pos) as Equip;
        }

        /// <summary>
        /// Opens the smith's menu from the town's smith: the player walks up to it and taps the
        /// HUD's interact button; the NPC's task menu opens and its option loads the smith's menu
        /// under the UI root and sends it the option's message, "Open".
        /// </summary>
        private static UIGroupManager OpenSmith()
        {
            TownMainPage.WalkToNpc(GameScenes.SmithNpcID);
            TownSession.Tap(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnInteractive"));
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/UIAllTaskMenuController(Clone)/Menu/Panel/Buttons/Button1") != null, 300));
            TownSession.Tap(GameObject.Find("UI Root/UIAllTaskMenuController(Clone)/Menu/Panel/Buttons/Button1"));
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/SmithMenu(Clone)") != null, 300));
            FrameLoop.RunFrames(30);
            Assert.False(UIAllTaskMenuController.IsOpen);
            return GameObject.Find("UI Root/SmithMenu(Clone)").GetComponent<UIGroupManager>();
        }

        /// <summary>
        /// Answers the open two-button dialog with OK, as its button does.
        /// </summary>
        private static void Confirm()
        {
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/DoubleButtonInfo(Clone)") != null
                && GameObject.Find("UI Root/DoubleButtonInfo(Clone)").activeSelf, 300));
            TownSession.Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            FrameLoop.RunFrames(15);
        }

        [Fact]
        public void EnhanceFromTheSmithMenuPricesTheMaterialsAndRaisesTheLevel()
        {
            Server.Menus.GmLevels["enhancer"] = 1;
            PlayerInfo player = EnterTown("enhancer");
            GiveItems(player, Ring.ToString(), Stone + " 2");
            UIGroupManager smith = OpenSmith();
            UIObjEnhaneTop top = smith.GetComponentInChildren<UIObjEnhaneTop>();
            UIObjStrengBottom bottom = top.StrengBottomSC;
            MainUIMediator hub = BasePlayerInfoMediator<MainUIMediator>.Instance;

            // The ring's row, then the stones' row: the material list hands a stack to the count
            // page.
            TownSession.Press(top, "Streng");
            FrameLoop.RunFrames(30);
            TapItem<UIObjItemFilterList>(smith, Ring);
            TownSession.Press(bottom, "PageDownButton");
            TownSession.Press(smith.GetComponentInChildren<UIObjStrengM>(), "SelectMaterial");
            FrameLoop.RunFrames(30);
            TapItem<UIObjItemFilterList06>(smith, Stone);
            UIOStrengCount count = smith.GetComponentInChildren<UIOStrengCount>();
            TownSession.Press(count, "Inc");
            TownSession.Press(count, "OK");
            TownSession.Press(bottom, "PageDownButton");
            FrameLoop.RunFrames(30);
            Assert.Equal("StrengMain", smith.NowGroup);
            Assert.Equal(100, hub.StrengNeedMoney);

            TownSession.Press(bottom, "PageDownButton");
            Assert.Equal("Not enough money.", UIWarningInfo.Instance.DialogueLabel.text);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");

            GiveMoney("enhancer", 100);
            TownSession.Press(bottom, "PageDownButton");
            Confirm();
            Assert.True(FrameLoop.RunUntil(() => smith.NowGroup == "StrengSuccess", 600));
            Assert.Equal(1, ClientItem(0).EnhanceLevel);
            Assert.Equal(0, hub.Money);
            Assert.Equal(0, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Stone, ItemFilterType.Material));
        }

        /// <summary>Taps the row of the item in the smith's open list of that kind.</summary>
        private static void TapItem<T>(UIGroupManager smith, int itemID) where T : Component
        {
            string name = Localization.Get("N" + itemID);
            Func<BackpackItemBehavior> row = () => Array.Find(smith.GetComponentInChildren<T>().GetComponentsInChildren<BackpackItemBehavior>(),
                cell => cell.NameLabel.text == name);
            Assert.True(FrameLoop.RunUntil(() => row() != null, 300));
            Click(row());
            FrameLoop.RunFrames(15);
        }

        /// <summary>
        /// The recast page's material slot, the stone's row in the material list, and back.
        /// </summary>
        private static void PickRecastStone(UIGroupManager smith, UIObjStrengBottom bottom)
        {
            TownSession.Press(smith.GetComponentInChildren<UIObjRecastingM>(), "SelectMaterial");
            FrameLoop.RunFrames(30);
            TapItem<UIObjItemFilterList06>(smith, Stone);
            TownSession.Press(bottom, "PageDownButton");
            FrameLoop.RunFrames(30);
        }

        [Fact]
        public void RecastFromTheSmithMenuUsesTheStoneAndRaisesTheRecastCount()
        {
            Server.Menus.GmLevels["recaster"] = 1;
            PlayerInfo player = EnterTown("recaster");
            GiveItems(player, Ring.ToString(), Stone + " 2");
            UIGroupManager smith = OpenSmith();
            UIObjEnhaneTop top = smith.GetComponentInChildren<UIObjEnhaneTop>();
            UIObjStrengBottom bottom = top.StrengBottomSC;
            MainUIMediator hub = BasePlayerInfoMediator<MainUIMediator>.Instance;

            // The recast page: the ring's row, go on, the stone's row as the material.
            TownSession.Press(top, "Recast");
            FrameLoop.RunFrames(30);
            TapItem<UIObjItemFilterList>(smith, Ring);
            TownSession.Press(bottom, "PageDownButton");
            FrameLoop.RunFrames(30);
            Assert.Equal("RecastingMenu", smith.NowGroup);
            PickRecastStone(smith, bottom);

            // No money: this page checks none (it reads a price no recast page sets), the server
            // refuses and the page shows its message; the stone stays.
            TownSession.Press(bottom, "PageDownButton");
            Confirm();
            Assert.Equal("Not enough money.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.Equal(0, ClientItem(0).ReforgeNum);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");

            GiveMoney("recaster", 150);
            PickRecastStone(smith, bottom);
            TownSession.Press(bottom, "PageDownButton");
            Confirm();
            Assert.True(FrameLoop.RunUntil(() => UIWarningInfo.Instance.gameObject.activeSelf, 600));
            Assert.Equal("Recast done.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.Equal(1, ClientItem(0).ReforgeNum);
            Assert.Equal(50, hub.Money);
            Assert.Equal(1, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Stone, ItemFilterType.Material));
        }

        /// <summary>
        /// Taps the first row of the open bag list that matches (its press button, pressed and let
        /// go, as a short tap).
        /// </summary>
        private static void TapRow(Predicate<BackPackItemBehaviorNew> match)
        {
            Func<BackPackItemBehaviorNew> row = () => Array.Find(UnityEngine.Object.FindObjectsOfType<BackPackItemBehaviorNew>(),
                cell => cell.gameObject.activeInHierarchy && match(cell));
            Assert.True(FrameLoop.RunUntil(() => row() != null, 300));
            GameObject button = row().ItemButton.gameObject;
            button.SendMessage("OnPress", true);
            button.SendMessage("OnPress", false);
            FrameLoop.RunFrames(30);
        }

        /// <summary>
        /// The max-up page from the smith's menu: its source list comes up; the tap on the
        /// source's row opens the confirm page.
        /// </summary>
        private static MaxUpRoot OpenMaxUp(int sourcePos)
        {
            UIGroupManager smith = OpenSmith();
            TownSession.Press(smith.GetComponentInChildren<UIObjEnhaneTop>(), "RecastNew");
            Assert.True(FrameLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<MaxUpRoot>() != null, 300));
            Assert.Equal("MaxUpTopNew", smith.NowGroup);
            TapRow(row => row.IsDisplayedItem(sourcePos));
            return UnityEngine.Object.FindObjectOfType<MaxUpRoot>();
        }

        [Fact]
        public void MaxUpUsesASecondCopyAndShowsTheNewLevelCap()
        {
            Server.Menus.GmLevels["raiser"] = 1;
            PlayerInfo player = EnterTown("raiser");
            GiveItems(player, Ring + " 2");
            MaxUpRoot maxUp = OpenMaxUp(0);
            Assert.Equal("Lv.5", maxUp.SourceConfrim.NewLevel.text);

            // The material list offers the other copy.
            TownSession.Press(maxUp.SourceConfrim.SelectSet.transform, "Select");
            TapRow(row => row.IsDisplayedItem(1));
            Assert.True(maxUp.SourceConfrim.CellSet.activeSelf);

            // The page's own check: its price (Recast_Money of quality 1) is more than the purse.
            TownSession.Press(maxUp.SourceConfrim, "MaxUp");
            Assert.Equal("Not enough money.", UIWarningInfo.Instance.DialogueLabel.text);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");

            GiveMoney("raiser", 100);
            TownSession.Press(maxUp.SourceConfrim, "MaxUp");
            Confirm();
            Assert.True(FrameLoop.RunUntil(() => maxUp.Result.gameObject.activeSelf && maxUp.Result.NewLevel.text == "Lv.5", 600));
            Assert.Equal(1, ClientItem(0).ReforgeNum);
            Assert.Null(ClientItem(1));
            Assert.Equal(0, BasePlayerInfoMediator<MainUIMediator>.Instance.Money);

            // The result's background closes it; the confirm page's cancel closes it and goes back
            // to the list, and the top bar's return leaves the page for the smith's menu.
            TownSession.Tap(maxUp.Result.BlackButton);
            FrameLoop.RunFrames(15);
            Assert.False(maxUp.Result.gameObject.activeSelf);
            TownSession.Press(maxUp.SourceConfrim, "Cancel");
            FrameLoop.RunFrames(30);
            Assert.False(maxUp.SourceConfrim.gameObject.activeSelf);
            UIGroupManager smith = GameObject.Find("UI Root/SmithMenu(Clone)").GetComponent<UIGroupManager>();
            Click(smith.GetComponentInChildren<UIObjPlayerInfoTop>().transform.Find("ReturnButton"));
            Assert.True(maxUp == null);
            Assert.Equal("EnhaneMenu", smith.NowGroup);
        }

        /// <summary>
        /// The enchant page from the smith's menu: its list of equips comes up; the tap on the
        /// ring's row opens the confirm page.
        /// </summary>
        private static EnchantRoot OpenEnchant(UIGroupManager smith)
        {
            TownSession.Press(smith.GetComponentInChildren<UIObjEnchenTop>(), "EnchantNew");
            Assert.True(FrameLoop.RunUntil(() => EnchantRoot.Instance.Confrim != null, 300));
            // The list shows alone: the confirm and change pages wait for a row.
            Assert.False(EnchantRoot.Instance.Confrim.gameObject.activeSelf || EnchantRoot.Instance.Change.gameObject.activeSelf);
            TapRow(row => row.IsDisplayedItem(0));
            return EnchantRoot.Instance;
        }

        [Fact]
        public void EnchantFromTheSmithMenuAddsAnAbilityForTheTicketAndMoney()
        {
            Server.Menus.GmLevels["enchanter"] = 1;
            PlayerInfo player = EnterTown("enchanter");
            GiveItems(player, Ring.ToString(), Stone.ToString());
            UIGroupManager smith = OpenSmith();
            EnchantRoot enchant = OpenEnchant(smith);
            Assert.Equal("1/1", enchant.Confrim.TicketLabel.text);

            TownSession.Press(enchant.Confrim, "EnchantButtom");
            Assert.Equal("Not enough money.", UIWarningInfo.Instance.DialogueLabel.text);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");

            GiveMoney("enchanter", 100);
            MainUIMediator hub = BasePlayerInfoMediator<MainUIMediator>.Instance;
            TownSession.Press(enchant.Confrim, "EnchantButtom");
            Confirm();
            Assert.True(FrameLoop.RunUntil(() => enchant.IsEnchantEnd, 600));
            Assert.Equal(20300001, ClientItem(0).EnchantOnEquipData[0].EnchantID);
            Assert.Equal("New ability: Power.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.Equal("1/0", enchant.Confrim.TicketLabel.text);
            Assert.Equal(0, hub.Money);

            // Return goes from the confirm page back to the list; close leaves the page and the
            // smith's menu.
            TownSession.Press(enchant, "Return");
            FrameLoop.RunFrames(30);
            Assert.False(enchant.Confrim.gameObject.activeSelf);
            TownSession.Press(enchant, "Close");
            FrameLoop.RunFrames(30);
            Assert.True(enchant == null);
            Assert.False(smith.IsOpened);
            // Back in the town the HUD's menu button opens the main menu again.
            Assert.True(new TownMainPage().Manager.IsOpened);
        }

        /// <summary>
        /// The manufacture page from the smith's menu's tab.
        /// </summary>
        private static UIGroupManager OpenManufacture()
        {
            UIGroupManager smith = OpenSmith();
            TownSession.Press(smith.GetComponentInChildren<UIObjEnhaneTop>(), "Manufacture");
            FrameLoop.RunFrames(30);
            return smith;
        }

        /// <summary>
        /// The manufacture page's create or evolve button, then the tap on the list's row of the
        /// item, which opens the make panel.
        /// </summary>
        private static UIManufactureInfoController Make(UIGroupManager smith, string page, int itemID)
        {
            TownSession.Press(smith.GetComponentInChildren<UIObjManufactureTopRight>(), page);
            TapRow(row => row.ItemID == itemID.ToString());
            return smith.GetComponentInChildren<UIManufactureInfoController>();
        }

        [Fact]
        public void ManufactureMakesTheRecipesProductFromItsMaterials()
        {
            Server.Menus.GmLevels["maker"] = 1;
            PlayerInfo player = EnterTown("maker");
            GiveItems(player, Stone.ToString());
            GiveMoney("maker", 100);
            // The make list's row of the ring's recipe (no source).
            UIGroupManager smith = OpenManufacture();
            // The make panel's buttons show only once a row opens it.
            Assert.False(smith.GetComponentInChildren<UIManufactureInfoController>().ButtonPositive.gameObject.activeInHierarchy);
            UIManufactureInfoController make = Make(smith, "Create", Ring);
            Assert.Equal("100", make.CashExpenseInfo.CashText.text);
            Click(make.AccessoryInfo.ButtonEquip);
            Assert.Equal("Not enough materials.", UIWarningInfo.Instance.DialogueLabel.text);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");

            GiveItems(player, Stone.ToString());
            Click(make.AccessoryInfo.ButtonEquip);
            Confirm();
            // The work animation, then the made item's detail panel.
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/ItemInfo_accessory(Clone)") != null, 600));
            AccessoryItemInfo made = GameObject.Find("UI Root/ItemInfo_accessory(Clone)").GetComponent<AccessoryItemInfo>();
            Assert.Equal(ItemDataUtility.GetItemName(Ring), made.ItemName.text);
            TownSession.Tap(made.ButtonObject);
            FrameLoop.RunFrames(15);
            Assert.False(made.gameObject.activeSelf);
            Assert.Equal(Ring, ClientItem(0).ItemID);
            Assert.Equal(0, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Stone, ItemFilterType.Material));
            Assert.Equal(0, BasePlayerInfoMediator<MainUIMediator>.Instance.Money);
        }

        /// <summary>The skill list's cell of that skill.</summary>
        internal static SkillCellBehavior SkillCell(UIObjSkillLearnInfo info, int skillID)
        {
            Assert.True(FrameLoop.RunUntil(() => Array.Exists(info.SkillLearnList.GetComponentsInChildren<SkillCellBehavior>(), cell => cell.SkillID == skillID), 300));
            return Array.Find(info.SkillLearnList.GetComponentsInChildren<SkillCellBehavior>(), cell => cell.SkillID == skillID);
        }

        [Fact]
        public void SkillInfoPageLearnsThroughItsPagesAndSendsTheNextLevelToTheFailPage()
        {
            TownSession.EnterTown("scholar");
            TownSession.Press(StatusTests.OpenStatusPage(), "BtnSkillInfo");
            UIGroupManager pages = UIMgrMainUI.Instance;
            FrameLoop.RunFrames(30);
            UIObjSkillLearnInfo info = pages.GetComponentInChildren<UIObjSkillLearnInfo>();
            ConfirmInfoPage confirm = (ConfirmInfoPage)info.LearnBtnController.LearnPages[0];

            // The skill list (UIObjSkillLearnList) fills from the showable skills; the tap on its
            // cell shows the skill; then learn, OK on what it needs, OK on the check (each page
            // stays up until tapped).
            Click(SkillCell(info, Slash));
            Click(info.LearnBtnController.Button);
            Assert.True(confirm.gameObject.activeSelf);
            Click(confirm.OkBtnController.Button);
            Assert.True(confirm.OkBtnController.CheckPage.gameObject.activeSelf);
            Click(confirm.OkBtnController.CheckPage.CheckOKBtnController.Button);
            FrameLoop.RunFrames(30);
            Assert.True(SkillLearnInfo.LearnInfoMap[Slash].Learned);
            Assert.Contains(Slash, BasePlayerInfoMediator<SkillMediator>.Instance.GetUsableSkills().ToArray());

            // Its next level needs player level 3: the confirm page's OK opens the fail page.
            Click(SkillCell(info, Slash));
            Click(info.LearnBtnController.Button);
            Click(confirm.OkBtnController.Button);
            Assert.True(confirm.OkBtnController.FailPage.gameObject.activeSelf);
            Assert.Equal("The conditions are not met.", confirm.OkBtnController.FailPage.Info.text);
            Assert.False(SkillLearnInfo.LearnInfoMap[Slash2].Learned);
            // The skill Slash opens is marked learnable.
            Assert.Equal("Can learn", SkillCell(info, 10000301).StateLable.text);
        }

        [Fact]
        public void SlotPageSetsALearnedSkillIntoTheChosenSlot()
        {
            PlayerInfo player = TownSession.EnterTown("deployer");
            player.SendRPCLearnSkill(Slash);
            FrameLoop.RunFrames(15);
            TownSession.Press(StatusTests.OpenStatusPage(), "BtnSkillSlot");
            UIGroupManager pages = UIMgrMainUI.Instance;
            FrameLoop.RunFrames(30);
            UIObjSkillLearnInfo info = pages.GetComponentInChildren<UIObjSkillLearnInfo>(true);

            // The third slot, then the skill list's cell, then the equip button.
            TownSession.Press(info.Deploy, "btn2");
            FrameLoop.RunFrames(30);
            Assert.Equal("SkillSlotPage2", pages.NowGroup);
            Click(SkillCell(info, Slash));
            TownSession.Tap(info.Equip);
            FrameLoop.RunFrames(30);
            Assert.Equal("SkillSlotPage1", pages.NowGroup);
            Assert.Equal(Slash, BasePlayerInfoMediator<SkillMediator>.Instance.GetSkillBySlot(2));
            Assert.Equal(Localization.Get("N" + Slash), info.Deploy.SkillName[2].text);
        }

        [Fact]
        public void EnchantDrawnForAFullEquipReplacesTheSlotThePlayerPicks()
        {
            // This ring comes with enchant 20300002 in its only slot; its group draws 20300001.
            const int initRing = 20010003;
            Server.Menus.GmLevels["picker"] = 1;
            PlayerInfo player = EnterTown("picker");
            GiveItems(player, initRing.ToString(), Stone.ToString());
            GiveMoney("picker", 100);
            UIGroupManager smith = OpenSmith();
            EnchantRoot enchant = OpenEnchant(smith);
            Assert.Equal("1/1", enchant.Confrim.TotalEnchantLabel.text);

            TownSession.Press(enchant.Confrim, "EnchantButtom");
            Confirm();
            // The change page opens with the new enchant; the player picks the slot and accepts.
            Assert.True(FrameLoop.RunUntil(() => enchant.Change.gameObject.activeSelf && enchant.IsEnchantEnd, 600));
            Assert.Equal(20300002, ClientItem(0).EnchantOnEquipData[0].EnchantID);
            TownSession.Press(enchant.Change, "Cell0");
            TownSession.Press(enchant.Change, "Accept");
            Confirm();
            Assert.True(FrameLoop.RunUntil(() => UIWarningInfo.Instance.gameObject.activeSelf, 300));
            Assert.Equal("The ability became Power.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.Equal(20300001, ClientItem(0).EnchantOnEquipData[0].EnchantID);
            Assert.Single(ClientItem(0).EnchantOnEquipData);

            // The confirm page's background goes back to the list.
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");
            TownSession.Tap(enchant.Confrim.BlackButton);
            FrameLoop.RunFrames(30);
            Assert.False(enchant.Confrim.gameObject.activeSelf);
            Assert.True(FrameLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<EnchantSourceSelectList>() != null, 300));
        }

        [Fact]
        public void MaxUpStopsAtTheEquipsRecastLimit()
        {
            Server.Menus.GmLevels["capper"] = 1;
            PlayerInfo player = EnterTown("capper");
            GiveItems(player, Ring + " 4");
            GiveMoney("capper", 300);
            ContainerMediator container = BasePlayerInfoMediator<ContainerMediator>.Instance;
            // Two max-ups as the max-up page sends them: the ring's table allows two recasts.
            container.SendRecastingEquip(new long[] { 0, 1 });
            FrameLoop.RunFrames(15);
            container.SendRecastingEquip(new long[] { 0, 2 });
            FrameLoop.RunFrames(15);
            Assert.Equal(2, ClientItem(0).ReforgeNum);

            // The page refuses a third; the server too, and keeps the copy and the money.
            MaxUpRoot maxUp = OpenMaxUp(0);
            TownSession.Press(maxUp.SourceConfrim.SelectSet.transform, "Select");
            TapRow(row => row.IsDisplayedItem(3));
            TownSession.Press(maxUp.SourceConfrim, "MaxUp");
            Assert.Equal("The equip cannot be raised any further.", UIWarningInfo.Instance.DialogueLabel.text);
            container.SendRecastingEquip(new long[] { 0, 3 });
            FrameLoop.RunFrames(15);
            Assert.Equal("Recast done: the equip has reached its recast limit.", UIWarningInfo.Instance.DialogueLabel.text);
            Assert.NotNull(ClientItem(3));
            Assert.Equal(100, BasePlayerInfoMediator<MainUIMediator>.Instance.Money);

            // The top bar's close on the confirm page leaves the page and the smith's menu.
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");
            UIGroupManager smith = GameObject.Find("UI Root/SmithMenu(Clone)").GetComponent<UIGroupManager>();
            Click(smith.GetComponentInChildren<UIObjPlayerInfoTop>().transform.Find("CloseButton"));
            Assert.True(maxUp == null);
            Assert.True(FrameLoop.RunUntil(() => !smith.IsOpened, 150));
        }

        [Fact]
        public void EvolutionNeedsTheSourcesLevelAndReplacesTheSource()
        {
            Server.Menus.GmLevels["evolver"] = 1;
            PlayerInfo player = EnterTown("evolver");
            GiveItems(player, Ring.ToString(), Stone + " 3");
            GiveMoney("evolver", 300);
            // The evolve list's row: the ring, at level 0 of the recipe's 1.
            UIGroupManager smith = OpenManufacture();
            UIManufactureInfoController make = Make(smith, "Evolution", Ring);
            Assert.Equal("Lv.0/1", make.ItemEnhanceLevel.text);
            Click(make.AccessoryInfo.ButtonEquip);
            Assert.Equal("The equip's level is too low.", UIWarningInfo.Instance.DialogueLabel.text);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");

            // Two stones' experience (100) raise it to level 1, as the enhance page sends them.
            BasePlayerInfoMediator<ContainerMediator>.Instance.SendStrengEquip(0, new[] { 1, 2 });
            FrameLoop.RunFrames(15);
            TownSession.Press(smith.GetComponentInChildren<UIObjManufactureTop>(), "Return");
            FrameLoop.RunFrames(30);
            Make(smith, "Evolution", Ring);
            Click(make.AccessoryInfo.ButtonEquip);
            Confirm();
            Assert.Equal(20010002, ClientItem(0).ItemID);
            Assert.Equal(0, BasePlayerInfoMediator<ContainerMediator>.Instance.GetItemNum(Stone, ItemFilterType.Material));
            Assert.Equal(0, BasePlayerInfoMediator<MainUIMediator>.Instance.Money);
        }

        [Fact]
        public void EvolutionComparesTheSourcesUnreforgeableAttributeAtItsValue()
        {
            // The ring and its evolution both have HP 100, an attribute the ring can't reforge.
            Server.Menus.GmLevels["comparer"] = 1;
            GiveItems(EnterTown("comparer"), Ring.ToString());
            UIManufactureInfoController make = Make(OpenManufacture(), "Evolution", Ring);
            Assert.Equal("100", make.AbilityOriginal[0].text);
            Assert.Equal("--", make.AbilityDiff[0].text);
        }

        [Fact]
        public void ServerRefusesASkillThePlayerCannotLearnYet()
        {
            PlayerInfo player = EnterTown("novice");
            Learn(player, Derived);
            Learn(player, Slash2);
            Learn(player, 10000201);
            Assert.Empty(_learned);

            Learn(player, Slash);
            Learn(player, Slash);
            Assert.Equal(new[] { Slash }, _learned);
        }

    }

    /// <summary>
    /// The learned-state rules the skill pages rest on, from the shipped skill-learn table.
    /// </summary>
    [Collection("Tables")]
    public class SkillLearnInfoTests
    {
        private const int Slash = 10000101;
        private const int Slash2 = 10000102;
        private const int Derived = 10000301;

        [Fact]
        public void LearningAHigherLevelMarksItsPrerequisitesLearned()
        {
            DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            BaseData<int, SkillLearnData>.Load();
            SkillLearnInfo.InitLearnInfoMap();
            SkillLearnInfo.InitSkillDemanders();

            SkillLearnInfo.SetLearned(Slash2);
            Assert.True(SkillLearnInfo.LearnInfoMap[Slash].Learned);
            Assert.False(SkillLearnInfo.LearnableSkills.Contains(Slash));
            Assert.False(SkillLearnInfo.LearnableSkills.Contains(Slash2));
            Assert.True(SkillLearnInfo.LearnableSkills.Contains(Derived));
        }
    }
}
