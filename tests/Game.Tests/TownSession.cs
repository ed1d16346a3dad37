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

namespace Game.Tests
{
    /// <summary>
    /// Base of the town tests: each test gets the game-server stand-in started in process and the
    /// client booted to the login scene; EnterTown logs in, makes a role and enters the town through
    /// the login and role screens. Dispose closes the in-process server and checks that no text
    /// the test's path showed was a key the texts lack (Localization's warnings).
    /// </summary>
    public abstract class TownSession : IDisposable
    {
        private readonly string _address;
        protected readonly GameServer Server;
        /// <summary>The exceptions the game logs during the test.</summary>
        protected readonly List<string> LoggedExceptions = new List<string>();
        /// <summary>The audio events the game asked for and its audio lists lack (AudioPrefabController's not-found lines).</summary>
        protected readonly List<string> MissingAudio = new List<string>();
        private readonly List<string> _missingTexts = new List<string>();

        /// <param name="dataName">Prefix of the fresh persistent-data folder.</param>
        /// <param name="beforeServer">Run after the frame loop is reset, before the server starts.</param>
        protected TownSession(string dataName, Action beforeServer = null)
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA", Path.Combine(Path.GetTempPath(), dataName + "-" + Guid.NewGuid().ToString("N")));
            FrameLoop.Reset();
            Debug.LogWritten += OnLog;
            // The game's tables (a test before may have pointed some at texts of its own): the
            // town's entry builds the own avatar from them.
            GameTables.Reload();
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
            // ChatMediator lets go of the ResourceManager in OnDestroy; it goes first, while that
            // one is still there (else the teardown would make a new, unready one for the next test).
            if (BasePlayerInfoMediator<ChatMediator>.IsExistInstance)
            {
                UnityEngine.Object.DestroyImmediate(BasePlayerInfoMediator<ChatMediator>.Instance);
            }
            ExitGames.Client.Photon.InProcessServer.Close(_address);
            Debug.LogWritten -= OnLog;
            Assert.Empty(_missingTexts);
        }

        private void OnLog(string text, LogType type)
        {
            if (type == LogType.Warning && text.StartsWith("Localization key not found"))
            {
                _missingTexts.Add(text);
            }
            else if (type == LogType.Exception)
            {
                LoggedExceptions.Add(text);
            }
            else if (type == LogType.Error && text.StartsWith("[AudioPrefabController") && (text.Contains("Not found") || text.Contains("no found")))
            {
                MissingAudio.Add(text);
            }
        }

        /// <summary>Clicks the button as a tap does, then lets the answers come back.</summary>
        protected static void Click(Component button)
        {
            Tap(button.gameObject);
            FrameLoop.RunFrames(15);
        }

        /// <summary>
        /// A tap: NGUI's camera sends OnClick to the shown object whose enabled collider it hits, so
        /// only an object that is shown and has an enabled collider can be tapped (a player waits a few seconds
        /// for it to show).
        /// </summary>
        internal static void Tap(Component button)
        {
            Tap(button.gameObject);
        }

        internal static void Tap(GameObject button)
        {
            Func<bool> hit = () => button.activeInHierarchy && button.GetComponent<Collider>() != null
                && button.GetComponent<Collider>().enabled;
            FrameLoop.RunUntil(hit, 150);
            Assert.True(hit(), button.name + " can't be tapped");
            button.SendMessage("OnClick");
        }

        /// <summary>Taps the input, types the line and sends it with Enter.</summary>
        internal static void TypeAndEnter(UIInput input, string line)
        {
            Tap(input);
            input.value = line;
            Input.PressKey(KeyCode.Return);
            Input.ReleaseKey(KeyCode.Return);
            FrameLoop.RunFrames(15);
        }

        /// <summary>Taps the named button under the object, as a player taps a dialog's or a page's button.</summary>
        internal static void Press(Component parent, string button)
        {
            Tap(parent.transform.Find(button).gameObject);
        }

        public static IServerServices Services
        {
            get { return Singleton<NetworkManager>.Instance.Services; }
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
            TownSession.Tap(loginUI.StartButton);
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
            // The taps wait as a player does between slot and career taps; a screen that does not
            // move on fails the test within seconds rather than after thousands of such waits.
            RoleTaps taps = new RoleTaps(name, career);
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            Assert.True(FrameLoop.RunUntil(() =>
            {
                taps.Step();
                return SceneManager.NextSceneName == GameScenes.Town || SceneManager.Instance.CurrentSceneName == GameScenes.Town
                    || clock.Elapsed.TotalSeconds > 20;
            }, 3000) && clock.Elapsed.TotalSeconds <= 20);
        }

        /// <summary>
        /// Once in the town, leaves the game for the role screen by the main menu's options: "Back
        /// to characters" and its OK; the role-select scene logs in again and lists the roles.
        /// </summary>
        public static void ReturnToRoleScreen()
        {
            LoadTownMap();
            Press(new TownMainPage().TopInfo, "BtnOption");
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/OptionMainMenu(Clone)") != null
                && GameObject.Find("UI Root/OptionMainMenu(Clone)").activeSelf, 300));
            Tap(GameObject.Find("UI Root/OptionMainMenu(Clone)").GetComponent<OptionMainMenu>().BackToCharactersBtn);
            Assert.True(FrameLoop.RunUntil(() => GameObject.Find("UI Root/DoubleButtonInfo(Clone)") != null, 300));
            Press(GameObject.Find("UI Root/DoubleButtonInfo(Clone)").transform, "OKButton");
            Assert.True(FrameLoop.RunUntil(() => AvatarHelper.Instance.UICreate, 900));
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
        /// Runs the frames until the town scene is in and its controller has initialized it
        /// (ClassroomController.OnInit: the mediators reset, LoadMapDone) and the server has made the
        /// map and the player; returns the player.
        /// </summary>
        public static PlayerInfo LoadTownMap()
        {
            Assert.True(FrameLoop.RunUntil(() => SceneManager.Instance.CurrentSceneName == GameScenes.Town
                && SceneManager.State == SceneControllerState.InGame && !MainPlayerInfoComponent.IsCurrentNull(), 300));
            // The town's post-load sequence (UIRootUtility): the own avatar is built, the version
            // checked, the day's login bonus tapped through, then the HUD and input come on.
            int frame = 0;
            Assert.True(FrameLoop.RunUntil(() =>
            {
                // A tap a second, as a player taps through the board.
                GameObject board = GameObject.Find("UI Root/LoginBonusUI(Clone)/ClickArea");
                if (++frame % 30 == 0 && board != null)
                {
                    Tap(board);
                }
                return AvatarHelper.Instance.IntroCheckWeaponState != -1 && ((BaseUIEventMeditaor)UserInputManager.Instance.UIEvent).IsActive;
            }, 3000));
            FrameLoop.RunFrames(5);
            PlayerInfo player = Services.View.MainPlayer;
            Assert.NotNull(player);
            return player;
        }

        /// <summary>
        /// For a test that starts from an empty purse: spends the money the HUD shows after entry
        /// (the day's login bonus) from the role's purse on the server, which tells the client.
        /// </summary>
        protected void SpendEntryMoney(string account)
        {
            int shown = BasePlayerInfoMediator<MainUIMediator>.Instance.Money;
            Server.Shops.Grant(Server.FindAccount(account).PlayingRole, OBDATEC.Protocol.PlayerAccumulatePropBase.CoinType.GameCoin, -shown);
            Assert.True(FrameLoop.RunUntil(() => BasePlayerInfoMediator<MainUIMediator>.Instance.Money == 0, 300));
        }

        /// <summary>The spawned component of the player of that name, if any.</summary>
        protected static PlayerInfoComponent Spawned(string playerName)
        {
            return System.Array.Find(UnityEngine.Object.FindObjectsOfType<PlayerInfoComponent>(), c => c.Info is PlayerInfo && ((PlayerInfo)c.Info).PlayerName == playerName);
        }
    }
}
