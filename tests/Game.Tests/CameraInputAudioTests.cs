using System.Collections.Generic;
using UnityEngine;
using OBDATEC;
using Player;
using Xunit;
using Zenlebex.Framework;

namespace Game.Tests
{
    public class CameraInputAudioTests
    {
        [Fact]
        public void CameraAxisIsClampedPerComponentAndZoomPassesUnchanged()
        {
            ICameraMediator camera = new BaseCameraMediator();
            List<Vector2> axes = new List<Vector2>();
            float zoom = 0f;
            camera.AddAxisEvent(v => axes.Add(v));
            camera.AddZoomEvent(z => zoom = z);

            camera.Axis = new Vector2(25f, -30f);
            camera.Axis = new Vector2(3f, 4f);
            camera.Zoom = 42f;

            Assert.Equal(new Vector2(10f, -10f), axes[0]);
            Assert.Equal(new Vector2(3f, 4f), axes[1]);
            Assert.Equal(42f, zoom);
        }

        [Fact]
        public void InactiveJoystickKeepsTheOffsetButTellsNoOneUntilReset()
        {
            IJoystickMediator joystick = new BaseJoystickMediator();
            List<Vector2> told = new List<Vector2>();
            joystick.AddOffsetEvent(v => told.Add(v));

            joystick.IsActive = false;
            joystick.Offset = new Vector2(1f, 0f);
            Assert.Empty(told);
            Assert.Equal(new Vector2(1f, 0f), joystick.Offset);

            joystick.ResetFlag();
            joystick.Offset = new Vector2(0f, 1f);
            Assert.Equal(new Vector2(0f, 1f), Assert.Single(told));
        }

        [Fact]
        public void IntroCameraPathCountsOnlyCompleteNodesAndNegativeDurationsBecomeInsignificant()
        {
            IntroCameraDatas.IntroData path = new IntroCameraDatas.IntroData();
            path.AddCameraPosition(new Vector3(0f, 1f, 2f));
            path.AddCameraPosition(new Vector3(3f, 4f, 5f));
            path.AddCameraRotation(Vector3.zero);
            path.AddCameraRotation(Vector3.up);
            path.AddCameraDuration(-1f);

            Assert.Equal(1, path.NodeCount);
            Assert.Equal(IntroCameraDatas.Insignificant, path.GetCameraDuration(0));
            Assert.Equal(1, path.Copy().CameraPositionX.Count);
        }

        [Fact]
        public void MobVoiceSilencesMobsForTwoSecondsWithoutExtendingAndNeverThePlayer()
        {
            FrameLoop.Reset();
            VoiceGlobalCDManager cd = VoiceGlobalCDManager.Instance;

            cd.StartGlobalCD(RelationType.Mob);
            FrameLoop.RunFrames(30);
            cd.StartGlobalCD(RelationType.Mob);
            Assert.True(cd.IsGlobalCD(RelationType.Mob));
            Assert.False(cd.IsGlobalCD(RelationType.NPC));
            cd.StartGlobalCD(RelationType.Player);
            Assert.False(cd.IsGlobalCD(RelationType.Player));

            FrameLoop.RunFrames(33);
            Assert.False(cd.IsGlobalCD(RelationType.Mob));
        }
    }

    public class CameraInputTownTests : TownSession
    {
        public CameraInputTownTests()
            : base("camera-town-test")
        {
        }

        [Fact]
        public void ZoomKeyBringsTheTownCameraToThePlayerNoCloserThanItsLimit()
        {
            TownSession.EnterTown("zoomer");
            ThreePersonCameraController follow = MainPlayerInfoComponent.Current.GetComponent<ThreePersonCameraController>();
            System.Func<float> distance = () => Vector3.Distance(follow.CameraPosition, follow.transform.position + follow.LookAtPositionOffset);
            float before = distance();

            Input.PressKey(KeyCode.KeypadPlus);
            FrameLoop.RunFrames(10);
            float closer = distance();
            FrameLoop.RunFrames(300);
            Input.ReleaseKey(KeyCode.KeypadPlus);

            Assert.True(closer < before);
            Assert.Equal(follow.MinDistance, distance(), 1);
        }

        [Fact]
        public void EachSceneLoadPlaysThatScenesMusicInsteadOfTheLastOne()
        {
            TownSession.EnterTown("listener");

            Assert.Equal("BGM_Town", AvatarHelper.Instance.NowBgmName);
            Assert.Equal(GameScenes.RoleSelect, AvatarHelper.Instance.LastBgmName);
            Assert.True(Fabric.EventManager.Instance.PostEvent("BGM_Town"));
            // The town's store NPC's voice (NPC_01) comes loaded with the scene.
            Assert.NotEqual(-1f, AudioPrefabController.Instance.GetLengthByEventName("AO_NPC_01_Business_01"));
        }
    }
}
