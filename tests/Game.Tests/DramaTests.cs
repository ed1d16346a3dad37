/*
 * Plays the drama system through the frame loop. Boot loads the login scene and the tables, and
 * the tests then ask the DramaManager singleton to play a group. They advance it with taps on its
 * trigger or skip button and check the dialogue labels, the actor clones under ActorStage and how
 * often the finished callback runs. The last tests check, without a scene, how the drama table
 * groups its cues, which class each action number makes and how coloured text is split for typing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBDATEC;
using OBDATEC.Common;
using Player;
using UnityEngine;
using Xunit;
using Zenlebex.Framework;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs every test in the "Tables" collection one after another, so these tests never
    /// race others over the static tables and the registered loader.
    /// </summary>
    [Collection("Tables")]
    public class DramaTests
    {
        /// <summary>Boots the game into the login scene, as the start does, with the game's prefabs.</summary>
        private static void Boot()
        {
            // Each boot points persistent data at a new temp folder (a 32-hex-digit GUID), so
            // files saved by one test are not read by the next.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Path.Combine(Path.GetTempPath(), "drama-test-" + Guid.NewGuid().ToString("N")));
            FrameLoop.Reset();
            GameScenes.Register();
            FrameLoop.LoadFirstScene();
            // RunUntil gives up after 900 frames, and the assert then fails the boot if the login
            // scene never loaded.
            Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == GameScenes.Login, 900));
            // The tables, as GameSystem loads them once the resources are ready (the loader set
            // again in case another test registered its own).
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            DataUtility.LoadAllAttributes();
            FrameLoop.RunFrames(5);
        }

        /// <summary>
        /// Sends the click a UI tap would send. DontRequireReceiver keeps a missing handler from
        /// raising an error, and the single frame lets the drama react before the next check.
        /// </summary>
        private static void Tap()
        {
            DramaManager.Instance.DramaTrigger.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            FrameLoop.RunFrames(1);
        }

        /// <summary>
        /// Actors are instantiated under ActorStage, so Unity adds "(Clone)" to their names. A
        /// missing actor makes Find return null, and GetComponent then throws a
        /// NullReferenceException instead of failing an assert.
        /// </summary>
        private static T Actor<T>(string name) where T : Component
        {
            return DramaManager.Instance.ActorStage.Find(name + "(Clone)").GetComponent<T>();
        }

        [Fact]
        public void DramaGroupPlaysItsCuesTapByTapAndHandsBack()
        {
            Boot();
            int finished = 0;

            // The placeholder downloads the drama prefab first; the real one then plays group 1.
            Assert.False(DramaManager.Instance.SetGroup(1, () => finished++));
            FrameLoop.RunFrames(3);
            DramaManager manager = DramaManager.Instance;
            Assert.False(manager.IsDownloadingFake);
            Assert.True(manager.Controller.activeSelf);

            // Cue 1: background, the instructor at the left, the dialogue box; she speaks line 1.
            DramaDialogue dialogue = null;
            // The lambda captures dialogue as it polls. The arrow shows once the whole line is
            // typed, which is why the full text can be checked right after.
            Assert.True(FrameLoop.RunUntil(() => (dialogue = FindDialogue()) != null && dialogue.Arrow.activeSelf, 300));
            DramaCharacter instructor = Actor<DramaCharacter>("DramaActor_50000001");
            // Typed a character a tick; the coloured word goes a character at a time in its colour.
            Assert.Equal("Welcome to the academy. [FFCC00]L[-][FFCC00]i[-][FFCC00]s[-][FFCC00]t[-][FFCC00]e[-][FFCC00]n[-] closely.", dialogue.DialogueLabel.text);
            Assert.Equal("Instructor Rin", dialogue.NameLabel.text);
            Assert.True(dialogue.NameTag.activeSelf);
            Assert.Equal(manager.Pivots[1].localPosition, instructor.transform.localPosition);
            Assert.Equal(1f, instructor.Character.alpha, 3);
            Assert.Equal(20, instructor.Character.depth);
            Assert.True(Actor<DramaBackground>("DramaActor_Background").gameObject.activeSelf);
            FrameLoop.RunFrames(30);
            // With no tap for 30 frames, the manager waits in Pause rather than moving on.
            Assert.Equal(DramaManager.DramaState.Pause, manager.State);

            // Tap: cue 2, she walks to the right while the narrator speaks; a tap mid-line shows it whole.
            Tap();
            // "The inst" is the first eight characters typed. The second tap comes mid-line, so it
            // completes the line instead of going to the next cue.
            Assert.True(FrameLoop.RunUntil(() => dialogue.DialogueLabel.text == "The inst", 60));
            Tap();
            Assert.Equal("The instructor walks to the window.", dialogue.DialogueLabel.text);
            Assert.False(dialogue.NameTag.activeSelf);
            Assert.Equal(manager.Pivots[3].localPosition, instructor.transform.localPosition);

            // Tap: cue 3, she leaves, the background greys and the last line plays.
            Tap();
            // The finished count stays 0 here because cue 3 ends on its time, which is 1.5 seconds
            // in the table test, not on a tap.
            Assert.True(FrameLoop.RunUntil(() => dialogue.DialogueLabel.text == "The lesson is over.", 60));
            Assert.False(instructor.gameObject.activeSelf);
            Assert.Equal(Color.gray, Actor<DramaBackground>("DramaActor_Background").Background.color);
            Assert.Equal(0, finished);

            // Its time up, the drama hands back to the game and clears the stage.
            Assert.True(FrameLoop.RunUntil(() => finished > 0, 60));
            Assert.Equal(DramaManager.DramaState.Idle, manager.State);
            Assert.False(manager.Controller.activeSelf);
            // The label clears and the manager object switches off only some frames after the
            // callback has run.
            FrameLoop.RunFrames(30);
            Assert.Equal(string.Empty, dialogue.DialogueLabel.text);
            Assert.False(manager.gameObject.activeSelf);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void SkipEndsTheDramaAtOnceAndHandsBackOnlyOnce()
        {
            Boot();
            int finished = 0;
            DramaManager.Instance.SetGroup(1, () => finished++);
            // FindDialogue is called twice because the stage may not exist yet. The wait ends once
            // typing has started.
            Assert.True(FrameLoop.RunUntil(() => FindDialogue() != null && FindDialogue().DialogueLabel.text.Length > 0, 120));
            DramaManager manager = DramaManager.Instance;

            // Skip runs the callback within the click itself, since the counts are checked without
            // running any frames.
            manager.SkipButton.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            Assert.Equal(1, finished);
            Assert.Equal(DramaManager.DramaState.Idle, manager.State);
            Assert.False(manager.Controller.activeSelf);
            Assert.False(manager.SkipButton.gameObject.activeSelf);

            // A later tap on the trigger and 30 more frames must not run the callback a second
            // time.
            Tap();
            FrameLoop.RunFrames(30);
            Assert.Equal(1, finished);
            Assert.False(manager.gameObject.activeSelf);
        }

        [Fact]
        public void TheDramaShowsItsLinesEachTime()
        {
            // Each map change makes the stage again from its prefab: each copy has its own actors.
            Boot();
            // Two showings with a login reload between them. The second showing fails if the new
            // stage's copy does not type its first line again.
            for (int showing = 0; showing < 2; showing++)
            {
                DramaManager.Instance.SetGroup(1, null);
                Assert.True(FrameLoop.RunUntil(() => FindDialogue() != null && FindDialogue().DialogueLabel.text.StartsWith("Welcome"), 120));
                TownSession.Tap(DramaManager.Instance.SkipButton.gameObject);
                Application.LoadLevel(GameScenes.Login);
                FrameLoop.RunFrames(5);
            }
        }

        [Fact]
        public void GroupNotInTheTableHandsStraightBack()
        {
            Boot();
            int finished = 0;
            // Group 999 has no table row. Within three frames the callback runs once, with no
            // download flag and the manager back in Idle.
            DramaManager.Instance.SetGroup(999, () => finished++);
            FrameLoop.RunFrames(3);

            Assert.Equal(1, finished);
            Assert.False(DramaManager.Instance.IsDownloadingFake);
            Assert.Equal(DramaManager.DramaState.Idle, DramaManager.Instance.State);
            Assert.False(DramaManager.Instance.Controller.activeSelf);
        }

        [Fact]
        public void TableActionNumbersMakeTheirActions()
        {
            // The raw numbers are cast to the enum as the table stores them. Null params are
            // enough to pick the class, and 99 gets a NullAction.
            Assert.IsType<AppearAction>(BaseDramaAction.CreateAction((DramaActionType)1, null));
            Assert.IsType<DisappearAction>(BaseDramaAction.CreateAction((DramaActionType)2, null));
            Assert.IsType<SpeakAction>(BaseDramaAction.CreateAction((DramaActionType)10, null));
            Assert.IsType<EffectAction>(BaseDramaAction.CreateAction((DramaActionType)30, null));
            Assert.IsType<AudioAction>(BaseDramaAction.CreateAction((DramaActionType)40, null));
            Assert.IsType<MusicAction>(BaseDramaAction.CreateAction((DramaActionType)50, null));
            Assert.IsType<VoiceAction>(BaseDramaAction.CreateAction((DramaActionType)60, null));
            Assert.IsType<NullAction>(BaseDramaAction.CreateAction((DramaActionType)99, null));
        }

        [Fact]
        public void DramaTableGroupsCuesByDramaIDWithTheirParamsAndTime()
        {
            // Loads the tables in Resource mode without booting a scene: ForceInit first, then the
            // loader, then the load.
            DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            DataUtility.LoadAllAttributes(global::Common.ResourceModeType.Resource);

            List<DramaData> cues = BaseData<int, DramaGroupData>.Data[1].Dramas;
            // Group 1 holds nine rows in table order: four for drama 1, two for 2 and three for 3.
            // Index 3 is drama 1's last row, and index 8 is drama 3's last.
            Assert.Equal(new[] { 1, 1, 1, 1, 2, 2, 3, 3, 3 }, cues.Select(c => c.DramaID).ToArray());
            Assert.Equal(DramaActionType.Speak, cues[3].Action);
            Assert.Equal(new[] { "DRAMA_1_LINE_1", "3" }, cues[3].Params);
            Assert.Equal(1.5f, cues[8].During);
            // Actor row 3 names the instructor prefab that the first test finds under the stage.
            Assert.Equal("DramaActor_50000001", BaseData<int, DramaActorData>.Data[3].PrefabName);
        }

        [Fact]
        public void ColouredTextIsTypedACharacterAtATimeInItsColour()
        {
            List<string> pieces = new List<string>();
            // Worked case: "a[ff0000]bc[-]d" gives plain "a", then b and c each wrapped in their
            // own tag pair, then plain "d". Each typed piece therefore carries a complete colour
            // tag.
            DramaHelper.SetColorCode("a[ff0000]bc[-]d", pieces);
            Assert.Equal(new[] { "a", "[ff0000]b[-]", "[ff0000]c[-]", "d" }, pieces.ToArray());
        }

        internal static DramaDialogue FindDialogue()
        {
            // ActorStage is null until the drama prefab is up, so this returns null instead of
            // throwing, which lets RunUntil poll it.
            Transform t = DramaManager.Instance.ActorStage == null ? null : DramaManager.Instance.ActorStage.Find("DramaActor_Dialogue(Clone)");
            return t == null ? null : t.GetComponent<DramaDialogue>();
        }
    }
}
