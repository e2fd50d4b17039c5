// Stand-in for the game server's room: one square map shared by everyone on the /game WebSocket, plain territory
// rules (trail, capture on coming home, kill by cutting a trail, death on the border), ticked on a thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketSharp.Server;

internal class ServerPlayer
{
    public int Id, X, Y, Dir, NextDir, VpW, VpH, Score;
    public string Name, Image;
    public string[] Skin;
    public GameSession Session;
    public List<int[]> Trail = new List<int[]>();

    public object Info()
    {
        return new { id = Id, name = Name, imageData = Image, skinInfo = Skin };
    }
}

internal class GameSession : WebSocketBehavior
{
    internal ServerPlayer Player;

    // WebSocketSharp's open() hands a message queued during OnOpen to delegate BeginInvoke, which .NET (Core) refuses,
    // and its *Async methods use BeginInvoke too: so ServerInfo goes out a moment after OnOpen, closes run on a task.
    protected override void OnOpen() { Task.Delay(100).ContinueWith(t => GameRoom.Opened(this)); }
    protected override void OnMessage(MessageEventArgs e) { if (e.IsText) GameRoom.Message(this, e.Data); }
    protected override void OnClose(CloseEventArgs e) { GameRoom.Closed(this); }

    internal void Push(string json)
    {
        try { if (State == WebSocketState.Open) Send(json); } catch (Exception) { }
    }

    internal void Shut(ushort code, string reason)
    {
        WebSocket socket = Context.WebSocket;
        // The short wait lets the client library hand out the messages sent just before (it drops them once closed).
        Task.Delay(200).ContinueWith(t => { try { socket.Close(code, reason); } catch (Exception) { } });
    }
}

internal static class GameRoom
{
    // WebSocketCommunication.EventType numbers.
    private const int ServerInfo = 0, Init = 1, Move = 2, Viewport = 3, AreaFilled = 4, PlayerConnected = 5,
        PlayerDied = 6, Scores = 7, Murder = 8, KickedOut = 9, Ping = 11;
    // UnitDirection Up 0, Right 1, Down 2, Left 3: Up/Down change x (row), Right/Left change y (column).
    private static readonly int[] dx = { 1, 0, -1, 0 }, dy = { 0, 1, 0, -1 };

    private static readonly object gate = new object();
    private static readonly Random random = new Random();
    private static int size, tickMs;
    private static int[,] owner, trail;
    private static ServerPlayer[] players = new ServerPlayer[0];   // index id - 1 (the client pools units by id - 1)
    private static long clock;
    private static Thread ticker;
    private static volatile bool running;

    internal static void Start(int areaSize, int maxPlayers, int tick)
    {
        lock (gate)
        {
            size = areaSize;
            tickMs = tick;
            owner = new int[size, size];
            trail = new int[size, size];
            players = new ServerPlayer[maxPlayers];
            clock = 0;
        }
        running = true;
        ticker = new Thread(Loop) { IsBackground = true, Name = "stand-in game tick" };
        ticker.Start();
    }

    internal static void Stop()
    {
        running = false;
        if (ticker != null) ticker.Join(2000);
        ticker = null;
        lock (gate) players = new ServerPlayer[0];
    }

    internal static bool Full
    {
        get { lock (gate) return players.All(p => p != null); }
    }

    private static void Loop()
    {
        while (running)
        {
            Thread.Sleep(tickMs);
            lock (gate)
            {
                try { Tick(); }
                catch (Exception ex) { StandInServer.Record("tick failed: " + ex.Message); }
            }
        }
    }

    internal static void Opened(GameSession session)
    {
        session.Push(Json(new { type = ServerInfo, areaSize = size, maxPlayerCount = players.Length }));
        session.Push(Json(new { type = Ping }));   // the bot (MultiplayerAI) answers a ping with its join
    }

    internal static void Message(GameSession session, string text)
    {
        JsonElement message;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(text)) message = doc.RootElement.Clone();
        }
        catch (JsonException) { return; }
        if (message.ValueKind != JsonValueKind.Object) return;
        string type = StandInServer.Str(message, "type");
        lock (gate)
        {
            if (type == "join") Join(session, message);
            else if (type == "turn") Turn(session, Int(message, "direction", -1));
        }
    }

    internal static void Closed(GameSession session)
    {
        lock (gate)
        {
            ServerPlayer p = session.Player;
            if (p != null && players.Length >= p.Id && players[p.Id - 1] == p)
            {
                Remove(p);
                Broadcast(new { type = PlayerDied, id = p.Id });
                StandInServer.Record("left: id=" + p.Id + " " + p.Name);
            }
        }
    }

    internal static bool KickOut(int id)
    {
        lock (gate)
        {
            ServerPlayer p = id >= 1 && id <= players.Length ? players[id - 1] : null;
            if (p == null) return false;
            p.Session.Push(Json(new { type = KickedOut, id = id }));
            Remove(p);
            Broadcast(new { type = PlayerDied, id = id });
            StandInServer.Record("kicked out: id=" + id + " " + p.Name);
            return true;
        }
    }

    // A free centre for a new base (3x3, 5x5 when bigger), or null when the map has no room. The first tries stay
    // within 12 cells of a player already in the room, so newcomers (the bot too) come into each other's view.
    internal static int[] FreeSpot(bool bigger)
    {
        lock (gate)
        {
            int half = bigger ? 2 : 1, margin = half + 2;
            if (size - 2 * margin <= 0) return null;
            ServerPlayer[] present = players.Where(p => p != null).ToArray();
            for (int attempt = 0; attempt < 400; attempt++)
            {
                int x = random.Next(margin, size - margin), y = random.Next(margin, size - margin);
                if (attempt < 200 && present.Length > 0)
                {
                    ServerPlayer near = present[random.Next(present.Length)];
                    x = Math.Clamp(near.X + random.Next(-12, 13), margin, size - margin - 1);
                    y = Math.Clamp(near.Y + random.Next(-12, 13), margin, size - margin - 1);
                }
                if (IsFree(x, y, half)) return new[] { x, y };
            }
            return null;
        }
    }

    private static bool IsFree(int cx, int cy, int half)
    {
        int reach = half + 1;
        if (cx - reach < 1 || cy - reach < 1 || cx + reach > size - 2 || cy + reach > size - 2) return false;
        for (int x = cx - reach; x <= cx + reach; x++)
            for (int y = cy - reach; y <= cy + reach; y++)
                if (owner[x, y] != 0 || trail[x, y] != 0) return false;
        return !players.Any(p => p != null && Math.Abs(p.X - cx) <= reach && Math.Abs(p.Y - cy) <= reach);
    }

    private static void Join(GameSession session, JsonElement message)
    {
        if (session.Player != null) return;   // a repeated join (the bot resends it) changes nothing
        int slot = Array.IndexOf(players, null);
        bool bigger = message.TryGetProperty("isBigger", out JsonElement b) && b.ValueKind == JsonValueKind.True;
        int half = bigger ? 2 : 1;
        int[] spot = null;
        if (message.TryGetProperty("position", out JsonElement pos) && pos.ValueKind == JsonValueKind.Object)
        {
            int px = Int(pos, "x", -1), py = Int(pos, "y", -1);
            if (IsFree(px, py, half)) spot = new[] { px, py };
        }
        if (slot >= 0 && spot == null) spot = FreeSpot(bigger);
        if (slot < 0 || spot == null)
        {
            StandInServer.Record("join refused: no space");
            session.Shut(3002, "NoSpace");
            return;
        }

        string[] skin = new string[4];
        if (message.TryGetProperty("skin", out JsonElement s) && s.ValueKind == JsonValueKind.Array)
            for (int i = 0; i < 4 && i < s.GetArrayLength(); i++) skin[i] = s[i].GetString() ?? "";
        for (int i = 0; i < 4; i++) skin[i] = skin[i] ?? "";

        ServerPlayer p = new ServerPlayer
        {
            Id = slot + 1, X = spot[0], Y = spot[1], Dir = Facing(spot[0], spot[1]), Session = session,
            Name = StandInServer.Str(message, "name") ?? "Player", Image = StandInServer.Str(message, "imageData") ?? "",
            Skin = skin, VpW = Int(message, "vpW", 0), VpH = Int(message, "vpH", 0)
        };
        p.NextDir = p.Dir;
        for (int x = p.X - half; x <= p.X + half; x++)
            for (int y = p.Y - half; y <= p.Y + half; y++) owner[x, y] = p.Id;
        p.Score = (2 * half + 1) * (2 * half + 1);
        players[slot] = p;
        session.Player = p;
        // Logged before anyone hears of the join, so a client that sees it finds it in the log.
        StandInServer.Record("join: id=" + p.Id + " " + p.Name + " at " + p.X + "," + p.Y + " direction " + p.Dir + (bigger ? " (bigger base)" : ""));

        session.Push(Json(new
        {
            type = Init, id = p.Id, x = p.X, y = p.Y, direction = p.Dir, clock = clock, areaSize = size,
            players = players.Where(o => o != null).Select(o => o.Info()).ToArray()
        }));
        string connected = Json(new { type = PlayerConnected, player = p.Info() });
        foreach (ServerPlayer o in players)
            if (o != null && o != p) o.Session.Push(connected);
    }

    // A new player starts towards the farthest border (Up, Right, Down, Left: room ahead of each).
    private static int Facing(int x, int y)
    {
        int[] room = { size - 1 - x, size - 1 - y, x, y };
        return Array.IndexOf(room, room.Max());
    }

    private static void Turn(GameSession session, int direction)
    {
        ServerPlayer p = session.Player;
        if (p == null || direction < 0 || direction > 3 || players[p.Id - 1] != p) return;
        if (direction != (p.Dir + 2) % 4) p.NextDir = direction;   // no turning back onto the own trail
    }

    private static void Tick()
    {
        clock++;
        foreach (ServerPlayer p in players.ToArray())
        {
            if (p == null || players[p.Id - 1] != p) continue;   // killed earlier in this tick
            p.Dir = p.NextDir;
            int x = p.X + dx[p.Dir], y = p.Y + dy[p.Dir];
            p.X = x;
            p.Y = y;
            if (x <= 0 || y <= 0 || x >= size - 1 || y >= size - 1) { Die(p, null, "hit the border"); continue; }
            int cut = trail[x, y];
            if (cut == p.Id) { Die(p, null, "crossed its own trail"); continue; }
            if (cut != 0) Die(players[cut - 1], p, "trail cut by " + p.Name);
            if (owner[x, y] == p.Id)
            {
                if (p.Trail.Count > 0) Capture(p);
            }
            else
            {
                trail[x, y] = p.Id;
                p.Trail.Add(new[] { x, y });
            }
        }

        int[] counts = new int[players.Length + 1];
        foreach (int id in owner) counts[id]++;
        List<ServerPlayer> alive = players.Where(p => p != null).ToList();
        foreach (ServerPlayer p in alive) p.Score = counts[p.Id];
        string scores = Json(new
        {
            type = Scores, clock = clock,
            scores = alive.OrderByDescending(p => p.Score).ThenBy(p => p.Id).Select(p => new { id = p.Id, score = p.Score, name = p.Name }).ToArray()
        });

        foreach (ServerPlayer p in alive)
        {
            int w = Math.Min(p.VpW > 0 ? p.VpW : 40, size), h = Math.Min(p.VpH > 0 ? p.VpH : 40, size);
            int x0 = Math.Clamp(p.X - h / 2, 0, size - h), y0 = Math.Clamp(p.Y - w / 2, 0, size - w);
            var seen = alive.Where(o => o == p || (o.X >= x0 && o.X < x0 + h && o.Y >= y0 && o.Y < y0 + w))
                .Select(o => new { id = o.Id, direction = o.Dir, x = o.X, y = o.Y }).ToArray();
            p.Session.Push(Json(new { type = Move, clock = clock, players = seen }));
            p.Session.Push(Json(new { type = Viewport, clock = clock, viewport = Encode(x0, y0, w, h) }));
            p.Session.Push(scores);
        }
    }

    // Run-length encoding as MultiplayerGridManager.ColorAll reads it: cells row-major from (x, y), w cells per row
    // (cell i is at x + i / w, y + i % w); area holds pairs (run length, index into map), map holds the statuses.
    private static object Encode(int x0, int y0, int w, int h)
    {
        List<int> map = new List<int>(), area = new List<int>();
        int last = int.MinValue, run = 0;
        for (int i = 0; i < w * h; i++)
        {
            int status = Status(x0 + i / w, y0 + i % w);
            if (status == last) { run++; continue; }
            if (run > 0) { area.Add(run); area.Add(map.IndexOf(last)); }
            if (!map.Contains(status)) map.Add(status);
            last = status;
            run = 1;
        }
        if (run > 0) { area.Add(run); area.Add(map.IndexOf(last)); }
        return new { x = x0, y = y0, w = w, h = h, area = area.ToArray(), map = map.ToArray() };
    }

    // Cell statuses as the client paints them: -1 the border ring, 100 + id area, 200 + id trail, 500 free.
    private static int Status(int x, int y)
    {
        if (x == 0 || y == 0 || x == size - 1 || y == size - 1) return -1;
        if (trail[x, y] != 0) return 200 + trail[x, y];
        if (owner[x, y] != 0) return 100 + owner[x, y];
        return 500;
    }

    // Trail cells become area; cells the new area encloses (not reachable from the border without crossing it) too.
    private static void Capture(ServerPlayer p)
    {
        foreach (int[] c in p.Trail)
        {
            owner[c[0], c[1]] = p.Id;
            trail[c[0], c[1]] = 0;
        }
        p.Trail.Clear();

        bool[,] outside = new bool[size, size];
        Stack<int[]> open = new Stack<int[]>();
        for (int i = 0; i < size; i++)
        {
            open.Push(new[] { 0, i }); open.Push(new[] { size - 1, i });
            open.Push(new[] { i, 0 }); open.Push(new[] { i, size - 1 });
        }
        while (open.Count > 0)
        {
            int[] c = open.Pop();
            int x = c[0], y = c[1];
            if (x < 0 || y < 0 || x >= size || y >= size || outside[x, y] || owner[x, y] == p.Id) continue;
            outside[x, y] = true;
            for (int d = 0; d < 4; d++) open.Push(new[] { x + dx[d], y + dy[d] });
        }
        int gained = 0;
        for (int x = 1; x < size - 1; x++)
            for (int y = 1; y < size - 1; y++)
                if (!outside[x, y] && owner[x, y] != p.Id) { owner[x, y] = p.Id; gained++; }
        Broadcast(new { type = AreaFilled, id = p.Id });
        StandInServer.Record("area filled: id=" + p.Id + " enclosed " + gained + " more cells");
    }

    private static void Die(ServerPlayer victim, ServerPlayer killer, string why)
    {
        if (killer != null) killer.Session.Push(Json(new { type = Murder, murderer = killer.Id, victim = victim.Id }));
        Broadcast(new { type = PlayerDied, id = victim.Id });   // the victim is still listed, so it hears it too
        Remove(victim);
        victim.Session.Shut(3001, "Die");
        StandInServer.Record("died: id=" + victim.Id + " " + victim.Name + " " + why);
    }

    private static void Remove(ServerPlayer p)
    {
        players[p.Id - 1] = null;
        for (int x = 0; x < size; x++)
            for (int y = 0; y < size; y++)
            {
                if (owner[x, y] == p.Id) owner[x, y] = 0;
                if (trail[x, y] == p.Id) trail[x, y] = 0;
            }
    }

    private static void Broadcast(object message)
    {
        string json = Json(message);
        foreach (ServerPlayer p in players)
            if (p != null) p.Session.Push(json);
    }

    private static string Json(object value) { return StandInServer.ToJson(value); }

    private static int Int(JsonElement element, string name, int fallback)
    {
        JsonElement value;
        return element.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out int n) ? n : fallback;
    }
}
