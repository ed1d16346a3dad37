using System.Collections.Generic;
using ExitGames.Client.Photon;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using OBDATEC.Protocol.EntityBase;
using UnityEngine;
using Player;
using Xunit;
using Zenlebex.Framework;
using Zenlebex.Framework.ProtocolContract;

namespace Game.Tests
{
    [Collection("Tables")]
    public class ActorTests
    {
        private static void LoadTables()
        {
            DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            BaseData<int, BuffMainData>.Load();
            BaseData<string, EffectListAttributeData>.Load();
            BaseData<int, ShaderData>.Load();
        }

        [Fact]
        public void ShippedBuffTicksEverySecondAndEndsOnceAfterItsTotalTime()
        {
            LoadTables();
            // Buff 10300001: TotalTime 10, TickTime 1.
            BuffMainData data = BaseData<int, BuffMainData>.Data[10300001];
            int ticks = 0;
            int removed = 0;
            TimerBuff timer = new TimerBuff(() => ticks++, () => removed++, data, 0, 0, false);

            for (int i = 0; i < 9; i++)
                timer.Update(1f);
            Assert.Equal(9, ticks);
            Assert.Equal(0, removed);

            // The same buff sent again starts its time over.
            timer.ResetTimer(false);
            for (int i = 0; i < 9; i++)
                timer.Update(1f);
            Assert.Equal(0, removed);

            for (int i = 0; i < 3; i++)
                timer.Update(1f);
            Assert.Equal(1, removed);
            Assert.Equal(18, ticks);
        }

        [Fact]
        public void ServerRemainTimeShortensTheBuffAndTutorialBuffsDoNotRunOut()
        {
            LoadTables();
            BuffMainData data = BaseData<int, BuffMainData>.Data[10300001];
            int removed = 0;
            TimerBuff resumed = new TimerBuff(() => { }, () => removed++, data, 2.5, 0, false);
            TimerBuff tutorial = new TimerBuff(() => { }, () => removed += 100, data, 0, 0, true);

            for (int i = 0; i < 30; i++)
            {
                resumed.Update(1f);
                tutorial.Update(1f);
            }

            Assert.Equal(1, removed);
        }

        [Fact]
        public void NavigationWalksToTheDestinationAtItsSpeedAndAForcedPositionJumps()
        {
            FrameLoop.Reset();
            GameObject actor = new GameObject("Actor");
            NavController navi = actor.AddComponent<BaseNavController>();
            navi.Speed = 3f;
            navi.StoppingDistance = 0.01f;

            navi.SetDestination(new Vector3(3f, 0f, 4f));
            FrameLoop.RunFrames(30, 1f / 30f);
            Assert.Equal(3f, Vector3.Distance(Vector3.zero, actor.transform.position), 3);
            Assert.Equal(3f, navi.DesiredSpeed);

            FrameLoop.RunFrames(60, 1f / 30f);
            Assert.Equal(0f, Vector3.Distance(new Vector3(3f, 0f, 4f), actor.transform.position), 3);
            Assert.Equal(0f, navi.DesiredSpeed);

            navi.ForceDestination(new Vector3(-10f, 0f, 0f));
            FrameLoop.RunFrames(5, 1f / 30f);
            Assert.Equal(new Vector3(-10f, 0f, 0f), actor.transform.position);
        }

        [Fact]
        public void EffectsStartOnlyByTableNameAndStoppingRemovesTheirHost()
        {
            FrameLoop.Reset();
            LoadTables();
            GameObject actor = new GameObject("Actor");

            Assert.Null(EffectManager.StartEffect(actor, "NoSuchEffect", 1f, false));
            EffectController hit = EffectManager.StartEffect(actor, "FX_Hit01");
            Assert.Equal(1, actor.transform.childCount);

            EffectController placed = EffectManager.StartEffect(new Vector3(1f, 0f, 0f), Quaternion.identity, "FX_Heal01");
            GameObject host = GameObject.Find("FX_Heal01");
            Assert.NotNull(host);

            EffectManager.StopEffect(hit);
            EffectManager.StopEffect(placed);
            FrameLoop.RunFrames(1);
            Assert.Equal(0, actor.transform.childCount);
            Assert.Null(GameObject.Find("FX_Heal01"));
        }

        [Fact]
        public void ABuffShaderOnTheModelGoesBackToTheModelsOwnWhenRestored()
        {
            FrameLoop.Reset();
            LoadTables();
            GameObject mob = new GameObject("Mob");
            GameObject body = new GameObject("Body");
            body.transform.parent = mob.transform;
            SkinnedMeshRenderer renderer = body.AddComponent<SkinnedMeshRenderer>();
            renderer.materials = new[] { new Material(Shader.Find("WB_Model/Standard")) };
            MobShaderController shader = mob.AddComponent<MobShaderController>();
            shader.ModelRender = new[] { body };

            // Shader row 1: Mobile/Diffuse.
            shader.InitShaderFromData(1);
            Assert.Equal("Mobile/Diffuse", renderer.materials[0].shader.name);
            // The same shader again changes nothing.
            shader.InitShaderFromData(1);

            shader.RestoreShaderFromData(1);
            Assert.Equal("WB_Model/Standard", renderer.materials[0].shader.name);
        }
    }

    public class ActorTownTests : TownSession
    {
        public ActorTownTests()
            : base("actor-town-test")
        {
        }

        [Fact]
        public void EnteringTheTownSpawnsTheOwnPlayerAndItsCameraFollowsItsWalk()
        {
            PlayerInfo player = EnterTown("spawner");
            MainPlayerInfoComponent own = MainPlayerInfoComponent.Current;
            Assert.NotNull(player.ActorInfo);
            // PlayerInfoComponent.Start ran through: the name and HP bar hangs under the HUD.
            Assert.Same(UIRootUISkillController.Instance.transform, own.BloodBar.transform.parent.parent);

            Vector3 camera = Camera.main.transform.position;
            player.SendRPCUpdateTargetPosition(own.transform.position, new Vector3(10f, 0f, 0f), Vector3.right);
            FrameLoop.RunFrames(90);
            Assert.Equal(10f, own.transform.position.x, 1);
            Assert.Equal(camera.x + 10f, Camera.main.transform.position.x, 1);
        }

        [Fact]
        public void AnotherPlayerEnteringTheTownIsSpawnedWalksWhereItsClientSendsItAndGoesWhenItLeaves()
        {
            EnterTown("first");
            OtherClient other = new OtherClient("second");
            PlayerInfoComponent shown = null;
            Assert.True(FrameLoop.RunUntil(() => other.Pump() && (shown = Spawned("second")) != null, 100));
            Assert.False(shown is MainPlayerInfoComponent);
            other.Walk(new Vector3(0f, 0f, 6f));
            FrameLoop.RunUntil(() => !other.Pump(), 90);
            Assert.Equal(6f, shown.transform.position.z, 1);

            other.Leave();
            Assert.True(FrameLoop.RunUntil(() => shown == null && Spawned("second") == null, 150));
        }

        private static PlayerInfoComponent Spawned(string playerName)
        {
            return System.Array.Find(Object.FindObjectsOfType<PlayerInfoComponent>(), c => c.Info is PlayerInfo && ((PlayerInfo)c.Info).PlayerName == playerName);
        }

        /// <summary>
        /// The client of a second player, as bare as can be: a peer that logs in, makes a role,
        /// enters the game with it and reports its map loaded when the server sends it there.
        /// </summary>
        private class OtherClient : IPhotonPeerListener
        {
            private readonly PhotonPeer _peer;
            public int PlayerEntityID;

            public OtherClient(string account)
            {
                _peer = new PhotonPeer(this, ConnectionProtocol.Udp);
                _peer.Connect(ConfigManager.ServerIP + ":" + ConfigManager.Port, ConfigManager.AppName);
                _peer.Service();
                RequestLogin login = new RequestLogin((byte)OpCode.Login);
                login.AccountInfo = NormalDictCodec.Encode(new Dictionary<string, object> { { "account", account } });
                login.Password = "pw";
                Send(login);
                RequestLoginCreateRole create = new RequestLoginCreateRole((byte)OpCode.LoginCreateRole);
                create.CreateRoleStr = WBAvatarData.ToJson(new WBAvatarData { Name = account, Gender = 1, Career = 1, Weapon = 60090001 }).ToJson();
                create.NewRoleSlotStr = "0";
                Send(create);
                RequestLoginToGame toGame = new RequestLoginToGame((byte)OpCode.LoginToGame);
                toGame.RoleIndex = 0;
                toGame.FlowIndex = 0;
                toGame.TutorialIndex = 0;
                Send(toGame);
            }

            public void Send(ProtocolContractBase request)
            {
                _peer.OpCustom(request.Code, request.Parameters, true);
            }

            /// <summary>What PlayerInfo.SendRPCUpdateTargetPosition sends on its player.</summary>
            public void Walk(Vector3 target)
            {
                _peer.OpCustom((byte)OpCode.SyncEntityRPC, new Dictionary<byte, object>
                {
                    { 0, (int)ViewType.Game }, { 1, PlayerEntityID }, { 2, (byte)PlayerInfoRPC.UpdateTargetPosition },
                    { 3, new object[] { Vector3.zero, target, target.normalized } },
                }, true);
            }

            public void Leave()
            {
                _peer.Disconnect();
            }

            /// <summary>Sends and takes what is queued; always true, to run inside RunUntil.</summary>
            public bool Pump()
            {
                _peer.Service();
                return true;
            }

            public void OnEvent(EventData eventData)
            {
                switch ((EventCode)eventData.Code)
                {
                    case EventCode.LoginTicket:
                        RequestGameLogin gameLogin = new RequestGameLogin((byte)OpCode.GameLogin);
                        gameLogin.Ticket = (string)eventData.Parameters[(byte)LoginEventParam.Data];
                        Send(gameLogin);
                        break;
                    case EventCode.Teleport:
                        _peer.OpCustom((byte)OpCode.LoadMapDone, null, true);
                        break;
                    case EventCode.SyncCreateEntity:
                        if ((byte)eventData.Parameters[2] == (byte)EntityType.PlayerInfo && PlayerEntityID == 0)
                        {
                            PlayerEntityID = (int)eventData.Parameters[1];
                        }
                        break;
                }
            }

            public void DebugReturn(DebugLevel level, string message) { }
            public void OnOperationResponse(OperationResponse operationResponse) { }
            public void OnStatusChanged(StatusCode statusCode) { }
        }
    }
}
