// The start: does the engine's part and no more. It builds the first scene, then runs frames
// (30 a second) until the game quits or the user stops it with Ctrl+C, printing each scene change;
// the game's log goes to the console through the engine stand-in's Debug.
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
