/*
 * Runs the client side of a websocket session with a match-making server: it connects, logs in,
 * asks to join a public match, a room, or a private table, or to replace a player in a stored
 * session, and then hands each incoming game message to the handler registered for its type. Every
 * public entry point first waits for an mm_id and mm_secret from MMAadharClient, then chains
 * Connect, Login and a join step. Each step checks the current WsStates value and defers its work
 * by one frame, so the chain has to run in that order. A single state field decides how each
 * incoming message is handled. Callback fields and a shared static watchdog timer carry results
 * and timeouts between the steps.
 */
using BestHTTP.JSON;
using static LPUnidux;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;
using System.Linq;
using TeldaLio;
/// 

/// Handles the websocket communication between the game and the match maker.
/// 
/// The dispatcher connects to the match maker, logs in, joins a match, a room or a
/// private table, and then routes the game messages it receives to the subscribers
/// registered for their message type.
/// 

public class WebsocketMessageDispatcher
{
    /// <summary>
    /// Zenject placeholder factory type for the dispatcher. It adds no behaviour of its own beyond
    /// the base Factory.
    /// </summary>
    public class Factory : Factory<WebsocketMessageDispatcher>
    {
        public Factory() : base()
        {
        }
    }

    /// <summary>
    /// Zenject factory that builds a new dispatcher on every Create call and rebinds it in the
    /// container. Code that injects the dispatcher after this call therefore receives the most
    /// recent instance.
    /// </summary>
    public class WebSocketFactory : IFactory<WebsocketMessageDispatcher>
    {
        /// <summary>
        /// Container used both to build the dispatcher and to register the bindings it depends on.
        /// </summary>
        [Inject] private DiContainer _Container;
        private WebsocketMessageDispatcher _dispatcher;
        /// <summary>
        /// Guards the one-time bindings. The endpoint string and the wrapper factory are registered
        /// only on the first Create call.
        /// </summary>
        private bool bindedOnce;

        /// <summary>
        /// Static slot with the dispatcher type. Create neither reads nor writes it.
        /// </summary>
        public static WebsocketMessageDispatcher _staticDispatcher;

        /// <summary>
        /// Builds and registers a fresh dispatcher. Its state starts at INITIATED, the enum
        /// default, so Connect can run once on it.
        /// </summary>
        public WebsocketMessageDispatcher Create()
        {
            // Removes the earlier instance's binding before the new one is added, so the container
            // keeps a single dispatcher binding.
            if (_dispatcher != null)
                _Container.Unbind<WebsocketMessageDispatcher>();

            // Binding the endpoint and the wrapper factory again would add a second binding for
            // the same contract, so this runs only once.
            if (!bindedOnce)
            {
                // The endpoint is bound under the id "websocket api endpoint", and the wrapper
                // factory can resolve it by that id.
                _Container.BindInstance<string>(WebsocketConfiguration.getEndpoint()).WithId("websocket api endpoint");
                _Container.BindFactory<WebsocketWrapper, WebsocketWrapper.Factory>().FromFactory<WebsocketWrapper.CustomFactory>();
                bindedOnce = true;
            }

            // Instantiate fills the dispatcher's [Inject] fields, including the wrapper factory
            // and the optional timeouts, before the instance is returned.
            _dispatcher = _Container.Instantiate<WebsocketMessageDispatcher>();
            _Container.BindInstance<WebsocketMessageDispatcher>(_dispatcher);

            return _dispatcher;
        }

    }
    

    /// <summary>
    /// String constants for the message envelope and for the message types exchanged with the
    /// server. DispatchPayload and the handle methods compare against them.
    /// </summary>
    public static class MessageConstant
    {
        /// <summary>
        /// Values sent in the super_type envelope field. GATEWAY carries login and ping, MATCH
        /// carries join and private-table requests, and GAME carries in-game traffic.
        /// </summary>
        public static class SUPER_TYPE
        {
            public static string GATEWAY = "GATEWAY";
            public static string MATCH_MAKING = "MATCH";
            public static string GAME = "GAME";
        }

        /// <summary>
        /// Values of the envelope type field. Some are sent by this client, such as LOGIN, PING,
        /// MATCHMAKING, create_private, join_private and replace_player. The others are matched
        /// against incoming messages in HandleJoinResponse, HandleGameMessage and
        /// HandleReconnection.
        /// </summary>
        public static class TYPE
        {
            public static string LOGIN = "LOGIN";
            public static string PING = "PING";
            public static string MATCH = "MATCHMAKING";
            public static string CREATE_PRIVATE = "create_private";
            public static string JOIN_PRIVATE = "join_private";
            public static string JOINED_SESSION = "add_player";
            public static string ADDED_PARTICIPANT = "added_participant";
            public static string SWITCH_TURN = "switch_turn";
            public static string CAN_PRIVATE = "can_start_pvt";
            public static string BEGIN_GAME = "begin_game";
            public static string REPLACE_PLAYER = "replace_player";
            public static string PLAYER_LEFT = "player_left";
            public static string GAME_WON = "game_won";
            public static string NO_RESULT = "no_result";
            public static string GAME_WON_RESULT = "game_won_result";
            public static string CODE_DOES_NOT_EXIT = "code_does_not_exist";
            public static string SESSION_TIMED_OUT = "session_timedout";
            public static string TABLE_FULL = "table_is_full";
            public static string TABLE_CREATOR_LEFT = "table_creator_left";
            public static string INSUFFICIENT = "insufficient";
            public static string MATCHMAKING_DISCONNECT = "matchmaking_disconnect";
        }

        /// <summary>
        /// Keys used both in the outer envelope and in the inner data dictionaries.
        /// </summary>
        public static class PAYLOAD_KEY
        {
            public static string MM_ID = "mm_id";
            public static string MM_SECRET = "mm_secret";
            public static string SUPER_TYPE = "super_type";
            public static string TYPE = "type";
            public static string GAME_NAME = "game_name";
            public static string SESSION_ID = "session_id";
            public static string DATA = "data";
            public static string CODE = "code";
            public static string PLAYER_SETUP_TYPE = "player_setup_type";
            public static string GAME_MODE = "game_mode";
            public static string PLAYER_PROFILES = "player_profiles";
            public static string BET_AMOUNT = "bet_amount";
            public static string BET_CURRENCY = "bet_currency_type";
            public static string FB_ID = "fb_id";
            public static string Player_Name = "player_name";
            public static string AUDIO_PERMISSION = "audio_permission";

            public static string MATCH_PLAYER_TYPE_KEY = "match_player_type";
            public static string ROOM_SECRET = "room_secret";
            public static string COMPATIBLE_BUILD_VERSIONS = "compatible_build_versions";
            public static string APP_VERSION = "app_version";
        }

        /// <summary>
        /// Watchdog durations in seconds, passed to StartTimer through TimeSpan.FromSeconds. The
        /// 240-second window covers joining and the 60-second window covers an active game.
        /// </summary>
        public static class TIMER_VALUES
        {
            public static float JOINING_THRESHOLD = 240;
            public static float IN_GAME_THRESHOLD = 60;
        }

        /// <summary>
        /// Values for the match_player_type key. Join and JoinRoom choose between NORMAL_PLAYER and
        /// NEW_PLAYER.
        /// </summary>
        public static class MATCH_PLAYER_TYPE_VALUES
        {
            public const string REP_PLAYER = "rep_player";
            public const string NORMAL_PLAYER = "normal_player";
            public const string NEW_PLAYER = "new_player";
        }

    }

    /// <summary>
    /// Connection lifecycle. INITIATED is the default value, so a new dispatcher can call Connect
    /// right away. OnMessageReceived reacts only in INTERRUPTED, JOINING and JOINED. LOGGING_IN is
    /// never assigned here.
    /// </summary>
    private enum WsStates
    {
        INITIATED,
        CONNECTING,
        CONNECTED,
        LOGGING_IN,
        LOGGED_IN,
        JOINING,
        JOINED,
        FAILED,
        INTERRUPTED
    }

    /// <summary>
    /// Each step checks this field before acting and sets it inside a next-frame callback. A step
    /// called before the previous step's frame has run sees the old state and returns.
    /// </summary>
    private WsStates _state;
    private WebsocketWrapper _wsWrapper;
    private string _sessionID;
    /// <summary>
    /// Static, so every dispatcher instance shares one watchdog timer. StartTimer replaces it and
    /// StopTimer disposes it.
    /// </summary>
    private static IDisposable _timerDisposable = Disposable.Empty;

    /// <summary>
    /// Creates the socket wrapper inside Connect. It is injected by the container that
    /// WebSocketFactory set up.
    /// </summary>
    [Inject] private WebsocketWrapper.Factory _wsWrapperFactory;
    /// <summary>
    /// How long FindMatch, FindRoomMatch, CreatePrivate and JoinPrivate wait for credentials before
    /// reporting failure. It is 30 seconds unless a float is bound with id "registration timeout".
    /// </summary>
    [Inject(Id = "registration timeout", Optional = true)] private float registerTimeout = 30f;
    [Inject(Id = "connection timeout", Optional = true)] private float connectionTimeout = 30f;
    /// <summary>
    /// Passed as tryAfter only by the replace-player reconnect path. The other flows pass 0.
    /// </summary>
    private int reconnectionTimeout = 2;

    /// <summary>
    /// Seconds between PING messages in StartPing.
    /// </summary>
    private float PING_INTENSITY = 2.0f;
    /// <summary>
    /// Read once when the instance is built and placed in every envelope and in the login and join
    /// payloads.
    /// </summary>
    private string GAME_NAME_VALUE = TeldaLio.PersistentDB.getInstance().GetGameName();

    /// <summary>
    /// Two maps kept in step by SetMMIDForServerPlayerId so that player ids and mm ids can be
    /// looked up in either direction.
    /// </summary>
    private Dictionary<int, string> _ServerPlayerIDToMMIDMap = new Dictionary<int, string>();
    private Dictionary<string, int> _ServerMMIDToPlayerIDMap = new Dictionary<string, int>();

    /// <summary>
    /// One handler per game message type, filled by AddGameMessageSubscriber and invoked by
    /// OnGameMessage.
    /// </summary>
    private Dictionary<string, Action<Dictionary<string, object>>> _typeSubscribersMap = new Dictionary<string, Action<Dictionary<string, object>>>();
    /// <summary>
    /// Second handler table for the same message types. OnGameMessage calls it after the primary
    /// handler, so one message can reach both.
    /// </summary>
    private Dictionary<string, Action<Dictionary<string, object>>> _typeSubscribersMapForRematch = new Dictionary<string, Action<Dictionary<string, object>>>();

    /// <summary>
    /// Subscription to the wrapper's message stream, made in OnOpen and disposed on timeout or
    /// error.
    /// </summary>
    private IDisposable _messageHandler = Disposable.Empty;
    private IDisposable _wsPingDisposable = Disposable.Empty;
    private IDisposable _checkingReachability = Disposable.Empty;

    /// <summary>
    /// Holds the caller's connect callback from Connect until OnOpen, OnTimeout or OnError calls
    /// it. Each of those then resets it to a no-op so it fires at most once.
    /// </summary>
    private Action<bool, string> _onConnected = (a, b) => { };
    private Action<string> _onDisconnected = (a) => { };

    /// <summary>
    /// Watchdog reset. Every call stops the shared timer and starts it again for timerDuration
    /// seconds. If no further reset arrives in time, it runs an internet check when the timer ends.
    /// Incoming messages call it during JOINING and JOINED. For example, while joining, each
    /// message restarts a 240-second window.
    /// </summary>
    private Action<float> _HandleGameServerNotRespondingAnalytics = (timerDuration) =>
    {
        Debug.Log("<color=orange>GAME SERVER NOT RESPONDING:</color> Reset the timer for duration:" + timerDuration);
        StopTimer();
        StartTimer(() =>
        {
            TestConnectivityManager.getInstance(UniversalStaticConfiguration.getInstance()).InternetCheck(isInternetAvailable =>
            {
                // The analytic event is recorded only when the check result is anything other than
                // -1.
                if (isInternetAvailable != -1)
                {
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_SERVER_NOT_RESPONDING);

                }
            });
        }, timerDuration);
    };

    /// <summary>
    /// Set by the join steps and called once by HandleJoinResponse on add_player, then reset to a
    /// no-op.
    /// </summary>
    private Action _onJoined = () => { };

    /// <summary>
    /// Dictionary indexer, so an id never passed to SetMMIDForServerPlayerId throws
    /// KeyNotFoundException.
    /// </summary>
    public string GetMMIDFromServerPlayerId(int serverPlayerID)
    {
        return _ServerPlayerIDToMMIDMap[serverPlayerID];
    }

    public int GetServerPlayerIdFromMMID(string mmid)
    {
        return _ServerMMIDToPlayerIDMap[mmid];
    }

    /// <summary>
    /// Writes both directions of the mapping. A repeated call overwrites the entries for the same
    /// keys.
    /// </summary>
    public void SetMMIDForServerPlayerId(int serverPlayerID, string mmid)
    {
        _ServerPlayerIDToMMIDMap[serverPlayerID] = mmid;
        _ServerMMIDToPlayerIDMap[mmid] = serverPlayerID;
    }

    /// <summary>
    /// Stops the ping coroutine first so no PING is sent on a socket being closed. The wrapper
    /// check covers a dispatcher that never ran Connect.
    /// </summary>
    public void CloseConnection()
    {
        Debug.Log("CloseConnection:: WebsocketMessageDispatcher level");
        _wsPingDisposable.Dispose();
        if (_wsWrapper != null)
            _wsWrapper.Close();
    }

    /// <summary>
    /// Only the first handler registered for a type is kept. A later registration for the same type
    /// is logged and dropped, not replaced.
    /// </summary>
    public void AddGameMessageSubscriber(string type, Action<Dictionary<string, object>> subscriber)
    {
        if (!_typeSubscribersMap.ContainsKey(type))
        {
            _typeSubscribersMap.Add(type, subscriber);
        }
        else
        {
            LudoLogger.DuplicateKeyException("WebsocketMessageDispatcher", "AddGameMessageSubscriber", "_typeSubscribersMap");
        }
    }

    /// <summary>
    /// Same first-wins rule as AddGameMessageSubscriber, applied to the rematch table.
    /// </summary>
    public void AddGameMessageSubscriberForRematch(string type, Action<Dictionary<string, object>> subscriber)
    {
        if (!_typeSubscribersMapForRematch.ContainsKey(type))
        {
            _typeSubscribersMapForRematch.Add(type, subscriber);
        }
        else
        {
            LudoLogger.DuplicateKeyException("WebsocketMessageDispatcher", "AddGameMessageSubscriber", "_typeSubscribersMap");
        }
    }

    /// <summary>
    /// Routes a decoded data payload to its handlers.
    /// </summary>
    private void OnGameMessage(string messageType, Dictionary<string, object> messagePayload)
    {
        try
        {
            if (_typeSubscribersMap.ContainsKey(messageType))
                _typeSubscribersMap[messageType](messagePayload);
            else
                Debug.LogError("<color=blue>WEBSOCKET LOG:</color> Unhandled game message: " + messagePayload);

            // Runs even when no primary handler exists. If the primary handler throws, control
            // jumps to the catch, and this call is skipped for that message.
            if(_typeSubscribersMapForRematch.ContainsKey(messageType))
            {
                _typeSubscribersMapForRematch[messageType](messagePayload);
            }
        }
        catch(Exception ex)
        {
            // Handler exceptions are logged and not rethrown, so one failing handler does not
            // break the message subscription that called it.
            Debug.LogError("<color=blue>WEBSOCKET LOG:</color> WebsocketMessageDispatcher::OnGameMessage exception when invoking handler for messageType = " + messageType +
                ", ex.Message = " + ex.Message + ", ex.StackTrace = " + ex.StackTrace);
        }
    }

    /// <summary>
    /// Waits for credentials with a timeout, then runs the connect, login and match-join chain.
    /// onJoined is called once: with false when credentials take longer than registerTimeout, or
    /// through the private FindMatch otherwise.
    /// </summary>
    public void FindMatch(GameMode gt, PlayerSetupType pst, Action<bool, string> onJoined, Action<string> onDisconnected)
    {
        // since registration with mmAadhar is base requirement for connecting to MM socket, we are adding a constraint of timeout over it
        // i.e. if we fail to fetch mmId and mmSecret from mmAadhar, we timeout the process and inform about it via the callback ie. onJoined
        bool didTimeout = false;
        // EveryUpdate delayed by registerTimeout seconds and cut to its first item emits once,
        // about 30 seconds after the call with the default value. Disposing the subscription
        // cancels it.
        IDisposable timeoutTrigger = Observable
            .EveryUpdate()
            .Delay(TimeSpan.FromSeconds(registerTimeout))
            .First()
            .Subscribe(_ =>
            {
                didTimeout = true;
                onJoined(false, "registration with mmaadhar timed out");
            });

        // When credentials arrive after the timeout has fired, the didTimeout check drops them, so
        // the chain does not start after failure has already been reported.
        MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((mmid, mmsecret) =>
        {
            // preventing onJoined from running twice
            if (didTimeout) return;
            // Cancels the pending timeout so it cannot report failure after the chain has begun.
            timeoutTrigger.Dispose();

            FindMatch(mmid, mmsecret, gt, pst, onJoined, onDisconnected);
        });
    }

    /// <summary>
    /// Same credential timeout as FindMatch, but the chain ends with JoinRoom and sends roomSecret.
    /// </summary>
    public void FindRoomMatch(GameMode gt, PlayerSetupType pst, string roomSecret, Action<bool, string> onJoined, Action<string> onDisconnected)
    {
        // since registration with mmAadhar is base requirement for connecting to MM socket, we are adding a constraint of timeout over it
        // i.e. if we fail to fetch mmId and mmSecret from mmAadhar, we timeout the process and inform about it via the callback ie. onJoined
        bool didTimeout = false;
        IDisposable timeoutTrigger = Observable
            .EveryUpdate()
            .Delay(TimeSpan.FromSeconds(registerTimeout))
            .First()
            .Subscribe(_ =>
            {
                didTimeout = true;
                onJoined(false, "registration with mmaadhar timed out");
            });

        MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((mmid, mmsecret) =>
        {
            // preventing onJoined from running twice
            if (didTimeout) return;
            timeoutTrigger.Dispose();

            FindRoomMatch(mmid, mmsecret, gt, pst, roomSecret, onJoined, onDisconnected);
        });
    }

    /// <summary>
    /// Reconnects to an interrupted session. The session id is loaded from persistent storage
    /// before the credentials are requested, so the envelopes sent later carry it.
    /// </summary>
    public void ReplacePlayer()
    {
        // An empty string is stored when nothing was saved, and the private ReplacePlayer then
        // does nothing.
        _sessionID = TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_SESSION_ID, string.Empty);

        MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((mmid, mmsecret) =>
        {
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> attempting to replace player");
            // Resets the state so Connect accepts the call on an instance that has already
            // connected once. This flow sets no credential timeout.
            _state = WsStates.INITIATED;
            ReplacePlayer(mmid, mmsecret);
        });
    }

    /// <summary>
    /// Same credential timeout pattern, followed by the private-table creation chain.
    /// </summary>
    public void CreatePrivate(GameMode gt, PlayerSetupType pst, string fbid, string playerName, Action<bool, string> onJoined, Action<string> onDisconnected)
    {
        // since registration with mmAadhar is base requirement for connecting to MM socket, we are adding a constraint of timeout over it
        // i.e. if we fail to fetch mmId and mmSecret from mmAadhar, we timeout the process and inform about it via the callback ie. onJoined
        bool didTimeout = false;
        IDisposable timeoutTrigger = Observable
            .EveryUpdate()
            .Delay(TimeSpan.FromSeconds(registerTimeout))
            .First()
            .Subscribe(_ =>
            {
                didTimeout = true;
                onJoined(false, "registration with mmaadhar timed out");
            });

        MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((mmid, mmsecret) =>
        {
            // preventing onJoined from running twice
            if (didTimeout) return;
            timeoutTrigger.Dispose();

            CreatePrivate(playerName, fbid, mmid, mmsecret, gt, pst, onJoined, onDisconnected);
        });
    }

    /// <summary>
    /// Same credential timeout pattern, followed by joining an existing private table by its room
    /// code.
    /// </summary>
    public void JoinPrivate(string roomCode, GameMode gt, PlayerSetupType pst, string fbid, string playername, Action<bool, string> onJoined, Action<string> onDisconnected)
    {
        bool didTimeout = false;
        IDisposable timeoutTrigger = Observable
            .EveryUpdate()
            .Delay(TimeSpan.FromSeconds(registerTimeout))
            .First()
            .Subscribe(_ =>
            {
                didTimeout = true;
                onJoined(false, "registration with mmaadhar timed out");

            });

        MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((mmid, mmsecret) =>
        {
            // preventing onJoined from running twice
            if (didTimeout) return;
            timeoutTrigger.Dispose();

            JoinPrivate(playername, fbid, roomCode, mmid, mmsecret, gt, pst, onJoined, onDisconnected);
        });
    }

    /// <summary>
    /// Connect, then Login, then Join, each started from the previous step's callback. A connect
    /// failure cleans up through HandleDisconnection and reports the reason through onJoined.
    /// </summary>
    private void FindMatch(string mmID, string mmSecret, GameMode gt, PlayerSetupType pst, Action<bool, string> onJoined, Action<string> onDisconnected)
    {
        Connect(connectionTimeout, (isConnected, connectionErrorReason) =>
        {
            if (!isConnected)
            {
                Debug.LogError("<color=blue>WEBSOCKET LOG:</color> FIND MATCH:: Could not connect to websocket server with reason = " + connectionErrorReason);
                HandleDisconnection();
                onJoined(false, connectionErrorReason);
                return;
            }

            // onJoined(true, ...) runs only when HandleJoinResponse later receives add_player,
            // because Join stores the innermost lambda in _onJoined.
            Login(mmID, mmSecret, () =>
            {
                Join(mmID, mmSecret, gt, pst, () =>
                {
                    onJoined(true, string.Empty);
                });
            });
        }, (disconnectReason) =>
        {
            // Reached only if OnError fires before OnOpen. After OnOpen, _onDisconnected is
            // replaced by a local handler.
            Debug.LogError("<color=blue>WEBSOCKET LOG:</color> Received disconnected from FSM with reason = " + disconnectReason);
            onDisconnected(disconnectReason);
        });
    }

    /// <summary>
    /// Same chain as the private FindMatch, with JoinRoom and the room secret as the last step.
    /// </summary>
    private void FindRoomMatch(string mmID, string mmSecret, GameMode gt, PlayerSetupType pst,string roomSecret, Action<bool, string> onJoined, Action<string> onDisconnected)
    {
        Connect(connectionTimeout, (isConnected, connectionErrorReason) =>
        {
            if (!isConnected)
            {
                Debug.LogError("<color=blue>WEBSOCKET LOG:</color> FIND MATCH:: Could not connect to websocket server with reason = " + connectionErrorReason);
                HandleDisconnection();
                onJoined(false, connectionErrorReason);
                return;
            }

            Login(mmID, mmSecret, () =>
            {
                JoinRoom(mmID, mmSecret, gt, pst, roomSecret, () =>
                {
                    onJoined(true, string.Empty);
                });
            });
        }, (disconnectReason) =>
        {
            Debug.LogError("<color=blue>WEBSOCKET LOG:</color> Received disconnected from FSM with reason = " + disconnectReason);
            onDisconnected(disconnectReason);
        });
    }


    /// <summary>
    /// Reconnect chain for a stored session: connect after a reconnectionTimeout delay, log in,
    /// then send replace_player. It does nothing when no session id is stored.
    /// </summary>
    private void ReplacePlayer(string mmID, string mmSecret)
    {
        if (!_sessionID.Equals(string.Empty))
        {
            Connect(connectionTimeout, (isConnected, connectionErrorReason) =>
            {
                if (!isConnected)
                {
                    Debug.LogError("ws_ixterex<color=blue>WEBSOCKET LOG:</color> REPLACE PLAYER:: Could not connect to websocket server with reason = " + connectionErrorReason);
                    // On connection failure this dispatches the show action again only when the
                    // disconnection display is already flagged as shown. It does not call
                    // HandleDisconnection.
                    if (LPStore.State.DisconnectionState.show)
                    {
                        DisconnectionDisplayActions.DispatchShowDisconnectionAction();
                    }
                    return;
                }

                // Login leaves the state at LOGGED_IN. ReplacePlayerForSession then sets it to
                // INTERRUPTED so that replies go to HandleReconnection.
                Login(mmID, mmSecret, () =>
                {
                    ReplacePlayerForSession(mmID, mmSecret, _sessionID);
                });
            }, (disconnectReason) =>
            {
                Debug.LogError("<color=blue>WEBSOCKET LOG:</color> REPLACE PLAYER:: Received disconnected from FSM with reason = " + disconnectReason);
            }, reconnectionTimeout);
        }
    }

    /// <summary>
    /// Connect, Login, then CreatePrivateSession. onCreatedPrivateSession(true, ...) fires when the
    /// server's add_player reply reaches HandleJoinResponse.
    /// </summary>
    private void CreatePrivate(string playerName, string fbid, string mmID, string mmSecret, GameMode gt, PlayerSetupType pst, Action<bool, string> onCreatedPrivateSession, Action<string> onDisconnected)
    {
        Connect(connectionTimeout, (isConnected, connectionErrorReason) =>
        {
            if (!isConnected)
            {
                Debug.LogError("<color=blue>WEBSOCKET LOG:</color> CREATE PRIVATE:: Could not connect to websocket server with reason = " + connectionErrorReason);
                HandleDisconnection();
                onCreatedPrivateSession(false, connectionErrorReason);
                return;
            }

            Login(mmID, mmSecret, () =>
            {
                CreatePrivateSession(playerName, fbid, mmID, mmSecret, gt, pst, () =>
                {
                    onCreatedPrivateSession(true, string.Empty);
                });
            });
        }, (disconnectReason) =>
        {
            Debug.LogError("<color=blue>WEBSOCKET LOG:</color> Received disconnected from FSM with reason = " + disconnectReason);
            onDisconnected(disconnectReason);
        });
    }

    /// <summary>
    /// Connect, Login, then JoinPrivateSession with the room code. A wrong code leads to
    /// code_does_not_exist in HandleJoinResponse, and onJoined is not called for it.
    /// </summary>
    private void JoinPrivate(string playername, string fbid, string roomCode, string mmID, string mmSecret, GameMode gt, PlayerSetupType pst, Action<bool, string> onJoined, Action<string> onDisconnected)
    {
        Connect(connectionTimeout, (isConnected, connectionErrorReason) =>
        {
            if (!isConnected)
            {
                Debug.LogError("<color=blue>WEBSOCKET LOG:</color> JOIN PRIVATE:: Could not connect to websocket server with reason = " + connectionErrorReason);
                HandleDisconnection();
                onJoined(false, connectionErrorReason);
                return;
            }

            Login(mmID, mmSecret, () =>
            {
                JoinPrivateSession(playername, fbid, roomCode, mmID, mmSecret, gt, pst, () =>
                {
                    onJoined(true, string.Empty);
                });
            });
        }, (disconnectReason) =>
        {
            Debug.LogError("<color=blue>WEBSOCKET LOG:</color> Received disconnected from FSM with reason = " + disconnectReason);
            onDisconnected(disconnectReason);
        });
    }

    /// <summary>
    /// Replaces the shared timer subscription with a one-shot Rx timer. Callers run StopTimer first
    /// so the earlier timer does not stay alive.
    /// </summary>
    private static void StartTimer(Action onComplete, float duration)
    {
        _timerDisposable = Observable
           .Timer(TimeSpan.FromSeconds(duration))
           .Do(_ => onComplete())
           .Subscribe();
    }
    /// <summary>
    /// Polls Application.internetReachability every frame after the socket opens. On the first
    /// frame that reports NotReachable, it stops itself and the pings, runs the disconnection flow,
    /// and stops the watchdog.
    /// </summary>
    public void CheckInternetReachability()
    {
        _checkingReachability = Observable
           .EveryUpdate()
           .Subscribe(_ =>
           {
               MiviVo.Info("<color=blue>WEBSOCKET LOG:</color>" + "*******CurrentInternetState******" +
           Application.internetReachability.ToString());
               // Only NotReachable triggers this. Carrier and local-network reachability both
               // count as connected here.
               if (Application.internetReachability == NetworkReachability.NotReachable)
               {
                   _checkingReachability.Dispose();
                   _wsPingDisposable.Dispose();
                   HandleDisconnection(true);
                   StopTimer();
               }

           });
    }

    /// <summary>
    /// Disposing the shared subscription cancels any pending watchdog callback, whichever instance
    /// started it.
    /// </summary>
    private static void StopTimer()
    {
        _timerDisposable.Dispose();
    }

    /// <summary>
    /// Endless coroutine that queues a PING on the next frame and then waits PING_INTENSITY
    /// seconds. It stops only when its FromCoroutine subscription in _wsPingDisposable is disposed.
    /// </summary>
    IEnumerator StartPing()
    {
        while (true)
        {
            // The PING carries an empty data dictionary. The envelope still adds game_name, plus
            // session_id when it is known.
            Observable.NextFrame()
            .Subscribe(_ =>
            {
                var ping = new Dictionary<string, object>();
                DispatchPayload(
                    MessageConstant.SUPER_TYPE.GATEWAY,
                    MessageConstant.TYPE.PING,
                    ping
                );
            });

            yield return new WaitForSeconds(PING_INTENSITY);
        }
    }

    /// <summary>
    /// Called by the wrapper when the socket opens, with the stream of raw message strings.
    /// </summary>
    private void OnOpen(IObservable<string> messageStream)
    {
        // Accepts the open only while CONNECTING. A late open after OnTimeout has set FAILED is
        // logged and otherwise ignored.
        if (_state == WsStates.CONNECTING)
        {
            // Disposes any earlier polling before starting a new one, so only one reachability
            // poll runs at a time.
            _checkingReachability.Dispose();
            CheckInternetReachability();
            _messageHandler = messageStream.Subscribe(OnMessageReceived);
            _state = WsStates.CONNECTED;
            _onConnected(true, string.Empty);
            // Reset after the single call so a later error cannot report connection success or
            // failure a second time.
            _onConnected = (a, b) => { };
            // From now on OnError runs this local teardown instead of the caller's onDisconnected.
            _onDisconnected = (a) =>
            {
                HandleDisconnection(true);
                _wsPingDisposable.Dispose();
                StopTimer();
            };
            _wsPingDisposable.Dispose();
            // Any previous ping loop is disposed on the line above, so a single ping coroutine
            // runs per open connection.
            _wsPingDisposable = Observable.FromCoroutine(() => StartPing()).Subscribe();
        }
        else
        {
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> OHH NOO! WRONG STATE: " + _state);
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> EXPECTED STATE INSIDE OnOpen: " + WsStates.CONNECTING);
        }
    }

    /// <summary>
    /// Wrapper callback for a connect timeout. The caller is told of failure only while CONNECTING.
    /// In any later state it runs the disconnection flow instead.
    /// </summary>
    private void OnTimeout(Exception ex)
    {
        // A timeout reported after the socket opened is treated as a disconnection instead of a
        // failed connect.
        if (_state == WsStates.CONNECTING)
        {
            _checkingReachability.Dispose();
            _messageHandler.Dispose();
            _state = WsStates.FAILED;
            _onConnected(false, ex.Message);
            _onConnected = (a, b) => { };
            _onDisconnected = (a) =>
            {
                HandleDisconnection(true);
                _wsPingDisposable.Dispose();
                StopTimer();
            };
        }
        else
        {
            // Any other state goes through the same popup and analytics logic as a dropped
            // connection.
            HandleDisconnection(true);
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> OHH NOO! WRONG STATE: " + _state);
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> EXPECTED STATE INSIDE OnTimeout: " + WsStates.CONNECTING);
        }
    }

    /// <summary>
    /// Added to the wrapper's close handlers in Connect. It stops polling, pings and the watchdog,
    /// and leaves the state and the message subscription untouched.
    /// </summary>
    private void OnClose()
    {
        MiviVo.Info("<color=blue>WEBSOCKET LOG:</color> OnClose called additional handler ");
        _checkingReachability.Dispose();
        _wsPingDisposable.Dispose();
        StopTimer();
    }

    /// <summary>
    /// Reports failure through both callbacks. Before OnOpen those are the caller's lambdas from
    /// Connect. After OnOpen, _onConnected is a no-op and _onDisconnected is the local teardown,
    /// which runs HandleDisconnection.
    /// </summary>
    private void OnError(Exception ex)
    {
        _checkingReachability.Dispose();
        _messageHandler.Dispose();
        _state = WsStates.FAILED;
        // Both callbacks are invoked before being reset, so each takes the values current at the
        // moment of the error.
        _onConnected(false, ex.Message);
        _onDisconnected(ex.Message);
        // The no-op and teardown replacements mean that a second error does not call the caller's
        // callbacks again.
        _onConnected = (a, b) => { };
        _onDisconnected = (a) =>
        {
            HandleDisconnection(true);
            _wsPingDisposable.Dispose();
            StopTimer();
        };
        _wsPingDisposable.Dispose();
        StopTimer();
    }

    /// <summary>
    /// Wraps a payload in the envelope {super_type, type, game_name, session_id, data}, encodes it
    /// as JSON with BestHTTP, and sends it through the wrapper.
    /// </summary>
    private void DispatchPayload(string superType, string type, Dictionary<string, object> payload)
    {
        var message = new Dictionary<string, object>();
        message[MessageConstant.PAYLOAD_KEY.SUPER_TYPE] = superType;
        message[MessageConstant.PAYLOAD_KEY.TYPE] = type;
        message[MessageConstant.PAYLOAD_KEY.GAME_NAME] = GAME_NAME_VALUE;
        // session_id is added only after a session id has been set by a join reply or by
        // ReplacePlayer. Earlier messages, such as LOGIN, go out without it.
        if (_sessionID != null)
        {
            message[MessageConstant.PAYLOAD_KEY.SESSION_ID] = _sessionID;

        }
        message[MessageConstant.PAYLOAD_KEY.DATA] = payload;
        var message_string = BestHTTP.JSON.Json.Encode(message);
        // A failed send is logged as a warning and not rethrown, so callers get no signal that the
        // message was not sent.
        try
        {
            _wsWrapper.DispatchMessage(message_string);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("websocket exception " + ex.StackTrace.ToString());
        }
    }

    /// <summary>
    /// Tears down the wrapper and then, only during an online or private-table game or a rematch
    /// screen, and only if the disconnection display is not already shown, records analytics and
    /// chooses which popup to show.
    /// </summary>
    public void HandleDisconnection(bool withRetry = false)
    {
        Debug.Log("<color=blue>WEBSOCKET LOG:</color> HANDLE DISCONNECTION CALLED");
        // Runs before any state checks, so the wrapper is cleaned up even when no popup is shown.
        _wsWrapper.Cleanup();
        // Skipping when the disconnection display is already shown keeps the analytics event and
        // popups from repeating on repeated calls.
        if (!LPStore.State.DisconnectionState.show)
        {
            // Disconnects during other choices, such as local play, only get the wrapper cleanup.
            if (LPState.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER ||
                 LPState.Choice.CurrentChoice == ChoiceState.Choices.PRIVATE_TABLE)
            {
                // A popup is shown only when one of the game engine displays or the rematch
                // display is visible.
                if (LPStore.State.CricketExperienceEngineDisplayState.show == true ||
                    LPStore.State.ClassicExperienceEngineDisplayState.show == true ||
                    LPStore.State.ShortLudoExperienceEngineDisplayState.show == true ||
                    LPStore.State.rematchState.show == true)
                {
                    Debug.Log("ws_ixterex" + "<color=blue>WEBSOCKET LOG:</color> websocket is down: I" + LPStore.State.DisconnectionState.show.ToString());
                    AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_DISCONNECTED_INGAME);
                    WebSocketStatus.SetWebSocketstatusDisabled();

                    // Matchmaking that is still running while the game scene loads in online mode
                    // is force-stopped and gets its own popup instead of the generic one.
                    if (LPStore.State.Network.IsGameSceneLoading &&
                        LPStore.State.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER &&
                        LPStore.State.onlineModeLoaderState.matchMakerState ==
                        OnlineModeLoaderState.MatchMakerStates.Running)
                    {
                        LoadingScreenOnlineModeActions.DispatchForceStopMatchMaking();
                        Debug.Log("<color=blue>WEBSOCKET LOG:</color> DISPATCH FORCE STOP MATCHMAKING II");
                        MatchMakingDisconnectionPopupDisplayActions.Show();
                    }
                    else
                    {
                        // On the rematch screen, the waiting, failed and initiated states get the
                        // rematch popup. Any other rematch state falls through to the generic
                        // disconnection popup.
                        if (LPStore.State.rematchState.show)
                        {
                            if (LPStore.State.rematchState.currentState == RematchState.states.remath_waiting ||
                                LPStore.State.rematchState.currentState == RematchState.states.rematch_failed ||
                                LPStore.State.rematchState.currentState == RematchState.states.rematch_initiated)
                            {
                                RematchDisconnectionPopupDisplayActions.Show();
                            }
                            else
                            {
                                DisconnectionDisplayActions.DispatchShowDisconnectionAction();
                                Debug.Log("<color=blue>WEBSOCKET LOG:</color> DISPATCH SHOW DISCONNECTION ACTION II");
                            }
                        }
                        else
                        {
                            DisconnectionDisplayActions.DispatchShowDisconnectionAction();
                            Debug.Log("<color=blue>WEBSOCKET LOG:</color> DISPATCH SHOW DISCONNECTION ACTION II");
                        }
                    }



                    // Audio chat is notified after the popup choice, and only when a listener
                    // exists.
                    if (AudioChatManager.GetDisconnectionListener() != null)
                    {
                        AudioChatManager.GetDisconnectionListener().OnNext(true);
                        Debug.Log("<color=blue>WEBSOCKET LOG:</color> GET DISCONNECTION LISTENER TRUE III");
                    }
                    Debug.Log("<color=blue>WEBSOCKET LOG:</color> HANDLE DISCONNECTION CALL FINISHED IV");
                }
            }
        }
    }

    /// <summary>
    /// Opens the socket once per INITIATED state. It stores both callbacks and then, on the next
    /// frame, creates the wrapper, adds the error and close handlers, and starts the open with the
    /// given timeout and tryAfter value.
    /// </summary>
    private void Connect(float connectTimeout, Action<bool, string> onConnected, Action<string> onDisconnected, float tryAfter = 0)
    {
        // A second Connect on the same instance is refused here unless ReplacePlayer has reset the
        // state to INITIATED. The callbacks passed in are then never called.
        if (_state != WsStates.INITIATED)
        {
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> OHH NOO! WRONG STATE: " + _state);
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> EXPECTED STATE INSIDE Connect: " + WsStates.INITIATED);
            return;
        }

        Debug.Log("<color=blue>WEBSOCKET LOG:</color> INSIDE CONNECT");
        // Stored before the socket exists, so OnOpen, OnTimeout and OnError have a target
        // whichever of them fires first.
        _onConnected = onConnected;
        _onDisconnected = onDisconnected;
        Observable.NextFrame()
        .Subscribe(_ =>
        {
            _state = WsStates.CONNECTING;
            // Every Connect creates a new wrapper. The handlers are added to that new object, and
            // _wsWrapper is replaced with it.
            _wsWrapper = _wsWrapperFactory.Create();
            _wsWrapper._AdditionalErrorHandler += OnError;
            _wsWrapper._AdditionalCloseHandler += OnClose;
            // OnOpen handles success and OnTimeout handles the timeout. Errors and closes arrive
            // through the handlers added above.
            _wsWrapper.OpenWebsocketConnection(connectTimeout, OnOpen, OnTimeout, tryAfter);
        });
    }

    /// <summary>
    /// Sends the LOGIN message on the next frame and calls onLoggedIn one frame after that. It does
    /// not wait for any reply from the server.
    /// </summary>
    private void Login(string mmid, string mmsecret, Action onLoggedIn)
    {
        if (_state != WsStates.CONNECTED)
        {
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> OHH NOO! WRONG STATE: " + _state);
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> EXPECTED STATE INSIDE Login: " + WsStates.CONNECTED);
            return;
        }

        // The CONNECTED check runs now, but the state change happens one frame later.
        Observable.NextFrame()
        .Subscribe(_ =>
        {
            // The state moves straight to LOGGED_IN when the login is sent, which is what lets the
            // join steps pass their checks.
            _state = WsStates.LOGGED_IN;

            var payload = new Dictionary<string, object>
            {
                { MessageConstant.PAYLOAD_KEY.MM_ID, mmid },
                { MessageConstant.PAYLOAD_KEY.MM_SECRET, mmsecret },
                { MessageConstant.PAYLOAD_KEY.GAME_NAME, GAME_NAME_VALUE }
            };
            DispatchPayload(
                MessageConstant.SUPER_TYPE.GATEWAY,
                MessageConstant.TYPE.LOGIN,
                payload
            );
            // The extra frame makes the join step start after the login message has been handed to
            // the wrapper.
            Observable.NextFrame()
            .Subscribe(__ =>
            {
                onLoggedIn();
            });
        });
    }

    /// <summary>
    /// Sends the matchmaking request on the next frame. It stores onJoined for HandleJoinResponse
    /// and starts the 240-second watchdog.
    /// </summary>
    private void Join(string mmid, string mmsecret, GameMode gt, PlayerSetupType pst, Action onJoined)
    {
        if (_state != WsStates.LOGGED_IN)
        {
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> OHH NOO! WRONG STATE: " + _state);
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> EXPECTED STATE INSIDE Join: " + WsStates.LOGGED_IN);
            return;
        }
        Observable.NextFrame()
        .Subscribe(_ =>
        {
            // Stored here and called later by HandleJoinResponse when add_player arrives.
            _onJoined = onJoined;
            // Starts the joining watchdog. Each message received while JOINING restarts it.
            _HandleGameServerNotRespondingAnalytics(MessageConstant.TIMER_VALUES.JOINING_THRESHOLD);
            bool isfirsttime = PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false);
            bool isFourPlayer = LPStore.State.PlayerSetupType.CurrentPlayerSetupType == PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER;
            // normal_player when the stored first-matchmaking flag is true or the current setup is
            // four players, new_player otherwise. For example, a first-time two-player match sends
            // new_player, while a first-time four-player match sends normal_player.
            string matchMakingPlayer = (isfirsttime || isFourPlayer) ? MessageConstant.MATCH_PLAYER_TYPE_VALUES.NORMAL_PLAYER : MessageConstant.MATCH_PLAYER_TYPE_VALUES.NEW_PLAYER;
            _state = WsStates.JOINING;
            // Compatible build list from remote config, defaulting to an empty list. It is sent as
            // an array next to Application.version.
            List<string> _builds = TeldaLio.CoMaClient.getInstance(UniversalStaticConfiguration.getInstance()).Get<List<string>>(
                    "compatible_build_versions", "match_making", new List<string>());
            DispatchPayload(
            MessageConstant.SUPER_TYPE.MATCH_MAKING,
            MessageConstant.TYPE.MATCH,
            new Dictionary<string, object>
            {
                { MessageConstant.PAYLOAD_KEY.MM_ID, mmid },
                { MessageConstant.PAYLOAD_KEY.MM_SECRET, mmsecret },
                { MessageConstant.PAYLOAD_KEY.GAME_NAME, GAME_NAME_VALUE },
                { MessageConstant.PAYLOAD_KEY.PLAYER_SETUP_TYPE, pst.ToString() },
                { MessageConstant.PAYLOAD_KEY.GAME_MODE, gt.ToString() },
                { MessageConstant.PAYLOAD_KEY.BET_AMOUNT,  LPStore.State.BetState.betAmount},
                { MessageConstant.PAYLOAD_KEY.BET_CURRENCY,  WalletManager.currencyType },
                {MessageConstant.PAYLOAD_KEY.AUDIO_PERMISSION, AudioChatManager.GetPermissionStatusForServer() }, 
                {MessageConstant.PAYLOAD_KEY.COMPATIBLE_BUILD_VERSIONS, _builds.ToArray() },
                {MessageConstant.PAYLOAD_KEY.APP_VERSION, Application.version},
                { MessageConstant.PAYLOAD_KEY.FB_ID,  FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().fbId},
                { MessageConstant.PAYLOAD_KEY.Player_Name,  FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name},
                { MessageConstant.PAYLOAD_KEY.MATCH_PLAYER_TYPE_KEY, matchMakingPlayer }
            }
            );
        });
    }

    /// <summary>
    /// Room variant of Join. It sends roomSecret and no build list, and picks the player type from
    /// the first-time flag alone, with no four-player check.
    /// </summary>
    private void JoinRoom(string mmid, string mmsecret, GameMode gt, PlayerSetupType pst, string roomSecret, Action onJoined)
    {
        if (_state != WsStates.LOGGED_IN)
        {
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> OHH NOO! WRONG STATE: " + _state);
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> EXPECTED STATE INSIDE Join: " + WsStates.LOGGED_IN);
            return;
        }

        Observable.NextFrame()
        .Subscribe(_ =>
        {
            // Same callback hand-off and 240-second watchdog as Join.
            _onJoined = onJoined;
            _HandleGameServerNotRespondingAnalytics(MessageConstant.TIMER_VALUES.JOINING_THRESHOLD);
            bool isfirsttime = PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false);
            // new_player whenever the first-matchmaking flag is unset or false, whatever the
            // player count.
            string matchMakingPlayer = isfirsttime ? MessageConstant.MATCH_PLAYER_TYPE_VALUES.NORMAL_PLAYER : MessageConstant.MATCH_PLAYER_TYPE_VALUES.NEW_PLAYER;
            _state = WsStates.JOINING;
            DispatchPayload(
            MessageConstant.SUPER_TYPE.MATCH_MAKING,
            MessageConstant.TYPE.MATCH,
            new Dictionary<string, object>
            {
                { MessageConstant.PAYLOAD_KEY.MM_ID, mmid },
                { MessageConstant.PAYLOAD_KEY.MM_SECRET, mmsecret },
                { MessageConstant.PAYLOAD_KEY.GAME_NAME, GAME_NAME_VALUE },
                { MessageConstant.PAYLOAD_KEY.PLAYER_SETUP_TYPE, pst.ToString() },
                { MessageConstant.PAYLOAD_KEY.GAME_MODE, gt.ToString() },
                { MessageConstant.PAYLOAD_KEY.BET_AMOUNT,  LPStore.State.BetState.betAmount},
                { MessageConstant.PAYLOAD_KEY.BET_CURRENCY, WalletManager.currencyType },
                { MessageConstant.PAYLOAD_KEY.AUDIO_PERMISSION, "android.permission.RECORD_AUDIO" },
                { MessageConstant.PAYLOAD_KEY.ROOM_SECRET, roomSecret },
                { MessageConstant.PAYLOAD_KEY.MATCH_PLAYER_TYPE_KEY, matchMakingPlayer }
            }
            );
        });
    }

    /// <summary>
    /// Switches to INTERRUPTED and sends replace_player under the GAME super type. Replies then go
    /// to HandleReconnection instead of the join handler.
    /// </summary>
    private void ReplacePlayerForSession(string mmid, string mmsecret, string sessionID)
    {
        Observable.NextFrame()
        .Subscribe(_ =>
        {
            var payload = new Dictionary<string, object>
            {
                { MessageConstant.PAYLOAD_KEY.MM_ID, mmid },
                { MessageConstant.PAYLOAD_KEY.MM_SECRET, mmsecret },
                { MessageConstant.PAYLOAD_KEY.GAME_NAME, GAME_NAME_VALUE },
            };

            // No state check here. ReplacePlayer reaches this only from Login's callback, after
            // the state is LOGGED_IN.
            _state = WsStates.INTERRUPTED;

            DispatchPayload(
            MessageConstant.SUPER_TYPE.GAME,
            MessageConstant.TYPE.REPLACE_PLAYER,
            payload
            );
        });
    }
    /// <summary>
    /// Sends create_private on the next frame when LOGGED_IN. The server's add_player reply,
    /// carrying the table code, completes it in HandleJoinResponse.
    /// </summary>
    private void CreatePrivateSession(string playerName, string fbid, string mmid, string mmsecret, GameMode gt, PlayerSetupType pst, Action onCreatedPrivateSession)
    {
        // Any other state returns without logging, so the caller's success callback never runs.
        if (_state != WsStates.LOGGED_IN)
        {
            return;
        }
        Observable.NextFrame()
        .Subscribe(_ =>
        {
            _onJoined = onCreatedPrivateSession;
            _state = WsStates.JOINING;
            DispatchPayload(
            MessageConstant.SUPER_TYPE.MATCH_MAKING,
            MessageConstant.TYPE.CREATE_PRIVATE,
            new Dictionary<string, object>
            {
                { MessageConstant.PAYLOAD_KEY.MM_ID, mmid },
                { MessageConstant.PAYLOAD_KEY.MM_SECRET, mmsecret },
                { MessageConstant.PAYLOAD_KEY.GAME_NAME, GAME_NAME_VALUE },
                { MessageConstant.PAYLOAD_KEY.GAME_MODE, gt.ToString() },
                { MessageConstant.PAYLOAD_KEY.FB_ID, fbid},
                { MessageConstant.PAYLOAD_KEY.Player_Name, playerName}
            }
            );
        });
    }

    /// <summary>
    /// Sends join_private with the room code on the next frame. It completes on add_player, or
    /// stops on code_does_not_exist or insufficient in HandleJoinResponse.
    /// </summary>
    private void JoinPrivateSession(string playername, string fbid, string roomCode, string mmid, string mmsecret, GameMode gt, PlayerSetupType pst, Action onJoinedPrivateSession)
    {
        if (_state != WsStates.LOGGED_IN)
        {
            return;
        }
        Observable.NextFrame()
        .Subscribe(_ =>
        {
            _onJoined = onJoinedPrivateSession;
            _state = WsStates.JOINING;
            DispatchPayload(
            MessageConstant.SUPER_TYPE.MATCH_MAKING,
            MessageConstant.TYPE.JOIN_PRIVATE,
            new Dictionary<string, object>
            {
                { MessageConstant.PAYLOAD_KEY.MM_ID, mmid },
                { MessageConstant.PAYLOAD_KEY.MM_SECRET, mmsecret },
                { MessageConstant.PAYLOAD_KEY.GAME_NAME, GAME_NAME_VALUE },
                { MessageConstant.PAYLOAD_KEY.CODE, roomCode },
                { MessageConstant.PAYLOAD_KEY.GAME_MODE, gt.ToString() },
                { MessageConstant.PAYLOAD_KEY.FB_ID, fbid},
                { MessageConstant.PAYLOAD_KEY.Player_Name, playername}
            }
            );
        });
    }

    /// <summary>
    /// Subscribed in OnOpen. Each raw message goes to one handler chosen by the current state.
    /// </summary>
    private void OnMessageReceived(string message)
    {
        // In CONNECTED, LOGGED_IN, FAILED and the remaining states, messages are dropped without
        // decoding. Login replies are therefore never read.
        switch (_state)
        {
            case WsStates.INTERRUPTED:
                HandleReconnection(message);
                break;

            case WsStates.JOINING:
                HandleJoinResponse(message);
                break;

            case WsStates.JOINED:
                HandleGameMessage(message);
                break;

        }
    }

    /// <summary>
    /// Sends a GAME message only once a session is joined. In every other state the payload is
    /// logged and dropped.
    /// </summary>
    public void SendGamePayload(string type, Dictionary<string, object> payload)
    {

        Debug.Log("<color=blue>WEBSOCKET LOG:</color> state is currently:" + _state + " and msg being:" + Json.Encode(payload));
        if (_state == WsStates.JOINED)
        {
            DispatchPayload(
                MessageConstant.SUPER_TYPE.GAME,
                type,
                payload
            );
        }
    }

    /// <summary>
    /// Sends a payload under the MATCH super type, using the same JOINED-only rule as
    /// SendGamePayload.
    /// </summary>
    public void SendStartPrivatePayload(string type, Dictionary<string, object> payload)
    {
        if (_state == WsStates.JOINED)
        {
            DispatchPayload(
                MessageConstant.SUPER_TYPE.MATCH_MAKING,
                type,
                payload
            );
        }
    }

    /// <summary>
    /// Reads replies while INTERRUPTED. switch_turn, game_won and no_result end the interruption,
    /// and any other type is ignored.
    /// </summary>
    private void HandleReconnection(string message)
    {
        Debug.Log("ws_ixterex" + "HandleReconnection:: " + message);
        // Repeats the router's check, since the state can change between the router's switch and
        // this point.
        if (_state != WsStates.INTERRUPTED)
            return;

        var responseMessage = Json.Decode(message) as Dictionary<string, object>;

        var messageType = responseMessage[MessageConstant.PAYLOAD_KEY.TYPE] as string;
        // A switch_turn ends the interruption only when the turn moves to another player and the
        // game is loading or auto-reconnecting.
        if (messageType == MessageConstant.TYPE.SWITCH_TURN)
        {
            var payload = responseMessage[MessageConstant.PAYLOAD_KEY.DATA] as Dictionary<string, object>;
            // Id of the player the turn moves to, read from the payload data.
            int toServerPlayerID = Convert.ToInt32(payload[C.KEY_TO_SERVER_PLAYER_ID]);
            // Defaults to the incoming id. With no stored id the two are equal, so the
            // reconnection below does not happen.
            int myServerPlayerID = TeldaLio.PersistentDB.getInstance().Get<int>(C.Persistence.KEY_MY_SERVER_PLAYER_ID, toServerPlayerID);

            // For example, a stored id of 2 and an incoming turn to 3 pass this check. A turn to 2
            // leaves the state INTERRUPTED until another message arrives.
            if (toServerPlayerID != myServerPlayerID)
            {
                // Subscribers get the payload under the reconnection type, and the state returns
                // to JOINED so later messages flow to HandleGameMessage.
                if (LPStore.State.Network.IsGameSceneLoading || LPStore.State.Network.IsAutoReconnect)
                {
                    OnGameMessage(C.TYPE_RECONNECTION, payload);
                    _state = WsStates.JOINED;
                    Debug.Log("<color=blue>WEBSOCKET LOG:</color> websocket is reconnected: TYPE_RECONNECTION");
                    GameNetworkActions.DispatchAutoReconnectAction(false);
                    GameNetworkActions.DispatchGameLoadingAction(false);
                    DisconnectionDisplayActions.DispatchHideDisconnectionAction();
                }
            }
        }
        else if (messageType == MessageConstant.TYPE.GAME_WON)
        {
            // A game_won seen while reconnecting is delivered as game_won_result, so subscribers
            // can tell it apart from a live game_won.
            var payload = responseMessage[MessageConstant.PAYLOAD_KEY.DATA] as Dictionary<string, object>;
            OnGameMessage(MessageConstant.TYPE.GAME_WON_RESULT, payload);
            _state = WsStates.JOINED;
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> websocket is reconnected: GAME_WON");
            GameNetworkActions.DispatchAutoReconnectAction(false);
            GameNetworkActions.DispatchGameLoadingAction(false);
            DisconnectionDisplayActions.DispatchHideDisconnectionAction();
        }

        else if (messageType == MessageConstant.TYPE.NO_RESULT)
        {
            // no_result closes the socket, returns to choice selection and clears the stored
            // session data, so a later ReplacePlayer finds no session id.
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> websocket is reconnected: NO_RESULT");
            _wsWrapper.Close();
            LPUnidux.Router.NavigateTo("./new-choice-selection", new Dictionary<string, object>());
            PersistenceManagement.ClearLastSessionData();
            GameNetworkActions.DispatchAutoReconnectAction(false);
            GameNetworkActions.DispatchGameLoadingAction(false);
            DisconnectionDisplayActions.DispatchHideDisconnectionAction();
        }
    }

    /// <summary>
    /// Reads join replies while JOINING. add_player completes the join, and two other types stop
    /// the flow with a popup.
    /// </summary>
    private void HandleJoinResponse(string message)
    {
        if (_state != WsStates.JOINING)
            return;

        // Any message while joining restarts the 240-second watchdog, including types this method
        // ignores.
        _HandleGameServerNotRespondingAnalytics(MessageConstant.TIMER_VALUES.JOINING_THRESHOLD);
        var responseMessage = Json.Decode(message) as Dictionary<string, object>;

        var superType = responseMessage[MessageConstant.PAYLOAD_KEY.SUPER_TYPE] as string;
        var messageType = responseMessage[MessageConstant.PAYLOAD_KEY.TYPE] as string;

        // add_player saves the session id, optional room code and player count, then moves the
        // state to JOINED and fires the stored join callback once.
        if (messageType == MessageConstant.TYPE.JOINED_SESSION)
        {
            // From this point every envelope from DispatchPayload carries this session id.
            _sessionID = responseMessage[MessageConstant.PAYLOAD_KEY.SESSION_ID] as string;
            string roomcode = string.Empty;


            AnalyticsState.getInstance()._gameID = _sessionID;

            var payload = responseMessage[MessageConstant.PAYLOAD_KEY.DATA] as Dictionary<string, object>;
            // Only private-table replies carry a code. An empty or missing code leaves the room
            // code unset.
            if (payload.ContainsKey(MessageConstant.PAYLOAD_KEY.CODE))
            {
                roomcode = payload[MessageConstant.PAYLOAD_KEY.CODE] as string;
            }

            if (roomcode != string.Empty)
            {
                NewRoomCodeActions.SetCreatedRoomCode(roomcode);
                Debug.Log("<color=blue>WEBSOCKET LOG:</color> Room created with code: " + roomcode);
            }
            if (payload.ContainsKey(MessageConstant.PAYLOAD_KEY.PLAYER_PROFILES))
            {
                // The stored value is the profile count minus one. For example, 3 profiles store
                // 2.
                int playerCount = (payload[MessageConstant.PAYLOAD_KEY.PLAYER_PROFILES] as List<object>).Count;
                NewJoinedPlayerActions.SetJoinedPlayersCountValue(playerCount - 1);
                Debug.Log("<color=blue>WEBSOCKET LOG:</color> joined people count is :" + LPStore.State.Choice.JoinedPeopleCount);
            }
            InGameSessionIdTextActions.SetSessionIdText(_sessionID);
            TeldaLio.PersistentDB.getInstance().Set<string>(C.Persistence.KEY_SESSION_ID, _sessionID);
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> Received joined session message from game with SESSION_ID: " + _sessionID);
            // JOINED is set before the callback, so a callback that sends game payloads right away
            // is not dropped.
            _state = WsStates.JOINED;
            _HandleGameServerNotRespondingAnalytics(MessageConstant.TIMER_VALUES.IN_GAME_THRESHOLD);
            // Reset after the call, so a repeated add_player does not call it again. Later
            // add_player messages arrive in HandleGameMessage anyway.
            _onJoined();
            _onJoined = () => { };
        }

        else if (messageType.Equals(MessageConstant.TYPE.CODE_DOES_NOT_EXIT))
        {
            // The loading action and popup are dispatched only if the wrong-code display is not
            // already showing. The state stays JOINING.
            if (!LPStore.State.WrongCodeState.show)
            {
                GameNetworkActions.DispatchGameLoadingAction(false);
                WrongCodeDisplayActions.DispatchShowWrongCodeAction();
            }
        }

        else if (messageType.Equals(MessageConstant.TYPE.INSUFFICIENT))
        {
            GameNetworkActions.DispatchGameLoadingAction(false);
            InsufficientDisplayActions.DispatchShowAction();
        }
    }
    
    /// <summary>
    /// Reads messages while JOINED. It handles session and table status types here and passes every
    /// other type's data to the subscribers through OnGameMessage.
    /// </summary>
    private void HandleGameMessage(string message)
    {
        if (_state != WsStates.JOINED)
            return;

        // Each game message restarts the 60-second watchdog, so a silent server is noticed after
        // about 60 seconds.
        _HandleGameServerNotRespondingAnalytics(MessageConstant.TIMER_VALUES.IN_GAME_THRESHOLD);
        var responseMessage = Json.Decode(message) as Dictionary<string, object>;

        var superType = responseMessage[MessageConstant.PAYLOAD_KEY.SUPER_TYPE] as string;
        var messageType = responseMessage[MessageConstant.PAYLOAD_KEY.TYPE] as string;

        // A later add_player, as more players join, refreshes the stored session id and player
        // count without calling any join callback.
        if (messageType == MessageConstant.TYPE.JOINED_SESSION)
        {
            Debug.Log("<color=blue>WEBSOCKET LOG:</color> Received game message with SESSION_ID: " + _sessionID + " and type: " + messageType);
            _sessionID = responseMessage[MessageConstant.PAYLOAD_KEY.SESSION_ID] as string;
            TeldaLio.PersistentDB.getInstance().Set<string>(C.Persistence.KEY_SESSION_ID, _sessionID);
            var payload = responseMessage[MessageConstant.PAYLOAD_KEY.DATA] as Dictionary<string, object>;
            if (payload.ContainsKey(MessageConstant.PAYLOAD_KEY.PLAYER_PROFILES))
            {
                int playerCount = (payload[MessageConstant.PAYLOAD_KEY.PLAYER_PROFILES] as List<object>).Count;
                NewJoinedPlayerActions.SetJoinedPlayersCountValue(playerCount - 1);
                Debug.Log("<color=blue>WEBSOCKET LOG:</color> joined people count is :" + LPStore.State.Choice.JoinedPeopleCount);
            }
        }
        else if (messageType.Equals(MessageConstant.TYPE.SESSION_TIMED_OUT))
        {
            // Session timeout, full table and creator-left popups each show only if they are not
            // already visible, and each also clears the loading action.
            if (!LPStore.State.SessionTimedOutState.show)
            {
                GameNetworkActions.DispatchGameLoadingAction(false);
                SessionTimedOutDisplayActions.DispatchShowAction();
            }
        }

        else if (messageType.Equals(MessageConstant.TYPE.TABLE_FULL))
        {
            if (!LPStore.State.PrivateTableFullState.show)
            {
                GameNetworkActions.DispatchGameLoadingAction(false);
                PrivateTableFullDisplayActions.DispatchShowAction();
            }
        }

        else if (messageType.Equals(MessageConstant.TYPE.TABLE_CREATOR_LEFT))
        {
            if (!LPStore.State.PrivateTableCreatorLeftState.show)
            {
                GameNetworkActions.DispatchGameLoadingAction(false);
                PrivateTableCreatorLeftDisplayActions.DispatchShowAction();
            }
        }
        else if (messageType.Equals(MessageConstant.TYPE.MATCHMAKING_DISCONNECT))
        {
            // matchmaking_disconnect is dropped without reaching the subscribers.
            return;
        }
        else
        {
            // Only the data part of the envelope reaches the subscribers, keyed by the envelope's
            // type.
            var payload = responseMessage[MessageConstant.PAYLOAD_KEY.DATA] as Dictionary<string, object>;

            OnGameMessage(messageType, payload);
        }
    }

}
