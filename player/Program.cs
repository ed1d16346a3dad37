// The start: does the engine's part and no more. It builds the first scene, then runs frames
// (30 a second) until the game quits or the user stops it with Ctrl+C, printing each scene change;
// the game's log goes to the console through the engine stand-in's Debug. Given an ID and a
// password (dotnet run --project player -- ID PASSWORD) it types them into the login scene's boxes
// and clicks its login button, as a player's touch would. Given a role name as well
// (dotnet run --project player -- ID PASSWORD ROLE) it then taps the role screen as a player would:
// the role's slot and the start button, or, when the list lacks it, through the create steps with
// that name; either way the game goes on with that role into the town.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        private const float FrameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            bool stop = false;
            string[] login = args.Length >= 2 ? args : null;
            RoleTaps role = args.Length >= 3 ? new RoleTaps(args[2]) : null;
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop = true;
            };
            FrameLoop.LevelLoaded += name => Console.WriteLine("[Scene] " + name);

            GameScenes.Register();
            GameServerStandIn.GameServer.Start(OBDATEC.ConfigManager.ServerIP + ":" + OBDATEC.ConfigManager.Port);
            FrameLoop.LoadFirstScene();

            Stopwatch clock = Stopwatch.StartNew();
            long frame = 0;
            while (!FrameLoop.QuitRequested)
            {
                if (stop)
                {
                    Application.Quit();
                }
                FrameLoop.Tick(FrameTime);
                frame++;
                if (login != null && Application.loadedLevelName == GameScenes.Login
                    && Zenlebex.Framework.SceneManager.State == Zenlebex.Framework.SceneControllerState.InGame)
                {
                    LoginUIController loginUI = UnityEngine.Object.FindObjectOfType<LoginUIController>();
                    loginUI.InputID.value = login[0];
                    loginUI.InputPassword.value = login[1];
                    loginUI.StartButton.SendMessage("OnClick");
                    login = null;
                }
                if (role != null && Application.loadedLevelName == GameScenes.RoleSelect)
                {
                    role.Step();
                }
                int wait = (int)(frame * FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
            Console.WriteLine("[Quit]");
            return 0;
        }
    }
}
