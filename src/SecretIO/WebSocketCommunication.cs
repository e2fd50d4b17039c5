/*
 * Drives one online match: StartGame builds the join request from the player's skin and screen
 * size, then fetches an encrypted server list, picks the lowest-ping server (or the cached one),
 * verifies it to get a socket address and spawn position, and connects. Once the socket opens, the
 * server's ServerInfo message triggers sending the join request, and Init turns on D-pad or swipe
 * input, which is sent as direction messages. All socket callbacks are pushed through
 * UnityMainThreadDispatcher so grid, UI and the shared fields are only touched from the
 * dispatcher. Close codes and failed HTTP steps go to HandleErrorCodes, which either retries the
 * server search or returns to the main menu.
 */
using GamePho;
using GamePho.UI;
using SecretIO.Data;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using WebSocketSharp;
using GameAnalyticsSDK;

namespace SecretIO
{
    public class WebSocketCommunication : MonoBehaviour
    {
        /// <summary>
        /// Socket close codes handled in HandleErrorCodes. The codes 1 to 4 passed there by
        /// GetServerList and the OnClose handler are not members of this enum and fall to its
        /// default branch.
        /// </summary>
        private enum ErrorCodes : ushort
        {
            Timeout = 0,
            Die = 3001,
            NoSpace = 3002,
            AlreadyDead = 3003,
            NotAllowed = 3004
        }

        /// <summary>
        /// The numeric "type" field of each incoming JSON message, cast directly, so the order of
        /// these members must match the numbers the server sends.
        /// </summary>
        public enum EventType
        {
            ServerInfo,
            Init,
            Move,
            Viewport,
            AreaFilled,
            PlayerConnected,
            PlayerDied,
            Scores,
            Murder,
            KickedOut,
            InstantMove,
            Ping
        }

        /// <summary>
        /// Seconds GetPing waits for a reply. It is compared with Time.realtimeSinceStartup, so it
        /// ignores Time.timeScale.
        /// </summary>
        private const float PingTimeOut = 2f;

        /// <summary>
        /// Raised only after a direction message was handed to the socket and its send reported
        /// success.
        /// </summary>
        public delegate void TurnAction(UnitDirection direction);
        public static event TurnAction OnTurn;

        /// <summary>
        /// Current socket. It is replaced on each Connect and set to null on a kick, and the
        /// OnClose handler compares against it to ignore closes from older sockets.
        /// </summary>
        WebSocket ws;

        
        public FollowingCamera followingCamera;
        public MultiplayerGridManager gridManager;
        public ScoreUIController scoreUI;


        /// <summary>
        /// Reused for every outgoing turn and serialized into directionData with JsonUtility.
        /// </summary>
        DirectionInfo directionInfo;
        string directionData;

        
        
        
        /// <summary>
        /// URL of the last server that passed VerifyServer. While set, GetServerList skips pinging
        /// and verifies this server again; a failed verification clears it.
        /// </summary>
        string cachedServerUrl;

        float timeMove = 0;
        /// <summary>
        /// Base64 of the player's skin as a 256x256 PNG, built once per StartGame and sent inside
        /// userInfo.
        /// </summary>
        string texString;
        public Bounds bounds;
        /// <summary>
        /// Number of server-list requests since the last StartGame, checked against
        /// Values.instance.MaxConnectionTry.
        /// </summary>
        int connectionTry;
        /// <summary>
        /// True from socket open until death, kick, timeout or an error. OnError uses it to choose
        /// between leaving to the main menu and killing the local player.
        /// </summary>
        bool connected;

        /// <summary>
        /// Join request built in StartGame. VerifyServer reads its isBigger flag and overwrites its
        /// position, and the ServerInfo message sends it, so StartGame must run before either.
        /// </summary>
        JoinRequest userInfo;


        #region EventClasses
        /// <summary>
        /// Each field below holds the last parsed message of its kind and is overwritten by the
        /// next one.
        /// </summary>
        EventType type;
        ServerInfoEvent serverInfoEvent;
        InitializeEvent initializeEvent;
        MoveEvent moveEvent, instantMoveEvent;
        PlayerConnectedEvent playerConnectedEvent;
        PlayerDiedEvent playerDiedEvent;
        ScoreEvent scoreEvent;
        MurderEvent murderEvent;
        AreaFillEvent areaFillEvent;
        ViewportEvent viewportEvent;
        KickedOutEvent kickedOutEvent;
        ServerListResponse serverListResponse;
        ServerListResponse.Data serverListResponseData;
        VerifyServerResponse verifyServerResponse;
        VerifyServerResponse.Data verifyServerResponseData;
        #endregion

        private bool FirstOnlinePlay
        {
            // Stored as an int flag because PlayerPrefs has no bool type: 1 means the first-play
            // event was acknowledged, anything else means it was not.
            get { return PlayerPrefs.GetInt("FirstOnlinePlay", 0) == 1; }
            set { PlayerPrefs.SetInt("FirstOnlinePlay", value ? 1 : 0); }
        }

        private void JoystickDPad_OnDPadDirectionChanged(DPadDirection direction)
        {
            // The check and the send run on the dispatcher, so a turn made while the socket is
            // closing or null is dropped instead of sent.
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                if (ws != null && ws.ReadyState == WebSocketState.Open && direction != DPadDirection.None)
                {
                    // The D-pad value is sent as its int and later cast to UnitDirection, so both
                    // enums must use the same numbering.
                    directionInfo = new DirectionInfo((int)direction);
                    directionData = JsonUtility.ToJson(directionInfo);

                    ws.SendAsync(directionData, (bool sended) =>
                    {
                        if (sended && OnTurn != null)
                        {
                            OnTurn.Invoke((UnitDirection)direction);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Maps each swipe onto the D-pad path, so both controls share one send routine; other
        /// swipe values send nothing.
        /// </summary>
        private void SwipeManager_OnSwipeDetected(Swipe swipeDirection)
        {
            switch (swipeDirection)
            {
                case Swipe.Up:
                    JoystickDPad_OnDPadDirectionChanged(DPadDirection.Up);
                    break;
                case Swipe.Right:
                    JoystickDPad_OnDPadDirectionChanged(DPadDirection.Right);
                    break;
                case Swipe.Down:
                    JoystickDPad_OnDPadDirectionChanged(DPadDirection.Down);
                    break;
                case Swipe.Left:
                    JoystickDPad_OnDPadDirectionChanged(DPadDirection.Left);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Both disable and quit close the socket and unsubscribe input, so no handler outlives
        /// this component.
        /// </summary>
        void OnDisable()
        {
            Disconnect();
        }

        void OnApplicationQuit()
        {
            Disconnect();
        }

        public void StartGame()
        {
            // The size is scaled by 5, matching the bounds.size / 0.2 printed below. The int cast
            // binds before the multiply: a width of 10.7 becomes 10 and then 50 cells.
            bounds = FollowingCamera.OrthographicBounds(4);
            GamePhoDebug.Log(bounds.size / 0.2f);
            var bytes = TextureCombiner.ScaledTexture(TextureCombiner.Dublicate(SkinHandler.instance.GetPlayerSkin()), 256, 256, FilterMode.Trilinear).EncodeToPNG();
            texString = Convert.ToBase64String(bytes);
            // The boolean marks a player whose base size is larger than the default. Position (-1,
            // -1) stays until VerifyServer writes the spawn position returned by the server.
            userInfo = new JoinRequest(Values.instance.PlayerName,
                texString, (Values.instance.playerBaseSize > Values.instance.BaseSize),
                (int)bounds.size.x * 5, (int)bounds.size.y * 5,
                new string[] {
                    SkinHandler.instance.SelectedSkin,
                    SkinHandler.instance.SelectedAddonOne,
                    SkinHandler.instance.SelectedAddonTwo,
                    SkinHandler.instance.SelectedAddonThree},
                new GridPosition(-1, -1));

            // Resetting the counter gives each new game its full retry budget; it also runs after
            // a kick, because KickedOut calls StartGame.
            connectionTry = 0;
            timeMove = 0;

            StartCoroutine(GetServerList());
        }

        /// <summary>
        /// Registers all socket handlers before ConnectAsync so no open, message or close event is
        /// missed. The previous ws is replaced, not closed, here.
        /// </summary>
        public void Connect(string address)
        {
            GamePhoDebug.Log("connecting");
            GamePhoDebug.Log("userInfo : " + JsonUtility.ToJson(userInfo));
            GamePhoDebug.Log("Server : " + address);
            ws = new WebSocket(address);

            ws.OnOpen += (sender, e) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    // Marks the connection live and shows the locating screen until the server's
                    // Init message opens the game view.
                    connected = true;
                    UIScreenController.instance.OpenLoading(LanguageHandler.language.loading.locating);
                });
            };

            ws.OnMessage += (sender, e) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    HandleMessage(e.Data);
                });
            };

            ws.OnError += (sender, e) =>
            {
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    // An error before the socket opened returns to the menu; an error during play
                    // kills the local player and clears the flag so a later error only goes to the
                    // menu.
                    if (!connected)
                    {
                        UIScreenController.instance.OpenMainMenu();
                    }
                    else
                    {
                        MultiplayerGridManager.instance.KillPlayer(Values.instance.playerId);
                        connected = false;
                    }
                });
            };

            ws.OnClose += (sender, e) =>
            {
                // Checked before queuing because a kicked socket is set to null before it is
                // closed, so its close event is dropped here and gives no error popup.
                if (sender != ws)
                    return;
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    GamePhoDebug.Log("Closed -> Reason : " + e.Reason + " - Code : " + e.Code);
                    // With no network, code 4 is used in place of the socket's own code so the
                    // player sees the need-connection message.
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        HandleErrorCodes(e.Code, e.Reason);
                    }
                    else
                    {
                        HandleErrorCodes(4, "NeedInternetConnection");
                    }
                });
            };

            ws.ConnectAsync();

            // The first-online-play event is sent on every Connect until the server accepts it,
            // because the flag is saved as the callback's result.
            if (!FirstOnlinePlay)
            {
                StartCoroutine(CrossPromotionHandler.SendEventToServer("FIRST_ONLINE_PLAY", Application.version, Values.instance.CrossPromotionTimeOut, (bool sended) =>
                {
                    FirstOnlinePlay = sended;
                }));
            }
        }

        public void Disconnect()
        {
            GamePhoDebug.Log("disconnect");
            // Closes only a live socket, but always unsubscribes input, so it can be called
            // repeatedly or before any connection.
            if (ws != null && ws.IsAlive)
                ws.CloseAsync();

            CloseAction();
        }

        /// <summary>
        /// Removes whichever input handler matches the current controller type. If the controller
        /// type changed after subscribing, the old handler stays attached.
        /// </summary>
        void CloseAction()
        {
            if (Values.instance.ControllerType == ControllerType.DPadLeft ||
                Values.instance.ControllerType == ControllerType.DPadRight)
            {
                JoystickDPad.OnDPadDirectionChanged -= JoystickDPad_OnDPadDirectionChanged;
            }
            else if (Values.instance.ControllerType == ControllerType.Swipe)
            {
                SwipeManager.OnSwipeDetected -= SwipeManager_OnSwipeDetected;
            }
        }

        public void HandleMessage(string message)
        {
            // The message is parsed twice: first only for its type field, then again as the
            // concrete event class chosen below.
            type = (EventType)JsonUtility.FromJson<EventTypeEvent>(message).type;

            if (type == EventType.Init)
            {
                // Unsubscribing first keeps a repeated Init from attaching the same input handler
                // twice, which would send every turn twice.
                CloseAction();
                if (Values.instance.ControllerType == ControllerType.DPadLeft ||
                    Values.instance.ControllerType == ControllerType.DPadRight)
                {
                    JoystickDPad.OnDPadDirectionChanged += JoystickDPad_OnDPadDirectionChanged;
                }
                else if (Values.instance.ControllerType == ControllerType.Swipe)
                {
                    SwipeManager.OnSwipeDetected += SwipeManager_OnSwipeDetected;
                }

                initializeEvent = JsonUtility.FromJson<InitializeEvent>(message);
                Values.instance.ClockTime = initializeEvent.clock;
                MultiplayerGridManager.instance.CreateOtherPlayers(initializeEvent.players);
                MultiplayerGridManager.instance.InitializeMainPlayer(initializeEvent.id,
                    (UnitDirection)initializeEvent.direction, initializeEvent.x, initializeEvent.y);
                UIScreenController.instance.OpenGame();
            }
            else if (type == EventType.ServerInfo)
            {
                serverInfoEvent = JsonUtility.FromJson<ServerInfoEvent>(message);
                GamePhoDebug.Log(JsonUtility.ToJson(userInfo));
                gridManager.InitializeServerInfo(serverInfoEvent.areaSize, serverInfoEvent.maxPlayerCount);
                // The join request is sent only after ServerInfo, so the grid is sized from
                // areaSize and maxPlayerCount before the Init that places players arrives.
                ws.Send(JsonUtility.ToJson(userInfo));
            }
            else if (type == EventType.Move)
            {
                moveEvent = JsonUtility.FromJson<MoveEvent>(message);
                gridManager.Move(moveEvent.players);
                // ClockTime advances with every Move and Init and is the reference for dropping
                // stale viewports below.
                Values.instance.ClockTime = moveEvent.clock;
            }
            else if (type == EventType.Viewport)
            {
                viewportEvent = JsonUtility.FromJson<ViewportEvent>(message);

                // Drops snapshots older than the latest movement: with ClockTime at 120, a
                // viewport stamped 118 is ignored while one stamped 120 or later repaints the
                // grid.
                if (viewportEvent.clock >= Values.instance.ClockTime)
                {
                    gridManager.ColorAll(viewportEvent.viewport);
                }
            }
            else if (type == EventType.PlayerConnected)
            {
                playerConnectedEvent = JsonUtility.FromJson<PlayerConnectedEvent>(message);
                MultiplayerGridManager.instance.CreateOtherPlayers(new PlayerInfo[] { playerConnectedEvent.player });
            }
            else if (type == EventType.PlayerDied)
            {
                playerDiedEvent = JsonUtility.FromJson<PlayerDiedEvent>(message);
                MultiplayerGridManager.instance.KillPlayer(playerDiedEvent.id);
            }
            else if (type == EventType.Scores)
            {
                scoreEvent = JsonUtility.FromJson<ScoreEvent>(message);
                scoreUI.UpdateMultiPlayerScoreList(scoreEvent.scores);
            }
            else if (type == EventType.Murder)
            {
                murderEvent = JsonUtility.FromJson<MurderEvent>(message);
                MultiplayerGridManager.instance.Murder(murderEvent.murderer, murderEvent.victim);
            }
            else if (type == EventType.AreaFilled)
            {
                areaFillEvent = JsonUtility.FromJson<AreaFillEvent>(message);
                MultiplayerGridManager.instance.AreaFill(areaFillEvent.id);
            }
            else if (type == EventType.KickedOut)
            {
                kickedOutEvent = JsonUtility.FromJson<KickedOutEvent>(message);
                connected = false;
                // The socket is detached before Close so the OnClose handler sees sender != ws and
                // skips the error flow; StartGame then rebuilds the request and searches for a
                // server again.
                WebSocket kickedOut = ws;
                ws = null;
                kickedOut.Close();
                StartGame();
            }
            else if (type == EventType.InstantMove)
            {
                instantMoveEvent = JsonUtility.FromJson<MoveEvent>(message);
                // Only the first player in the message is applied.
                MultiplayerGridManager.instance.InstantMove(instantMoveEvent.players[0]);
            }
        }

        void HandleErrorCodes(ushort errorCode, string reason)
        {
            // Every branch queues its work on the dispatcher, so it can be called from coroutines
            // and from the OnClose handler alike.
            switch (errorCode)
            {
                case (ushort)ErrorCodes.Die:
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        MultiplayerGridManager.instance.KillPlayer(Values.instance.playerId);
                        connected = false;
                    });
                    break;
                // A full or refusing server restarts the server search. Each restart counts
                // against MaxConnectionTry, and the cached URL, if set, is verified again.
                case (ushort)ErrorCodes.NoSpace:
                case (ushort)ErrorCodes.NotAllowed:

                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        StartCoroutine(GetServerList());
                    });

                    break;
                case (ushort)ErrorCodes.Timeout:
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        GamePhoDebug.Log("Timeout page");
                        GameAnalytics.NewDesignEvent("ConnectionTimeOut");
                        PopupController.instance.OpenConnectionLost(LanguageHandler.language.connectionLost.defaultMessage);
                        UIScreenController.instance.OpenMainMenu();
                        connected = false;
                    });
                    break;
                default:
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        // Codes 1 to 4 come from this class: 1 when retries run out, 2 for an
                        // empty server list, 3 for failed HTTP or ping, 4 for no network at close.
                        if (errorCode == 0001)
                        {
                            GameAnalytics.NewDesignEvent("NoAvailableServer");
                            PopupController.instance.OpenConnectionLost(LanguageHandler.language.connectionLost.noAvailableRoom);
                        }
                        else if (errorCode == 0002)
                        {
                            GameAnalytics.NewDesignEvent("ServersFull");
                            PopupController.instance.OpenConnectionLost(LanguageHandler.language.connectionLost.fullServers);
                        }
                        else if (errorCode == 0003)
                            PopupController.instance.OpenConnectionLost(LanguageHandler.language.connectionLost.checkConnection);
                        else if (errorCode == 0004)
                            PopupController.instance.OpenConnectionLost(LanguageHandler.language.connectionLost.needConnection);
                        else
                        {
                            GameAnalytics.NewDesignEvent("ConnectionLost");
                            PopupController.instance.OpenConnectionLost(LanguageHandler.language.connectionLost.defaultMessage);
                        }
                        GamePhoDebug.Log("Error page");
                        UIScreenController.instance.OpenMainMenu();
                        connected = false;
                    });
                    break;
            }
        }

        IEnumerator GetServerList()
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // The counter starts at 0 and the check is <=, so with MaxConnectionTry at 3 four
                // requests are made (counter 0 to 3) and the fifth call reports code 1.
                if (connectionTry <= Values.instance.MaxConnectionTry)
                {
                    connectionTry++;
                    WWWForm form = new WWWForm();
                    // The request JSON is encrypted with GamePhoSecurity.EncryptStringAES and sent
                    // as the form field "data"; the reply carries its payload the same way.
                    form.AddField("data", GamePhoSecurity.EncryptStringAES(JsonUtility.ToJson(new ServerListRequest("Landix", SystemInfo.deviceUniqueIdentifier, Application.version)), GamePhoSecurity.onlineKey));
                    form.headers["Content-Type"] = "application/json";
                    UnityWebRequest www = UnityWebRequest.Post("http://203.0.113.10:9000/connection", form);
                    UIScreenController.instance.OpenLoading(LanguageHandler.language.loading.searching);
                    yield return www.Send();

                    // A transport error and an empty body are both reported as code 3, with no
                    // further retry from here.
                    if (www.isError || string.IsNullOrEmpty(www.downloadHandler.text))
                    {
                        GamePhoDebug.Log("Server List Error : " + www.error);
                        GamePhoDebug.Log("Server List Text : " + www.downloadHandler.text);

                        HandleErrorCodes(3, "CheckYourConnection");
                    }
                    else
                    {
                        GamePhoDebug.Log("Server List Text : " + www.downloadHandler.text);
                        // The outer JSON holds only the encrypted data string, which is decrypted
                        // and parsed again into the server list and token.
                        serverListResponse = JsonUtility.FromJson<ServerListResponse>(www.downloadHandler.text);
                        serverListResponseData = JsonUtility.FromJson<ServerListResponse.Data>(
                            GamePhoSecurity.DecryptStringAES(serverListResponse.data, GamePhoSecurity.onlineKey)
                            );
                        GamePhoDebug.LogError("Server List Count : " + (serverListResponseData.servers != null ? serverListResponseData.servers.Length : 0));
                        if (serverListResponseData.servers.Length == 0)
                        {
                            HandleErrorCodes(2, "ServersFull");
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(cachedServerUrl))
                            {
                                // Pinging waits to finish here, while the callback starts
                                // VerifyServer without waiting, so this coroutine ends and
                                // disposes its request before verification completes.
                                yield return StartCoroutine(GetOptimalServer(serverListResponseData.servers,
                                    (string url) =>
                                    {
                                        GamePhoDebug.Log(url);
                                        if (url == null)
                                            HandleErrorCodes(3, "CheckYourConnection");
                                        else
                                            StartCoroutine(VerifyServer(url, serverListResponseData.token));
                                    }));
                            }
                            else
                            {
                                StartCoroutine(VerifyServer(cachedServerUrl, serverListResponseData.token));
                            }
                        }
                    }
                    // Disposed on both outcomes once parsing is done; the response text is not
                    // read after this.
                    www.Dispose();
                }
                else
                {
                    HandleErrorCodes(1, "NoAvailableRoom");
                }
            }
            else
            {
                HandleErrorCodes(3, "CheckYourConnection");
            }
        }

        IEnumerator VerifyServer(string url, string token)
        {
            WWWForm form = new WWWForm();
            // The token comes from the server list, so verification always follows a fresh list
            // request, even when cachedServerUrl is reused.
            form.AddField("data", GamePhoSecurity.EncryptStringAES(JsonUtility.ToJson(new VerifyServerRequest(token, SystemInfo.deviceUniqueIdentifier, userInfo.isBigger)), GamePhoSecurity.onlineKey));
            form.headers["Content-Type"] = "application/json";
            UnityWebRequest www = UnityWebRequest.Post(url + "/connection", form);
            yield return www.Send();

            GamePhoDebug.Log("Verify Text : " + www.downloadHandler.text);
            // A network error or a Forbidden status clears the cached URL and goes back to the
            // server list, which counts as another attempt.
            if (www.isError || www.responseCode == (long)HandleRequest.HTTPStatusCodes.Forbidden)
            {
                GamePhoDebug.LogError("Verify Error : " + www.error);
                GamePhoDebug.LogError("Verify responseCode : " + www.error);
                cachedServerUrl = null;
                StartCoroutine(GetServerList());
            }
            else
            {
                verifyServerResponse = JsonUtility.FromJson<VerifyServerResponse>(www.downloadHandler.text);
                verifyServerResponseData = JsonUtility.FromJson<VerifyServerResponse.Data>(
                    GamePhoSecurity.DecryptStringAES(verifyServerResponse.data, GamePhoSecurity.onlineKey)
                    );
                GamePhoDebug.LogError("Verify URL : " + url);
                GamePhoDebug.LogError("Verify Text : " + GamePhoSecurity.DecryptStringAES(verifyServerResponse.data, GamePhoSecurity.onlineKey));
                GamePhoDebug.Log(verifyServerResponseData.ws);
                // The server's spawn position goes into userInfo here, so the join request sent on
                // ServerInfo carries it.
                userInfo.position = verifyServerResponseData.position;
                cachedServerUrl = url;
                Connect(verifyServerResponseData.ws);
            }
            www.Dispose();
        }

        /// <summary>
        /// Pings servers one at a time and reports the URL of the fastest. With pings 80, -1 and 45
        /// the result is the third server; if every ping is -1 or at least 5000, the callback gets
        /// null.
        /// </summary>
        IEnumerator GetOptimalServer(string[] serverList, Action<string> callback)
        {
            int index = -1;
            int min = 5000;
            for (int i = 0; i < serverList.Length; i++)
            {
                Uri uri = new Uri(serverList[i]);
                // Waiting on each ping means the callback runs before i moves on, so index records
                // the right server. Each unreachable host adds up to PingTimeOut seconds.
                yield return StartCoroutine(GetPing(uri.Host, (int ping) =>
                {
                    if (ping > -1 && ping < min)
                    {
                        min = ping;
                        index = i;
                    }
                }));
            }
            if (index > -1)
            {
                callback(serverList[index]);
            }
            else
            {
                callback(null);
            }
        }

        IEnumerator GetPing(string address, Action<int> callback)
        {
            // Only the host part of each server URL is pinged, so scheme, port and path play no
            // part in the choice.
            var ping = new Ping(address);
            // A host that never answers counts as unreachable (time -1) once PingTimeOut has passed.
            float start = Time.realtimeSinceStartup;
            yield return new WaitUntil(() => ping.isDone || Time.realtimeSinceStartup - start > PingTimeOut);
            // The callback gets ping.time even when the wait ended by timeout, and the ping object
            // is destroyed only after the callback returns.
            callback(ping.time);
            GamePhoDebug.Log(string.Format("{0} : {1}", address, ping.time));
            ping.DestroyPing();
        }
    }
}
