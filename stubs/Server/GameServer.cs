// Stands in for the websocket game server (the match maker and lobby behind WebsocketConfiguration's /lobby/chat): the envelope
// {super_type, type, game_name, session_id, data} as WebsocketMessageDispatcher speaks it: LOGIN, PING, MATCHMAKING (with room_secret for
// a rematch), create_private / join_private / start_private with a 5-character room code, ready, replace_player (reconnect), and the
// game messages, which GameTable plays. Seats nobody takes are filled with bots after MatchWait seconds.
// Settings (tests may change them at run time; each also read from the environment): BotDelay, MatchWait, StartDelay, TurnTimeout,
// BallsForMatch, GemsToWin.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public class GameServer
{
    /// <summary>Real seconds between a bot's steps (LUDO_BOT_DELAY, default 0.5).</summary>
    public double BotDelay = Read("LUDO_BOT_DELAY", 0.5);
    /// <summary>Real seconds a bot waits instead after a cut or a token reaching home, while the clients show it before asking the board for
    /// the extra roll (the cut's 2 s and the walk back to the corner, home's 3.3 s) (LUDO_SHOW_DELAY, default 4).</summary>
    public double ShowDelay = Read("LUDO_SHOW_DELAY", 4);
    /// <summary>Real seconds a match waits for more humans before bots take the free seats (LUDO_MATCH_WAIT, default 5).</summary>
    public double MatchWait = Read("LUDO_MATCH_WAIT", 5);
    /// <summary>Real seconds before a bot makes the first move of a game, while the clients load the board (LUDO_START_DELAY, default 4).</summary>
    public double StartDelay = Read("LUDO_START_DELAY", 4);
    /// <summary>Real seconds a human may take to act on their turn before their session times out and a bot plays the seat (LUDO_TURN_TIMEOUT, default 90).</summary>
    public double TurnTimeout = Read("LUDO_TURN_TIMEOUT", 90);
    /// <summary>Cricket: turns ("balls") each player has (LUDO_BALLS, default 18).</summary>
    public int BallsForMatch = (int)Read("LUDO_BALLS", 18);
    /// <summary>Treasure: gems that win (LUDO_GEMS_TO_WIN, default 20).</summary>
    public int GemsToWin = (int)Read("LUDO_GEMS_TO_WIN", 20);

    public readonly object Gate = new object();
    public Random Random = new Random();
    public readonly Dictionary<string, GameTable> Sessions = new Dictionary<string, GameTable>();
    readonly Dictionary<string, GameTable> rooms = new Dictionary<string, GameTable>();
    readonly Dictionary<string, GameTable> rematches = new Dictionary<string, GameTable>();
    public ApiState Api;

    public class Client
    {
        public WebSocket Socket;
        public Channel<string> Out = Channel.CreateUnbounded<string>();
        public string MMId;
        public GameTable Table;

        public void Send(string superType, string type, string session, Dictionary<string, object> data)
        {
            var message = new Dictionary<string, object> { { "super_type", superType }, { "type", type }, { "session_id", session }, { "data", data ?? new Dictionary<string, object>() } };
            Out.Writer.TryWrite(JsonSerializer.Serialize(message));
        }
    }

    public static void Map(WebApplication app, GameServer server)
    {
        server.Api = StandInServer.State(app);
        app.Map("/lobby/chat", async (HttpContext context) =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
            await server.Serve(new Client { Socket = socket });
        });
    }

    async Task Serve(Client client)
    {
        Task sending = Task.Run(async () =>
        {
            try
            {
                await foreach (string text in client.Out.Reader.ReadAllAsync())
                    await client.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception) { }
        });
        var buffer = new byte[16 * 1024];
        var message = new List<byte>();
        try
        {
            while (client.Socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = await client.Socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close) break;
                message.AddRange(new ArraySegment<byte>(buffer, 0, result.Count));
                if (!result.EndOfMessage) continue;
                string text = Encoding.UTF8.GetString(message.ToArray());
                message.Clear();
                lock (Gate) Handle(client, text);
            }
            if (client.Socket.State == WebSocketState.CloseReceived)
                await client.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        catch (Exception) { }
        lock (Gate) client.Table?.Left(client);
        client.Out.Writer.TryComplete();
        await sending;
    }

    void Handle(Client client, string text)
    {
        if (!(Parse(text) is Dictionary<string, object> envelope)) return;
        string type = Str(envelope, "type");
        var data = envelope.TryGetValue("data", out object d) && d is Dictionary<string, object> map ? map : new Dictionary<string, object>();
        switch (type)
        {
            case "PING":
                return;
            case "LOGIN":
                client.MMId = Str(data, "mm_id");
                if (Api.Find(client.MMId, Str(data, "mm_secret")) == null) client.MMId = null;
                return;
        }
        if (client.MMId == null) return;
        switch (type)
        {
            case "MATCHMAKING": Match(client, data); return;
            case "create_private": CreatePrivate(client, data); return;
            case "join_private": JoinPrivate(client, data); return;
            case "replace_player": Rejoin(client, Str(envelope, "session_id")); return;
        }
        client.Table?.Handle(client, type, data);
    }

    void Match(Client client, Dictionary<string, object> data)
    {
        string mode = Str(data, "game_mode");
        int seats = SeatsFor(Str(data, "player_setup_type"));
        string secret = Str(data, "room_secret");
        GameTable table = null;
        if (!string.IsNullOrEmpty(secret) && rematches.TryGetValue(secret, out GameTable rematch) && !rematch.Started) table = rematch;
        if (table == null)
            table = Sessions.Values.FirstOrDefault(t => !t.Private && !t.Started && t.Expected == null && t.Mode == mode && t.Size == seats && t.Humans < seats);
        if (table == null)
        {
            table = NewTable(mode, seats, false);
            GameTable waiting = table;
            After(MatchWait, () => waiting.FillAndStart(true));
        }
        table.Sit(client, Str(data, "player_name"), Str(data, "fb_id"), Math.Abs(Number(data, "bet_amount")));
    }

    void CreatePrivate(Client client, Dictionary<string, object> data)
    {
        GameTable table = NewTable(Str(data, "game_mode"), 4, true);
        const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        do table.Code = new string(Enumerable.Range(0, 5).Select(_ => letters[Random.Next(letters.Length)]).ToArray());
        while (rooms.ContainsKey(table.Code));
        rooms[table.Code] = table;
        table.Sit(client, Str(data, "player_name"), Str(data, "fb_id"), 0);
    }

    void JoinPrivate(Client client, Dictionary<string, object> data)
    {
        string code = (Str(data, "code") ?? "").Trim().ToUpperInvariant();
        if (!rooms.TryGetValue(code, out GameTable table) || table.Started)
            client.Send("MATCH", "code_does_not_exist", null, null);
        else if (table.Humans >= table.Size)
        {
            client.Send("MATCH", "add_player", table.Session, new Dictionary<string, object>()); // the client reads table_is_full once in the session
            client.Send("GAME", "table_is_full", table.Session, null);
        }
        else
            table.Sit(client, Str(data, "player_name"), Str(data, "fb_id"), 0);
    }

    void Rejoin(Client client, string session)
    {
        if (session == null || !Sessions.TryGetValue(session, out GameTable table) || !table.Started)
            client.Send("GAME", "no_result", session, null);
        else
            table.Rejoin(client);
    }

    GameTable NewTable(string mode, int seats, bool isPrivate)
    {
        var table = new GameTable(this, mode, seats, isPrivate, "session-" + ApiState.Hex(6));
        Sessions[table.Session] = table;
        return table;
    }

    /// <summary>After a game both humans asked for a rematch: the table their MATCHMAKING with room_secret = the old session id joins,
    /// where they (and the bots) sit again under their names.</summary>
    public void OpenRematch(GameTable old)
    {
        var table = NewTable(old.Mode, old.Size, false);
        table.Expected = old.HumanIds();
        table.Previous = old;
        rematches[old.Session] = table;
        After(MatchWait * 4, () => table.FillAndStart(true));
    }

    public void Closed(GameTable table)
    {
        if (table.Code != null) rooms.Remove(table.Code);
    }

    /// <summary>Runs work under the lock after some real seconds.</summary>
    public void After(double seconds, Action work)
    {
        Task.Delay(TimeSpan.FromSeconds(Math.Max(0, seconds))).ContinueWith(_ =>
        {
            lock (Gate)
            {
                try { work(); }
                catch (Exception e) { Console.Error.WriteLine("GameServer: " + e); }
            }
        });
    }

    static int SeatsFor(string pst)
    {
        if (pst != null && pst.Contains("4P")) return 4;
        if (pst != null && pst.Contains("3P")) return 3;
        return 2;
    }

    public static string Str(Dictionary<string, object> map, string key)
    {
        return map != null && map.TryGetValue(key, out object v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
    }

    public static int Number(Dictionary<string, object> map, string key, int fallback = 0)
    {
        return double.TryParse(Str(map, key), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? (int)v : fallback;
    }

    /// <summary>JSON text as plain objects: Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, double, bool, null.</summary>
    public static object Parse(string text)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(text)) return Plain(document.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Plain(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value));
            case JsonValueKind.Array: return e.EnumerateArray().Select(Plain).ToList();
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    static double Read(string name, double fallback)
    {
        return double.TryParse(Environment.GetEnvironmentVariable(name), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : fallback;
    }
}
