// Stands in for one game on the game server: the seats (humans and bots), the dice, the legal moves, their effects and the winner,
// for Classic, Short, Cricket and Treasure Ludo with the rules kept as plain as the client allows (the rules of the game's own offline
// services: unlock with 6 or 1, 6/cut/home roll again, safe cells, home offsets 57 and 39; Cricket runs, free hits, run-outs and a
// number of turns; Treasure gems and chests). It sends the messages the *OnlineGameServiceUtils translate; bots and absent players are
// played by the server; a human who lets the turn run out gets session_timedout. After a game, both asking for a rematch opens the next.
using System;
using System.Collections.Generic;
using System.Linq;

public class GameTable
{
    public class Seat
    {
        public int Id, BotProfile, AudioStatus, Score, Wickets, Gems, Turns, Bet;
        public string MMId, Name, FbId;
        public GameServer.Client Client;
        public bool Bot, Ready, TimedOut, Rejoining, Rematch, HasCut, NeedRoll, FreeHit, Chest, ExtraRoll;
        public int[] Pegs;
        public List<int> Dice = new List<int>();
        public List<int> ScoreHistory = new List<int>();
    }

    enum Kind { Classic, Short, Cricket, Treasure }

    static readonly int[] ClassicSafe = { 1, 9, 14, 22, 27, 35, 40, 48 };
    static readonly int[] ShortSafe = { 1, 5, 10, 14, 19, 23, 28, 32 };
    static readonly int[] CricketSafe = { 1, 10, 19, 28 };
    static readonly int[] RunOuts = { 7, 16, 25, 34 };
    static readonly int[] FreeHits = { 2, 11, 20, 29 };
    static readonly int[] GemCells = { 3, 5, 9, 16, 18, 22, 29, 31, 35, 42, 44, 48, 54 };
    static readonly int[] ChestCells = { 11, 24, 37, 50 };
    static readonly int[] FreeHitRuns = { 0, 1, 2, 4, 6 };

    readonly GameServer server;
    readonly Kind kind;
    readonly List<Seat> seats = new List<Seat>();
    readonly Dictionary<int, Dictionary<string, object>> results = new Dictionary<int, Dictionary<string, object>>();
    readonly int pegCount, track, step, home, lastCommon;
    readonly int[] safe;
    int turn, clock;

    public readonly string Mode, Session;
    public readonly bool Private;
    public int Size;
    public string Code;
    public HashSet<string> Expected;
    /// <summary>A rematch's table: the last game's, whose players (and bots) sit again under their names.</summary>
    public GameTable Previous;
    public bool Started, Over;

    public GameTable(GameServer server, string mode, int size, bool isPrivate, string session)
    {
        this.server = server;
        Mode = mode ?? "SIMPLE_LUDO_v1";
        Size = size;
        Private = isPrivate;
        Session = session;
        kind = Mode.Contains("SHORT") ? Kind.Short : Mode.Contains("CRICKET") ? Kind.Cricket : Mode.Contains("TREASURE") ? Kind.Treasure : Kind.Classic;
        bool small = kind == Kind.Short || kind == Kind.Cricket;
        pegCount = kind == Kind.Short ? 2 : 4;
        track = small ? 36 : 52;
        step = small ? 9 : 13;
        home = kind == Kind.Cricket ? 0 : small ? 39 : 57;
        lastCommon = kind == Kind.Cricket ? 36 : track - 1;
        safe = kind == Kind.Short ? ShortSafe : kind == Kind.Cricket ? CricketSafe : ClassicSafe;
    }

    public int Count { get { return seats.Count; } }
    public int Humans { get { return seats.Count(s => !s.Bot); } }

    public HashSet<string> HumanIds()
    {
        return new HashSet<string>(seats.Where(s => !s.Bot).Select(s => s.MMId));
    }

    // ---------------------------------------------------------------- lobby

    public void Sit(GameServer.Client client, string name, string fbId, int bet)
    {
        Seat seat = seats.FirstOrDefault(s => !s.Bot && s.MMId == client.MMId);
        Seat last = Previous?.seats.FirstOrDefault(s => s.MMId == client.MMId);
        if (string.IsNullOrEmpty(name) && last != null)
        {
            name = last.Name;
            fbId = last.FbId;
        }
        if (seat == null)
        {
            seat = new Seat { Id = seats.Count, MMId = client.MMId, Name = string.IsNullOrEmpty(name) ? "Player" : name, FbId = fbId ?? "", Bet = bet };
            seats.Add(seat);
        }
        seat.Client = client;
        client.Table = this;
        var data = new Dictionary<string, object> { { "player_profiles", Profiles() } };
        if (Code != null) data["code"] = Code;
        client.Send("MATCH", "add_player", Session, data);
        if (Private)
            foreach (Seat other in seats.Where(s => s != seat && s.Client != null))
                other.Client.Send("MATCH", "add_player", Session, new Dictionary<string, object> { { "player_profiles", Profiles() } });
        TryStart();
    }

    /// <summary>The free seats go to bots and the game starts once every human is ready.</summary>
    public void FillAndStart(bool timer)
    {
        if (Started || (Private && timer)) return;
        if (Humans == 0)
        {
            if (Previous == null) server.Sessions.Remove(Session); // a rematch's table waits for its players, who come from their rematch scenes
            return;
        }
        while (seats.Count < Size)
            AddBot();
        Expected = null;
        TryStart();
    }

    /// <summary>A bot takes the next seat: a rematch's bot plays again under its profile, else a new one.</summary>
    void AddBot()
    {
        Seat bot = Previous?.seats.FirstOrDefault(s => s.Bot && seats.All(t => t.MMId != s.MMId));
        seats.Add(new Seat { Id = seats.Count, Bot = true, Ready = true, BotProfile = bot?.BotProfile ?? server.Random.Next(8), MMId = bot?.MMId ?? "bot-" + ApiState.Hex(4), Name = "Bot" });
    }

    void TryStart()
    {
        if (Started || Private) return;
        if (Expected != null && Expected.All(id => seats.Any(s => s.MMId == id)) && seats.All(s => s.Ready)) FillAndStart(false);
        if (seats.Count == Size && seats.All(s => s.Ready)) Start();
    }

    void Start()
    {
        Started = true;
        Size = seats.Count;
        foreach (Seat s in seats)
        {
            s.Pegs = new int[pegCount];
            s.NeedRoll = true;
        }
        turn = 0;
        var data = new Dictionary<string, object>
        {
            { "is_smart_bot", false }, { "is_dice_bias", false }, { "player_setup_type", "ONLINE_" + Size + "P" }, { "player_profiles", Profiles() },
            { "runout_offsets", RunOuts }, { "freehit_offsets", FreeHits }, { "balls_for_match", server.BallsForMatch },
            { "gems_positions", GemCells }, { "chest_positions", ChestCells }
        };
        var participants = seats.ToDictionary(s => s.Id.ToString(), s => (object)new Dictionary<string, object>
        {
            { "player_name", s.Name }, { "mm_id", s.MMId }, { "is_bot", s.Bot }, { "id", s.BotProfile }
        });
        foreach (Seat s in seats.Where(s => s.Client != null))
        {
            if (!Private) s.Client.Send("GAME", "added_participant", Session, new Dictionary<string, object> { { "participant_info", participants } });
            s.Client.Send("GAME", "begin_game", Session, data);
        }
        BeginTurn(true);
    }

    List<object> Profiles()
    {
        return seats.Select(s => (object)new Dictionary<string, object>
        {
            { "server_player_id", s.Id }, { "mm_id", s.MMId }, { "player_name", s.Name }, { "fb_id", s.Bot ? (object)s.BotProfile : s.FbId },
            { "is_bot", s.Bot }, { "match_player_type", "normal_player" }, { "is_first_turn", s.Id == turn }
        }).ToList();
    }

    public void Left(GameServer.Client client)
    {
        Seat seat = seats.FirstOrDefault(s => s.Client == client);
        if (seat == null) return;
        seat.Client = null;
        if (!Started)
        {
            if (Private && seat.Id == 0)
                foreach (Seat other in seats.Where(s => s != seat && s.Client != null)) other.Client.Send("GAME", "table_creator_left", Session, null);
            seats.Remove(seat);
            for (int i = 0; i < seats.Count; i++) seats[i].Id = i;
            if (Humans == 0)
            {
                server.Sessions.Remove(Session);
                server.Closed(this);
            }
        }
        else if (!Over && turn == seat.Id)
            Later(server.BotDelay);
    }

    public void Rejoin(GameServer.Client client)
    {
        Seat seat = seats.FirstOrDefault(s => !s.Bot && s.MMId == client.MMId);
        if (seat == null)
        {
            client.Send("GAME", "no_result", Session, null);
            return;
        }
        seat.Client = client;
        seat.TimedOut = false;
        client.Table = this;
        if (Over)
            client.Send("GAME", "game_won", Session, results[seat.Id]);
        else if (turn != seat.Id)
            client.Send("GAME", "switch_turn", Session, SwitchData(turn, turn));
        else
            seat.Rejoining = true;
    }

    // ---------------------------------------------------------------- messages from a player

    public void Handle(GameServer.Client client, string type, Dictionary<string, object> data)
    {
        Seat seat = seats.FirstOrDefault(s => s.Client == client);
        if (seat == null) return;
        bool myTurn = Started && !Over && turn == seat.Id && !Played(seat);
        switch (type)
        {
            case "ready":
                seat.Ready = true;
                TryStart();
                break;
            case "start_private":
                if (Private && !Started && seat.Id == 0)
                {
                    while (seats.Count < 2)
                        AddBot();
                    server.Closed(this);
                    Start();
                }
                break;
            case "request_dice":
                if (myTurn && seat.NeedRoll) Roll(seat, GameServer.Number(data, "forced_dice", -1));
                break;
            case "get_current":
                if (myTurn && !seat.NeedRoll && !seat.FreeHit && !seat.Chest) OfferMoves(seat);
                break;
            case "apply_move":
                if (myTurn && !seat.NeedRoll) Apply(seat, GameServer.Number(data, "peg_number", -1), GameServer.Number(data, "move", -1));
                break;
            case "get_bot_selected_move":
                if (myTurn && Best(seat, out int peg, out int move))
                    client.Send("GAME", "apply_bot_move", Session, new Dictionary<string, object>
                    {
                        { "server_player_id", seat.Id }, { "peg_move", new Dictionary<string, object> { { "peg_number", peg }, { "moves", new[] { move } } } }
                    });
                break;
            case "request_freehit":
                if (myTurn && seat.FreeHit) FreeHit(seat, GameServer.Number(data, "result", -1));
                break;
            case "request_pickchest":
                if (myTurn && seat.Chest) PickChest(seat, GameServer.Number(data, "result", -1));
                break;
            case "send_emoji":
                ToOthers(seat, "received_emoji", new Dictionary<string, object> { { "server_player_id", seat.Id }, { "emoji_state", GameServer.Str(data, "emoji_state") } });
                break;
            case "send_user_info":
                seat.AudioStatus = GameServer.Number(data, "player_status");
                ToOthers(seat, "received_user_info", new Dictionary<string, object> { { "server_player_id", seat.Id }, { "player_status", seat.AudioStatus }, { "type", GameServer.Str(data, "type") } });
                break;
            case "rematch_request":
                if (Over) Rematch(seat);
                break;
        }
    }

    // ---------------------------------------------------------------- turns

    bool Played(Seat s)
    {
        return s.Bot || s.Client == null || s.TimedOut || s.Rejoining;
    }

    void BeginTurn(bool first)
    {
        Seat seat = seats[turn];
        seat.NeedRoll = true;
        clock++;
        if (Played(seat)) Later(first ? server.StartDelay : server.BotDelay);
        else Watch(seat);
    }

    /// <summary>A human who does nothing for TurnTimeout loses the session to a bot.</summary>
    void Watch(Seat seat)
    {
        int at = clock;
        server.After(server.TurnTimeout, () =>
        {
            if (at != clock || Over || turn != seat.Id || Played(seat)) return;
            seat.TimedOut = true;
            seat.Client.Send("GAME", "session_timedout", Session, null);
            BotStep(clock);
        });
    }

    void Later(double seconds)
    {
        int at = clock;
        server.After(seconds, () => BotStep(at));
    }

    /// <summary>One step of a seat the server plays: roll, or move, or pass the turn.</summary>
    void BotStep(int at)
    {
        if (at != clock || Over) return;
        Seat seat = seats[turn];
        if (!Played(seat)) return;
        if (seat.FreeHit) FreeHit(seat, -1);
        else if (seat.Chest) PickChest(seat, -1);
        else if (seat.NeedRoll) Roll(seat, -1);
        else if (Best(seat, out int peg, out int move)) Apply(seat, peg, move);
        else Switch();
    }

    /// <summary>The seat's next step: the server's after a pause (a longer one while the clients show a cut or a token reaching home), or the player's.</summary>
    void After(Seat seat, bool shown = false)
    {
        if (Played(seat)) Later(shown ? server.ShowDelay : server.BotDelay);
        else Watch(seat);
    }

    void Roll(Seat seat, int forced)
    {
        int die = forced >= 1 && forced <= 6 ? forced : server.Random.Next(1, 7);
        seat.Dice.Add(die);
        seat.NeedRoll = false;
        clock++;
        ToAll("roll_dice_result", new Dictionary<string, object>
        {
            { "server_player_id", seat.Id }, { "dice_result", die }, { "dice_history", seat.Dice.ToList() }, { "roll_again", false }, { "is_bot", seat.Bot }
        });
        After(seat);
    }

    void OfferMoves(Seat seat)
    {
        List<KeyValuePair<int, List<int>>> moves = Moves(seat);
        if (moves.Count == 0)
        {
            Switch();
            return;
        }
        var unlocked = Enumerable.Range(0, pegCount).Where(p => seat.Pegs[p] > 0 && !AtHome(seat.Pegs[p])).Select(p => seat.Pegs[p]).ToList();
        seat.Client.Send("GAME", "set_current", Session, new Dictionary<string, object>
        {
            { "server_player_id", seat.Id }, { "is_same_offset_for_player", unlocked.Count > 1 && unlocked.Distinct().Count() == 1 },
            { "all_pegs_locked", unlocked.Count == 0 }, { "cant_enter_home_stretch", false },
            { "peg_moves", moves.Select(m => (object)new Dictionary<string, object> { { "peg_number", m.Key }, { "moves", m.Value } }).ToList() }
        });
    }

    void Switch()
    {
        Seat seat = seats[turn];
        seat.Dice.Clear();
        seat.Turns++;
        int next = (turn + 1) % Size;
        if (kind == Kind.Cricket)
        {
            ToAll("update_balls_left", new Dictionary<string, object> { { "balls_left", Math.Max(0, server.BallsForMatch - seats[next].Turns) } });
            if (seats.All(s => s.Turns >= server.BallsForMatch || s.Wickets >= pegCount))
            {
                Win(seats.OrderByDescending(s => s.Score).ThenBy(s => s.Wickets).First());
                return;
            }
        }
        int from = turn;
        turn = next;
        ToAll("switch_turn", SwitchData(from, next));
        foreach (Seat s in seats.Where(s => s.Id != next)) s.Rejoining = false;
        BeginTurn(false);
    }

    Dictionary<string, object> SwitchData(int from, int to)
    {
        return new Dictionary<string, object> { { "from_server_player_id", from }, { "to_server_player_id", to }, { "token_cant_move", false }, { "game_state", State() } };
    }

    // ---------------------------------------------------------------- rules

    bool AtHome(int offset)
    {
        return home > 0 && offset == home;
    }

    int Target(int offset, int move)
    {
        int to = offset + move;
        return kind == Kind.Cricket && to > track ? to % track : to;
    }

    List<KeyValuePair<int, List<int>>> Moves(Seat seat)
    {
        var list = new List<KeyValuePair<int, List<int>>>();
        for (int p = 0; p < pegCount; p++)
        {
            int at = seat.Pegs[p];
            List<int> moves;
            if (at == 0) moves = new[] { 6, 1 }.Where(seat.Dice.Contains).ToList();
            else if (at < 0 || AtHome(at)) moves = new List<int>();
            else moves = seat.Dice.Distinct().Where(d => home == 0 || at + d <= home).ToList();
            if (moves.Count > 0) list.Add(new KeyValuePair<int, List<int>>(p, moves));
        }
        return list;
    }

    /// <summary>A bot's choice: a cut, then home, then an unlock, then the peg furthest on.</summary>
    bool Best(Seat seat, out int peg, out int move)
    {
        peg = move = -1;
        int best = int.MinValue;
        foreach (var pm in Moves(seat))
            foreach (int m in pm.Value)
            {
                int at = seat.Pegs[pm.Key];
                int rank = at == 0 ? 300 : Cuts(seat, Target(at, m)).Count > 0 ? 1000 : AtHome(Target(at, m)) ? 500 : at;
                if (rank > best)
                {
                    best = rank;
                    peg = pm.Key;
                    move = m;
                }
            }
        return peg >= 0;
    }

    int Cell(Seat seat, int offset)
    {
        int corner = Size == 2 ? seat.Id * 2 : seat.Id;
        return (offset - 1 + step * corner) % track;
    }

    List<Tuple<Seat, int>> Cuts(Seat seat, int offset)
    {
        var cuts = new List<Tuple<Seat, int>>();
        if (offset < 1 || offset > lastCommon || safe.Contains(offset)) return cuts;
        foreach (Seat other in seats.Where(s => s != seat))
        {
            var hit = Enumerable.Range(0, pegCount).Where(p => other.Pegs[p] >= 1 && other.Pegs[p] <= lastCommon && Cell(other, other.Pegs[p]) == Cell(seat, offset)).ToList();
            if (hit.Count == 1) cuts.Add(Tuple.Create(other, hit[0]));
        }
        return cuts;
    }

    void Apply(Seat seat, int peg, int move)
    {
        if (!Moves(seat).Any(pm => pm.Key == peg && pm.Value.Contains(move))) return;
        seat.Dice.Remove(move);
        clock++;
        int from = seat.Pegs[peg];
        if (from == 0)
        {
            seat.Pegs[peg] = 1;
            seat.NeedRoll = move == 6;
            var unlock = new Dictionary<string, object>
            {
                { "server_player_id", seat.Id }, { "peg_number", peg }, { "dice_history", seat.Dice.ToList() }, { "unlock_with_six", move == 6 }
            };
            AddScores(seat, unlock);
            ToAll("unlock_peg", unlock);
            After(seat);
            return;
        }
        int to = Target(from, move);
        seat.Pegs[peg] = to;
        List<Tuple<Seat, int>> cuts = Cuts(seat, to);
        bool reachedHome = AtHome(to);
        var data = new Dictionary<string, object>
        {
            { "server_player_id", seat.Id }, { "peg_number", peg }, { "move", move }, { "dice_history", seat.Dice.ToList() },
            { "entered_home_offset", reachedHome }, { "entered_safe_cell", safe.Contains(to) }, { "left_safe_cell", safe.Contains(from) }
        };
        foreach (var cut in cuts)
        {
            cut.Item1.Pegs[cut.Item2] = kind == Kind.Cricket ? -1 : 0;
            if (kind == Kind.Cricket) cut.Item1.Wickets++;
        }
        seat.HasCut |= cuts.Count > 0;
        bool won = false;
        if (kind == Kind.Cricket)
        {
            seat.Score += move;
            seat.ScoreHistory.Add(move);
            bool runOut = RunOuts.Contains(to - 1);
            if (runOut)
            {
                seat.Pegs[peg] = -1;
                seat.Wickets++;
            }
            seat.FreeHit = !runOut && FreeHits.Contains(to - 1);
            data["roll_freehit"] = seat.FreeHit;
            data["is_runout"] = runOut;
            data["won_already"] = false;
        }
        else if (kind == Kind.Treasure)
        {
            bool gem = (GemCells.Contains(to - 1) && to < 52) || (GemCells.Contains(to) && to >= 52);
            seat.Gems += (gem ? 1 : 0) + (reachedHome ? 5 : 0) + 2 * cuts.Count;
            won = seat.Gems >= server.GemsToWin || seat.Pegs.All(AtHome);
            seat.Chest = !won && ChestCells.Contains(to - 1);
            data["is_gemsposition"] = gem;
            data["left_gemposition"] = GemCells.Contains(from);
            data["roll_pickchest"] = seat.Chest;
        }
        else won = seat.Pegs.All(AtHome);
        seat.NeedRoll = (reachedHome || cuts.Count > 0 || move == 6) && !won;
        if (seat.FreeHit || seat.Chest)
        {
            seat.ExtraRoll = seat.NeedRoll;
            seat.NeedRoll = false;
        }
        data["roll_again"] = seat.NeedRoll || seat.ExtraRoll && (seat.FreeHit || seat.Chest);
        data["cut_pegs"] = cuts.Select(c => (object)new Dictionary<string, object>
        {
            { "peg_number", c.Item2 }, { "to_server_player_id", c.Item1.Id }, { "wickets_fallen", c.Item1.Wickets }, { "total_score", c.Item1.Score }
        }).ToList();
        AddScores(seat, data);
        ToAll("move_peg", data);
        if (won) Win(seat);
        else After(seat, cuts.Count > 0 || reachedHome);
    }

    void FreeHit(Seat seat, int result)
    {
        int runs = FreeHitRuns.Contains(result) ? result : FreeHitRuns[server.Random.Next(FreeHitRuns.Length)];
        seat.Score += runs;
        seat.ScoreHistory.Add(runs);
        seat.FreeHit = false;
        seat.NeedRoll = seat.ExtraRoll;
        seat.ExtraRoll = false;
        clock++;
        var data = new Dictionary<string, object> { { "server_player_id", seat.Id }, { "result", runs }, { "roll_dice_again", seat.NeedRoll } };
        AddScores(seat, data);
        ToAll("roll_free_hit_result", data);
        After(seat);
    }

    void PickChest(Seat seat, int result)
    {
        int gems = result >= 1 && result <= 3 ? result : server.Random.Next(1, 4);
        seat.Gems += gems;
        seat.Chest = false;
        bool won = seat.Gems >= server.GemsToWin;
        seat.NeedRoll = seat.ExtraRoll && !won;
        seat.ExtraRoll = false;
        clock++;
        ToAll("roll_pick_chest_result", new Dictionary<string, object>
        {
            { "server_player_id", seat.Id }, { "result", gems }, { "roll_dice_again", seat.NeedRoll }, { "total_gems", seat.Gems }, { "winner_server_player_ids", new int[0] }
        });
        if (won) Win(seat);
        else After(seat);
    }

    void AddScores(Seat seat, Dictionary<string, object> data)
    {
        data["winner_server_player_ids"] = new int[0];
        if (kind == Kind.Cricket)
        {
            data["total_score"] = seat.Score;
            data["wickets_fallen"] = seat.Wickets;
            data["score_history"] = seat.ScoreHistory.ToList();
        }
        if (kind == Kind.Treasure) data["total_gems"] = seat.Gems;
    }

    void Win(Seat winner)
    {
        Over = true;
        clock++;
        int pot = seats.Sum(s => s.Bet);
        foreach (Seat s in seats.Where(s => !s.Bot))
        {
            var data = new Dictionary<string, object>
            {
                { "server_player_id", winner.Id }, { "is_winner", s == winner }, { "bet_currency", "COIN" }, { "balance", Balance(s, s == winner ? pot : 0) },
                { "player_score_wickets", seats.ToDictionary(x => x.Id.ToString(), x => (object)new Dictionary<string, object> { { "total_score", x.Score }, { "wickets_fallen", x.Wickets } }) },
                { "player_gem_map", seats.ToDictionary(x => x.Id.ToString(), x => (object)x.Gems) }
            };
            results[s.Id] = data;
            s.Client?.Send("GAME", "game_won", Session, data);
        }
        server.Closed(this);
    }

    long Balance(Seat seat, int prize)
    {
        lock (server.Api)
        {
            if (!server.Api.Identities.TryGetValue(seat.MMId, out ApiState.Identity id)) return prize;
            id.Balances[0] += prize;
            server.Api.Save();
            return id.Balances[0];
        }
    }

    void Rematch(Seat seat)
    {
        seat.Rematch = true;
        var status = seats.Where(s => s.Id < 2).ToDictionary(s => s.Id.ToString(), s => (object)(s.Rematch || s.Bot ? "REMATCH_REQUESTED" : "REMATCH_WAITING"));
        ToAll("rematch_status", new Dictionary<string, object> { { "rematch_status", status } });
        if (seats.Where(s => !s.Bot).All(s => s.Rematch))
        {
            ToAll("rematch_accepted", new Dictionary<string, object>());
            server.OpenRematch(this);
        }
    }

    Dictionary<string, object> State()
    {
        var state = new Dictionary<string, object> { { "CurrentTurnPlayer", turn }, { "CurrentTurnPhase", 0 }, { "GameID", Session } };
        foreach (Seat s in seats)
        {
            string key = "Player_" + s.Id + "_";
            state[key + "pegOffsets"] = s.Pegs.ToList();
            state[key + "diceHistory"] = s.Dice.ToList();
            state[key + "playerStatus"] = s.AudioStatus;
            if (kind == Kind.Short) state[key + "hasCutPeg"] = s.HasCut ? 1 : 0;
            if (kind == Kind.Cricket) state[key + "scoreAndWicket"] = s.Score + "-" + s.Wickets;
            if (kind == Kind.Treasure) state[key + "gems"] = s.Gems;
        }
        if (kind == Kind.Cricket)
        {
            state["BallsLeft"] = Math.Max(0, server.BallsForMatch - seats[turn].Turns);
            state["runout_offsets"] = RunOuts;
            state["freehit_offsets"] = FreeHits;
        }
        if (kind == Kind.Treasure)
        {
            state["gems_positions"] = GemCells;
            state["chest_positions"] = ChestCells;
        }
        return state;
    }

    void ToAll(string type, Dictionary<string, object> data)
    {
        foreach (Seat s in seats.Where(s => s.Client != null)) s.Client.Send("GAME", type, Session, data);
    }

    void ToOthers(Seat seat, string type, Dictionary<string, object> data)
    {
        foreach (Seat s in seats.Where(s => s != seat && s.Client != null)) s.Client.Send("GAME", type, Session, data);
    }
}
