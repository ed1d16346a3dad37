using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.IO;
using GameServerStandIn;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.Framework.ProtocolContract;

namespace Game.Tests
{
    /// <summary>
    /// The town after login: the player's calls from the town reach the game-server stand-in and
    /// its answers come back through the game's own handlers.
    /// </summary>
    [Collection("Tables")]
    public class TownTests : IDisposable
    {
        private readonly string _address;
        private readonly GameServer _server;

        public TownTests()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Path.Combine(Path.GetTempPath(), "town-test-" + Guid.NewGuid().ToString("N")));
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

        private static void Send(ProtocolContractBase request)
        {
            Assert.True(Services.Peer.SendPeerOperationRequest(request.Code, request.Parameters, true, 0, true));
            FrameLoop.RunFrames(15);
        }

        /// <summary>
        /// Logs in, makes a role and enters the town as the login and role screens do, and
        /// returns the player once the town's map is loaded.
        /// </summary>
        private static PlayerInfo EnterTown(string account)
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

            WBAvatarData role = new WBAvatarData { Name = account, Gender = 1, Career = 1, Weapon = 60090001, SkinIntensity = 0.5 };
            RequestLoginCreateRole create = new RequestLoginCreateRole((byte)OpCode.LoginCreateRole);
            create.CreateRoleStr = WBAvatarData.ToJson(role).ToJson();
            create.NewRoleSlotStr = "0";
            Send(create);
            RequestLoginToGame toGame = new RequestLoginToGame((byte)OpCode.LoginToGame);
            toGame.RoleIndex = 0;
            toGame.FlowIndex = 0;
            toGame.TutorialIndex = 0;
            Send(toGame);
            Services.Peer.SendPeerOperationRequest(17, null, true, 0, true);
            FrameLoop.RunFrames(15);
            Assert.NotNull(Services.View.MainPlayer);
            return Services.View.MainPlayer;
        }

        [Fact]
        public void TeleportPointSendsThePlayerToTheMapItLeadsTo()
        {
            PlayerInfo player = EnterTown("walker");
            Assert.Equal(40000007, LoginController.Instance.TeleportSceneID);

            // What CityTeleportPoint sends when the player steps on a point leading to the battle map.
            player.SendRPCCreateInstance(40000101);
            FrameLoop.RunFrames(15);
            Assert.Equal(40000101, LoginController.Instance.TeleportSceneID);
            Assert.Equal("40000101", SceneManager.NextSceneName);
        }

        [Fact]
        public void TeleportPointToAnUnknownMapLeavesThePlayerWhereHeIs()
        {
            PlayerInfo player = EnterTown("lost");
            player.SendRPCCreateInstance(40099999);
            FrameLoop.RunFrames(15);
            Assert.Equal(40000007, LoginController.Instance.TeleportSceneID);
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
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                TeleportLevelController marker = new GameObject("marker").AddComponent<TeleportLevelController>();
                marker.transform.position = new Vector3(1.5f, 0.25f, -3.75f);
                marker.Type = (int)TeleportData.TeleportType.Seal;
                XmlDocument doc = new XmlDocument();
                XmlNode node = marker.Write(doc);

                TeleportLevelController copy = new GameObject("copy").AddComponent<TeleportLevelController>();
                copy.Type = (int)TeleportData.TeleportType.Touch_Point;
                copy.Read(node);
                Assert.Equal(marker.transform.position, copy.transform.position);
                Assert.Equal((int)TeleportData.TeleportType.Seal, copy.Type);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
