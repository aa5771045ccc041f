/*
 * Turns snapshots of analytics state into named events: each public builder reads an
 * AnalyticsState, plus the global LPStore state, the persistent store and the audio chat
 * permission status, and returns an EventContainer that pairs an AnalyticsConstant.Events name
 * with a fresh property dictionary. In-game events start from getGameplayProperties, and
 * result-type events layer getCompletionProperties on top of it before adding their own keys.
 * Because Dictionary.Add throws on a duplicate key, builders overwrite keys that are already
 * present through the indexer instead. Lobby, launch, FTUE and share events build small
 * dictionaries of their own, and the HELPERS region maps the current mode, choice or player setup
 * to its counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static LPUnidux;

/// <summary>
/// Holds no fields of its own: every builder allocates a new dictionary per call, so a caller can
/// add to or change the returned properties without touching any other event.
/// </summary>
public static class EventBuilder
{
    #region SPLASH
    /// <summary>
    /// LOADING_TIME here comes from _AppPreloadTime, while GameLaunch fills the same key from
    /// _LoadingTime, so the two launch events differ only in that source and in the event name.
    /// </summary>
    public static EventContainer SplashLaunch(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.DAILY_LAUNCHES, state._DailyLaunches.GetValue() },
            { AnalyticsConstant.Keys.LOADING_TIME, state._AppPreloadTime.GetValue() }
        };
        return new EventContainer(AnalyticsConstant.Events.APP_LAUNCH_SPLASH_SCREEN, properties);
    }
    #endregion

    #region MAIN-APP
    /// <summary>
    /// Same two keys as SplashLaunch, but LOADING_TIME is taken from _LoadingTime instead of the
    /// preload counter.
    /// </summary>
    public static EventContainer GameLaunch(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.DAILY_LAUNCHES, state._DailyLaunches.GetValue() },
            { AnalyticsConstant.Keys.LOADING_TIME, state._LoadingTime.GetValue() }
        };
        return new EventContainer(AnalyticsConstant.Events.APP_LAUNCH_GAME_SCREEN, properties);
    }

    /// <summary>
    /// Mixes counter objects read through GetValue() with plain session fields read directly. The
    /// SOURCE_SCREEN_* keys use the _previous* fields, so they describe the screen and selection
    /// the user came from rather than the current one. GameDisconnectOutside and AppQuit build the
    /// same nine keys, so a change here usually needs to be matched there.
    /// </summary>
    public static EventContainer EnterHomeScreen(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.TODAY_GAMES_PLAYED, state._TodayGamesPlayed.GetValue() },
            { AnalyticsConstant.Keys.SESSION_GAMES_PLAYED, state._sessionGamesPlayed },
            { AnalyticsConstant.Keys.DAILY_GAMES_WON, state._DailyGamesWon.GetValue() },
            { AnalyticsConstant.Keys.DAILY_GAMES_LOST, state._DailyGamesLost.GetValue() },
            { AnalyticsConstant.Keys.SESSION_GAMES_WON, state._sessionGamesWon },
            { AnalyticsConstant.Keys.SOURCE_SCREEN, state._sourceScreen },
            { AnalyticsConstant.Keys.SOURCE_SCREEN_MODE, state._previousMode },
            { AnalyticsConstant.Keys.SOURCE_SCREEN_CHOICE, state._previousChoice },
            { AnalyticsConstant.Keys.SOURCE_SCREEN_CHOICE_DETAIL, state._previousChoiceDetail }
        };
        return new EventContainer(AnalyticsConstant.Events.ENTER_HOME_SCREEN, properties);
    }

    /// <summary>
    /// Sends an empty but non-null dictionary; the state parameter is not read, yet the signature
    /// matches every other builder.
    /// </summary>
    public static EventContainer FbLoginInitiate(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
        };
        return new EventContainer(AnalyticsConstant.Events.FB_LOGIN_INITIATED, properties);
    }

    public static EventContainer FbLoginComplete(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
        };
        return new EventContainer(AnalyticsConstant.Events.FB_LOGIN_COMPLETE, properties);
    }

    /// <summary>
    /// Carries no properties, so the selection itself is reported only by ModeSelect, ChoiceSelect
    /// and ChoiceDetailSelect.
    /// </summary>
    public static EventContainer EnterHomeScreenChoiceSelect(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
        };
        return new EventContainer(AnalyticsConstant.Events.ENTER_HOME_CHOICE, properties);
    }

    /// <summary>
    /// The mode goes out as its enum name through ToString(), so renaming an enum member changes
    /// the reported value.
    /// </summary>
    public static EventContainer ModeSelect(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.MODE_SELECT, state._CurrentMode.ToString() }
        };
        return new EventContainer(AnalyticsConstant.Events.MODE_SELECT, properties);
    }

    public static EventContainer ChoiceSelect(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.GAME_CHOICE, state._CurrentChoice.ToString() }
        };
        return new EventContainer(AnalyticsConstant.Events.CHOICE_SELECT, properties);
    }

    /// <summary>
    /// _CurrentChoiceDetail is compared against PlayerSetTypeState.PlayerSetupType values in
    /// getChoiceDetailCounter, so the value sent here is a player-setup enum name.
    /// </summary>
    public static  EventContainer ChoiceDetailSelect(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.CHOICE_DETAIL, state._CurrentChoiceDetail.ToString() }
        };
        return new EventContainer(AnalyticsConstant.Events.CHOICE_DETAIL_SELECTED, properties);
    }
    
	/// <summary>
	/// Records the full selection together with the private-room host flag, room code and game id,
	/// which are the fields needed to tell which table lookup failed.
	/// </summary>
	public static  EventContainer TableDoesNotExit(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.MODE_SELECT, state._CurrentMode.ToString() },
            { AnalyticsConstant.Keys.GAME_CHOICE, state._CurrentChoice.ToString() },
            { AnalyticsConstant.Keys.CHOICE_DETAIL, state._CurrentChoiceDetail.ToString() },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_HOST, state._isPrivateHost },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_CODE, state._roomCode },
            { AnalyticsConstant.Keys.GAME_ID, state._gameID }
        };
        return new EventContainer(AnalyticsConstant.Events.TABLE_DOES_NOT_EXIST, properties);
    }
    #endregion

    #region GAME

    /// <summary>
    /// The bet is sent as an absolute value, and DIFFERENCE_FROM_SUGGESTED compares absolute bet
    /// and base amounts: a bet of -500 against a base of 300 gives 500 - 300 = 200, and a bet of
    /// 100 against 300 gives -200.
    /// </summary>
    public static EventContainer GameInitiate(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.MODE_SELECT, state._CurrentMode.ToString() },
            { AnalyticsConstant.Keys.GAME_CHOICE, state._CurrentChoice.ToString() },
            { AnalyticsConstant.Keys.CHOICE_DETAIL, state._CurrentChoiceDetail.ToString() },         
            { AnalyticsConstant.Keys.PRIVATE_ROOM_HOST, state._isPrivateHost },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_CODE, state._roomCode },
            { AnalyticsConstant.Keys.BET_AMOUNT, Math.Abs(LPStore.State.BetState.betAmount) },
            { AnalyticsConstant.Keys.DIFFERENCE_FROM_SUGGESTED, Math.Abs(LPStore.State.BetState.betAmount) - Math.Abs(state._baseBetAmount)},
            { AnalyticsConstant.Keys.AUDIO_PERMISSION_STATUS, AudioChatManager.GetPermissionsStatus() },
            { AnalyticsConstant.Keys.GAME_START_ORIGIN,getSourceForGameStart(state) }
        };
        // Local and versus-computer games are reported with both bet fields at 0 whatever the bet
        // state holds; the indexer overwrites values already set above.
        if(state._CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER || state._CurrentChoice == ChoiceState.Choices.VS_COMPUTER)
        {
            properties[AnalyticsConstant.Keys.BET_AMOUNT] = 0;
            properties[AnalyticsConstant.Keys.DIFFERENCE_FROM_SUGGESTED] = 0;
        }
        return new EventContainer(AnalyticsConstant.Events.GAME_INITATED, properties);

    }

    /// <summary>
    /// Only this method reads the bot count from the passed state while taking the player setup and
    /// the choice from LPStore.State, so the two sources must describe the same game for the result
    /// to be meaningful.
    /// </summary>
    static int GetRealPlayersCount(AnalyticsState state)
    {
        int totalBots = 0;
        int totalRealPlayers = 0;
        // Counts every _playerState entry whose IsBot() is true, including entry 0.
        foreach (AnalyticsGameState ps in state._playerState)
        {
            if(ps.IsBot())
            {
                totalBots = totalBots + 1;
            }
        }
      

        // Debug output of the setup type and bot count, made on every call, including the FTUE and
        // completion builders that use this helper.
        TeldaLio.MiviVo.Debug("***********PST**************** "+LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString());
        TeldaLio.MiviVo.Debug("***********BOTS**************** "+totalBots);
        // Subtracts bots from the number of other seats for the setup, three, two or one. For
        // FOUR_PLAYER with 1 bot the result is 3 - 1 = 2. Any other setup type leaves the count at
        // 0.
        if(LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)
        {
            totalRealPlayers  = 3 - totalBots;
        }else if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.THREE_PLAYER)
        {
            totalRealPlayers = 2 - totalBots;
        }else if (LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)
        {
            totalRealPlayers = 1 - totalBots;
        }
        // The computed count is returned only for ONLINE_MULTIPLAYER, read from
        // LPStore.State.Choice rather than from state._CurrentChoice.
        if(LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            return totalRealPlayers;
        }
        // Every other choice yields -1, so the property holds -1 for those games rather than a
        // count.
        return -1;
    }

    public static EventContainer MatchFound(AnalyticsState state)
    {


        // The share of other seats held by bots: the bot count from _playerState times 100,
        // divided by _totalPlayersCount - 1. With 4 players and 3 bots that is 300 / 3 = 100; with
        // 2 bots it is 200 / 3, about 66.7.
        var botOppenentPercent = (state._playerState.Where((AnalyticsGameState pn,int idx)=> 
        {
            return state._playerState[idx].IsBot();
        }).ToList().Count * 100.0 )/ (state._totalPlayersCount - 1);
        string opponentState;
        // Exact equality with 100 means every other seat is a bot, for example 2 bots among 3
        // players gives 200 / 2 = 100.0. Any lower share, even one human opponent among bots,
        // selects C.HUMAN_STATE.
        if(botOppenentPercent == 100)
        {
            opponentState = C.BOT_STATE;
        }else
            {
                opponentState = C.HUMAN_STATE;
            }
        // Elapsed seconds since _GameInitiateTime, measured with local DateTime.Now. The cast to
        // long truncates, so 12.8 seconds is reported as 12.
        long matchMakingTime = (long)(System.DateTime.Now - state._GameInitiateTime).TotalSeconds;
        // Adds PLAYERS_COUNT, the bot share, OpponentState and matchmaking time to the keys
        // GameInitiate sends.
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.MODE_SELECT, state._CurrentMode.ToString() },
            { AnalyticsConstant.Keys.GAME_CHOICE, state._CurrentChoice.ToString() },
            { AnalyticsConstant.Keys.CHOICE_DETAIL, state._CurrentChoiceDetail.ToString() },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_HOST, state._isPrivateHost },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_CODE, state._roomCode },
            { AnalyticsConstant.Keys.PLAYERS_COUNT, state._totalPlayersCount },
            { AnalyticsConstant.Keys.BET_AMOUNT, Math.Abs(LPStore.State.BetState.betAmount) },
            { AnalyticsConstant.Keys.DIFFERENCE_FROM_SUGGESTED, Math.Abs(LPStore.State.BetState.betAmount) - Math.Abs(state._baseBetAmount)},
            { AnalyticsConstant.Keys.AUDIO_PERMISSION_STATUS, AudioChatManager.GetPermissionsStatus() },
            { AnalyticsConstant.Keys.GAME_START_ORIGIN,getSourceForGameStart(state) },
            { AnalyticsConstant.Keys.BOT_OPPONENT_PERCENT, botOppenentPercent },
            { AnalyticsConstant.Keys.OpponentState, opponentState },
            {AnalyticsConstant.Keys.MATCH_MAKING_TIME , matchMakingTime}
        };
        if(state._CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER || state._CurrentChoice == ChoiceState.Choices.VS_COMPUTER)
        {
            properties[AnalyticsConstant.Keys.BET_AMOUNT] =  0;
            properties[AnalyticsConstant.Keys.DIFFERENCE_FROM_SUGGESTED] = 0;
        }
        return new EventContainer(AnalyticsConstant.Events.MATCH_FOUND, properties);
    }

    /// <summary>
    /// Builds the richest start event: the selection, room and game ids, opponent makeup, bet data,
    /// the lifetime bot-game ratio from the persistent store and the real-opponent count.
    /// </summary>
    public static EventContainer GameStart(AnalyticsState state)
    {
        // Same bot-share formula as MatchFound, recomputed from the current _playerState.
        var botOppenentPercent = (state._playerState.Where((AnalyticsGameState pn,int idx)=> 
        {
            return state._playerState[idx].IsBot();
        }).ToList().Count * 100.0 )/ (state._totalPlayersCount - 1);     
        string opponentState;
        if(botOppenentPercent == 100)
        {
            opponentState = C.BOT_STATE;
        }else
            {
                opponentState = C.HUMAN_STATE;
            }
        // Both counts come from TeldaLio.PersistentDB with 0 as the default. The literal
        // "total_bot_games" is used both as the store key and as the property name, while the
        // online total uses a constant for both.
        var totalBotGames = TeldaLio.PersistentDB.getInstance().Get("total_bot_games", 0);
        var totalOnlineGames = TeldaLio.PersistentDB.getInstance().Get(AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES, 0);
        float ratioBot = 0f;
        // The guard keeps the ratio at 0 until at least one online game is recorded; multiplying
        // by 1.0 makes the division floating point, so 3 bot games of 12 online games gives 0.25.
        if(totalOnlineGames > 0)
        {
            ratioBot = (float)(1.0 * totalBotGames / totalOnlineGames);
        }
        // REAL_OPPONENT_PLAYERS comes from GetRealPlayersCount, so it is -1 for every choice
        // except online multiplayer.
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.MODE_SELECT, state._CurrentMode.ToString() },
            { AnalyticsConstant.Keys.GAME_CHOICE, state._CurrentChoice.ToString() },
            { AnalyticsConstant.Keys.CHOICE_DETAIL, state._CurrentChoiceDetail.ToString() },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_HOST, state._isPrivateHost },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_CODE, state._roomCode },
            { AnalyticsConstant.Keys.PLAYERS_COUNT, state._totalPlayersCount },
            { AnalyticsConstant.Keys.GAME_ID, state._gameID },
            { AnalyticsConstant.Keys.BOT_OPPONENT_PERCENT, botOppenentPercent},
            { AnalyticsConstant.Keys.FEMALE_OPPONENT_PERCENT, state._femaleOppenentPercent },
            { AnalyticsConstant.Keys.BET_AMOUNT, Math.Abs(LPStore.State.BetState.betAmount) },
            { AnalyticsConstant.Keys.DIFFERENCE_FROM_SUGGESTED, Math.Abs(LPStore.State.BetState.betAmount) - Math.Abs(state._baseBetAmount)},
            { AnalyticsConstant.Keys.AUDIO_PERMISSION_STATUS, AudioChatManager.GetPermissionsStatus() },
            { AnalyticsConstant.Keys.GAME_START_ORIGIN,getSourceForGameStart(state) },
            { AnalyticsConstant.Keys.IS_OPPONENT_REP, state._IsOpponentRep },
            { AnalyticsConstant.Keys.REP_OPPONENT_MMID, state._RepOpponentMMID },
            {"total_bot_games", totalBotGames},
            {AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES, totalOnlineGames},
            {AnalyticsConstant.Keys.RATIO_BOT, ratioBot},
            {AnalyticsConstant.Keys.OpponentState, opponentState},
            {AnalyticsConstant.Keys.REAL_OPPONENT_PLAYERS, GetRealPlayersCount(state)}
        };
        // Same zeroing rule as GameInitiate for local and versus-computer games.
        if(state._CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER || state._CurrentChoice == ChoiceState.Choices.VS_COMPUTER)
        {
            properties[AnalyticsConstant.Keys.BET_AMOUNT] = 0;
            properties[AnalyticsConstant.Keys.DIFFERENCE_FROM_SUGGESTED] = 0;
        }
        return new EventContainer(AnalyticsConstant.Events.GAME_START, properties);
    }

    /// <summary>
    /// Appends the running count for this event type from _eventCounters to the shared gameplay
    /// properties; most in-game builders below follow this same pattern with their own counter key.
    /// </summary>
    public static EventContainer DiceRoll(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.DICE_ROLL]);
        return new EventContainer(AnalyticsConstant.Events.DICE_ROLL, properties);
    }

    /// <summary>
    /// Does not use getGameplayProperties; it builds its own set, adding AUTOPLAY_STATUS and the
    /// persistent-free opponent fields, with no score or token data.
    /// </summary>
    public static EventContainer FirstDiceRoll(AnalyticsState state)
    {
         var botOppenentPercent = (state._playerState.Where((AnalyticsGameState pn,int idx)=> 
        {
            return state._playerState[idx].IsBot();
        }).ToList().Count * 100.0 )/ (state._totalPlayersCount - 1);
        string opponentState;
        if(botOppenentPercent == 100)
        {
            opponentState = C.BOT_STATE;
        }else
            {
                opponentState = C.HUMAN_STATE;
            }
        // DIFFERENCE_FROM_SUGGESTED is not among these keys, so it is present only when the branch
        // below inserts it as 0 for local and versus-computer games.
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.GAME_CHOICE, state._CurrentChoice.ToString() },
            { AnalyticsConstant.Keys.CHOICE_DETAIL, state._CurrentChoiceDetail.ToString() },
            { AnalyticsConstant.Keys.MODE_SELECT, state._CurrentMode.ToString() },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_HOST, state._isPrivateHost },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_CODE, state._roomCode },
            { AnalyticsConstant.Keys.GAME_ID, state._gameID },
            { AnalyticsConstant.Keys.PLAYERS_COUNT, state._totalPlayersCount },
            { AnalyticsConstant.Keys.BOT_OPPONENT_PERCENT,botOppenentPercent },
            { AnalyticsConstant.Keys.FEMALE_OPPONENT_PERCENT, state._femaleOppenentPercent },
            { AnalyticsConstant.Keys.AUDIO_PERMISSION_STATUS, AudioChatManager.GetPermissionsStatus() },
            { AnalyticsConstant.Keys.BET_AMOUNT, Math.Abs(LPStore.State.BetState.betAmount) },
            { AnalyticsConstant.Keys.IS_OPPONENT_REP, state._IsOpponentRep },
            { AnalyticsConstant.Keys.REP_OPPONENT_MMID, state._RepOpponentMMID },
            { AnalyticsConstant.Keys.OpponentState,opponentState },
            { AnalyticsConstant.Keys.AUTOPLAY_STATUS, IsAutoplayOn() },
            { AnalyticsConstant.Keys.GAME_START_ORIGIN,getSourceForGameStart(state) },
            {AnalyticsConstant.Keys.REAL_OPPONENT_PLAYERS, GetRealPlayersCount(state)}
        };
        // The indexer inserts DIFFERENCE_FROM_SUGGESTED here rather than overwriting it, since it
        // was not set above.
        if(state._CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER || state._CurrentChoice == ChoiceState.Choices.VS_COMPUTER)
        {
            properties[AnalyticsConstant.Keys.BET_AMOUNT] = 0;
            properties[AnalyticsConstant.Keys.DIFFERENCE_FROM_SUGGESTED] = 0;
        }
        return new EventContainer(AnalyticsConstant.Events.FIRST_DICE_ROLL, properties);
    }

    public static EventContainer CutOther(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.CUT_OTHER]);
        return new EventContainer(AnalyticsConstant.Events.CUT_OTHER, properties);
    }

    /// <summary>
    /// CUT_BY from _cutBy is added alongside the counter, so this event identifies who made the
    /// cut.
    /// </summary>
    public static EventContainer CutSelf(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.CUT_BY, state._cutBy);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.CUT_SELF]);
        return new EventContainer(AnalyticsConstant.Events.CUT_SELF, properties);
    }

    /// <summary>
    /// LEADER_TOKENS_IN_HOME is the highest entry in _scores across all players and is added only
    /// in CLASSIC mode; other modes send this event without it.
    /// </summary>
    public static EventContainer HomeSelf(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        if(state._CurrentMode == ModesState.Modes.CLASSIC)
        {
            properties.Add(AnalyticsConstant.Keys.LEADER_TOKENS_IN_HOME, state._scores.Max());
        }
        
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.HOME_SELF]);

        return new EventContainer(AnalyticsConstant.Events.HOME_SELF, properties);
    }

    public static EventContainer HomeStretchSelf(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.HOME_STRETCH_SELF]);
        return new EventContainer(AnalyticsConstant.Events.HOME_STRETCH_SELF, properties);
    }

    public static EventContainer FirstTokenMove(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.FIRST_TOKEN_MOVE]);
        return new EventContainer(AnalyticsConstant.Events.FIRST_TOKEN_MOVE, properties);
    }

    /// <summary>
    /// No counter is attached to this event, unlike most gameplay events.
    /// </summary>
    public static EventContainer TokenUnlock(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        return new EventContainer(AnalyticsConstant.Events.TOKEN_UNLOCK, properties);
    }

    public static EventContainer FreeHitInitiate(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.FREEHIT_INITATED]);
        return new EventContainer(AnalyticsConstant.Events.FREEHIT_INITATE, properties);
    }

    /// <summary>
    /// _freehitResult is added as FREEHIT_SCORE next to the counter for this event.
    /// </summary>
    public static EventContainer FreeHitScore(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.FREEHIT_SCORE, state._freehitResult);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.FREEHIT_SCORE]);
        return new EventContainer(AnalyticsConstant.Events.FREEHIT_SCORE, properties);
    }

    public static EventContainer AllOutSelf(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.ALL_OUT_SELF]);
        return new EventContainer(AnalyticsConstant.Events.ALL_OUT_SELF, properties);
    }

    public static EventContainer TieBreaker(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.TIE_BREAKER]);
        return new EventContainer(AnalyticsConstant.Events.TIE_BREAKER, properties);
    }

    public static EventContainer DoubleSixSelf(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.DOUBLE_SIX_SELF]);
        return new EventContainer(AnalyticsConstant.Events.DOUBLE_SIX_SELF, properties);
    }

    /// <summary>
    /// MILESTONE is the score at index 0 divided by MILESTONE_SCORE_FACTOR, so it reports which
    /// multiple of that factor the score has reached.
    /// </summary>
    public static EventContainer ScoreMilestone(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.MILESTONE, state._scores[0] / AnalyticsConstant.Values.MILESTONE_SCORE_FACTOR);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.SCORE_MILESTONE]);
        return new EventContainer(AnalyticsConstant.Events.SCORE_MILESTONE, properties);
    }

    public static EventContainer TokenCantMove(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.TOKEN_CANT_MOVE]);
        return new EventContainer(AnalyticsConstant.Events.TOKEN_CANT_MOVE, properties);
    }

    /// <summary>
    /// Like TokenUnlock and CantEnterHomeStretch, this sends only the shared gameplay properties
    /// with no counter.
    /// </summary>
    public static EventContainer HomeStretchOpen(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        return new EventContainer(AnalyticsConstant.Events.HOME_STRETCH_OPEN, properties);
    }

    /// <summary>
    /// EMOJI_TYPE carries _lastEmojiSent, the last value recorded in state before this builder
    /// runs.
    /// </summary>
    public static EventContainer EmojiSelf(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.EMOJI_TYPE, state._lastEmojiSent);
        return new EventContainer(AnalyticsConstant.Events.EMOJI_SELF, properties);
    }
    public static EventContainer CantEnterHomeStretch(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        return new EventContainer(AnalyticsConstant.Events.CANT_ENTER_HOME_STRETCH, properties);
    }

    /// <summary>
    /// A checkpoint event: its name and several values are not taken from the passed state but from
    /// the AnalyticsState singleton and the persistent store.
    /// </summary>
    public static EventContainer TalktimeN(AnalyticsState state)
    {
        // The event name is the prefix with the singleton's _talktimeCheckpoint appended, so each
        // checkpoint value becomes its own event name.
        string eventName = AnalyticsConstant.Events.TALKTIME_N_PREFIX + AnalyticsState.getInstance()._talktimeCheckpoint.ToString();
        // USER_DAY defaults to 1 and the first-human-match count to 0 when nothing is stored. The
        // three ratios share the games-started count as denominator and become 0 through
        // GetRatioOf when no online game has started.
        var properties = new Dictionary<string, object>()
        {
            {AnalyticsConstant.Keys.USER_DAY,TeldaLio.PersistentDB.getInstance().Get("user-days",1)},
            {AnalyticsConstant.Keys.ONLINE_GAMES_STARTED, state._OnlineGameStartCounter.GetValue()},
            {AnalyticsConstant.Keys.ONLINE_GAMES_COMPLETED, state._OnlineGameCompletedCounter.GetValue()},
            {AnalyticsConstant.Keys.ONLINE_GAMES_QUIT, state._OnlineGameQuitCounter.GetValue()},
            {AnalyticsConstant.Keys.HUMAN_MATCHES, state._HumanMatchesCounter.GetValue()},
            {AnalyticsConstant.Keys.RATIO_GAMES_COMPLETED,GetRatioOf(state._OnlineGameCompletedCounter.GetValue(), state._OnlineGameStartCounter.GetValue())},
            {AnalyticsConstant.Keys.RATIO_GAMES_QUIT,GetRatioOf(state._OnlineGameQuitCounter.GetValue(), state._OnlineGameStartCounter.GetValue())},
            {AnalyticsConstant.Keys.RATIO_HUMAN_MATCHES,GetRatioOf(state._HumanMatchesCounter.GetValue(), state._OnlineGameStartCounter.GetValue())},
            {AnalyticsConstant.Keys.NO_OF_MATCHES_TO_FIRST_HUMAN_MATCH,TeldaLio.PersistentDB.getInstance().Get<long>("first-human-matches", 0)},
            {AnalyticsConstant.Keys.AUTOPLAY_STATUS, IsAutoplayOn()},
            { AnalyticsConstant.Keys.GAME_START_ORIGIN,getSourceForGameStart(state) },
            {AnalyticsConstant.Keys.REAL_OPPONENT_PLAYERS, GetRealPlayersCount(state)}
        };
        return new EventContainer(eventName, properties);
    }

    /// <summary>
    /// Returns a / b as a float, or 0 when b is 0, so 5 of 20 gives 0.25 and any count over zero
    /// games gives 0.
    /// </summary>
    public static float GetRatioOf(long a, long b)
    {
        if(b == 0)
        {
            return 0f;
        }
        return (float)a/(float) b;
    }

    /// <summary>
    /// Returns the auto-play flag from LPStore.State.GameResumeAndAutoPlayState as it stands when
    /// the event is built.
    /// </summary>
    public static bool IsAutoplayOn()
    {
        var autoPlayState = LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn;
        if(autoPlayState)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// CHOICE_DETAIL already exists in the completion properties, so it is set through the indexer;
    /// Add would throw ArgumentException on the duplicate key.
    /// </summary>
    public static EventContainer  GameComplete(AnalyticsState state)
    {
        var properties = getCompletionProperties(state);
        properties.Add(AnalyticsConstant.Keys.FEMALE_OPPONENT_PERCENT, state._femaleOppenentPercent);
        // The auto-play share is computed by AnalyticsManager at build time rather than read from
        // state.
        properties.Add(AnalyticsConstant.Keys.AUTOPLAY_PERCENT, AnalyticsManager.getInstance().GetAutoPlayVsHumanMovePercent());
        properties[AnalyticsConstant.Keys.CHOICE_DETAIL] = state._CurrentChoiceDetail.ToString();
        return new EventContainer(AnalyticsConstant.Events.GAME_COMPLETE, properties);
    }

    /// <summary>
    /// GameWon and GameLost send identical properties: completion data plus the female and male
    /// opponent shares and the player's avatar gender; only the event name differs.
    /// </summary>
    public static EventContainer GameWon(AnalyticsState state)
    {
        var properties = getCompletionProperties(state);
        properties.Add(AnalyticsConstant.Keys.FEMALE_OPPONENT_PERCENT, state._femaleOppenentPercent);
        properties.Add(AnalyticsConstant.Keys.MALE_OPPONENT_PERCENT, state._maleOppenentPercent);
        properties.Add(AnalyticsConstant.Keys.ME_AVATAR_GENDER, state._meAvatarGender);
        return new EventContainer(AnalyticsConstant.Events.GAME_WON, properties);
    }

    public static EventContainer GameLost(AnalyticsState state)
    {
        var properties = getCompletionProperties(state);
        properties.Add(AnalyticsConstant.Keys.FEMALE_OPPONENT_PERCENT, state._femaleOppenentPercent);
        properties.Add(AnalyticsConstant.Keys.MALE_OPPONENT_PERCENT, state._maleOppenentPercent);
        properties.Add(AnalyticsConstant.Keys.ME_AVATAR_GENDER, state._meAvatarGender);
        return new EventContainer(AnalyticsConstant.Events.GAME_LOST, properties);
    }

    /// <summary>
    /// Adds the quit counter, the bot and human move counts for the opponent and for self, and the
    /// auto-play share. As in GameComplete, CHOICE_DETAIL is replaced through the indexer because
    /// it is already present.
    /// </summary>
    public static EventContainer GameQuit(AnalyticsState state)
    {
        var properties = getCompletionProperties(state);
        properties.Add(AnalyticsConstant.Keys.FEMALE_OPPONENT_PERCENT, state._femaleOppenentPercent);
        properties.Add(AnalyticsConstant.Keys.COUNTER, state._eventCounters[eAnalyticsEvent.GAME_QUIT]);
        properties.Add(AnalyticsConstant.Keys.OpponentBotMoves, state._OpponentBotMoves);
        properties.Add(AnalyticsConstant.Keys.OpponentHumanMoves, state._OpponentHumanMoves);
        properties.Add(AnalyticsConstant.Keys.SelfBotMoves, state._SelfBotMoves);
        properties.Add(AnalyticsConstant.Keys.SelfHumanMoves, state._SelfHumanMoves);
        properties.Add(AnalyticsConstant.Keys.AUTOPLAY_PERCENT, AnalyticsManager.getInstance().GetAutoPlayVsHumanMovePercent());
        properties[AnalyticsConstant.Keys.CHOICE_DETAIL] = state._CurrentChoiceDetail.ToString();
        return new EventContainer(AnalyticsConstant.Events.GAME_QUIT, properties);
    }


    /// <summary>
    /// Sends the plain completion properties with no event-specific keys.
    /// </summary>
    public static EventContainer  GameDisconnectInGame(AnalyticsState state)
    {
        var properties = getCompletionProperties(state);
        return new EventContainer(AnalyticsConstant.Events.GAME_DISCONNECTED_INGAME, properties);
    }

    /// <summary>
    /// Repeats the home-screen key set from EnterHomeScreen under the disconnect event name.
    /// </summary>
    public static EventContainer GameDisconnectOutside(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.TODAY_GAMES_PLAYED, state._TodayGamesPlayed.GetValue() },
            { AnalyticsConstant.Keys.SESSION_GAMES_PLAYED, state._sessionGamesPlayed },
            { AnalyticsConstant.Keys.DAILY_GAMES_WON, state._DailyGamesWon.GetValue() },
            { AnalyticsConstant.Keys.DAILY_GAMES_LOST, state._DailyGamesLost.GetValue() },
            { AnalyticsConstant.Keys.SESSION_GAMES_WON, state._sessionGamesWon },
            { AnalyticsConstant.Keys.SOURCE_SCREEN, state._sourceScreen },
            { AnalyticsConstant.Keys.SOURCE_SCREEN_MODE, state._previousMode },
            { AnalyticsConstant.Keys.SOURCE_SCREEN_CHOICE, state._previousChoice },
            { AnalyticsConstant.Keys.SOURCE_SCREEN_CHOICE_DETAIL, state._previousChoiceDetail }
        };
        return new EventContainer(AnalyticsConstant.Events.GAME_DISCONNECTED_OUTSIDE, properties);
    }

    /// <summary>
    /// Adds the current choice, detail, mode and state.GetDisconnectionReason() in front of the
    /// home-screen key set.
    /// </summary>
    public static EventContainer AppQuit(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.GAME_CHOICE, state._CurrentChoice.ToString() },
            { AnalyticsConstant.Keys.CHOICE_DETAIL, state._CurrentChoiceDetail.ToString() },
            { AnalyticsConstant.Keys.MODE_SELECT, state._CurrentMode.ToString() },
            { AnalyticsConstant.Keys.DISCONNECTION_REASON, state.GetDisconnectionReason() },
            { AnalyticsConstant.Keys.TODAY_GAMES_PLAYED, state._TodayGamesPlayed.GetValue() },
            { AnalyticsConstant.Keys.SESSION_GAMES_PLAYED, state._sessionGamesPlayed },
            { AnalyticsConstant.Keys.DAILY_GAMES_WON, state._DailyGamesWon.GetValue() },
            { AnalyticsConstant.Keys.DAILY_GAMES_LOST, state._DailyGamesLost.GetValue() },
            { AnalyticsConstant.Keys.SESSION_GAMES_WON, state._sessionGamesWon },
            { AnalyticsConstant.Keys.SOURCE_SCREEN, state._sourceScreen },
            { AnalyticsConstant.Keys.SOURCE_SCREEN_MODE, state._previousMode },
            { AnalyticsConstant.Keys.SOURCE_SCREEN_CHOICE, state._previousChoice },
            { AnalyticsConstant.Keys.SOURCE_SCREEN_CHOICE_DETAIL, state._previousChoiceDetail }
        };
        return new EventContainer(AnalyticsConstant.Events.APP_QUIT, properties);
    }

    /// <summary>
    /// GAME_RESULT carries _didWin, so the rematch event records the outcome, while
    /// GameCompleteHome sends no result.
    /// </summary>
    public static EventContainer GameCompleteRematch(AnalyticsState state)
    {
        var properties = getCompletionProperties(state);
        properties.Add(AnalyticsConstant.Keys.GAME_RESULT, state._didWin);
        return new EventContainer(AnalyticsConstant.Events.GAME_COMPLETION_REMATCH, properties);
    }

    public static EventContainer GameCompleteHome(AnalyticsState state)
    {
        var properties = getCompletionProperties(state);
        return new EventContainer(AnalyticsConstant.Events.GAME_COMPLETION_HOME, properties);
    }



    /// <summary>
    /// Extends the gameplay properties with bet, audio chat, emoji, free-hit, auto-play and
    /// opponent data. Every key is added with Add, so none of these may also be produced by
    /// getGameplayProperties, or the call throws.
    /// </summary>
    public static Dictionary<string,object> getCompletionProperties(AnalyticsState state)
    {
        var properties = getGameplayProperties(state);
        properties.Add(AnalyticsConstant.Keys.BET_AMOUNT, Math.Abs(LPStore.State.BetState.betAmount));
        properties.Add(AnalyticsConstant.Keys.AUDIO_PERMISSION_STATUS, AudioChatManager.GetPermissionsStatus());
        // Both talk-time values are cast to int, dropping any fractional part.
        properties.Add(AnalyticsConstant.UserProperty.AC_GAME_TALK_TIME, (int)state._AudioChatStatusCounter.GetSessionTalkingTime());
        properties.Add(AnalyticsConstant.UserProperty.AC_GAME_TALK_STATUS_TIME, (int)state._AudioChatStatusCounter.GetSessionTalkingStatusTime());
        properties.Add(AnalyticsConstant.Keys.CLICKS_ON_AUDIO_BUTTON, state._totalAudioClicks);
        properties.Add(AnalyticsConstant.Keys.TOTAL_EMOJIS_SENT, state._totalEmojisSent);
        properties.Add(AnalyticsConstant.Keys.FREE_HIT_COUNT_IN_SESSION, state._numberOfFreeHits);
        properties.Add(AnalyticsConstant.Keys.FREE_HIT_COUNT_ZEROES_IN_SESSION, state._numberOfFreeHitsWithZeroes);
        properties.Add(AnalyticsConstant.Keys.DICE_ROLL_TILL_FIRST_UNLOCK, state._diceRollTillFirstUnlock);
        properties.Add(AnalyticsConstant.Keys.CURRENT_AUDIO_STATE, state._currentAudioState);
        properties.Add(AnalyticsConstant.Keys.AUTOPLAY_TIME, state._AutoplayGameStatus.GetTotalAutoplayTime());
        properties.Add(AnalyticsConstant.Keys.IS_OPPONENT_REP, state._IsOpponentRep);
        properties.Add(AnalyticsConstant.Keys.REP_OPPONENT_MMID, state._RepOpponentMMID);
        properties.Add(AnalyticsConstant.Keys.AUTOPLAY_STATUS, IsAutoplayOn());
        properties.Add(AnalyticsConstant.Keys.GAME_START_ORIGIN,getSourceForGameStart(state) );
        properties.Add(AnalyticsConstant.Keys.REAL_OPPONENT_PLAYERS, GetRealPlayersCount(state));
        // BET_AMOUNT is overwritten with 0, while DIFFERENCE_FROM_SUGGESTED is not added above, so
        // the indexer inserts it; completion events carry that key only for local and
        // versus-computer games.
        if(state._CurrentChoice == ChoiceState.Choices.LOCAL_MULTIPLAYER || state._CurrentChoice == ChoiceState.Choices.VS_COMPUTER)
        {
            properties[AnalyticsConstant.Keys.BET_AMOUNT] = 0;
            properties[AnalyticsConstant.Keys.DIFFERENCE_FROM_SUGGESTED] = 0;
        }
        
        return properties;
    }

    /// <summary>
    /// Base set shared by most in-game and completion events: the selection and room ids, counters,
    /// scores, cut and move data, and opponent makeup, followed by mode-specific token keys.
    /// </summary>
    public static Dictionary<string,object> getGameplayProperties(AnalyticsState state)
    {
        // Same bot-share formula as the start events; it is recomputed on every gameplay event
        // from the current _playerState.
        var botOppenentPercent = (state._playerState.Where((AnalyticsGameState pn,int idx)=> 
        {
            return state._playerState[idx].IsBot();
        }).ToList().Count * 100.0 )/ (state._totalPlayersCount - 1);
        string opponentState;
        if(botOppenentPercent == 100)
        {
            opponentState = C.BOT_STATE;
        }else
            {
                opponentState = C.HUMAN_STATE;
            }
        // IS_LEADER is false while every score is 0, and otherwise true when the score at index 0
        // equals the maximum: [12, 30, 5] gives false, [30, 30, 5] gives true, so a tie for first
        // counts as leading.
        var properties = new Dictionary<string, object>()
        {
            { AnalyticsConstant.Keys.GAME_CHOICE, state._CurrentChoice.ToString() },
            { AnalyticsConstant.Keys.CHOICE_DETAIL, state._CurrentChoiceDetail.ToString() },
            { AnalyticsConstant.Keys.MODE_SELECT, state._CurrentMode.ToString() },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_HOST, state._isPrivateHost },
            { AnalyticsConstant.Keys.PRIVATE_ROOM_CODE, state._roomCode },
            { AnalyticsConstant.Keys.GAME_ID, state._gameID },
            { AnalyticsConstant.Keys.PLAYERS_COUNT, state._totalPlayersCount },
            { AnalyticsConstant.Keys.DICE_ROLL_COUNTER, state._diceRollCounter },
            { AnalyticsConstant.Keys.TURN_NUMBER, state._turnCounter },
            { AnalyticsConstant.Keys.PLAYER_SCORE, state._scores[0] },
            { AnalyticsConstant.Keys.HIGHEST_SCORE, state._scores.Max() },
            { AnalyticsConstant.Keys.LOWEST_SCORE, state._scores.Min() },
            { AnalyticsConstant.Keys.LAST_ACTION, state._lastAction },
            { AnalyticsConstant.Keys.CUTS_TAKEN, state._cutsTaken },
            { AnalyticsConstant.Keys.CUTS_DONE, state._cutsDone },
            { AnalyticsConstant.Keys.MOVE_BY, state._moveBy },
            { AnalyticsConstant.Keys.SMART_BOT, state._isSmartBot },
            { AnalyticsConstant.Keys.IS_LEADER, state._scores.Max() == 0 ? false : state._scores[0] == state._scores.Max() },
            { AnalyticsConstant.Keys.TOTAL_GAMES_STARTED_IN_DAY, state._TotalGamesPlayed.GetValue() },
            { AnalyticsConstant.Keys.BOT_OPPONENT_PERCENT, botOppenentPercent},
            { AnalyticsConstant.Keys.OpponentState, opponentState}
        };

        // The key set depends on the mode. CLASSIC and SHORT add the same five keys and differ
        // only in their MAX_SCORE constant. CRICKET and TREASURE add fewer real values, and any
        // other mode adds none, so consumers cannot assume these keys exist.
        if(state._CurrentMode == ModesState.Modes.CLASSIC)
        {
            properties.Add(AnalyticsConstant.Keys.MAX_SCORE, AnalyticsConstant.Values.CLASSIC_MAX_SCORE);
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_HOME, state._playerState[0].GetTokensInHome());
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_HOME_STRETCH, state._playerState[0].GetTokensInHomeStretch());
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_CORNER, state._playerState[0].GetTokensInCorner());
            properties.Add(AnalyticsConstant.Keys.TOKENS_OUTSIDE, state._playerState[0].GetTokensOutside());
        }
        else if(state._CurrentMode == ModesState.Modes.CRICKET )
        {
            // In CRICKET, MAX_SCORE is the string "NA", and the home and home-stretch counts are
            // empty strings. The corner and outside counts are taken with true passed to the token
            // methods.
            properties.Add(AnalyticsConstant.Keys.MAX_SCORE, "NA");
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_HOME, string.Empty);
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_HOME_STRETCH, string.Empty);
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_CORNER, state._playerState[0].GetTokensInCorner(true));
            properties.Add(AnalyticsConstant.Keys.TOKENS_OUTSIDE, state._playerState[0].GetTokensOutside(true));
        }
        else if(state._CurrentMode == ModesState.Modes.SHORT)
        {
            properties.Add(AnalyticsConstant.Keys.MAX_SCORE, AnalyticsConstant.Values.QUICK_MAX_SCORE);
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_HOME, state._playerState[0].GetTokensInHome());
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_HOME_STRETCH, state._playerState[0].GetTokensInHomeStretch());
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_CORNER, state._playerState[0].GetTokensInCorner());
            properties.Add(AnalyticsConstant.Keys.TOKENS_OUTSIDE, state._playerState[0].GetTokensOutside());
        }
        else if(state._CurrentMode == ModesState.Modes.TREASURE)
        {
            // In TREASURE, MAX_SCORE is an empty string and no corner or outside token counts are
            // added.
            properties.Add(AnalyticsConstant.Keys.MAX_SCORE, string.Empty);
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_HOME, state._playerState[0].GetTokensInHome());
            properties.Add(AnalyticsConstant.Keys.TOKENS_IN_HOME_STRETCH, state._playerState[0].GetTokensInHomeStretch());
        }
        return properties;
    }

    #endregion

    #region FTUE

    /// <summary>
    /// The FTUE step events carry no properties; only the event name distinguishes the intro,
    /// waiting, matchmaking and apology steps.
    /// </summary>
    public static EventContainer FTUE_intro_initiated(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
        };
        return new EventContainer(AnalyticsConstant.Events.FTUE_INTRO_INITIATED, properties);
    }

    public static EventContainer FTUE_waiting_initiated(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
        };
        return new EventContainer(AnalyticsConstant.Events.FTUE_WAITING_INITIATED, properties);          
    }

    public static EventContainer FTUE_matchmaking_initiated(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
        };
        return new EventContainer(AnalyticsConstant.Events.FTUE_MATCHMAKING_INITIATED, properties);
    }

    public static EventContainer FTUE_apology_initiated(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
        };
        return new EventContainer(AnalyticsConstant.Events.FTUE_APOLOGY_INITIATED, properties);
    }

    /// <summary>
    /// Reports whether the first-session opponent was flagged as rep, and that opponent's id, from
    /// state.
    /// </summary>
    public static EventContainer FirstSessionMatchStarted(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            {AnalyticsConstant.Keys.IS_OPPONENT_REP, state._IsOpponentRep},
            {AnalyticsConstant.Keys.REP_OPPONENT_MMID, state._RepOpponentMMID}
        };
        return new EventContainer(AnalyticsConstant.Events.FIRST_SESSION_MATCH_STARTED,properties);
    }

    public static EventContainer FirstSessionMatchFailed(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
        };

        return new EventContainer(AnalyticsConstant.Events.FIRST_SESSION_MATCH_FAILED, properties);          
    }

    /// <summary>
    /// Talk time is cast to int and sent under the AC_TALK_TIME user-property key, a different key
    /// from the AC_GAME_TALK_TIME used by completion events.
    /// </summary>
    public static EventContainer FirstSessionMatchComplete(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            {AnalyticsConstant.UserProperty.AC_TALK_TIME, (int)state._AudioChatStatusCounter.GetSessionTalkingTime()}
        };
        return new EventContainer(AnalyticsConstant.Events.FIRST_SESSION_MATCH_COMPLETE, properties);          
    }

    /// <summary>
    /// Adds the auto-play flag to the talk time, so the quit can be told apart from an auto-played
    /// finish.
    /// </summary>
    public static EventContainer FirstSessionMatchQuit(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            {AnalyticsConstant.UserProperty.AC_TALK_TIME, (int)state._AudioChatStatusCounter.GetSessionTalkingTime()},
            {AnalyticsConstant.Keys.AUTOPLAY_STATUS, IsAutoplayOn()},

        };
        return new EventContainer(AnalyticsConstant.Events.FIRST_SESSION_MATCH_QUIT, properties);          
    }

    #endregion

    #region SHARE

    /// <summary>
    /// Sends the screen the share came from and _shareSource, both read as plain state fields.
    /// </summary>
    public static EventContainer ShareClicked(AnalyticsState state)
    {
        var properties = new Dictionary<string, object>()
        {
            {AnalyticsConstant.Keys.SOURCE_SCREEN, state._sourceScreen},
            {AnalyticsConstant.Keys.SHARE_SOURCE, state._shareSource}
        };
        return new EventContainer(AnalyticsConstant.Events.SHARE_CLICKED, properties);          
    }
    #endregion



    #region HELPERS

    /// <summary>
    /// Selects the counter that matches the current mode and returns its value boxed as object; an
    /// unlisted mode returns -1.
    /// </summary>
    public static object getModeCounter(AnalyticsState state)
    {
        switch (state._CurrentMode)
        {
            case ModesState.Modes.CLASSIC:
                return state._ClassicCounter.GetValue();
            case ModesState.Modes.CRICKET:
                return state._CricketCounter.GetValue();
            case ModesState.Modes.TREASURE:
                return state._TreasureCounter.GetValue();
            case ModesState.Modes.SHORT:
                return state._ShortCounter.GetValue();
            default:
                return -1;
        }
    }

    /// <summary>
    /// Same pattern for the play choice: four listed choices each map to their own counter, and any
    /// other value returns -1.
    /// </summary>
    public static object getChoiceCounter(AnalyticsState state)
    {
        switch (state._CurrentChoice)
        {
            case ChoiceState.Choices.LOCAL_MULTIPLAYER:
                return state._LocalChoiceCounter.GetValue();
            case ChoiceState.Choices.ONLINE_MULTIPLAYER:
                return state._OnlineChoiceCounter.GetValue();
            case ChoiceState.Choices.PRIVATE_TABLE:
                return state._PrivateChoiceCounter.GetValue();
            case ChoiceState.Choices.VS_COMPUTER:
                return state._ComputerChoiceCounter.GetValue();
            default:
                return -1;
        }
    }

    /// <summary>
    /// The state argument is ignored; the origin always comes from the AnalyticsState singleton, so
    /// the two must refer to the same instance for the value to match the rest of the event.
    /// </summary>
    public static String getSourceForGameStart(AnalyticsState state)
    {
        return AnalyticsState.getInstance()._gameStartOrigin;
    }

    /// <summary>
    /// Maps the player-setup detail, including the create-private and join-private entries, to its
    /// counter; an unlisted setup returns -1.
    /// </summary>
    public static object getChoiceDetailCounter(AnalyticsState state)
    {
        switch (state._CurrentChoiceDetail)
        {
            case PlayerSetTypeState.PlayerSetupType.TWO_PLAYER:
                return state._2PChoiceDetailCounter.GetValue();
            case PlayerSetTypeState.PlayerSetupType.THREE_PLAYER:
                return state._3PChoiceDetailCounter.GetValue();
            case PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER:
                return state._4PChoiceDetailCounter.GetValue();
            case PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE:
                return state._CreatePrivateChoiceDetailCounter.GetValue();
            case PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE:
                return state._JoinPrivateChoiceDetailCounter.GetValue();
            default:
                return -1;
        }
    }
    #endregion
}
