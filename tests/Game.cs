using System;
using System.IO;
using IXRALIX;
using UnityEngine;

namespace Tests
{
    /// <summary>The game scene loaded once in this process through the start's scenes, as the player loads it.</summary>
    public static class Game
    {
        static bool s_started;

        public static MainMono Start()
        {
            if (!s_started)
            {
                s_started = true;
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_PATH", Play.NewSave());
                Environment.SetEnvironmentVariable("UNITY_QUIET", "1");
                Example.Host.Start();
                for (int i = 0; i < 600 && GameObject.Find("MainMono") == null; i++)
                {
                    Engine.Step(Example.Host.Frame);
                }
            }
            return GameObject.Find("MainMono").GetComponent<MainMono>();
        }

        /// <summary>Runs frames for the seconds of game time.</summary>
        public static void Run(float seconds) { Engine.Run(seconds, Example.Host.Frame); }
    }
}
