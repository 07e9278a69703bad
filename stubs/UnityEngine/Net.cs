// Stand-in for UnityEngine's web access: WWW, WWWForm and UnityEngine.Networking.UnityWebRequest.
// http/https go out for real through HttpClient (asynchronously; the frame loop polls isDone),
// file:// URLs and plain paths read files. The setting UNITY_URL_MAP ("prefix=replacement", several
// joined by ';') rewrites a URL's prefix before the request, e.g. to point a server address the
// game names at a stand-in on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>The game only hands a form on and adds no fields to it, so its body is empty.</summary>
    public sealed class WWWForm
    {
        public byte[] data { get { return new byte[0]; } }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_request;

        public WWW(string url) { m_request = UnityWebRequest.Get(url); m_request.SendWebRequest(); }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_request = new UnityWebRequest(url, postData == null ? "GET" : "POST");
            m_request.uploadHandler = new UploadHandlerRaw(postData);
            m_request.downloadHandler = new DownloadHandlerBuffer();
            foreach (KeyValuePair<string, string> h in headers) m_request.SetRequestHeader(h.Key, h.Value);
            m_request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !m_request.isDone; } }
        public bool isDone { get { return m_request.isDone; } }
        public string error { get { return m_request.error ?? (m_request.responseCode >= 400 ? m_request.responseCode + " " : null); } }
        public byte[] bytes { get { return m_request.downloadHandler.data; } }
        public string text { get { return m_request.downloadHandler.text; } }
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                if (bytes != null) t.LoadImage(bytes);
                return t;
            }
        }
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_data;
        public byte[] data { get { return m_data; } }
        public string text { get { return m_data == null ? null : Encoding.UTF8.GetString(m_data); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_data;
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_data = data; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public sealed class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_client = new HttpClient();
        readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        Task m_task;
        string m_contentType;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone { get { return m_task != null && m_task.IsCompleted; } }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            UnityWebRequest r = new UnityWebRequest(url, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            r.uploadHandler = new UploadHandlerRaw(form.data);
            r.m_contentType = "application/x-www-form-urlencoded";
            return r;
        }

        public void SetRequestHeader(string name, string value) { m_headers[name] = value; }

        /// <summary>The URL with the first matching prefix of UNITY_URL_MAP replaced.</summary>
        public static string MapUrl(string url)
        {
            string map = Environment.GetEnvironmentVariable("UNITY_URL_MAP") ?? "";
            foreach (string rule in map.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = rule.IndexOf('=');
                if (i > 0 && url.StartsWith(rule.Substring(0, i)))
                {
                    return rule.Substring(i + 1) + url.Substring(i);
                }
            }
            return url;
        }

        /// <summary>
        /// A second call starts another transfer and replaces the task that isDone watches. Unity
        /// throws when a request is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Unity leaves a request without a download handler with no stored body. This stub
            // always adds a buffer, so data and text hold the response even then.
            if (downloadHandler == null) downloadHandler = new DownloadHandlerBuffer();
            string target = MapUrl(url);
            m_task = target.StartsWith("http://") || target.StartsWith("https://") ? Http(target) : Task.Run(() => ReadFile(target));
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            op.m_isDone = () => isDone;
            return op;
        }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        void ReadFile(string target)
        {
            string path = target.StartsWith("file://") ? Uri.UnescapeDataString(target.Substring(7)) : target;
            if (File.Exists(path))
            {
                downloadHandler.m_data = File.ReadAllBytes(path);
                responseCode = 200;
                result = Result.Success;
            }
            else
            {
                error = "Cannot connect to destination host";
                result = Result.ConnectionError;
            }
            downloadHandler.isDone = true;
        }

        async Task Http(string target)
        {
            try
            {
                HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), target);
                if (uploadHandler != null && uploadHandler.m_data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.m_data);
                    string type;
                    if (!m_headers.TryGetValue("Content-Type", out type)) type = m_contentType;
                    if (type != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (KeyValuePair<string, string> h in m_headers)
                {
                    if (h.Key != "Content-Type") msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (HttpResponseMessage resp = await s_client.SendAsync(msg))
                {
                    responseCode = (long)resp.StatusCode;
                    downloadHandler.m_data = await resp.Content.ReadAsByteArrayAsync();
                    if ((int)resp.StatusCode >= 400)
                    {
                        error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                        result = Result.ProtocolError;
                    }
                    else
                    {
                        result = Result.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex is HttpRequestException ? "Cannot connect to destination host" : ex.Message;
                result = Result.ConnectionError;
            }
            downloadHandler.isDone = true;
        }

        /// <summary>
        /// Dispose does nothing here, so a request still in flight runs on to completion. Disposing
        /// a Unity request aborts it and releases its handlers.
        /// </summary>
        public void Dispose() { }
    }
}
