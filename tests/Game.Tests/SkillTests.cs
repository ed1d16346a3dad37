using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The skill pages from the town's main menu: the skill slot page of the main page's skill
    /// button and the derived-skill (pashan) pages of the skill-info tab, answered by the
    /// game-server stand-in (Skills.cs).
    /// </summary>
    [Collection("Tables")]
    public class SkillTests : TownSession
    {
        private const int Slash = 10000101;
        private const int Derived = 10000301;
        private const int Pashan = 10000401;

        public SkillTests()
            : base("skill-test")
        {
        }

        /// <summary>
        /// The main menu from the HUD's menu button, then the main page's skill button, which loads
        /// the slot page under UI Root; its first slot selects itself.
        /// </summary>
        private static UIObjSkillSlotPageUnite OpenSlotPage()
        {
            new TownMainPage().Press("BtnSkill");
            Assert.True(FrameLoop.RunUntil(() => Object.FindObjectOfType<UIObjSkillSlotPageUnite>() != null, 300));
            FrameLoop.RunFrames(30);
            return Object.FindObjectOfType<UIObjSkillSlotPageUnite>();
        }

        private static void Learn(PlayerInfo player, params int[] skills)
        {
            foreach (int skill in skills)
            {
                player.SendRPCLearnSkill(skill);
                FrameLoop.RunFrames(15);
            }
        }

        [Fact]
        public void SkillButtonsSlotPageSetsALearnedSkillIntoTheSelectedSlot()
        {
            PlayerInfo player = TownSession.EnterTown("slotter");
            Learn(player, Slash);
            UIObjSkillSlotPageUnite page = OpenSlotPage();
            Assert.Equal(1, page.SlotLeft.NowSelectSlot);
            // The faction's first skill button holds the learned skill and is chosen.
            Assert.Equal(Slash, page.SlotRight.SkillID);

            TownSession.Tap(page.SlotRight.ConfirmBtn);
            FrameLoop.RunFrames(30);
            Assert.Equal(Slash, Server.Skills.BookOf(Server.FindAccount("slotter").PlayingRole).SkillSlots[0]);
            Assert.Equal(Slash, page.SlotLeft.LeftSlots[0].SkillID);
            Assert.True(page.SlotRight.UnConfirmBtn.activeSelf);

            TownSession.Press(page, "CloseBtn");
            Assert.True(FrameLoop.RunUntil(() => Object.FindObjectOfType<UIObjSkillSlotPageUnite>() == null, 300));
        }

        [Fact]
        public void SlotPageSetsTheNextLevelLearnedOfTheSlottedSkill()
        {
            PlayerInfo player = TownSession.EnterTown("leveller");
            Learn(player, Slash);
            UIObjSkillSlotPageUnite page = OpenSlotPage();
            TownSession.Tap(page.SlotRight.ConfirmBtn);
            FrameLoop.RunFrames(30);
            TownSession.Press(page, "CloseBtn");
            FrameLoop.RunFrames(30);

            // The first slot, tapped again, holds the first level; its faction's button shows the
            // second, learned now, which replaces it.
            Server.FindRole("leveller").LV = 3;
            Server.Skills.BookOf(Server.FindRole("leveller")).Exp = 50;
            Learn(player, Slash + 1);
            page = OpenSlotPage();
            TownSession.Tap(page.SlotLeft.LeftSlots[1]);
            TownSession.Tap(page.SlotLeft.LeftSlots[0]);
            TownSession.Tap(page.SlotRight.ConfirmBtn);
            TownSession.Press(Message2ButtonManager.Instance, "OKButton");
            FrameLoop.RunFrames(30);
            Assert.Equal(Slash + 1, Server.Skills.BookOf(Server.FindRole("leveller")).SkillSlots[0]);
        }

        [Fact]
        public void SlotPageRefusesAnUnlearnedSkillAndSwapsOutTheExclusiveOne()
        {
            PlayerInfo player = TownSession.EnterTown("exclusive");
            UIObjSkillSlotPageUnite page = OpenSlotPage();
            // Nothing learned: every button is locked, confirming only warns.
            TownSession.Tap(page.SlotRight.ConfirmBtn);
            Assert.Equal("This skill is not learned yet.", UIWarningInfo.Instance.DialogueLabel.text);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");
            // The server refuses it too.
            player.SendRPCSlotSkill(0, Slash);
            FrameLoop.RunFrames(15);
            Assert.Equal(0, Server.Skills.BookOf(Server.FindAccount("exclusive").PlayingRole).SkillSlots[0]);
            TownSession.Press(page, "CloseBtn");
            FrameLoop.RunFrames(30);

            // Both skills of faction 1 are exclusive: the derived one set into slot 2 asks, then
            // takes the first skill out of slot 1.
            Learn(player, Slash, Derived);
            page = OpenSlotPage();
            TownSession.Tap(page.SlotRight.ConfirmBtn);
            FrameLoop.RunFrames(30);
            // The empty second slot opens faction 2; the arrow turns back to faction 1.
            TownSession.Tap(page.SlotLeft.LeftSlots[1]);
            TownSession.Press(page.SlotRight, "FactionLeft");
            FrameLoop.RunFrames(30);
            TownSession.Tap(page.SlotRight.RightBtns[1]);
            Assert.Equal(Derived, page.SlotRight.SkillID);
            TownSession.Tap(page.SlotRight.ConfirmBtn);
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/DoubleButtonInfo(Clone)") != null
                && GameObject.Find("UI Root/DoubleButtonInfo(Clone)").activeSelf, 300));
            Assert.Equal("Only one Sword skill can be slotted. Replace it?", Message2ButtonManager.Instance.Message.text);
            TownSession.Press(Message2ButtonManager.Instance, "OKButton");
            FrameLoop.RunFrames(30);
            int[] slots = Server.Skills.BookOf(Server.FindAccount("exclusive").PlayingRole).SkillSlots;
            Assert.Equal(new[] { 0, Derived }, new[] { slots[0], slots[1] });
            Assert.Equal(0, page.SlotLeft.LeftSlots[0].SkillID);
            Assert.Equal(Derived, page.SlotLeft.LeftSlots[1].SkillID);
        }

        [Fact]
        public void PashanPageLearnsTheDerivedSkillChosenInItsList()
        {
            PlayerInfo player = TownSession.EnterTown("deriver");
            Learn(player, Slash, Derived);
            TownSession.Press(StatusTests.OpenStatusPage(), "BtnSkillInfo");
            FrameLoop.RunFrames(30);
            UIObjSkillLearnInfo info = UIMgrMainUI.Instance.GetComponentInChildren<UIObjSkillLearnInfo>();
            SkillMediator skills = BasePlayerInfoMediator<SkillMediator>.Instance;

            // The skill list's cell of the learned skill, whose derived skill is learnable: its
            // learn button opens the pashan page on the derived skills' list.
            Click(GrowthTests.SkillCell(info, Derived));
            TownSession.Tap(info.LearnBtnController.Button);
            PashanInfoPage pashan = info.LearnBtnController.PashanInfoPage;
            Assert.True(pashan.gameObject.activeSelf);
            Assert.True(FrameLoop.RunUntil(() => info.GetComponentInChildren<PashanCellBehavior>() != null, 300));
            PashanCellBehavior cell = info.GetComponentInChildren<PashanCellBehavior>();
            Assert.Equal(Pashan, cell.SkillID);

            TownSession.Tap(cell);
            Assert.Equal(Localization.Get("N" + Pashan), pashan.PashNameLabel.text);
            TownSession.Tap(pashan.OkBtnController.Button);
            CheckPage check = pashan.OkBtnController.CheckPage;
            Assert.True(check.gameObject.activeSelf);
            TownSession.Tap(check.CheckOKBtnController.Button);
            FrameLoop.RunFrames(30);
            Assert.Contains(Pashan, skills.GetUsableSkills().ToArray());
            Assert.Contains(Pashan, Server.Skills.BookOf(Server.FindAccount("deriver").PlayingRole).Learned);
        }
    }

    /// <summary>
    /// The costume pages from the town's main menu (the equip button's page, its avatar tab):
    /// an avatar worn through AvatarMediator changes the player's avatar property, and a
    /// sub-avatar slot chosen in the sub-avatar list takes a piece, answered by the game-server
    /// stand-in (Status.cs).
    /// </summary>
    [Collection("Tables")]
    public class CostumeTests : TownSession
    {
        private const int Shirt = 60400002;

        public CostumeTests()
            : base("costume-test")
        {
        }

        [Fact]
        public void AvatarTabLeadsToTheSubAvatarListWhoseSlotTakesAPieceAndAWornAvatarDressesThePlayer()
        {
            Server.Menus.GmLevels["wearer"] = 1;
            PlayerInfo player = TownSession.EnterTown("wearer");
            player.SendRPCSendGMCommand("additem " + Shirt);
            FrameLoop.RunFrames(15);
            TownMainPage main = new TownMainPage();
            main.Press("BtnEquip");
            FrameLoop.RunFrames(30);
            UIObjItemPageButtons tabs = main.Manager.GetComponentInChildren<UIObjItemPageButtons>();
            // The item-set tab opens its page; the avatar tab leads on.
            Click(tabs.transform.Find("BtnItemSet"));
            Assert.Equal("ItemSlotPage1", main.Manager.NowGroup);
            Click(tabs.transform.Find("BtnAvatar"));
            FrameLoop.RunFrames(15);
            Assert.Equal("AvatarPosPage", main.Manager.NowGroup);

            // The upper body's button (empty): its sub-avatar page, whose button opens the list of
            // its sub-avatar slots (AvatarSub); the first slot opens the piece selection.
            UIAvatarPosLeft left = main.Manager.GetComponentInChildren<UIAvatarPosLeft>();
            TownSession.Tap(left.transform.Find("BodyUpper"));
            FrameLoop.RunFrames(30);
            Assert.Equal("SubAvatarEmptyCheckEquipPage", main.Manager.NowGroup);
            TownSession.Press(main.Manager.GetComponentInChildren<UIAvatarPosRight>(), "SubButton");
            Assert.True(FrameLoop.RunUntil(() => Object.FindObjectOfType<SubAvatarCell>() != null, 300));
            TownSession.Tap(Object.FindObjectOfType<SubAvatarCell>().gameObject);
            FrameLoop.RunFrames(30);
            Assert.Equal("SubAvatarEquipSelectPage", main.Manager.NowGroup);

            // The piece pressed in the slot's piece list (the item page) opens the compare
            // screen; its equip button sets it.
            Assert.True(FrameLoop.RunUntil(() => Object.FindObjectOfType<BackPackItemBehaviorNew>() != null, 300));
            UIPressButton piece = Object.FindObjectOfType<UIObjSubAvatarList>().GetComponentInChildren<BackPackItemBehaviorNew>().ItemButton;
            piece.gameObject.SendMessage("OnPress", true);
            piece.gameObject.SendMessage("OnPress", false);
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/SubAvatarCompareController(Clone)") != null, 300));
            TownSession.Press(SubAvatarCompareController.Instance, "EquipButton");
            FrameLoop.RunFrames(15);
            Assert.Equal(0, player.NewSubAvaterData["SubAvatarBodyUpper"]["SubAvatar0"].ItemPos);
            // The bag marks the piece as sub-slotted.
            AvatarEquip shirt = (AvatarEquip)BasePlayerInfoMediator<ContainerMediator>.Instance.GetItem(ContainerMediator.BackPack, 0);
            Assert.True(ItemDataUtility.IsSubEquipping(shirt));

            // Worn as the main upper body (the avatar page's equip): the player's property follows.
            BasePlayerInfoMediator<AvatarMediator>.Instance.SendEquipOperation(EquipOperation.On, shirt);
            FrameLoop.RunFrames(15);
            Assert.Equal(0, BasePlayerInfoMediator<AvatarMediator>.Instance.AvatarEquipInfo[(int)AvatarPosType.BodyUpper]);
            Assert.Equal(Shirt, player.AvatarBodyUpper);

            // Taken off, the role's own upper body comes back.
            BasePlayerInfoMediator<AvatarMediator>.Instance.SendEquipOperation(EquipOperation.Off, shirt);
            FrameLoop.RunFrames(15);
            Assert.Equal(-1, BasePlayerInfoMediator<AvatarMediator>.Instance.AvatarEquipInfo[(int)AvatarPosType.BodyUpper]);
            Assert.Equal(Server.FindAccount("wearer").PlayingRole.BodyUpper, player.AvatarBodyUpper);

            // The top bar's return steps back to the slot list, then to the positions; its close
            // leaves the menu.
            Click(main.Manager.GetComponentInChildren<UIObjPlayerInfoTop>().transform.Find("ReturnButton"));
            FrameLoop.RunFrames(30);
            Assert.Equal("SubAvatarEquipPage", main.Manager.NowGroup);
            Click(main.Manager.GetComponentInChildren<UIObjPlayerInfoTop>().transform.Find("ReturnButton"));
            FrameLoop.RunFrames(30);
            Assert.Equal("AvatarPosPage", main.Manager.NowGroup);
            Click(main.Manager.GetComponentInChildren<UIObjPlayerInfoTop>().transform.Find("CloseButton"));
            Assert.True(FrameLoop.RunUntil(() => !main.Manager.IsOpened, 150));
        }
    }
}
