using System;
using System.Collections.Generic;
using System.Threading;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;

namespace Game.Tests
{
    /// <summary>
    /// The login from the start: the game boots to the login scene, the login button hands the ID
    /// and password to LoginController, the role-select scene logs in over the network to the
    /// game-server stand-in, and the role screen (UICreateController) makes, deletes and enters
    /// roles through its buttons.
    /// </summary>
    [Collection("Tables")]
    public class LoginTests : TownSession
    {
        public LoginTests() : base("login-test")
        {
        }

        private static UICreateController Screen
        {
            get { return AvatarHelper.Instance.UICreate; }
        }

        private static void Tap(GameObject button)
        {
            TownSession.Tap(button);
            FrameLoop.RunFrames(1);
        }

        private static void Tap(GameObject parent, string button)
        {
            Tap(parent.transform.FindChild(button).gameObject);
        }

        private static GameObject DeleteButton
        {
            get { return Screen.AllUIComponent[(int)UICreateController.UIIndex.DeleteWindow].transform.FindChild("DeleteButton").gameObject; }
        }

        private static void LeaveToLoginScene()
        {
            LoginController.Instance.ManualDisconected();
            FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.Login
                && SceneManager.State == SceneControllerState.InGame, 900);
            FrameLoop.RunFrames(15);
            Assert.False(Services.IsConnected());
        }

        private static string[] RoleNames()
        {
            List<string> names = new List<string>();
            LitJson.JsonData list = LitJson.JsonMapper.ToObject(AvatarHelper.Instance.AvatarData);
            for (int i = 0; i < list.Count; i++)
            {
                names.Add(WBAvatarData.ToObject(list[i]).Name);
            }
            return names.ToArray();
        }

        private static string WarningText
        {
            get { return UIWarningInfo.Instance.gameObject.activeSelf ? UIWarningInfo.Instance.DialogueLabel.text : null; }
        }

        private static string Message(SystemMessageType type)
        {
            return Localization.Get(MessageManager.Instance.GetSysMsgID((int)type));
        }

        [Fact]
        public void LogInCreateDeleteAndEnterTheTown()
        {
            LogIn("alice", "secret");
            Assert.True(Services.IsConnected());
            Assert.Empty(RoleNames());
            Assert.Equal(0, AvatarHelper.Instance.RolesColumn);
            Assert.Equal(0, (int)AvatarHelper.Instance.AccountMiscData["IsDoneTutorial"]);

            // An account without roles starts in the create steps; the made role goes into the game.
            Assert.Equal((int)UICreateController.UIIndex.Gender, Screen.CurrentState);
            EnterWithRole("Spare");
            Assert.Equal(new[] { "Spare" }, RoleNames());

            // Back on the role screen the role is listed in its slot and chosen; deleting it takes
            // two confirmations, a countdown and a last confirmation.
            ReturnToRoleScreen();
            UILabel slotName = Screen.CharacterGrid.transform.FindChild("0").FindChild("Name").GetComponent<UILabel>();
            Assert.Equal("Spare", slotName.text);
            Tap(DeleteButton);
            Tap(Screen.DeleteCheckedWindow, "OKButton");
            Tap(Screen.DeleteCheckedWindow, "OKButton");
            Assert.Equal(UICreateController.DeleteStateIndex.CountDown, Screen.DeleteState);
            // The countdown's minute has run out.
            Screen.DeleteTime = DateTime.Now;
            FrameLoop.RunFrames(1);
            Assert.True(Screen.DeleteCheckedWindow.activeSelf);
            Tap(Screen.DeleteCheckedWindow, "OKButton");
            FrameLoop.RunFrames(15);
            Assert.True(LoginController.Instance.IsDeleteRoleSuccess);
            Assert.Empty(RoleNames());
            Assert.Equal(UICreateController.DeleteStateIndex.ShowDelete, Screen.DeleteState);
            Tap(Screen.DeleteNotifyWindow, "OKButton");
            Assert.Equal((int)UICreateController.UIIndex.Gender, Screen.CurrentState);

            // Hero is made female, a warrior with the long sword (the screen takes a gender, career
            // or weapon tap only half a second after the last one).
            Tap(Screen.AllUIComponent[(int)UICreateController.UIIndex.Gender], "FemaleButton");
            Tap(Screen.MoveButton[0].gameObject);
            Assert.True(FrameLoop.RunUntil(() => Screen.CurrentState == (int)UICreateController.UIIndex.Career
                && Screen.MoveButton[0].isEnabled, 300));
            Thread.Sleep(550);
            Tap(Screen.WarriorBtn.gameObject);
            Thread.Sleep(550);
            Tap(Screen.WarriorBtn.gameObject, "LongSword");
            EnterWithRole("Hero");
            Assert.Equal(new[] { "Hero" }, RoleNames());
            WBAvatarData hero = WBAvatarData.ToObject(LitJson.JsonMapper.ToObject(AvatarHelper.Instance.AvatarData)[0]);
            Assert.Equal(new[] { (int)PlayerGender.Female, (int)PlayerClass.Warrior, 60091001 }, new[] { hero.Gender, hero.Career, hero.Weapon });
            PlayerInfo player = LoadTownMap();
            Assert.Equal("Hero", player.PlayerName);
            Assert.Equal(1, player.PlayerLevel);
            Assert.True(player.IsInitDone);
        }

        [Fact]
        public void TapDuringTheDeleteCountdownKeepsTheRole()
        {
            LogIn("erin", "pw");
            EnterWithRole("Erin");
            ReturnToRoleScreen();
            Tap(DeleteButton);
            Tap(Screen.DeleteCheckedWindow, "OKButton");
            Tap(Screen.DeleteCheckedWindow, "OKButton");
            FrameLoop.RunFrames(30);
            Assert.Equal(UICreateController.DeleteStateIndex.CountDown, Screen.DeleteState);

            Tap(Screen.DeleteNotifyWindow, "OKButton");
            FrameLoop.RunFrames(15);
            Assert.Equal(UICreateController.DeleteStateIndex.None, Screen.DeleteState);
            Assert.False(Screen.DeleteNotifyWindow.activeSelf);
            Assert.Null(LoginController.Instance.IsDeleteRoleSuccess);
            Assert.Equal(new[] { "Erin" }, RoleNames());
        }

        [Fact]
        public void NameStepRefusesAnEmptyNameAndATakenOne()
        {
            LogIn("carol", "pw");
            EnterWithRole("Carol");
            ReturnToRoleScreen();
            RoleTaps taps = new RoleTaps("Dave");
            Assert.True(FrameLoop.RunUntil(() =>
            {
                if (Screen && Screen.CurrentState == (int)UICreateController.UIIndex.Name && Screen.MoveButton[0].isEnabled)
                {
                    return true;
                }
                taps.Step();
                return false;
            }, 900));

            // No name typed: the screen says so and asks the server nothing (its last answer is still
            // the one for Carol's name).
            Tap(Screen.MoveButton[0].gameObject);
            FrameLoop.RunFrames(15);
            Assert.Equal(Message(SystemMessageType.EnterYourFigureName), WarningText);
            Assert.True(LoginController.Instance.IsNameFree);
            Assert.Equal((int)UICreateController.UIIndex.Name, Screen.CurrentState);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");

            // A name another role has: the server refuses it, and once read the screen is back at
            // the name step.
            Screen.InputName.value = "Carol";
            Tap(Screen.MoveButton[0].gameObject);
            FrameLoop.RunFrames(15);
            Assert.False(LoginController.Instance.IsNameFree);
            Assert.NotNull(WarningText);
            TownSession.Press(UIWarningInfo.Instance, "DecisionButton");
            Assert.True(FrameLoop.RunUntil(() => Screen.MoveButton[0].isEnabled, 300));
            Assert.Equal((int)UICreateController.UIIndex.Name, Screen.CurrentState);

            Screen.InputName.value = "Dave";
            Tap(Screen.MoveButton[0].gameObject);
            Assert.True(FrameLoop.RunUntil(() => Screen.CurrentState == (int)UICreateController.UIIndex.Confirm, 300));
            Assert.True(LoginController.Instance.IsNameFree);
            Assert.Equal("Dave", Screen.ConfirmLabel[(int)UICreateController.UIConfrimIndex.Name].text);
        }

        [Fact]
        public void LostConnectionLogsInAgainIntoTheGame()
        {
            EnterTown("dan");

            // The connection drops (not the game's own disconnect): the game logs in again and the
            // server takes the player straight back to the town with the same role.
            Services.Disconnect(null);
            FrameLoop.RunFrames(30);
            Assert.True(Services.IsConnected());
            Assert.False(LoginController.Instance.IsReConnect);
            Assert.Equal("dan", LoadTownMap().PlayerName);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndTheRightOneGetsTheRoleBack()
        {
            LogIn("bob", "right");
            EnterWithRole("Bobby");
            LoadTownMap();
            LeaveToLoginScene();

            // A wrong password, then an empty ID: back in the login scene the message says why,
            // and its OK closes it.
            LogIn("bob", "wrong");
            Assert.False(Services.IsConnected());
            Assert.Empty(RoleNames());
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.Login, 300));
            Assert.Equal(Message(SystemMessageType.ErrorPassword), WarningText);
            Press(UIWarningInfo.Instance, "DecisionButton");
            Assert.Null(WarningText);
            LogIn("", "right");
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.Login, 300));
            Assert.Equal(Message(SystemMessageType.InvaildAccount), WarningText);
            Press(UIWarningInfo.Instance, "DecisionButton");

            // The listed role is chosen in its slot and the start button takes it into the game.
            LogIn("bob", "right");
            Assert.Equal(new[] { "Bobby" }, RoleNames());
            EnterWithRole("Bobby");
            Assert.Equal("Bobby", LoadTownMap().PlayerName);
        }
    }
}
