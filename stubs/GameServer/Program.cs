// Stand-in for the game's web server: the console entry that runs WeChatServer on 127.0.0.1.
// Usage: GameServer [port] [key]   (settings: arguments first, then the environment variables
// GAMESERVER_PORT, GAMESERVER_KEY and GAMESERVER_MAX_AMOUNT; defaults 8765, the client's key, 0).
// Runs until Ctrl+C (or SIGTERM), logging each request to the console.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = WeChatServer.DefaultPort;
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAMESERVER_PORT");
            if (!string.IsNullOrEmpty(portText)
                && (!int.TryParse(portText, NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > 65535))
            {
                Console.Error.WriteLine("GameServer: bad port '" + portText + "'");
                return 2;
            }
            string key = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAMESERVER_KEY");
            if (string.IsNullOrEmpty(key))
            {
                key = WeChatServer.DefaultKey;
            }

            WeChatServer server = new WeChatServer();
            server.Log = Console.Out;
            string maxText = Environment.GetEnvironmentVariable("GAMESERVER_MAX_AMOUNT");
            int maxAmount;
            if (!string.IsNullOrEmpty(maxText) && int.TryParse(maxText, NumberStyles.Integer, CultureInfo.InvariantCulture, out maxAmount))
            {
                server.MaxAmount = maxAmount;
            }

            ManualResetEventSlim stop = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            // SIGTERM ends the wait too, so the server stops cleanly instead of being cut off.
            using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
            {
                context.Cancel = true;
                stop.Set();
            });

            server.Start(port, key);
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port + "/ (Ctrl+C stops)");
            stop.Wait();
            server.Stop();
            Console.WriteLine("GameServer stopped");
            return 0;
        }
    }
}
