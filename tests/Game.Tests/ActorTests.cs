/*
 * Tests actor behaviour from buff timers, navigation, effects and shader swaps to players
 * appearing and moving in the town. ActorTests loads only the data tables it reads and advances
 * time either by calling Update directly or by running FrameLoop frames of a fixed length.
 * ActorTownTests derives from TownSession, enters a town, sends player RPCs or another client's
 * calls, and then runs frames until the asserted state appears.
 */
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
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so this class does not load the
    /// shared global tables at the same time as other classes in the "Tables" collection.
    /// </summary>
    [Collection("Tables")]
    public class ActorTests
    {
        /// <summary>
        /// The resource loader is registered before the Load calls. Only the buff, effect-list and
        /// shader tables that these tests read are loaded.
        /// </summary>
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
            // The first callback counts ticks and the second counts removals, so the asserts can
            // read both as plain counters.
            TimerBuff timer = new TimerBuff(() => ticks++, () => removed++, data, 0, 0, false);

            // Nine one-second updates stay inside the 10 s total, which gives nine ticks and no
            // removal.
            for (int i = 0; i < 9; i++)
                timer.Update(1f);
            Assert.Equal(9, ticks);
            Assert.Equal(0, removed);

            // The same buff sent again starts its time over.
            timer.ResetTimer(false);
            for (int i = 0; i < 9; i++)
                timer.Update(1f);
            Assert.Equal(0, removed);

            // Three more seconds after the reset cross the 10 s total. The asserts require exactly
            // one removal and a tick count of 9 + 9 = 18, so these last updates must add no tick.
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
            // A server remaining time of 2.5 must end this buff long before 30 s. The tutorial
            // timer (last argument true) must never run out, because its removal would add 100 and
            // break the expected total of 1.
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
            navi.MaxSpeed = 3f;
            navi.StoppingDistance = 0.01f;

            // The destination is 5 units away (a 3-4-5 triangle). Thirty frames of 1/30 s make one
            // second, or 3 units at speed 3. Sixty more frames are enough to arrive, after which
            // the desired speed is 0.
            navi.SetDestination(new Vector3(3f, 0f, 4f));
            FrameLoop.RunFrames(30, 1f / 30f);
            Assert.Equal(3f, Vector3.Distance(Vector3.zero, actor.transform.position), 3);
            Assert.Equal(3f, navi.DesiredSpeed);

            FrameLoop.RunFrames(60, 1f / 30f);
            Assert.Equal(0f, Vector3.Distance(new Vector3(3f, 0f, 4f), actor.transform.position), 3);
            Assert.Equal(0f, navi.DesiredSpeed);

            // Five frames at 3 units/s could cover only 0.5 units, not the 10 units to (-10, 0,
            // 0), so reaching it means the forced destination moves the actor there directly.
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

            // A name missing from the effect table gives null. A name in the table creates one
            // child under the actor.
            Assert.Null(EffectManager.StartEffect(actor, "NoSuchEffect", 1f, false));
            EffectController hit = EffectManager.StartEffect(actor, "FX_Hit01");
            Assert.Equal(1, actor.transform.childCount);

            // This overload takes a position and no parent, so the test finds the host by the
            // effect's name among the scene's objects.
            EffectController placed = EffectManager.StartEffect(new Vector3(1f, 0f, 0f), Quaternion.identity, "FX_Heal01");
            GameObject host = GameObject.Find("FX_Heal01");
            Assert.NotNull(host);

            EffectManager.StopEffect(hit);
            EffectManager.StopEffect(placed);
            // One frame is run before checking, so that removal carried out by the frame loop
            // counts as well.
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
            // The model starts with its own shader, which the restore step must put back.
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

            // The camera's start position is kept so its follow can be checked as the same 10-unit
            // shift along x that the player makes.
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
            // RunUntil checks the condition for up to 100 frames. The assignment inside the lambda
            // keeps the spawned component for the later asserts.
            Assert.True(FrameLoop.RunUntil(() => (shown = Spawned("second")) != null, 100));
            Assert.False(shown is MainPlayerInfoComponent);
            // What PlayerInfo.SendRPCUpdateTargetPosition sends on its player.
            other.Call(PlayerInfoRPC.UpdateTargetPosition, Vector3.zero, new Vector3(0f, 0f, 6f), Vector3.forward);
            FrameLoop.RunFrames(90);
            Assert.Equal(6f, shown.transform.position.z, 1);

            other.Leave();
            // Once the other client leaves, its actor has to be destroyed. The check shown == null
            // relies on Unity's rule that a destroyed object compares equal to null.
            Assert.True(FrameLoop.RunUntil(() => shown == null && Spawned("second") == null, 150));
        }
    }
}
