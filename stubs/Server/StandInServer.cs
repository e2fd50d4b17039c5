// Stand-in for the game's hosted services, on 127.0.0.1 only: the lobby and the game server's verify step
// (POST /connection, AES with the client's onlineKey), the game WebSocket (/game, see GameRoom.cs) and the
// cross-promotion service (/api/ads, /api/action, the promoted app's image).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using StbImageWriteSharp;
using WebSocketSharp.Server;

public static class StandInServer
{
    // The same literals the client holds in its security helper (onlineKey for lobby/game, secret for promotion).
    internal const string OnlineKey = "REPLACE_WITH_32_CHAR_ONLINE_KEY!";
    internal const string PromoKey = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
    private const string PromoHost = "http://203.0.113.10";   // the client's own promotion host; LANDIX_HOSTS maps it here
    private const string PromoBundle = "com.landix.squares";

    public static List<string> Log = new List<string>();
    public static int AreaSize = 100;
    public static int MaxPlayers = 20;
    public static int TickMs = 133;
    public static string PromoImagePath = "/img/promo.png";   // the image /api/ads names; only this one is served

    private static HttpServer lobby, promo;
    private static int lobbyPort;
    private static readonly HashSet<string> tokens = new HashSet<string>();
    private static byte[] promoPng;

    public static void Start(int lobbyPort = 9000, int promoPort = 9080)
    {
        Stop();
        lock (Log) Log.Clear();
        StandInServer.lobbyPort = lobbyPort;
        promoPng = BlankPng(64, 64);
        GameRoom.Start(AreaSize, MaxPlayers, TickMs);

        lobby = new HttpServer(IPAddress.Loopback, lobbyPort);
        lobby.OnPost += LobbyPost;
        lobby.OnGet += (sender, e) => Reply(e.Response, 404, "text/plain", "not found");
        lobby.AddWebSocketService<GameSession>("/game");
        lobby.Start();

        promo = new HttpServer(IPAddress.Loopback, promoPort);
        promo.OnPost += PromoPost;
        promo.OnGet += PromoGet;
        promo.Start();
    }

    public static void Stop()
    {
        GameRoom.Stop();
        if (lobby != null && lobby.IsListening) lobby.Stop();
        if (promo != null && promo.IsListening) promo.Stop();
        lobby = promo = null;
        lock (tokens) tokens.Clear();
    }

    public static bool KickOut(int playerId)
    {
        return GameRoom.KickOut(playerId);
    }

    private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    internal static string ToJson(object value)
    {
        return JsonSerializer.Serialize(value, jsonOptions);
    }

    internal static void Record(string line)
    {
        lock (Log) Log.Add(line);
        Console.WriteLine("[stand-in server] " + line);
    }

    // ---- lobby and verify: both POST /connection with one form field "data" (WWWForm.AddField("data", ...)).
    private static void LobbyPost(object sender, HttpRequestEventArgs e)
    {
        if (e.Request.Url.AbsolutePath != "/connection") { Reply(e.Response, 404, "text/plain", "not found"); return; }
        string body = ReadBody(e.Request.InputStream);
        string data = FormField(body, "data");
        JsonElement request;
        if (data == null || !TryParse(Decrypt(data, OnlineKey), out request))
        {
            Record("connection: unreadable request");
            Reply(e.Response, 400, "text/plain", "bad request");
            return;
        }

        if (request.TryGetProperty("gameName", out _))
        {
            // ServerListRequest -> ServerListResponse { data = AES({ servers, token }) }
            string token = Guid.NewGuid().ToString("N");
            lock (tokens) tokens.Add(token);
            string[] servers = GameRoom.Full ? new string[0] : new[] { "http://127.0.0.1:" + lobbyPort };
            Record("lobby: game=" + Str(request, "gameName") + " udid=" + Str(request, "udid") + " version=" + Str(request, "version") + " servers=" + servers.Length);
            ReplyData(e.Response, ToJson(new { servers = servers, token = token }), OnlineKey);
        }
        else if (request.TryGetProperty("token", out _))
        {
            // VerifyServerRequest -> VerifyServerResponse { data = AES({ ws, position }) }, 403 for an unknown token
            string token = Str(request, "token");
            bool known;
            lock (tokens) known = tokens.Contains(token);
            if (!known)
            {
                Record("verify: refused token " + token);
                Reply(e.Response, 403, "text/plain", "forbidden");
                return;
            }
            bool bigger = request.TryGetProperty("isBigger", out JsonElement b) && b.ValueKind == JsonValueKind.True;
            int[] spot = GameRoom.FreeSpot(bigger) ?? new[] { -1, -1 };
            Record("verify: udid=" + Str(request, "udid") + " position=" + spot[0] + "," + spot[1]);
            ReplyData(e.Response, ToJson(new
            {
                ws = "ws://127.0.0.1:" + lobbyPort + "/game",
                position = new { x = spot[0], y = spot[1] }
            }), OnlineKey);
        }
        else
        {
            Reply(e.Response, 400, "text/plain", "bad request");
        }
    }

    // ---- cross-promotion: POST bodies are {"data":"AES(secret) of a JSON"}.
    private static void PromoPost(object sender, HttpRequestEventArgs e)
    {
        string path = e.Request.Url.AbsolutePath;
        JsonElement request;
        string data = FormField(ReadBody(e.Request.InputStream), "data");
        if ((path != "/api/ads" && path != "/api/action") || data == null || !TryParse(Decrypt(data, PromoKey), out request))
        {
            Reply(e.Response, path == "/api/ads" || path == "/api/action" ? 400 : 404, "text/plain", "bad request");
            return;
        }

        if (path == "/api/ads")
        {
            Record("promo ads: udid=" + Str(request, "udid") + " os=" + Str(request, "os") + " bundleId=" + Str(request, "bundleId") + " session=" + Str(request, "sessionId"));
            ReplyData(e.Response, ToJson(new
            {
                imageUrl = PromoHost + PromoImagePath,
                appName = "Landix Squares",
                appUrl = PromoHost + "/app/" + PromoBundle,
                appBundleId = PromoBundle,
                version = 1
            }), PromoKey);
        }
        else
        {
            Record("promo action: " + Str(request, "type") + " target=" + Str(request, "appBundleId") + " udid=" + Str(request, "udid") + " session=" + Str(request, "sessionId"));
            Reply(e.Response, 200, "application/json", "{\"status\":\"ok\"}");
        }
    }

    private static void PromoGet(object sender, HttpRequestEventArgs e)
    {
        string path = e.Request.Url.AbsolutePath;
        Record("promo image: " + path);
        if (path == "/img/promo.png")
            Reply(e.Response, 200, "image/png", promoPng);
        else
            Reply(e.Response, 404, "text/plain", "not found");
    }

    // ---- helpers
    private static void ReplyData(WebSocketSharp.Net.HttpListenerResponse response, string json, string key)
    {
        Reply(response, 200, "application/json", ToJson(new { data = Encrypt(json, key) }));
    }

    private static void Reply(WebSocketSharp.Net.HttpListenerResponse response, int status, string type, string text)
    {
        Reply(response, status, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
    }

    private static void Reply(WebSocketSharp.Net.HttpListenerResponse response, int status, string type, byte[] body)
    {
        response.StatusCode = status;
        response.ContentType = type;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }

    // The request stream stays open: websocket-sharp flushes it after the reply to keep the connection alive, and
    // a closed one makes it drop the connection unannounced, which fails a client's next request on it.
    private static string ReadBody(Stream stream)
    {
        if (stream == null) return "";
        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, false, 1024, true)) return reader.ReadToEnd();
    }

    // Reads one field from a form body (urlencoded as WWWForm sends it) or from a JSON object body.
    internal static string FormField(string body, string name)
    {
        string value = null;
        string trimmed = body.Trim();
        JsonElement json;
        if (trimmed.StartsWith("{") && TryParse(trimmed, out json))
            return Str(json, name);
        foreach (string pair in trimmed.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
                value = WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return value;
    }

    private static bool TryParse(string text, out JsonElement element)
    {
        element = default(JsonElement);
        if (string.IsNullOrEmpty(text)) return false;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                element = doc.RootElement.Clone();
                return element.ValueKind == JsonValueKind.Object;
            }
        }
        catch (JsonException) { return false; }
    }

    internal static string Str(JsonElement element, string name)
    {
        JsonElement value;
        if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(name, out value)) return null;
        return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
    }

    // AES-256-CBC, PKCS7, key = UTF-8 bytes of the 32-char key, IV = its first 16 chars (as the client's helper).
    internal static string Encrypt(string plain, string key)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(key);
            byte[] iv = Encoding.UTF8.GetBytes(key.Substring(0, 16));
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), iv, PaddingMode.PKCS7));
        }
    }

    internal static string Decrypt(string cipher, string key)
    {
        try
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                byte[] iv = Encoding.UTF8.GetBytes(key.Substring(0, 16));
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipher), iv, PaddingMode.PKCS7));
            }
        }
        catch (Exception) { return null; }
    }

    // A white RGB PNG, encoded by StbImageWriteSharp.
    private static byte[] BlankPng(int width, int height)
    {
        byte[] white = new byte[width * height * 3];
        Array.Fill(white, (byte)255);
        MemoryStream png = new MemoryStream();
        new ImageWriter().WritePng(white, width, height, ColorComponents.RedGreenBlue, png);
        return png.ToArray();
    }
}
