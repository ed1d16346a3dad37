/*
 * Drives the town scene through the real client and the in-process server: each fact enters the
 * town with its own account, then moves the main player's transform directly and taps HUD objects
 * through TownSession's helpers. The facts check the interact offer and the smith's task menu,
 * walking once that menu closes, an NPC's head bar, and the quest gate with and without a ready
 * party. The class joins the "Tables" collection, and its tests load BattleTests' tables before
 * the server starts.
 */
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol.EntityBase;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.WB;

namespace Game.Tests
{
    /// <summary>
    /// The town scene's places: an NPC offered on the HUD's interact button only within reach, its
    /// task menu closing without opening anything, and the gate to the quest map refusing a ready
    /// party member.
    /// </summary>
    [Collection("Tables")]
    public class TownPlacesTests : TownSession
    {
        /// <summary>
        /// Path prefix of the task menu clone's panel; GameObject.Find with it returns null once
        /// the clone or its buttons are gone, which the smith test relies on to assert that closing
        /// emptied the menu.
        /// </summary>
        private const string Menu = "UI Root/UIAllTaskMenuController(Clone)/Menu/Panel/";

        /// <summary>
        /// BattleTests.LoadTables is passed as beforeServer, so it runs after GameTables.Reload and
        /// before the server starts.
        /// </summary>
        public TownPlacesTests()
            : base("town-places-test", BattleTests.LoadTables)
        {
        }

        [Fact]
        public void TheSmithIsOfferedOnlyWithinReachAndItsTaskMenuClosesEmptyHanded()
        {
            TownSession.EnterTown("passer");
            // Where the player starts, the smith is out of reach.
            Assert.Null(AvatarHelper.Instance.UIInteractiveMenuToggle);
            MenuToggle smith = TownMainPage.WalkToNpc(GameScenes.SmithNpcID);
            Assert.Same(smith, AvatarHelper.Instance.UIInteractiveMenuToggle);

            // The task menu shows the smith's one option; closing it opens nothing and hides it.
            TownSession.Tap(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnInteractive"));
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find(Menu + "Buttons/Button1") != null, 300));
            Assert.Equal("Smith", GameObject.Find(Menu + "Buttons/Button1/Name").GetComponent<UILabel>().text);
            // No second button proves the smith offers exactly one option.
            Assert.Null(GameObject.Find(Menu + "Buttons/Button2"));
            Assert.True(BusinessMenu.IsOpen);
            TownSession.Tap(GameObject.Find(Menu + "Close"));
            FrameLoop.RunFrames(15);
            Assert.False(UIAllTaskMenuController.IsOpen);
            Assert.False(BusinessMenu.IsOpen);
            Assert.Null(GameObject.Find(Menu + "Buttons/Button1"));
            // Closing must not have opened the smith's own menu clone either.
            Assert.Null(GameObject.Find("UI Root/SmithMenu(Clone)"));

            // Walking away withdraws the offer.
            MainPlayerInfoComponent.Current.transform.position = smith.transform.position + Vector3.back * 4f;
            // Four units behind the smith, against the single unit WalkToNpc uses, is far enough
            // that two frames clear the toggle.
            FrameLoop.RunFrames(2);
            Assert.Null(AvatarHelper.Instance.UIInteractiveMenuToggle);
        }

        [Fact]
        public void ThePlayerWalksOnRightAfterTalkingToAnNpc()
        {
            TownSession.EnterTown("talker");
            TownMainPage.WalkToNpc(GameScenes.SmithNpcID);
            TownSession.Tap(UIRootUISkillController.Instance.ActionUI.transform.Find("BtnInteractive"));
            // Close must exist before it is tapped; the 300-frame bound fails the test if the task
            // menu never opens.
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find(Menu + "Close") != null, 300));
            TownSession.Tap(GameObject.Find(Menu + "Close"));
            FrameLoop.RunFrames(15);

            Transform body = MainPlayerInfoComponent.Current.transform;
            Vector3 start = body.position;
            // The forward axis is held for 30 frames and then released; more than one unit of
            // travel shows the closed menu left movement unblocked.
            Input.SetAxis("Vertical", 1f);
            FrameLoop.RunFrames(30);
            Input.SetAxis("Vertical", 0f);
            Assert.True(Vector3.Distance(start, body.position) > 1f);
        }

        [Fact]
        public void AnNpcShowsItsHeadBarWithTheInteractMarkWhenNear()
        {
            TownSession.EnterTown("visitor");
            MenuToggle npc = TownMainPage.WalkToNpc("NPC_Mission");
            // The cast throws if the NPC's bar instance is some other bar type.
            UITargetPlayerBar bar = (UITargetPlayerBar)npc.GetComponentInChildren<UITargetBarController>().BarInstance;
            FrameLoop.RunFrames(30);
            // An alpha of exactly 1 after 30 frames means the bar has fully shown, not just been
            // activated.
            Assert.True(bar.gameObject.activeInHierarchy && bar.GetComponent<UIPanel>().alpha == 1f);
            Assert.Equal(Localization.Get("MMission"), bar.NPCName.text);
            Assert.True(bar.InteractiveIcon.activeSelf);
        }

        [Fact]
        public void AReadyPartyMemberSteppingOnTheGateStaysInTown()
        {
            PlayerInfo player = TownSession.EnterTown("waiter");
            BattleTests.Accept(player, 40101001, 0, string.Empty);
            player.SendRPCSetMatchReady(MatchReadyState.Ready, string.Empty);
            FrameLoop.RunFrames(15);
            // The player is read as the first entry of the match's member list.
            Assert.True(player.CurMatchData.MemberList[0].IsReady);

            Transform body = MainPlayerInfoComponent.Current.transform;
            Vector3 gate = GameObject.Find(GameScenes.QuestGate).transform.position;
            body.position = gate;
            FrameLoop.RunFrames(15);
            // The scene ID must not become 40000101, which the same gate step gives once the
            // player has left the party.
            Assert.Equal(40000007, LoginController.Instance.TeleportSceneID);

            // Out of the party, stepping off the gate and on again takes the player on.
            player.SendRPCTeam(new long[] { (long)TeamCmdIndex.LeaveTeam }, string.Empty);
            // Moving to the origin takes the body off the gate, so returning to it is a fresh step
            // on.
            body.position = Vector3.zero;
            FrameLoop.RunFrames(15);
            body.position = gate;
            FrameLoop.RunFrames(15);
            Assert.Equal(40000101, LoginController.Instance.TeleportSceneID);
        }
    }
}
