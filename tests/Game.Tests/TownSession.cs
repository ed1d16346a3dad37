using System;
using System.Collections.Generic;
using System.IO;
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
using Zenlebex.Framework.ProtocolContract;

namespace Game.Tests
{
    /// <summary>
    /// Base of the town tests: each test gets the game-server stand-in started in process and the
    /// client booted to the login scene; EnterTown logs in, makes a role and enters the town through
    /// the login and role screens. Dispose closes the in-process server.
    /// </summary>
    public abstract class TownSession : IDisposable
    {
        private readonly string _address;
        protected readonly GameServer Server;

        /// <param name="dataName">Prefix of the fresh persistent-data folder.</param>
        /// <param name="beforeServer">Run after the frame loop is reset, before the server starts.</param>
        protected TownSession(string dataName, Action beforeServer = null)
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Path.Combine(Path.GetTempPath(), dataName + "-" + Guid.NewGuid().ToString("N")));
            FrameLoop.Reset();
            if (beforeServer != null)
            {
                beforeServer();
            }
            _address = ConfigManager.ServerIP + ":" + ConfigManager.Port;
            Server = GameServer.Start(_address);
            GameScenes.Register();
            FrameLoop.LoadFirstScene();
            Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == GameScenes.Login, 900));
        }

        public virtual void Dispose()
        {
            ExitGames.Client.Photon.InProcessServer.Close(_address);
        }

        private const string TownScene = "40000007";

        public static IServerServices Services
        {
            get { return Singleton<NetworkManager>.Instance.Services; }
        }

        public static void Send(ProtocolContractBase request)
        {
            Assert.True(Services.Peer.SendPeerOperationRequest(request.Code, request.Parameters, true, 0, true));
            FrameLoop.RunFrames(15);
        }

        /// <summary>
        /// Fills the login scene's ID and password boxes and clicks its login button (the button's
        /// onClick runs LoginUIController.OnLoginBtnClick), then runs the frames until the
        /// role-select scene has logged in.
        /// </summary>
        public static void LogIn(string account, string password)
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
        /// Taps the role screen to the role of that name (made through the create steps if the list
        /// lacks it) and into the game, until the server has sent the player to the town.
        /// </summary>
        public static void EnterWithRole(string name, int career = 1)
        {
            RoleTaps taps = new RoleTaps(name, career);
            Assert.True(FrameLoop.RunUntil(() =>
            {
                taps.Step();
                return SceneManager.NextSceneName == TownScene || SceneManager.Instance.CurrentSceneName == TownScene;
            }, 3000));
        }

        /// <summary>
        /// Leaves the game for the role screen as the town's menu does (LoginController.OnReturnCreateAvatar):
        /// the role-select scene logs in again and lists the roles.
        /// </summary>
        public static void ReturnToRoleScreen()
        {
            UICreateController screen = AvatarHelper.Instance.UICreate;
            LoginController.Instance.OnReturnCreateAvatar();
            Assert.True(FrameLoop.RunUntil(() => !screen && AvatarHelper.Instance.UICreate, 900));
            FrameLoop.RunFrames(30);
        }

        /// <summary>
        /// Logs in to <paramref name="account"/> with the login scene's boxes and button, makes a role
        /// of that name (and, if given, first a second one named <paramref name="otherRole"/>, entered
        /// with once and left offline) of the given class on the role screen, enters the town with it
        /// and returns the player once the town's map is loaded.
        /// </summary>
        public static PlayerInfo EnterTown(string account, int career = 1, string otherRole = null)
        {
            LogIn(account, "pw");
            if (otherRole != null)
            {
                // A role made on the role screen goes into the game: the other one is made first,
                // then the player comes back to the role screen for the account's own.
                EnterWithRole(otherRole, career);
                ReturnToRoleScreen();
            }
            EnterWithRole(account, career);
            return LoadTownMap();
        }

        /// <summary>
        /// The town scene's ClassroomController.OnInit: the mediators are reset, then LoadMapDone;
        /// returns the player once the server has made the map and the player.
        /// </summary>
        public static PlayerInfo LoadTownMap()
        {
            PlayerInfoMediatorManager.Init();
            Services.Peer.SendPeerOperationRequest(17, null, true, 0, true);
            FrameLoop.RunFrames(15);
            PlayerInfo player = Services.View.MainPlayer;
            Assert.NotNull(player);
            return player;
        }
    }
}
