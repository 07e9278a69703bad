// Stand-in for the game's web server (the host WeChatSingleton in src/Network/WeChat.cs names).
// A plain HTTP/1.1 server on 127.0.0.1 (TcpListener, one request per connection) that answers the
// three endpoints the client calls through NetMono, working from what each request says:
//   GET  /login/get_wx_login_user_msg?user_id=ID   code 0, data.user_id = ID (as a string), the
//                                                  user's nick name, share code and totals.
//   POST /api/wechat/take_bonus                    body {"user_id":int,"amount":int,"sign":string,
//                                                  "is_open":bool}; sign must be the lower-case hex
//                                                  MD5 of amount + user_id + key (the client's rule).
//                                                  code 0, data.amount = amount, data.total_amount =
//                                                  the user's total taken since the last delete;
//                                                  else code 1003 "sign error" (1002 for a bad body).
//   GET  /api/wechat/take_bonus/delete?userId=ID   clears the user's take record; code 0.
// Every answer is HTTP 200 with the JSON shape WeChatStruct {code, msg, data} the client parses with
// LitJson (NetMono only hands 200 answers to its callbacks); unknown paths get 404, wrong methods 405.
// Use it in-process (new WeChatServer().Start(port, key); Stop()) or through Program.Main.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public class WeChatServer : IDisposable
    {
        /// <summary>Port used when none is given on the command line or in GAMESERVER_PORT.</summary>
        public const int DefaultPort = 8765;

        /// <summary>The sign key the client (WeChatSingleton.m_key) uses.</summary>
        public const string DefaultKey = "YOUR_SIGN_KEY";

        public const int CodeOk = 0;
        public const int CodeMissingUser = 1001;
        public const int CodeBadRequest = 1002;
        public const int CodeSignError = 1003;

        private const int MaxHeaderBytes = 64 * 1024;
        private const int MaxBodyBytes = 1024 * 1024;

        private readonly object _lock = new object();
        private readonly Dictionary<string, int> _totals = new Dictionary<string, int>();
        private TcpListener _listener;
        private CancellationTokenSource _cts;
        private Task _acceptTask;

        /// <summary>The port actually bound (useful after Start(0, ...)).</summary>
        public int Port { get; private set; }

        /// <summary>The key take-bonus signs are checked with.</summary>
        public string Key { get; private set; } = DefaultKey;

        /// <summary>Reported as data.max_amount; not enforced.</summary>
        public int MaxAmount { get; set; }

        /// <summary>Reported as data.download_url.</summary>
        public string DownloadUrl { get; set; } = "";

        /// <summary>Where each handled request is logged (one line); null for silence.</summary>
        public TextWriter Log { get; set; }

        public bool IsRunning
        {
            get { return _listener != null; }
        }

        /// <summary>Starts listening on 127.0.0.1:port (0 picks a free port; see Port).</summary>
        public void Start(int port, string key)
        {
            if (_listener != null)
            {
                throw new InvalidOperationException("WeChatServer is already running on port " + Port);
            }
            Key = key ?? DefaultKey;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _listener = listener;
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _cts = new CancellationTokenSource();
            CancellationToken token = _cts.Token;
            _acceptTask = Task.Run(() => AcceptLoop(listener, token));
        }

        /// <summary>Stops listening and waits for the accept loop to end.</summary>
        public void Stop()
        {
            TcpListener listener = _listener;
            if (listener == null)
            {
                return;
            }
            _listener = null;
            _cts.Cancel();
            listener.Stop();
            try
            {
                _acceptTask.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
            _cts.Dispose();
            _cts = null;
            _acceptTask = null;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>The total a user has taken since its record was last cleared.</summary>
        public int GetTotal(string userId)
        {
            lock (_lock)
            {
                int total;
                return _totals.TryGetValue(userId, out total) ? total : 0;
            }
        }

        /// <summary>The sign the client computes: lower-case hex MD5 of amount + user_id + key.</summary>
        public static string MakeSign(int userId, int amount, string key)
        {
            string text = amount.ToString(CultureInfo.InvariantCulture) + userId.ToString(CultureInfo.InvariantCulture) + key;
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        private async Task AcceptLoop(TcpListener listener, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (SocketException)
                {
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                    continue;
                }
                _ = Task.Run(() => HandleClient(client, token));
            }
        }

        private async Task HandleClient(TcpClient client, CancellationToken token)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    HttpRequest request = await ReadRequest(stream, token).ConfigureAwait(false);
                    if (request == null)
                    {
                        return;
                    }
                    int status;
                    string body = Handle(request, out status);
                    WriteLog(request.Method + " " + request.Target + " -> " + status + " " + body);
                    await WriteResponse(stream, status, body, token).ConfigureAwait(false);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is OperationCanceledException || e is ObjectDisposedException)
                {
                }
                catch (HttpFormatException e)
                {
                    try
                    {
                        await WriteResponse(client.GetStream(), 400, Answer(CodeBadRequest, e.Message, null), token).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void WriteLog(string line)
        {
            TextWriter log = Log;
            if (log != null)
            {
                lock (log)
                {
                    log.WriteLine("[GameServer] " + line);
                }
            }
        }

        // ---- Routing ------------------------------------------------------------------------

        private string Handle(HttpRequest request, out int status)
        {
            status = 200;
            switch (request.Path)
            {
                case "/login/get_wx_login_user_msg":
                    if (request.Method != "GET")
                    {
                        status = 405;
                        return Answer(405, "method not allowed", null);
                    }
                    return Login(request.QueryValue("user_id"));
                case "/api/wechat/take_bonus":
                    if (request.Method != "POST")
                    {
                        status = 405;
                        return Answer(405, "method not allowed", null);
                    }
                    return TakeBonus(request.Body);
                case "/api/wechat/take_bonus/delete":
                    if (request.Method != "GET")
                    {
                        status = 405;
                        return Answer(405, "method not allowed", null);
                    }
                    return DeleteBonus(request.QueryValue("userId"));
                default:
                    status = 404;
                    return Answer(404, "not found: " + request.Path, null);
            }
        }

        private string Login(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return Answer(CodeMissingUser, "user_id missing", null);
            }
            return Answer(CodeOk, "ok", UserData(userId, null));
        }

        private string TakeBonus(byte[] body)
        {
            int userId;
            int amount;
            string sign;
            bool isOpen;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(body))
                {
                    JsonElement root = doc.RootElement;
                    if (root.ValueKind != JsonValueKind.Object
                        || !TryGetInt(root, "user_id", out userId)
                        || !TryGetInt(root, "amount", out amount))
                    {
                        return Answer(CodeBadRequest, "user_id and amount must be integers", null);
                    }
                    JsonElement signElement;
                    if (!root.TryGetProperty("sign", out signElement) || signElement.ValueKind != JsonValueKind.String)
                    {
                        return Answer(CodeBadRequest, "sign missing", null);
                    }
                    sign = signElement.GetString();
                    JsonElement openElement;
                    isOpen = root.TryGetProperty("is_open", out openElement) && openElement.ValueKind == JsonValueKind.True;
                }
            }
            catch (JsonException)
            {
                return Answer(CodeBadRequest, "body is not JSON", null);
            }

            string expected = MakeSign(userId, amount, Key);
            if (!string.Equals(sign, expected, StringComparison.Ordinal))
            {
                return Answer(CodeSignError, "sign error", null);
            }

            string user = userId.ToString(CultureInfo.InvariantCulture);
            lock (_lock)
            {
                int total;
                _totals.TryGetValue(user, out total);
                _totals[user] = total + amount;
            }
            return Answer(CodeOk, "took " + amount + (isOpen ? " (open)" : ""), UserData(user, amount));
        }

        private string DeleteBonus(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return Answer(CodeMissingUser, "userId missing", null);
            }
            lock (_lock)
            {
                _totals.Remove(userId);
            }
            return Answer(CodeOk, "deleted", UserData(userId, null));
        }

        private static bool TryGetInt(JsonElement root, string name, out int value)
        {
            value = 0;
            JsonElement element;
            if (!root.TryGetProperty(name, out element))
            {
                return false;
            }
            if (element.ValueKind == JsonValueKind.Number)
            {
                return element.TryGetInt32(out value);
            }
            if (element.ValueKind == JsonValueKind.String)
            {
                return int.TryParse(element.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            }
            return false;
        }

        // ---- Answers ------------------------------------------------------------------------

        private Dictionary<string, object> UserData(string userId, int? amount)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["user_id"] = userId;
            data["nick_name"] = "player_" + userId;
            data["head_image"] = "";
            data["share_code"] = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(userId))).Substring(0, 8);
            data["download_url"] = DownloadUrl ?? "";
            data["max_amount"] = MaxAmount;
            data["total_amount"] = GetTotal(userId);
            if (amount.HasValue)
            {
                data["amount"] = amount.Value;
            }
            return data;
        }

        private static string Answer(int code, string msg, Dictionary<string, object> data)
        {
            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["code"] = code;
            answer["msg"] = msg;
            answer["data"] = data;
            return JsonSerializer.Serialize(answer);
        }

        // ---- HTTP ---------------------------------------------------------------------------

        private sealed class HttpFormatException : Exception
        {
            public HttpFormatException(string message) : base(message)
            {
            }
        }

        private sealed class HttpRequest
        {
            public string Method;
            public string Target;
            public string Path;
            public Dictionary<string, string> Query = new Dictionary<string, string>();
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public byte[] Body = new byte[0];

            public string QueryValue(string name)
            {
                string value;
                return Query.TryGetValue(name, out value) ? value : null;
            }
        }

        /// <summary>Buffered reader over the connection: header lines, then raw bytes.</summary>
        private sealed class Reader
        {
            private readonly Stream _stream;
            private readonly CancellationToken _token;
            private readonly byte[] _buffer = new byte[8192];
            private int _pos;
            private int _len;

            public Reader(Stream stream, CancellationToken token)
            {
                _stream = stream;
                _token = token;
            }

            private async Task<bool> Fill()
            {
                _pos = 0;
                _len = await _stream.ReadAsync(_buffer, 0, _buffer.Length, _token).ConfigureAwait(false);
                return _len > 0;
            }

            /// <summary>A line without its CR LF; null at end of stream before any byte.</summary>
            public async Task<string> ReadLine(int limit)
            {
                List<byte> line = new List<byte>();
                while (true)
                {
                    if (_pos >= _len && !await Fill().ConfigureAwait(false))
                    {
                        if (line.Count == 0)
                        {
                            return null;
                        }
                        throw new HttpFormatException("connection closed inside a line");
                    }
                    byte b = _buffer[_pos++];
                    if (b == (byte)'\n')
                    {
                        if (line.Count > 0 && line[line.Count - 1] == (byte)'\r')
                        {
                            line.RemoveAt(line.Count - 1);
                        }
                        return Encoding.UTF8.GetString(line.ToArray());
                    }
                    line.Add(b);
                    if (line.Count > limit)
                    {
                        throw new HttpFormatException("header too long");
                    }
                }
            }

            public async Task ReadExactly(byte[] target, int offset, int count)
            {
                while (count > 0)
                {
                    if (_pos >= _len && !await Fill().ConfigureAwait(false))
                    {
                        throw new HttpFormatException("connection closed inside the body");
                    }
                    int n = Math.Min(count, _len - _pos);
                    Buffer.BlockCopy(_buffer, _pos, target, offset, n);
                    _pos += n;
                    offset += n;
                    count -= n;
                }
            }
        }

        private static async Task<HttpRequest> ReadRequest(Stream stream, CancellationToken token)
        {
            Reader reader = new Reader(stream, token);
            string requestLine = await reader.ReadLine(MaxHeaderBytes).ConfigureAwait(false);
            if (requestLine == null)
            {
                return null;
            }
            string[] parts = requestLine.Split(' ');
            if (parts.Length != 3 || !parts[2].StartsWith("HTTP/", StringComparison.Ordinal))
            {
                throw new HttpFormatException("bad request line");
            }
            HttpRequest request = new HttpRequest();
            request.Method = parts[0].ToUpperInvariant();
            request.Target = parts[1];
            ParseTarget(request);

            int headerBytes = requestLine.Length;
            while (true)
            {
                string line = await reader.ReadLine(MaxHeaderBytes).ConfigureAwait(false);
                if (line == null)
                {
                    throw new HttpFormatException("connection closed inside the headers");
                }
                if (line.Length == 0)
                {
                    break;
                }
                headerBytes += line.Length;
                if (headerBytes > MaxHeaderBytes)
                {
                    throw new HttpFormatException("headers too long");
                }
                int colon = line.IndexOf(':');
                if (colon <= 0)
                {
                    throw new HttpFormatException("bad header line");
                }
                request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }

            string transferEncoding;
            string contentLength;
            if (request.Headers.TryGetValue("Transfer-Encoding", out transferEncoding)
                && transferEncoding.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                request.Body = await ReadChunked(reader).ConfigureAwait(false);
            }
            else if (request.Headers.TryGetValue("Content-Length", out contentLength))
            {
                int length;
                if (!int.TryParse(contentLength, NumberStyles.None, CultureInfo.InvariantCulture, out length) || length > MaxBodyBytes)
                {
                    throw new HttpFormatException("bad Content-Length");
                }
                byte[] body = new byte[length];
                await reader.ReadExactly(body, 0, length).ConfigureAwait(false);
                request.Body = body;
            }
            return request;
        }

        private static async Task<byte[]> ReadChunked(Reader reader)
        {
            MemoryStream body = new MemoryStream();
            while (true)
            {
                string sizeLine = await reader.ReadLine(1024).ConfigureAwait(false);
                if (sizeLine == null)
                {
                    throw new HttpFormatException("connection closed inside the body");
                }
                int semicolon = sizeLine.IndexOf(';');
                if (semicolon >= 0)
                {
                    sizeLine = sizeLine.Substring(0, semicolon);
                }
                int size;
                if (!int.TryParse(sizeLine.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out size) || size < 0)
                {
                    throw new HttpFormatException("bad chunk size");
                }
                if (size == 0)
                {
                    // Trailer lines up to the empty line.
                    string trailer;
                    do
                    {
                        trailer = await reader.ReadLine(MaxHeaderBytes).ConfigureAwait(false);
                    }
                    while (!string.IsNullOrEmpty(trailer));
                    return body.ToArray();
                }
                if (body.Length + size > MaxBodyBytes)
                {
                    throw new HttpFormatException("body too long");
                }
                byte[] chunk = new byte[size];
                await reader.ReadExactly(chunk, 0, size).ConfigureAwait(false);
                body.Write(chunk, 0, size);
                await reader.ReadLine(16).ConfigureAwait(false);
            }
        }

        private static void ParseTarget(HttpRequest request)
        {
            string target = request.Target;
            // An absolute-form target (http://host/path) keeps only its path and query.
            int scheme = target.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                int slash = target.IndexOf('/', scheme + 3);
                target = slash >= 0 ? target.Substring(slash) : "/";
            }
            int question = target.IndexOf('?');
            string path = question >= 0 ? target.Substring(0, question) : target;
            request.Path = Uri.UnescapeDataString(path);
            if (question < 0)
            {
                return;
            }
            foreach (string pair in target.Substring(question + 1).Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int equals = pair.IndexOf('=');
                string name = equals >= 0 ? pair.Substring(0, equals) : pair;
                string value = equals >= 0 ? pair.Substring(equals + 1) : "";
                request.Query[Unescape(name)] = Unescape(value);
            }
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private static async Task WriteResponse(Stream stream, int status, string body, CancellationToken token)
        {
            byte[] content = Encoding.UTF8.GetBytes(body);
            string reason = status == 200 ? "OK" : status == 400 ? "Bad Request" : status == 404 ? "Not Found" : status == 405 ? "Method Not Allowed" : "Error";
            string head = "HTTP/1.1 " + status + " " + reason + "\r\n"
                + "Content-Type: application/json; charset=utf-8\r\n"
                + "Content-Length: " + content.Length + "\r\n"
                + "Connection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            await stream.WriteAsync(headBytes, 0, headBytes.Length, token).ConfigureAwait(false);
            await stream.WriteAsync(content, 0, content.Length, token).ConfigureAwait(false);
            await stream.FlushAsync(token).ConfigureAwait(false);
        }
    }
}
