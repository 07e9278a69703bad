// Stand-in for the game's server (not the real one): plain HTTP on 127.0.0.1 answering the three
// endpoints WeChatSingleton (src/Network/WeChat.cs) calls, from what the request says, with only
// the JSON fields the client reads:
//   GET  /login/get_wx_login_user_msg?user_id=ID   {"code":0,"data":{"user_id":"ID"}}
//   POST /api/wechat/take_bonus {"user_id","amount","sign",...}: when sign is the lower-case hex MD5
//        of amount, user id and key {"code":0,"data":{"total_amount":AMOUNT}}, else
//        {"code":1003,"msg":"sign error"}
//   GET  /api/wechat/take_bonus/delete?userId=ID   {"code":0}
// Other paths get 404, unreadable bodies 400. In-process: Start(port, key) (port 0 picks a free one,
// see Port) and Stop(); Program.cs runs it from the console.
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class WeChatServer
    {
        /// <summary>The key the client (WeChatSingleton.m_key) signs with.</summary>
        public const string DefaultKey = "YOUR_SIGN_KEY";

        HttpListener m_listener;
        string m_key;

        public int Port { get; private set; }

        public void Start(int port, string key)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            m_key = key;
            HttpListener listener = m_listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener?.Close();
        }

        void Serve(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                byte[] body = new byte[0];
                try
                {
                    object answer = Answer(context.Request);
                    context.Response.StatusCode = answer == null ? 404 : 200;
                    if (answer != null) body = JsonSerializer.SerializeToUtf8Bytes(answer);
                }
                catch (Exception)
                {
                    context.Response.StatusCode = 400;
                }
                context.Response.ContentType = "application/json";
                context.Response.Close(body, false);
            }
        }

        object Answer(HttpListenerRequest request)
        {
            switch (request.Url.AbsolutePath)
            {
                case "/login/get_wx_login_user_msg":
                    return new { code = 0, data = new { user_id = request.QueryString["user_id"] } };
                case "/api/wechat/take_bonus/delete":
                    return new { code = 0 };
                case "/api/wechat/take_bonus":
                    JsonNode take = JsonNode.Parse(request.InputStream);
                    int amount = (int)take["amount"];
                    string sign = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes($"{amount}{(int)take["user_id"]}{m_key}")));
                    if ((string)take["sign"] == sign) return new { code = 0, data = new { total_amount = amount } };
                    return new { code = 1003, msg = "sign error" };
            }
            return null;
        }
    }
}
