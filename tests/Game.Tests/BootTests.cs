/*
 * Boots the game from its first scene by running frames, then checks that the boot, logo and login
 * scenes load in exactly that order. It also checks that the run ends in the login scene, in game
 * state, with the login input box, its controller and the GameSystem object present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;

// The engine stand-in, the singletons and the tables are static, as in the engine: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    [Collection("Tables")]
    public class BootTests
    {
        [Fact]
        public void BootGoesThroughTheLogoSceneToTheLoginScene()
        {
            // A new temporary folder for each run, so no saved data from an earlier run reaches
            // this boot.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Path.Combine(Path.GetTempPath(), "boot-test-" + Guid.NewGuid().ToString("N")));
            FrameLoop.Reset();
            List<string> scenes = new List<string>();
            // Subscribed before the first scene loads, so the boot scene itself is recorded too.
            FrameLoop.LevelLoaded += scenes.Add;
            GameScenes.Register();

            FrameLoop.LoadFirstScene();
            // Gives up after 900 frames; the extra 90 frames let the login scene finish setting up
            // before its objects are checked.
            bool reached = FrameLoop.RunUntil(() => Application.loadedLevelName == GameScenes.Login, 900);
            FrameLoop.RunFrames(90);

            Assert.True(reached);
            Assert.Equal(new[] { GameScenes.Boot, GameScenes.Logo, GameScenes.Login }, scenes.ToArray());
            Assert.Equal(GameScenes.Login, SceneManager.Instance.CurrentSceneName);
            Assert.Equal(SceneControllerState.InGame, SceneManager.State);
            Assert.NotNull(GameObject.Find("UI Root/LoginUI/Center/InputBox"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<LoginUIController>());
            Assert.NotNull(GameObject.Find("GameSystem"));
        }
    }
}
