// Console start of the game-server stand-in (WeChatServer.cs): GameServer [port] [key], else the
// settings GAMESERVER_PORT and GAMESERVER_KEY; defaults 8765 and the client's key. Runs until killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAMESERVER_PORT");
            string key = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAMESERVER_KEY");
            WeChatServer server = new WeChatServer();
            server.Start(string.IsNullOrEmpty(port) ? 8765 : int.Parse(port), string.IsNullOrEmpty(key) ? WeChatServer.DefaultKey : key);
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
