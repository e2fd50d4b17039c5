// Stand-in for the Unity engine's web access (UnityEngine.Networking.UnityWebRequest, DownloadHandler, UploadHandler,
// WWW, WWWForm, Ping): real HTTP through HttpClient and a real ICMP ping, run on background tasks; isDone flips when
// the answer is in. Every URL and ping address passes through HostMap (LANDIX_HOSTS), like a hosts file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public static class HostMap
    {
        // LANDIX_HOSTS = "host:port=host:port,..." (read on each call).
        private static List<KeyValuePair<string, string>> Entries()
        {
            var list = new List<KeyValuePair<string, string>>();
            string env = Environment.GetEnvironmentVariable("LANDIX_HOSTS");
            if (string.IsNullOrEmpty(env)) return list;
            foreach (string part in env.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                if (eq > 0) list.Add(new KeyValuePair<string, string>(part.Substring(0, eq).Trim(), part.Substring(eq + 1).Trim()));
            }
            return list;
        }

        private static int DefaultPort(string scheme)
        {
            switch (scheme.ToLowerInvariant())
            {
                case "https": case "wss": return 443;
                default: return 80;
            }
        }

        private static string HostOf(string hostPort)
        {
            int c = hostPort.LastIndexOf(':');
            return c >= 0 ? hostPort.Substring(0, c) : hostPort;
        }

        public static string Map(string url)
        {
            if (string.IsNullOrEmpty(url)) return url;
            int sep = url.IndexOf("://", StringComparison.Ordinal);
            if (sep <= 0) return url;
            int start = sep + 3;
            int end = url.IndexOfAny(new[] { '/', '?', '#' }, start);
            if (end < 0) end = url.Length;
            string authority = url.Substring(start, end - start);
            string userInfo = "";
            int at = authority.LastIndexOf('@');
            if (at >= 0) { userInfo = authority.Substring(0, at + 1); authority = authority.Substring(at + 1); }
            string host = HostOf(authority);
            string port = authority.Length > host.Length ? authority.Substring(host.Length + 1) : DefaultPort(url.Substring(0, sep)).ToString();
            string key = host + ":" + port;
            foreach (var e in Entries())
            {
                if (!string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase)) continue;
                string target = e.Value.Contains(':') ? e.Value : e.Value + ":" + port;
                return url.Substring(0, start) + userInfo + target + url.Substring(end);
            }
            return url;
        }

        // For Ping: the first mapping whose host part matches, ports ignored.
        public static string MapHost(string host)
        {
            foreach (var e in Entries())
                if (string.Equals(HostOf(e.Key), host, StringComparison.OrdinalIgnoreCase)) return HostOf(e.Value);
            return host;
        }

        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseCookies = false })
        { Timeout = Timeout.InfiniteTimeSpan };
    }

    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        /// <summary>
        /// The bytes are always decoded as UTF-8 here. Unity instead takes the charset from the
        /// response's Content-Type header when one is given.
        /// </summary>
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequest
    {
        public const string kHttpVerbPOST = "POST";

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private CancellationTokenSource cts;
        private volatile bool done;

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return done; } }
        public bool isNetworkError { get; private set; }
        public bool isError { get { return isNetworkError; } }
        public bool isModifiable { get { return cts == null; } }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer() };
            byte[] data = formData.data;
            r.uploadHandler = new UploadHandlerRaw(data.Length == 0 ? null : data);
            foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (!isModifiable) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be altered");
            headers[name] = value;
        }

        public AsyncOperation Send()
        {
            var op = new AsyncOperation { done = () => isDone };
            // A second Send on the same request is silently ignored here and returns a fresh
            // operation. Unity throws an InvalidOperationException instead.
            if (cts != null) return op;
            cts = new CancellationTokenSource();
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            // This callback runs on a thread-pool thread. Unlike Unity, where these values change
            // only as the engine updates, responseCode, error and isDone can change at any moment
            // during a frame.
            Http.Start(url, method, body, headers, cts.Token, (result, failure) =>
            {
                if (failure != null)
                {
                    isNetworkError = true;
                    error = Http.Describe(failure);
                }
                else
                {
                    responseCode = result.Status;
                    if (downloadHandler != null) downloadHandler.bytes = result.Body;
                    if (result.Status >= 400) error = "HTTP/1.1 " + result.Status + " " + result.Reason;
                }
                done = true;
            });
            return op;
        }

        // Aborts a request still in flight; an answered one has nothing left to release.
        public void Dispose() { if (cts != null && !done) cts.Cancel(); }
    }

    internal static class Http
    {
        internal class Result
        {
            public int Status;
            public string Reason;
            public byte[] Body;
        }

        // Sends on a background task to the address HostMap gives; finish gets the answer, or the failure when there is none.
        internal static void Start(string url, string method, byte[] body, Dictionary<string, string> headers,
            CancellationToken token, Action<Result, Exception> finish)
        {
            var hdrs = new Dictionary<string, string>(headers);
            string target = HostMap.Map(url);
            Task.Run(async () =>
            {
                Result result = null;
                Exception failure = null;
                try { result = await Send(target, method, body, hdrs, token); }
                catch (Exception e) { failure = e; }
                finish(result, failure);
            });
        }

        internal static async Task<Result> Send(string url, string method, byte[] body,
            Dictionary<string, string> headers, CancellationToken token)
        {
            using (var msg = new HttpRequestMessage(new HttpMethod(method), url))
            {
                if (body != null)
                {
                    msg.Content = new ByteArrayContent(body);
                    msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
                }
                foreach (var h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (msg.Content != null) msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                    }
                    else if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var resp = await HostMap.Client.SendAsync(msg, token))
                {
                    var r = new Result { Status = (int)resp.StatusCode, Reason = resp.ReasonPhrase ?? resp.StatusCode.ToString() };
                    r.Body = await resp.Content.ReadAsByteArrayAsync(token);
                    return r;
                }
            }
        }

        internal static string Describe(Exception e)
        {
            while (e.InnerException != null && !(e is System.Net.Sockets.SocketException)) e = e.InnerException;
            return e.Message;
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e) { fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? ""))); }

        // As in Unity, a fresh dictionary each time: changing it does not change what is sent.
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                for (int i = 0; i < fields.Count; i++)
                {
                    if (i > 0) ms.WriteByte((byte)'&');
                    Escape(ms, Encoding.UTF8.GetBytes(fields[i].Key));
                    ms.WriteByte((byte)'=');
                    Escape(ms, fields[i].Value);
                }
                return ms.ToArray();
            }
        }

        private const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
        private const string Hex = "0123456789ABCDEF";

        // Unity's URL encoding of form fields: space as '+', control, non-ASCII and reserved bytes as %XX.
        private static void Escape(Stream s, byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                if (b == (byte)' ') s.WriteByte((byte)'+');
                else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0)
                {
                    s.WriteByte((byte)'%');
                    s.WriteByte((byte)Hex[b >> 4]);
                    s.WriteByte((byte)Hex[b & 15]);
                }
                else s.WriteByte(b);
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private volatile bool done;
        private byte[] body = new byte[0];
        private string err;

        public WWW(string url) { Start(url, "GET", null, new Dictionary<string, string>()); }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Start(url, postData != null ? "POST" : "GET", postData, headers ?? new Dictionary<string, string>());
        }

        private void Start(string url, string method, byte[] postData, Dictionary<string, string> headers)
        {
            var token = cts.Token;
            Http.Start(url, method, postData, headers, token, (r, failure) =>
            {
                if (failure != null) err = token.IsCancellationRequested ? "Request aborted" : Http.Describe(failure);
                else
                {
                    body = r.Body;
                    if (r.Status >= 400) err = r.Status + " " + r.Reason;
                }
                done = true;
            });
        }

        public bool isDone { get { return done; } }
        public override bool keepWaiting { get { return !done; } }
        public string error { get { return done ? err : null; } }
        public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
        public byte[] bytes { get { return done ? body : new byte[0]; } }

        public void Dispose() { if (!done) cts.Cancel(); }
    }

    public sealed class Ping
    {
        private volatile bool done;
        private int ms = -1;

        public bool isDone { get { return done; } }
        public int time { get { return done ? ms : -1; } }

        // As in Unity, a ping that gets no answer is never done. The ICMP request ends by itself after 2 s.
        public void DestroyPing() { }

        public Ping(string address)
        {
            string target = HostMap.MapHost(address);
            Task.Run(async () =>
            {
                try
                {
                    using (var p = new System.Net.NetworkInformation.Ping())
                    {
                        var reply = await p.SendPingAsync(target, 2000);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) { ms = (int)reply.RoundtripTime; done = true; }
                    }
                }
                catch (Exception) { }
            });
        }
    }
}
