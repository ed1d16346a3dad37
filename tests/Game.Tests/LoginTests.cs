using System;
using System.Collections.Generic;
using System.IO;
using GameServerStandIn;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Protocol;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.Framework.ProtocolContract;

namespace Game.Tests
{
    /// <summary>
    /// The login from the start: the game boots to the login scene, the login button hands the ID
    /// and password to LoginController, the role-select scene logs in over the network to the
    /// game-server stand-in, and the role screen's requests follow.
    /// </summary>
    [Collection("Tables")]
    public class LoginTests : IDisposable
    {
        private readonly string _address;
        private readonly GameServer _server;

        public LoginTests()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Path.Combine(Path.GetTempPath(), "login-test-" + Guid.NewGuid().ToString("N")));
            FrameLoop.Reset();
            _address = ConfigManager.ServerIP + ":" + ConfigManager.Port;
            _server = GameServer.Start(_address);
            GameScenes.Register();
            FrameLoop.LoadFirstScene();
            Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == GameScenes.Login, 900));
        }

        public void Dispose()
        {
            ExitGames.Client.Photon.InProcessServer.Close(_address);
        }

        private static IServerServices Services
        {
            get { return Singleton<NetworkManager>.Instance.Services; }
        }

        /// <summary>
        /// Fills the login scene's ID and password boxes and clicks its login button (the button's
        /// onClick runs LoginUIController.OnLoginBtnClick), then runs the frames until the
        /// role-select scene has logged in.
        /// </summary>
        private static void LogIn(string account, string password)
        {
            FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.Login
                && SceneManager.State == SceneControllerState.InGame, 900);
            LoginUIController loginUI = UnityEngine.Object.FindObjectOfType<LoginUIController>();
            loginUI.InputID.value = account;
            loginUI.InputPassword.value = password;
            loginUI.StartButton.SendMessage("OnClick");
            FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.RoleSelect
                && SceneManager.State == SceneControllerState.InGame, 900);
            FrameLoop.RunFrames(30);
        }

        /// <summary>
        /// Sends a role-screen request as UICreateController and AvatarHelper send it.
        /// </summary>
        private static void Send(ProtocolContractBase request)
        {
            Assert.True(Services.Peer.SendPeerOperationRequest(request.Code, request.Parameters, true, 0, true));
            FrameLoop.RunFrames(15);
        }

        private static void CreateRole(string name)
        {
            WBAvatarData role = new WBAvatarData { Name = name, Gender = 1, Career = 1, Weapon = 60090001, SkinIntensity = 0.5 };
            RequestLoginCreateRole request = new RequestLoginCreateRole((byte)OpCode.LoginCreateRole);
            request.CreateRoleStr = WBAvatarData.ToJson(role).ToJson();
            request.NewRoleSlotStr = "0";
            Send(request);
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

        [Fact]
        public void LogInCreateDeleteAndEnterTheTown()
        {
            LogIn("alice", "secret");
            Assert.True(Services.IsConnected());
            Assert.Empty(RoleNames());
            Assert.Equal(0, AvatarHelper.Instance.RolesColumn);
            Assert.Equal(0, (int)AvatarHelper.Instance.AccountMiscData["IsDoneTutorial"]);

            CreateRole("Hero");
            CreateRole("Spare");
            Assert.Equal(new[] { "Hero", "Spare" }, RoleNames());
            Assert.True(AvatarHelper.Instance.IsCreateRoleSuccess);

            RequestLoginDeleteRole delete = new RequestLoginDeleteRole((byte)OpCode.LoginDeleteRole);
            delete.RoleIndex = 1;
            Send(delete);
            Assert.True(LoginController.Instance.IsDeleteRoleSuccess);
            Assert.Equal(new[] { "Hero" }, RoleNames());

            EnterGame(0);
            PlayerInfo player = Services.View.MainPlayer;
            Assert.NotNull(player);
            Assert.Equal("Hero", player.PlayerName);
            Assert.Equal(1, player.PlayerLevel);
            Assert.True(player.IsInitDone);
        }

        /// <summary>
        /// Enters the game with the role in the slot (AvatarHelper.OnRequestLogin, the slot as
        /// Order): the server sends the player to the town, SceneSwitcher asks for the town scene
        /// under the town controller, and the town's controller reports the map loaded
        /// (ClassroomController.OnInit's request).
        /// </summary>
        private static void EnterGame(byte slot)
        {
            AvatarHelper.Instance.Order = slot;
            AvatarHelper.Instance.OnRequestLogin();
            FrameLoop.RunFrames(15);
            Assert.Equal(40000007, LoginController.Instance.TeleportSceneID);
            Assert.True(SceneManager.NextSceneName == "40000007" || SceneManager.Instance.CurrentSceneName == "40000007");

            Services.Peer.SendPeerOperationRequest((byte)OpCode.LoadMapDone, null, true, 0, true);
            FrameLoop.RunFrames(15);
        }

        [Fact]
        public void LostConnectionLogsInAgainIntoTheGame()
        {
            LogIn("dan", "pw");
            CreateRole("Dan");
            EnterGame(0);
            Assert.NotNull(Services.View.MainPlayer);

            // The connection drops (not the game's own disconnect): the game logs in again and the
            // server takes the player straight back to the town with the same role.
            Services.Disconnect(null);
            FrameLoop.RunFrames(30);
            Assert.True(Services.IsConnected());
            Assert.False(LoginController.Instance.IsReConnect);
            Services.Peer.SendPeerOperationRequest((byte)OpCode.LoadMapDone, null, true, 0, true);
            FrameLoop.RunFrames(15);
            Assert.Equal("Dan", Services.View.MainPlayer.PlayerName);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            LogIn("bob", "right");
            CreateRole("Bobby");
            LeaveToLoginScene();

            LogIn("bob", "wrong");
            Assert.False(Services.IsConnected());
            Assert.Empty(RoleNames());

            LogIn("bob", "right");
            Assert.Equal(new[] { "Bobby" }, RoleNames());
        }

        [Fact]
        public void RoleNamesAreUniqueAndNotEmpty()
        {
            LogIn("carol", "pw");
            CreateRole("Carol");
            CreateRole("Carol");
            Assert.False(LoginController.Instance.IsCreateRoleSuccess);
            CreateRole(string.Empty);
            Assert.False(LoginController.Instance.IsCreateRoleSuccess);
            Assert.Equal(new[] { "Carol" }, RoleNames());

            RequestLoginName check = new RequestLoginName((byte)OpCode.LoginName);
            check.Name = "Carol";
            Send(check);
            Assert.False(LoginController.Instance.IsNameFree);
            check.Name = "Dave";
            Send(check);
            Assert.True(LoginController.Instance.IsNameFree);
        }

        [Fact]
        public void DeletedRoleIsGoneFromTheNextList()
        {
            LogIn("erin", "pw");
            CreateRole("Erin");
            RequestLoginDeleteRole delete = new RequestLoginDeleteRole((byte)OpCode.LoginDeleteRole);
            delete.RoleIndex = 0;
            Send(delete);
            LeaveToLoginScene();

            LogIn("erin", "pw");
            Assert.True(Services.IsConnected());
            Assert.Empty(RoleNames());
        }
    }
}
