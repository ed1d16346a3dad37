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
    /// client booted to the login scene; EnterTown logs in, makes a role and enters the town as the
    /// login and role screens do. Dispose closes the in-process server.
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

        public static IServerServices Services
        {
            get { return Singleton<NetworkManager>.Instance.Services; }
        }

        public static void Send(ProtocolContractBase request)
        {
            Assert.True(Services.Peer.SendPeerOperationRequest(request.Code, request.Parameters, true, 0, true));
            FrameLoop.RunFrames(15);
        }

        private static void CreateRole(string name, int career)
        {
            WBAvatarData role = new WBAvatarData { Name = name, Gender = 1, Career = career, Weapon = 60090001, SkinIntensity = 0.5 };
            RequestLoginCreateRole create = new RequestLoginCreateRole((byte)OpCode.LoginCreateRole);
            create.CreateRoleStr = WBAvatarData.ToJson(role).ToJson();
            create.NewRoleSlotStr = "0";
            Send(create);
        }

        /// <summary>
        /// Logs in to <paramref name="account"/>, makes a role of that name (and, if given, a second,
        /// offline one named <paramref name="otherRole"/> in the next slot) of the given class, enters
        /// the town with the first and returns the player once the town's map is loaded.
        /// </summary>
        public static PlayerInfo EnterTown(string account, int career = 1, string otherRole = null)
        {
            Dictionary<string, object> accountArgs = new Dictionary<string, object>();
            accountArgs.Add("device", "pc");
            accountArgs.Add("account", account);
            accountArgs.Add("verID", ConfigManager.VersionID);
            accountArgs.Add("subverID", ConfigManager.FixVersionID);
            accountArgs.Add("isreconnect", LoginController.Instance.IsReConnect.ToString());
            LoginController.Instance.SetLoginData(NormalDictCodec.Encode(accountArgs), "pw");
            SceneManager.Instance.StartResourceManagerLoad = true;
            Assert.True(FrameLoop.RunUntil(() => ResourceManager.Instance.Ready, 900));
            SceneSwitcher.CheckPreloadedAndChangeScene(SceneSwitcher.Instance.NextSceneController,
                SceneSwitcher.Instance.NextSceneName, SceneSwitcher.Instance.LoadingScene);
            FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.RoleSelect
                && SceneManager.State == SceneControllerState.InGame, 900);
            FrameLoop.RunFrames(30);

            CreateRole(account, career);
            if (otherRole != null)
            {
                CreateRole(otherRole, career);
            }
            RequestLoginToGame toGame = new RequestLoginToGame((byte)OpCode.LoginToGame);
            toGame.RoleIndex = 0;
            toGame.FlowIndex = 0;
            toGame.TutorialIndex = 0;
            Send(toGame);
            // The town scene loads; its ClassroomController.OnInit resets the mediators and reports LoadMapDone.
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.Town
                && SceneManager.State == SceneControllerState.InGame && !MainPlayerInfoComponent.IsCurrentNull(), 300));
            FrameLoop.RunFrames(5);
            PlayerInfo player = Services.View.MainPlayer;
            Assert.NotNull(player);
            return player;
        }
    }
}
