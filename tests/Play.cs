using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>Runs the start (example/) as a user does, with typed commands, in a save folder of its own.</summary>
    public static class Play
    {
        public static string NewSave()
        {
            string dir = Path.Combine(Path.GetTempPath(), "station-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The program's output for these commands (one a line); "wait 5" runs the loading screen through.</summary>
        public static string Run(string save, params string[] commands)
        {
            ProcessStartInfo psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = save,
            };
            psi.Environment["UNITY_PERSISTENT_PATH"] = save;
            psi.Environment["UNITY_QUIET"] = "1";
            using (Process p = Process.Start(psi))
            {
                p.StandardInput.Write(string.Join("\n", commands) + "\n");
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
