/*
 * Exercises the town through the client and the in-process server: an instance request for an
 * unknown map, and the weapon button toggling the weapon state and animator flag before the quest
 * gate is used. A separate class with no session round-trips a teleport marker through XML under a
 * German culture. Only the session class joins the "Tables" collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.WB;

namespace Game.Tests
{
    /// <summary>
    /// The town after login: the player's calls from the town reach the game-server stand-in and
    /// its answers come back through the game's own handlers.
    /// </summary>
    [Collection("Tables")]
    public class TownTests : TownSession
    {
        public TownTests()
            : base("town-test")
        {
        }

        [Fact]
        public void TeleportPointToAnUnknownMapLeavesThePlayerWhereHeIs()
        {
            PlayerInfo player = TownSession.EnterTown("lost");
            // The map ID is one the test expects the server to reject, so the teleport scene ID
            // stays at the value it held after entry.
            player.SendRPCCreateInstance(40099999);
            FrameLoop.RunFrames(15);
            Assert.Equal(40000007, LoginController.Instance.TeleportSceneID);
        }

        [Fact]
        public void TheWeaponButtonTakesTheWeaponOutAndPutsItAway()
        {
            PlayerInfo player = TownSession.EnterTown("swordsman");
            Animator body = MainPlayerInfoComponent.Current.GetComponent<Animator>();
            TownSession.Tap(UIRootUISkillController.Instance.WeaponState);
            FrameLoop.RunFrames(15);
            Assert.Equal((int)WeaponState.TakeOut, player.CurrnetWeaponState);
            Assert.True(body.GetBool("WeponOutReady"));
            // The second tap comes 120 frames later, after the take-out has had time to play.
            FrameLoop.RunFrames(120);
            TownSession.Tap(UIRootUISkillController.Instance.WeaponState);
            FrameLoop.RunFrames(15);
            Assert.Equal((int)WeaponState.None, player.CurrnetWeaponState);
            Assert.False(body.GetBool("WeponOutReady"));
            // The gate after the weapon's model change: the quest map comes up without an error.
            BattleMapTests.StepOnQuestGate();
            // OnLog has collected every exception logged since the session started, so this covers
            // the weapon toggles and the gate.
            Assert.Empty(LoggedExceptions);
        }
    }

    /// <summary>
    /// The town map's markers, saved to the map's XML and read back.
    /// </summary>
    public class TownMapSettingTests
    {
        [Fact]
        public void TeleportMarkerReadsBackWhatItWroteWhateverTheCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German formats 1.5 as "1,5", so any culture-dependent write or read would make the
            // position read back differently.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                TeleportLevelController marker = new GameObject("marker").AddComponent<TeleportLevelController>();
                marker.transform.position = new Vector3(1.5f, 0.25f, -3.75f);
                marker.Type = (int)TeleportData.TeleportType.Seal;
                XmlDocument doc = new XmlDocument();
                XmlNode node = marker.Write(doc);

                TeleportLevelController copy = new GameObject("copy").AddComponent<TeleportLevelController>();
                // Starting the copy with another type proves that Read sets the type rather than
                // leaving it as it was.
                copy.Type = (int)TeleportData.TeleportType.Touch_Point;
                copy.Read(node);
                Assert.Equal(marker.transform.position, copy.transform.position);
                Assert.Equal((int)TeleportData.TeleportType.Seal, copy.Type);
            }
            finally
            {
                // The culture is restored in finally so later tests on the thread keep the
                // original one.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
