/*
 * Wraps the WarpClient multiplayer client: public methods send requests (connect, list, match,
 * create, subscribe, join and leave rooms, moves, chat and room-property updates), and the
 * listener callbacks WarpClient invokes on this object turn replies into static events other
 * scripts subscribe to. Replies often chain further requests: a connect result waits in flags
 * until Update joins the lobby, a subscribe success asks for live room info, and that info fills
 * currentRoomProperty and asks for each joined user's data. roomId, playerId and
 * currentRoomProperty are shared state read by the invitation and property-update methods, so a
 * room must be subscribed and its info received before those run. Room listing collects one
 * live-info reply per room id before raising onGetAllRooms.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.message;
using Newtonsoft.Json;

namespace tag.network.appwarp
{
    /// <summary>
    /// Receives replies from all seven WarpClient listener interfaces on one instance, registered
    /// in OnEnable, and reaches other scripts only through the static events below and shared
    /// singletons such as GameManager and UIManager.
    /// </summary>
    public class NetworkManager : Singleton<NetworkManager>, ConnectionRequestListener, ChatRequestListener, LobbyRequestListener, NotifyListener, RoomRequestListener, UpdateRequestListener, ZoneRequestListener
    {
        /// <summary>
        /// Every event here is static, so scripts can subscribe without holding the singleton; the
        /// matching Raise method checks for subscribers before invoking.
        /// </summary>
        public delegate void OnConnectionDone(bool state);

        /// <summary>
        /// Raised from onJoinLobbyDone only when the loaded level is 3, carrying isConnectionDone,
        /// so a failed connect is reported here as false.
        /// </summary>
        public static event OnConnectionDone onConnectionDone;

        public delegate void OnDisconnect(bool state);

        public static event OnDisconnect onDisconnect;

        public delegate void OnGetAllRooms(Room[] rooms);

        /// <summary>
        /// Receives null when the zone has no rooms, and otherwise an array built from one
        /// live-info reply per room id.
        /// </summary>
        public static event OnGetAllRooms onGetAllRooms;

        public delegate void OnGetMatchedRooms(string[] roomIds);

        /// <summary>
        /// Receives an empty array, not null, when no room matches, because onGetMatchedRoomsDone
        /// always builds an array of the reply's length.
        /// </summary>
        public static event OnGetMatchedRooms onGetMatchedRooms;

        public delegate void OnUpdatePlayerProperty(string userInfo);

        public static event OnUpdatePlayerProperty onUpdatePlayerProperty;

        public delegate void OnRoomJoined(Room room);

        public static event OnRoomJoined onRoomJoined;

        public delegate void OnRoomSubscibed(string room);

        /// <summary>
        /// Carries the room id stored in roomId, raised both on a successful subscribe and on
        /// result 3 while an invitation room id is pending.
        /// </summary>
        public static event OnRoomSubscibed onRoomSubscribed;

        public delegate void OnRoomCreateDone(Room room);

        /// <summary>
        /// Raised directly in onCreateRoomDone rather than through a Raise method; it gets null
        /// when creation fails.
        /// </summary>
        public static event OnRoomCreateDone onRoomCreateDone;

        public delegate void OnNetworkChatReceived(ServerChat chat);

        public static event OnNetworkChatReceived onNetworkChatReceived;

        public delegate void OnLeaveRoom(string playerId);

        /// <summary>
        /// Carries this player's id when our own leave succeeds, an empty string when it fails, and
        /// another user's name when the server reports that user leaving.
        /// </summary>
        public static event OnLeaveRoom onLeaveRoom;

        public delegate void OnRoomInfo();

        public static event OnRoomInfo onRoomInfo;

        public delegate void OnUserInfo(string userInfo);

        /// <summary>
        /// Carries the custom data string of a user fetched with GetLiveUserInfo, requested for
        /// each user already in the room and for each newcomer.
        /// </summary>
        public static event OnUserInfo onUserInfo;

        public delegate void OnMoveComplete(MoveEvent moveEvent);

        public static event OnMoveComplete onMoveComplete;

        public delegate void OnGameStart(String gameStarter);

        /// <summary>
        /// Receives the next-turn user from onGameStarted, not the sender who started the game.
        /// </summary>
        public static event OnGameStart onGameStart;

        public delegate void OnGameStop();

        public static event OnGameStop onGameStop;

        public delegate void OnGetOnlineUsers(AllUsersEvent users);

        public static event OnGetOnlineUsers onGetOnlineUsers;

        public delegate void OnFriendInvitationReceived(string sender, FriendInvitationTemplete invite);

        public static event OnFriendInvitationReceived onFriendInvitationReceived;

        public delegate void OnNewUserJoinedLobby(string playerID);

        public static event OnNewUserJoinedLobby onNewUserJoinedLobby;

        public delegate void SendNotificationToFriends();

        public static event SendNotificationToFriends sendNotificationToFriends;

        #region RAISE EVENT

        /// <summary>
        /// Each Raise method below invokes its event only if at least one handler is attached,
        /// since invoking a null event would throw.
        /// </summary>
        public void RaiseOnConnectonDone(bool state)
        {
            if (onConnectionDone != null)
            {
                onConnectionDone(state);
            }
        }

        public void RaiseOnDisconnect(bool state)
        {
            if (onDisconnect != null)
            {
                onDisconnect(state);
            }
        }

        public void RaiseOnGetAllRooms(Room[] rooms)
        {
            if (onGetAllRooms != null)
            {
                onGetAllRooms(rooms);
            }
        }

        public void RaiseOnGetMatchedRooms(string[] roomIds)
        {
            if (onGetMatchedRooms != null)
            {
                onGetMatchedRooms(roomIds);
            }
        }

        public void RaiseOnUpdatePlayerProperty(string userInfo)
        {
            if (onUpdatePlayerProperty != null)
            {
                onUpdatePlayerProperty(userInfo);
            }
        }

        public void RaiseOnRoomJoined(Room room)
        {
            if (onRoomJoined != null)
            {
                onRoomJoined(room);
            }
        }

        public void RaiseOnRoomSubscribed(string room)
        {
            if (onRoomSubscribed != null)
            {
                onRoomSubscribed(room);
            }
        }

        public void RaiseOnNetworkChatReceived(ServerChat chat)
        {
            if (onNetworkChatReceived != null)
            {
                onNetworkChatReceived(chat);
            }
        }

        public void RaiseOnLeaveRoom(string playerId)
        {
            if (onLeaveRoom != null)
            {
                onLeaveRoom(playerId);
            }
        }

        public void RaiseOnRoomInfo()
        {
            if (onRoomInfo != null)
            {
                onRoomInfo();
            }
        }

        public void RaiseOnUserInfo(string userInfo)
        {
            if (onUserInfo != null)
            {
                onUserInfo(userInfo);
            }
        }

        public void RaiseOnMoveComplete(MoveEvent moveEvent)
        {
            if (onMoveComplete != null)
            {
                onMoveComplete(moveEvent);
            }
        }

        public void RaiseOnGameStart(string gameStarter)
        {
            if (onGameStart != null)
            {
                onGameStart(gameStarter);
            }
        }

        public void RaiseOnGameStopped()
        {
            if (onGameStop != null)
            {
                onGameStop();
            }
        }

        public void RaiseOnGetOnlineUsers(AllUsersEvent users)
        {
            if (onGetOnlineUsers != null)
            {
                onGetOnlineUsers(users);
            }
        }

        public void RaiseOnFriendInvitationReceived(string senderID, FriendInvitationTemplete invite)
        {
            if (onFriendInvitationReceived != null)
            {
                onFriendInvitationReceived(senderID, invite);
            }
        }

        public void RaiseOnNewUserJoinedLobby(string playerID)
        {
            if (onNewUserJoinedLobby != null)
            {
                onNewUserJoinedLobby(playerID);
            }
        }

        private void RaiseSendNotificationToFriends()
        {
            if (sendNotificationToFriends != null)
            {
                sendNotificationToFriends();
            }
        }
        #endregion

        /// <summary>
        /// Awake passes APP_KEY, one of the two addresses chosen by applicationEnvironment, and
        /// PORT to WarpClient.initialize, so they must be set before the first Awake.
        /// </summary>
        public const string APP_KEY = "YOUR_APP_KEY";
        public const string DEVELOPMENT_IP = "192.168.1.160";
        public const string PRODUCTION_IP = "203.0.113.10";
        public const int PORT = 12346;

        /// <summary>
        /// Read only in Awake; changing it afterwards does not move an initialized client to the
        /// other address.
        /// </summary>
        public ApplicationEnvironment applicationEnvironment;
        public string userName;
        /// <summary>
        /// Set by onSubscribeRoomDone and used by LeaveRoom, GetRoomInfo, the room-property updates
        /// and invitations; it holds the last subscribed room, not necessarily a joined one.
        /// </summary>
        public string roomId;
        /// <summary>
        /// Stored by Connect and compared with usernames in notifications to tell this player's own
        /// events from other players'.
        /// </summary>
        public string playerId;
        public bool debug;
        /// <summary>
        /// Written only in Update: copied from isConnectionDone after a connect reply and cleared
        /// after a disconnect reply; Connect and Disconnect use it to skip redundant requests.
        /// </summary>
        public bool isConnected;
        /// <summary>
        /// Replaced wholesale by onGetLiveRoomInfoDone and by property-change notifications; the
        /// dealer, tip and invitation methods index it directly, so it is null until the first live
        /// room info arrives.
        /// </summary>
        public Dictionary<string, object> currentRoomProperty;

        /// <summary>
        /// Grows with every Log call and is only emptied by the Clear button in OnGUI.
        /// </summary>
        private string debugString;
        private List<Room> allRooms = new List<Room>();
        private object debugConsoleObject;
        private bool debugOnConsole;
        /// <summary>
        /// Nonzero only while GetAllRooms is collecting; onGetLiveRoomInfoDone uses it to tell list
        /// replies from current-room replies and resets it to 0 after the last one.
        /// </summary>
        private int totalRoomDiscovered;
        /// <summary>
        /// These pairs carry a connect or disconnect result from the listener callback to the next
        /// Update: the result field holds success or failure and the check flag says Update still
        /// has to act on it.
        /// </summary>
        private bool isConnectionDone;
        public bool isCheckForConnectionDone;
        private bool isDisConnectionDone;
        private bool isCheckForDisConnectionDone;

        #region Unity Functions
        public void Awake()
        {
            // Keeps the game running while unfocused, so WarpClient.Update continues to be pumped
            // in the background.
            Application.runInBackground = true;
            if (applicationEnvironment.Equals(ApplicationEnvironment.Development))
            {
                WarpClient.initialize(APP_KEY, DEVELOPMENT_IP, PORT);
            }
            else
            {
                WarpClient.initialize(APP_KEY, PRODUCTION_IP, PORT);
            }
            // The manager survives scene loads, so its listener registrations, roomId and
            // currentRoomProperty persist across levels.
            DontDestroyOnLoad(gameObject);
        }

        void OnEnable()
        {
            // Registers this object for all seven listener kinds; OnDisable removes the same
            // seven, so a disabled manager stops receiving every reply.
            WarpClient.GetInstance().AddConnectionRequestListener(this);
            WarpClient.GetInstance().AddChatRequestListener(this);
            WarpClient.GetInstance().AddLobbyRequestListener(this);
            WarpClient.GetInstance().AddNotificationListener(this);
            WarpClient.GetInstance().AddRoomRequestListener(this);
            WarpClient.GetInstance().AddUpdateRequestListener(this);
            WarpClient.GetInstance().AddZoneRequestListener(this);
        }

        void OnDisable()
        {
            WarpClient.GetInstance().RemoveConnectionRequestListener(this);
            WarpClient.GetInstance().RemoveChatRequestListener(this);
            WarpClient.GetInstance().RemoveLobbyRequestListener(this);
            WarpClient.GetInstance().RemoveNotificationListener(this);
            WarpClient.GetInstance().RemoveRoomRequestListener(this);
            WarpClient.GetInstance().RemoveUpdateRequestListener(this);
            WarpClient.GetInstance().RemoveZoneRequestListener(this);
        }

        void Update()
        {
            // Pumps the client each frame; the listener callbacks below depend on this call being
            // made regularly.
            WarpClient.GetInstance().Update();
            debugOnConsole = false;
            if (debugOnConsole)
            {
                CustomDebug.Log(debugConsoleObject);
                debugOnConsole = false;
            }

            // Acts on a connect reply one frame after it arrives: the lobby is joined whatever the
            // result, and its reply in onJoinLobbyDone raises onConnectionDone or fetches online
            // users.
            if (isCheckForConnectionDone)
            {
                isCheckForConnectionDone = false;
                WarpClient.GetInstance().JoinLobby();
                isConnected = isConnectionDone;
            }

            // The disconnect result goes to onDisconnect listeners, but isConnected is cleared
            // even when the disconnect failed.
            if (isCheckForDisConnectionDone)
            {
                isCheckForDisConnectionDone = false;
                RaiseOnDisconnect(isDisConnectionDone);
                isConnected = false;
            }
        }

        void OnApplicationQuit()
        {
            // Disconnects on quit whether or not isConnected is set.
            WarpClient.GetInstance().Disconnect();
        }

        void OnApplicationPause(bool pause)
        {
            // When pausing outside the home scene and with the in-app panel hidden, the app reloads
            // the home scene if logged in to Facebook, otherwise the menu.
            if (pause && (Application.loadedLevel != (int)GameLevel.Home) && !UIManager.Instance.inAppPanel.gameObject.activeSelf)
            {
                Application.LoadLevel(FB.IsLoggedIn ? (int)GameLevel.Home : (int)GameLevel.Splash);
            }
        }

        public void OnDestroy()
        {
        }

        public void OnGUI()
        {
            // The on-screen log only shows when debug is set; it uses the top-left corner and half
            // the screen width.
            if (debug)
            {
                if (GUI.Button(new Rect(10f, 5f, 100f, 40f), "Clear"))
                {
                    debugString = string.Empty;
                }
                GUI.Label(new Rect(10f, 50f, Screen.width * 0.5f, Screen.height), debugString);
            }
        }

        #endregion

        #region Functionalities

        /// <summary>
        /// The id is stored even when already connected, so playerId can change without a new
        /// connection; the connect itself sends an empty authentication string.
        /// </summary>
        public void Connect(string playerId)
        {
            this.playerId = playerId;
            if (isConnected == false)
            {
                WarpClient.GetInstance().Connect(playerId, string.Empty);
            }
        }

        public void Disconnect()
        {
            if (isConnected)
            {
                WarpClient.GetInstance().Disconnect();
            }
        }

        /// <summary>
        /// Clearing the count and list first means a reply from an earlier listing cannot be mixed
        /// into this one; the count is set again in onGetAllRoomsDone.
        /// </summary>
        public void GetAllRooms()
        {
            totalRoomDiscovered = 0;
            allRooms.Clear();
            WarpClient.GetInstance().GetAllRooms();
        }

        /// <summary>
        /// Matches only public rooms whose boot amount equals the one GameManager derives from the
        /// player's current chips; the reply arrives in onGetMatchedRoomsDone.
        /// </summary>
        public void GetRoomsWithProperty()
        {
            Dictionary<string, object> roomProperty = new Dictionary<string, object>();
            roomProperty.Add(Constants.ROOM_PROP_BOOT_AMOUNT, GameManager.Instance.GetBootAmount(Consts.getChipsValue()));
            roomProperty.Add(Constants.ROOM_PROP_IS_PRIVATE_TABLE, false);
            WarpClient.GetInstance().GetRoomWithProperties(roomProperty);
        }

        /// <summary>
        /// New rooms start with dealer 0 and zero total tip; a private table uses
        /// Consts.privateTableBootAmount, a public one the chip-based boot amount, matching the
        /// keys GetRoomsWithProperty searches on.
        /// </summary>
        public void CreateRoom(bool isPrivateTable)
        {
            Dictionary<string, object> roomProperty = new Dictionary<string, object>();
            roomProperty.Add(Constants.ROOM_PROP_DEALER_NUM, 0);
            roomProperty.Add(Constants.ROOM_PROP_CURRENT_DEALER_TOTAL_TIP, 0);
            if (isPrivateTable)
            {
                roomProperty.Add(Constants.ROOM_PROP_IS_PRIVATE_TABLE, true);
                roomProperty.Add(Constants.ROOM_PROP_BOOT_AMOUNT, Consts.privateTableBootAmount);
            }
            else
            {
                roomProperty.Add(Constants.ROOM_PROP_IS_PRIVATE_TABLE, false);
                roomProperty.Add(Constants.ROOM_PROP_BOOT_AMOUNT, GameManager.Instance.GetBootAmount(Consts.getChipsValue()));
            }

            // The room name is the current UTC tick count, for example 638000000000000000 as a
            // string, which gives names that differ between calls made at different ticks.
            string roomName = DateTime.UtcNow.Ticks.ToString();
            // Passes this component's GameObject name, 5, the properties and GameManager.maxTime
            // cast to int; the reply arrives in onCreateRoomDone, which subscribes to the new
            // room.
            WarpClient.GetInstance().CreateTurnRoom(roomName, name, 5, roomProperty, (int)GameManager.maxTime);
        }

        public void JoinRoom(string roomId)
        {
            WarpClient.GetInstance().JoinRoom(roomId);
        }

        public void LeaveRoom()
        {
            WarpClient.GetInstance().LeaveRoom(roomId);
        }

        public void SubscribeRoom(string roomId)
        {
            WarpClient.GetInstance().SubscribeRoom(roomId);
        }

        public void UpdatePlayerProperties(String propData)
        {
            WarpClient.GetInstance().SetCustomUserData(playerId, propData);
        }

        public void GetRoomInfo()
        {
            WarpClient.GetInstance().GetLiveRoomInfo(roomId);
        }

        public void SendMove(String move)
        {
            WarpClient.GetInstance().sendMove(move);
        }

        /// <summary>
        /// Choosing a new dealer resets the tip total to 0 and sends the whole property table, so
        /// any other keys in currentRoomProperty are written back unchanged.
        /// </summary>
        public void UpdateRoomPropertyForDealer(int dealerNum)
        {
            currentRoomProperty[Constants.ROOM_PROP_DEALER_NUM] = dealerNum;
            currentRoomProperty[Constants.ROOM_PROP_CURRENT_DEALER_TOTAL_TIP] = 0;
            WarpClient.GetInstance().UpdateRoomProperties(roomId, currentRoomProperty, null);
        }

        public void UpdateRoomPropertyForDealerTip(long tipAmount)
        {
            // The new total adds the tip to Constants.currentDealerTotalTip, not to the value in
            // currentRoomProperty; for example a stored total of 200 and a tip of 50 writes 250.
            long totalTip = Constants.currentDealerTotalTip + tipAmount;
            currentRoomProperty[Constants.ROOM_PROP_CURRENT_DEALER_TOTAL_TIP] = totalTip;
            WarpClient.GetInstance().UpdateRoomProperties(roomId, currentRoomProperty, null);
        }

        public void SendPublicChat(string message)
        {
            WarpClient.GetInstance().SendChat(message);
        }

        /// <summary>
        /// Needs roomId and currentRoomProperty from a subscribed room; the boot amount is parsed
        /// from its string form, so a non-numeric value throws.
        /// </summary>
        public void SendInvititationToFriend(string playerID)
        {
            FriendInvitationTemplete template = new FriendInvitationTemplete();
            template.roomID = roomId;
            template.bootAmount = long.Parse(currentRoomProperty[Constants.ROOM_PROP_BOOT_AMOUNT].ToString());
            // The template is serialized into the chat's message, then the chat itself is
            // serialized, and onPrivateChatReceived on the receiving side undoes both steps.
            ServerChat chat = new ServerChat(NetworkMessageState.FBFriendInvitation, JsonConvert.SerializeObject(template));
            WarpClient.GetInstance().sendPrivateChat(playerID, JsonConvert.SerializeObject(chat));
        }

        /// <summary>
        /// The message is sent as given, while the receiver parses every private chat as ServerChat
        /// JSON, so the caller must pass an already serialized ServerChat.
        /// </summary>
        public void SendInvitationRejectMessage(string playerID, string message)
        {
            WarpClient.GetInstance().sendPrivateChat(playerID, message);
        }

        public void GetOnlinePlayers()
        {
            WarpClient.GetInstance().GetOnlineUsers();
        }

        /// <summary>
        /// Sends a ServerChat with an empty message; the receiver only uses the sender id, passing
        /// it to InviteFriends.ConnectNotification.
        /// </summary>
        public void SendConnectMessageToFriends(string playerID)
        {
            ServerChat chat = new ServerChat(NetworkMessageState.ConnectNotification, string.Empty);
            WarpClient.GetInstance().sendPrivateChat(playerID, JsonConvert.SerializeObject(chat));
        }

        /// <summary>
        /// Sends one live-info request per room id; each reply reaches onGetLiveRoomInfoDone, where
        /// totalRoomDiscovered routes it into allRooms.
        /// </summary>
        private void GetAllRoomDetail(string[] rooms)
        {
            if (rooms != null)
            {
                for (int i = 0; i < rooms.Length; i++)
                {
                    WarpClient.GetInstance().GetLiveRoomInfo(rooms[i]);
                }
            }
        }

        /// <summary>
        /// Every callback logs through here; the text accumulates for the OnGUI overlay and the
        /// last object is kept for console output.
        /// </summary>
        private void Log(object obj)
        {
            debugString += obj.ToString() + "\n";
            debugConsoleObject = obj;
            debugOnConsole = true;
        }
        #endregion

        #region ConnectionRequestListener

        /// <summary>
        /// Only records the result; the lobby join and the isConnected update wait for the next
        /// Update, which the check flag at the end triggers.
        /// </summary>
        public void onConnectDone(ConnectEvent eventObj)
        {
            Log("onConnectDone : " + eventObj.getResult());
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                isConnectionDone = true;
            }
            else
            {
                // A failed connect shows the connection-lost panel in every scene except the home
                // scene, and marks the connection as not done.
                if (Application.loadedLevel != (int)GameLevel.Home)
                {
                    print("Change Scene");
                    InGameUIManagerScript.instance.connectionLostPanel.gameObject.SetActive(true);
                }
                isConnectionDone = false;
            }

            isCheckForConnectionDone = true;
        }

        public void onInitUDPDone(byte res)
        {
            Log("onInitUDPDone : " + res);
            Debug.Log("onInitUDPDone : " + res);
        }

        /// <summary>
        /// Mirrors onConnectDone: the result is stored and Update raises onDisconnect with it on
        /// the next frame.
        /// </summary>
        public void onDisconnectDone(ConnectEvent eventObj)
        {
            Log("onDisconnectDone : " + eventObj.getResult());
            print("onDisconnectDone : " + eventObj.getResult());
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                isDisConnectionDone = true;
            }
            else
            {
                isDisConnectionDone = false;
            }

            isCheckForDisConnectionDone = true;
        }

        #endregion

        #region LobbyRequestListener

        /// <summary>
        /// The lobby is joined after every connect reply, so this is where connect completion
        /// reaches other scripts: level 3 gets onConnectionDone, every other level asks for the
        /// online users list instead.
        /// </summary>
        public void onJoinLobbyDone(LobbyEvent eventObj)
        {
            Log("onJoinLobbyDone : " + eventObj.getResult());
            if (Application.loadedLevel == 3)
            {
                RaiseOnConnectonDone(isConnectionDone);
            }
            else if (Application.loadedLevel != 3)
            {
                GetOnlinePlayers();
            }
        }

        public void onLeaveLobbyDone(LobbyEvent eventObj)
        {
            Log("onLeaveLobbyDone : " + eventObj.getResult());
        }

        public void onSubscribeLobbyDone(LobbyEvent eventObj)
        {
            Log("onSubscribeLobbyDone : " + eventObj.getResult());
        }

        public void onUnSubscribeLobbyDone(LobbyEvent eventObj)
        {
            Log("onUnSubscribeLobbyDone : " + eventObj.getResult());
        }

        public void onGetLiveLobbyInfoDone(LiveRoomInfoEvent eventObj)
        {
            Log("onGetLiveLobbyInfoDone : " + eventObj.getResult());
        }

        public void onDeleteRoomDone(RoomEvent eventObj)
        {
            Log("onDeleteRoomDone : " + eventObj.getResult());
        }

        #endregion

        #region ZoneRequestListener

        public void onGetAllRoomsDone(AllRoomsEvent eventObj)
        {
            Log("onGetAllRoomsDone : " + eventObj.getResult());
            // A failed listing raises nothing, so listeners waiting on onGetAllRooms receive no
            // answer in that case.
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                if (eventObj.getRoomIds().Length > 0)
                {
                    // The discovered count is recorded; the room-detail replies come through
                    // onGetLiveRoomInfoDone, which fills allRooms.
                    totalRoomDiscovered = eventObj.getRoomIds().Length;
                    string[] rooms = new string[eventObj.getRoomIds().Length];
                    for (int i = 0; i < eventObj.getRoomIds().Length; i++)
                    {
                        rooms[i] = eventObj.getRoomIds()[i];
                    }
                    GetAllRoomDetail(rooms);
                }
                else
                {
                    RaiseOnGetAllRooms(null);
                }
            }
        }

        public void onCreateRoomDone(RoomEvent eventObj)
        {
            Log("onCreateRoomDone : " + eventObj.getResult());
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                if (onRoomCreateDone != null)
                {
                    // The Room is built from the reply's id and name, and the subscribe that
                    // follows sets roomId once it succeeds.
                    onRoomCreateDone(new Room(eventObj.getData().getId(), eventObj.getData().getName()));
                }
                SubscribeRoom(eventObj.getData().getId());
            }
            else
            {
                if (onRoomCreateDone != null)
                {
                    onRoomCreateDone(null);
                }
            }
        }

        public void onGetOnlineUsersDone(AllUsersEvent eventObj)
        {
            Log("onGetOnlineUsersDone : " + eventObj.getResult());
            RaiseOnGetOnlineUsers(eventObj);
        }

        public void onGetLiveUserInfoDone(LiveUserInfoEvent eventObj)
        {
            Log("onGetLiveUserInfoDone : " + eventObj.getResult());
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                // Only successful lookups are passed on; failures leave onUserInfo listeners
                // without a reply for that user.
                RaiseOnUserInfo(eventObj.getCustomData());
            }
        }

        public void onSetCustomUserDataDone(LiveUserInfoEvent eventObj)
        {
            Log("onSetCustomUserDataDone : " + eventObj.getResult());
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                // Listeners receive the custom data as the server echoes it back after
                // SetCustomUserData.
                RaiseOnUpdatePlayerProperty(eventObj.getCustomData());
            }
        }

        public void onGetMatchedRoomsDone(MatchedRoomsEvent eventObj)
        {
            Log("onGetMatchedRoomsDone : " + eventObj.getResult());
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                // Only the room ids are passed on; names and properties in the RoomData are
                // dropped.
                RoomData[] roomDatas = eventObj.getRoomsData();
                string[] rooms = new string[eventObj.getRoomsData().Length];
                for (int i = 0; i < rooms.Length; i++)
                {
                    rooms[i] = roomDatas[i].getId();
                }
                RaiseOnGetMatchedRooms(rooms);
            }
        }

        public void onInvokeZoneRPCDone(RPCEvent evnt)
        {
        }

        #endregion

        #region RoomRequestListener

        public void onSubscribeRoomDone(RoomEvent eventObj)
        {
            Log("onSubscribeRoomDone : " + eventObj.getResult());
            // A successful subscribe stores roomId before notifying listeners, then asks for live
            // room info, whose reply loads currentRoomProperty and the room's users.
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                roomId = eventObj.getData().getId();
                RaiseOnRoomSubscribed(roomId);
                WarpClient.GetInstance().GetLiveRoomInfo(eventObj.getData().getId());
            }
            else if ((eventObj.getResult() == 3) && !Consts.invitationRoomID.Equals(String.Empty))
            {
                roomId = eventObj.getData().getId();
                RaiseOnRoomSubscribed(roomId);
                WarpClient.GetInstance().GetLiveRoomInfo(eventObj.getData().getId());

                Consts.invitationRoomID = string.Empty;
            }
            else if (eventObj.getResult() == 3)
            {
                CreateRoom(false);
            }
        }

        public void onUnSubscribeRoomDone(RoomEvent eventObj)
        {
            Log("onUnSubscribeRoomDone : " + eventObj.getResult());
        }

        public void onJoinRoomDone(RoomEvent eventObj)
        {
            Log("onJoinRoomDone : " + eventObj.getResult());
            // Success yields the joined Room; any other result raises onRoomJoined
            // with null.
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                RaiseOnRoomJoined(new Room(eventObj.getData().getId(), eventObj.getData().getName()));
            }
            else
            {
                RaiseOnRoomJoined(null);
            }
        }

        public void onLockPropertiesDone(byte result)
        {
            Log("onLockPropertiesDone : " + result);
        }

        public void onUnlockPropertiesDone(byte result)
        {
            Log("onUnlockPropertiesDone : " + result);
        }

        public void onLeaveRoomDone(RoomEvent eventObj)
        {
            Log("onLeaveRoomDone : " + eventObj.getResult());
            // Listeners get this player's id on success and an empty string
            // on failure.
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                // With this player the only one listed, the leave is marked as chosen by the
                // button so that the room is not subscribed again below.
                if (GameManager.Instance.playerList.Count == 1)
                {
                    UIManager.Instance.pausePanel.isLeaveRoomButtonClicked = true;
                }
                RaiseOnLeaveRoom(playerId);
                // Unless the leave came from the pause panel's button, the same room id from the
                // reply is subscribed again, keeping this client on that room after leaving it.
                if (!UIManager.Instance.pausePanel.isLeaveRoomButtonClicked)
                {
                    SubscribeRoom(eventObj.getData().getId());
                }
            }
            else
            {
                RaiseOnLeaveRoom(string.Empty);
            }
        }

        public void onGetLiveRoomInfoDone(LiveRoomInfoEvent eventObj)
        {
            Log("onGetLiveRoomInfoDone : " + eventObj.getResult());
            // The result is logged before this check, so the check does not guard that first call.
            if (eventObj != null)
            {
                // While GetAllRooms gathers its list, each answer is one room of it, not the
                // current room; the last one hands on the whole list.
                if (totalRoomDiscovered > 0)
                {
                    allRooms.Add(new Room(eventObj.getData().getId(), eventObj.getData().getName()));
                    if (allRooms.Count == totalRoomDiscovered)
                    {
                        totalRoomDiscovered = 0;
                        RaiseOnGetAllRooms(allRooms.ToArray());
                    }
                    return;
                }
                // Each joined user's data is requested separately; every reply arrives in
                // onGetLiveUserInfoDone and raises onUserInfo.
                if (eventObj.getJoinedUsers() != null)
                {
                    for (int i = 0; i < eventObj.getJoinedUsers().Length; i++)
                    {
                        WarpClient.GetInstance().GetLiveUserInfo(eventObj.getJoinedUsers()[i]);
                    }
                }
                currentRoomProperty = eventObj.getProperties();
                // Requires both dealer keys in the room properties, as set by CreateRoom; values
                // are parsed from their string form.
                DealerManagerScript.instance.setDealer(int.Parse(currentRoomProperty[Constants.ROOM_PROP_DEALER_NUM].ToString()));
                DealerManagerScript.instance.SetTotalTip(long.Parse(currentRoomProperty[Constants.ROOM_PROP_CURRENT_DEALER_TOTAL_TIP].ToString()));
                // With no joined users reported, this player's own custom property is set through
                // GameManager, using FB id, name and picture when FB.IsLoggedIn, otherwise the
                // local id, name and player index with an empty picture.
                if (eventObj.getJoinedUsers() == null)
                {
                    GameManager.Instance.SetPlayerCustomProperty(FB.IsLoggedIn ? FB.UserId : Instance.playerId, FB.IsLoggedIn ? FacebookLoginScript.Instance._fbFullName : DataManagerScript.getCurrentPlayerName(), 0, FB.IsLoggedIn ? -1 : DataManagerScript.getCurrentPlayerIndex(), FB.IsLoggedIn ? FacebookLoginScript.Instance.profilePicLink : string.Empty, Consts.totalHandsPlayed, Consts.totalHandsWon);
                }
            }
        }

        public void onSetCustomRoomDataDone(LiveRoomInfoEvent eventObj)
        {
            Log("onSetCustomRoomDataDone : " + eventObj.getResult());
        }

        /// <summary>
        /// Only logs; currentRoomProperty is refreshed by the onUserChangeRoomProperty
        /// notification, not by this reply.
        /// </summary>
        public void onUpdatePropertyDone(LiveRoomInfoEvent eventObj)
        {
            Log("onUpdatePropertyDone : " + eventObj.getResult());
            if (eventObj.getResult() == WarpResponseResultCode.SUCCESS)
            {
                Log("UpdateProperty event received with success status");
            }
            else
            {
                Log("Update Propert event received with fail status. Status is :" + eventObj.getResult());
            }
        }

        #endregion

        #region ChatRequestListener
        public void onInvokeRoomRPCDone(RPCEvent evnt)
        {
            Log("RPC Done ::" + evnt);
        }
        public void onSendChatDone(byte result)
        {
            Log("onSendChatDone result : " + result);
        }

        public void onSendPrivateChatDone(byte result)
        {
            Log("onSendPrivateChatDone : " + result);
        }
        #endregion

        #region UpdateRequestListener

        public void onSendUpdateDone(byte result)
        {
            Log("onSendUpdateDone : " + result);
        }

        #endregion

        #region NotifyListener

        public void onRoomCreated(RoomData eventObj)
        {
            Log("onRoomCreated");
        }

        public void onRoomDestroyed(RoomData eventObj)
        {
            Log("onRoomDestroyed");
        }

        /// <summary>
        /// Passes another user's name through the same onLeaveRoom event that also carries this
        /// player's own leave result.
        /// </summary>
        public void onUserLeftRoom(RoomData eventObj, string username)
        {
            Log("onUserLeftRoom : " + username);
            RaiseOnLeaveRoom(username);
        }

        public void onUserJoinedRoom(RoomData eventObj, string username)
        {
            Log("onUserJoinedRoom : " + username + " Result : " + eventObj.getRoomOwner());
            // Only other users are fetched, since this player's own data is set locally rather
            // than read back.
            if (playerId != username)
            {
                WarpClient.GetInstance().GetLiveUserInfo(username);
            }
        }

        public void onUserLeftLobby(LobbyData eventObj, string username)
        {
            Log("onUserLeftLobby : " + username);
        }

        public void onUserJoinedLobby(LobbyData eventObj, string username)
        {
            Log("onUserJoinedLobby : " + username);
            RaiseOnNewUserJoinedLobby(username);
        }

        /// <summary>
        /// The dealer is shown as "You" when this player changed the properties, otherwise by the
        /// sender's name from GameManager, which must list the sender or the lookup's result is
        /// dereferenced anyway.
        /// </summary>
        public void onUserChangeRoomProperty(RoomData roomData, string sender, Dictionary<string, object> properties, Dictionary<string, string> lockedPropertiesTable)
        {
            Log("onUserChangeRoomProperty : " + sender);
            int dealerNum = int.Parse(properties[Constants.ROOM_PROP_DEALER_NUM].ToString());
            string dealer = sender == playerId ? "You" : GameManager.Instance.GetPlayerByPlayerID(sender).playerName;
            DealerManagerScript.instance.ChangeDealerSprite(dealer, dealerNum);
            long totalTip = long.Parse(properties[Constants.ROOM_PROP_CURRENT_DEALER_TOTAL_TIP].ToString());
            DealerManagerScript.instance.SetTotalTip(totalTip);
            // Stored last, so the next dealer or tip update sends these properties as received
            // from the server.
            currentRoomProperty = properties;
        }

        public void onPrivateChatReceived(string sender, string message)
        {
            Log("onPrivateChatReceived : " + sender);
            // Every private chat must be ServerChat JSON; states other than the three handled here
            // are ignored.
            var chat = JsonConvert.DeserializeObject<ServerChat>(message);
            if (chat.networkMessageState == NetworkMessageState.FBFriendInvitation)
            {
                RaiseOnFriendInvitationReceived(sender, JsonConvert.DeserializeObject<FriendInvitationTemplete>(chat.chatMessage));
            }
            else if (chat.networkMessageState == NetworkMessageState.FBInvitationReject)
            {
                GameManager.Instance.SetInvitationRejectMessage(chat.chatMessage);
            }
            else if (chat.networkMessageState == NetworkMessageState.ConnectNotification)
            {
                InviteFriends.Instance.ConnectNotification(sender);
            }
        }

        public void onMoveCompleted(MoveEvent move)
        {
            Log("onMoveCompleted by : " + move.getSender());
            RaiseOnMoveComplete(move);
        }

        public void onChatReceived(ChatEvent eventObj)
        {
            Log(eventObj.getSender() + " sent Message : " + eventObj.getMessage());
            // The raw message is converted by ServerChat.ToGameChat before listeners receive it.
            ServerChat chat = ServerChat.ToGameChat(eventObj.getMessage());
            RaiseOnNetworkChatReceived(chat);
        }

        public void onUpdatePeersReceived(UpdateEvent eventObj)
        {
            Log("onUpdatePeersReceived");
            Log("isUDP " + eventObj.getIsUdp());
        }

        /// <summary>
        /// This overload only logs the room id, the sender and each key and value; the dealer and
        /// tip handling is in the four-argument overload.
        /// </summary>
        public void onUserChangeRoomProperty(RoomData roomData, string sender, Dictionary<string, object> properties)
        {
            Log("Notification for User Changed Room Property received");
            Log(roomData.getId());
            Log(sender);
            foreach (KeyValuePair<string, object> pair in properties)
            {
                Log("KEY:" + pair.Key);
                Log("VALUE:" + pair.Value.ToString());
            }
        }

        public void onUserPaused(string locid, bool isLobby, string username)
        {
        }

        public void onUserResumed(string locid, bool isLobby, string username)
        {
        }

        /// <summary>
        /// The next turn's user is handed on as the game starter to onGameStart.
        /// </summary>
        public void onGameStarted(string sender, string roomId, string nextTurn)
        {
            Log("Game Started By : " + sender + " From Room : " + roomId + " And next turn user : " + nextTurn);
            RaiseOnGameStart(nextTurn);
        }

        /// <summary>
        /// Listeners get no sender or room id, only the signal that the game stopped.
        /// </summary>
        public void onGameStopped(string sender, string roomId)
        {
            Log("***** Game Stopped");
            RaiseOnGameStopped();
        }

        #endregion
    }
}
