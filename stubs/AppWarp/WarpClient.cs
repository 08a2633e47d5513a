// Stand-in for the AppWarp client (WarpClient): talks to the stand-in server (stubs/Server/WarpServer.cs)
// over loopback, at env WARP_SERVER (host:port, default 127.0.0.1:12346), never at the address the game
// passes to initialize. Answers and notifications reach the listeners only inside Update().
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.message;

namespace com.shephertz.app42.gaming.multiplayer.client
{
    /// <summary>
    /// Only two codes are defined here; AppWarp's class lists more, such as authentication and
    /// bad-request errors.
    /// </summary>
    public static class WarpResponseResultCode
    {
        public const byte SUCCESS = 0;
        /// <summary>No connection to the server, or it was lost.</summary>
        public const byte CONNECTION_ERROR = 5;
    }

    /// <summary>
    /// Offers no room deletion, property locking or UDP requests, which AppWarp's WarpClient has.
    /// </summary>
    public class WarpClient
    {
        private static WarpClient instance;

        private readonly object gate = new object();
        private readonly Queue<Action> pending = new Queue<Action>();
        private string host;
        private int port;
        private TcpClient tcp;
        private StreamWriter writer;
        // Set when the server's answer to connect says success: until then requests fail at once.
        private bool connected;

        private readonly List<ConnectionRequestListener> connectionListeners = new List<ConnectionRequestListener>();
        private readonly List<ChatRequestListener> chatListeners = new List<ChatRequestListener>();
        private readonly List<LobbyRequestListener> lobbyListeners = new List<LobbyRequestListener>();
        private readonly List<NotifyListener> notifyListeners = new List<NotifyListener>();
        private readonly List<RoomRequestListener> roomListeners = new List<RoomRequestListener>();
        private readonly List<ZoneRequestListener> zoneListeners = new List<ZoneRequestListener>();

        /// <summary>
        /// Host and port are ignored: the server is env WARP_SERVER. Calling again keeps the listeners
        /// and any open connection.
        /// </summary>
        public static void initialize(string appKey, string host, int port) => GetInstance().ReadServerSetting();

        public static WarpClient GetInstance() => instance ??= new WarpClient();

        private WarpClient() => ReadServerSetting();

        private void ReadServerSetting()
        {
            string server = Environment.GetEnvironmentVariable("WARP_SERVER");
            if (string.IsNullOrEmpty(server)) server = "127.0.0.1:12346";
            int colon = server.LastIndexOf(':');
            host = server.Substring(0, colon);
            port = int.Parse(server.Substring(colon + 1));
        }

        public void AddConnectionRequestListener(ConnectionRequestListener l) => Add(connectionListeners, l);
        public void AddChatRequestListener(ChatRequestListener l) => Add(chatListeners, l);
        public void AddLobbyRequestListener(LobbyRequestListener l) => Add(lobbyListeners, l);
        public void AddNotificationListener(NotifyListener l) => Add(notifyListeners, l);
        public void AddRoomRequestListener(RoomRequestListener l) => Add(roomListeners, l);
        /// <summary>
        /// Does nothing, so the listener is never kept; AppWarp registers it to receive the answers
        /// to updates sent to peers.
        /// </summary>
        public void AddUpdateRequestListener(UpdateRequestListener l) { }
        public void AddZoneRequestListener(ZoneRequestListener l) => Add(zoneListeners, l);
        public void RemoveConnectionRequestListener(ConnectionRequestListener l) => connectionListeners.Remove(l);
        public void RemoveChatRequestListener(ChatRequestListener l) => chatListeners.Remove(l);
        public void RemoveLobbyRequestListener(LobbyRequestListener l) => lobbyListeners.Remove(l);
        public void RemoveNotificationListener(NotifyListener l) => notifyListeners.Remove(l);
        public void RemoveRoomRequestListener(RoomRequestListener l) => roomListeners.Remove(l);
        /// <summary>
        /// Likewise does nothing, since no update listener is ever stored.
        /// </summary>
        public void RemoveUpdateRequestListener(UpdateRequestListener l) { }
        public void RemoveZoneRequestListener(ZoneRequestListener l) => zoneListeners.Remove(l);

        /// <summary>Delivers what was queued before this call, in order, on the caller's thread.</summary>
        public void Update()
        {
            int count;
            lock (gate) count = pending.Count;
            for (int i = 0; i < count; i++)
            {
                Action next;
                lock (gate) next = pending.Dequeue();
                next();
            }
        }

        #region Requests

        /// <summary>Opens the socket at once, so requests sent right after follow the connect in order.</summary>
        public void Connect(string userName, string authData)
        {
            Close();
            var client = new TcpClient();
            try
            {
                client.Connect(host, port);
            }
            catch (SocketException)
            {
                client.Dispose();
                Queue(() => Each(connectionListeners, l => l.onConnectDone(new ConnectEvent(Error))));
                return;
            }
            lock (gate)
            {
                tcp = client;
                writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            }
            new Thread(() => Read(client)) { IsBackground = true, Name = "WarpClient reader" }.Start();
            // authData is not sent, so only the user name reaches the server; AppWarp passes
            // authData on with the connect request for the server's authentication.
            Send(WarpMessage.Request("connect", new { user = userName }),
                () => Each(connectionListeners, l => l.onConnectDone(new ConnectEvent(Error))), true);
        }

        public void Disconnect()
        {
            bool sent = Send(WarpMessage.Request("disconnect"), null);
            Close();
            byte result = sent ? WarpResponseResultCode.SUCCESS : WarpResponseResultCode.CONNECTION_ERROR;
            Queue(() => Each(connectionListeners, l => l.onDisconnectDone(new ConnectEvent(result))));
        }

        public void JoinLobby() =>
            Send(WarpMessage.Request("joinLobby"), () => Each(lobbyListeners, l => l.onJoinLobbyDone(new LobbyEvent(Error))));

        public void GetOnlineUsers() =>
            Send(WarpMessage.Request("getOnlineUsers"), () => Each(zoneListeners, l => l.onGetOnlineUsersDone(new AllUsersEvent(Error, new string[0]))));

        public void GetAllRooms() =>
            Send(WarpMessage.Request("getAllRooms"), () => Each(zoneListeners, l => l.onGetAllRoomsDone(new AllRoomsEvent(Error, new string[0]))));

        public void GetRoomWithProperties(Dictionary<string, object> properties) =>
            Send(WarpMessage.Request("getRoomWithProperties", new { props = properties }),
                () => Each(zoneListeners, l => l.onGetMatchedRoomsDone(new MatchedRoomsEvent(Error, new RoomData[0]))));

        public void CreateTurnRoom(string name, string owner, int maxUsers, Dictionary<string, object> tableProperties, int turnTime) =>
            Send(WarpMessage.Request("createTurnRoom", new { name, owner, maxUsers, props = tableProperties, turnTime }),
                () => Each(zoneListeners, l => l.onCreateRoomDone(new RoomEvent(Error, new RoomData(null, name, owner)))));

        public void SubscribeRoom(string roomId) =>
            Send(WarpMessage.Request("subscribeRoom", new { room = roomId }), () => Each(roomListeners, l => l.onSubscribeRoomDone(RoomError(roomId))));

        public void JoinRoom(string roomId) =>
            Send(WarpMessage.Request("joinRoom", new { room = roomId }), () => Each(roomListeners, l => l.onJoinRoomDone(RoomError(roomId))));

        public void LeaveRoom(string roomId) =>
            Send(WarpMessage.Request("leaveRoom", new { room = roomId }), () => Each(roomListeners, l => l.onLeaveRoomDone(RoomError(roomId))));

        public void GetLiveRoomInfo(string roomId) =>
            Send(WarpMessage.Request("getLiveRoomInfo", new { room = roomId }), () => Each(roomListeners, l => l.onGetLiveRoomInfoDone(RoomInfoError())));

        public void UpdateRoomProperties(string roomId, Dictionary<string, object> tableProperties, List<string> removeArray) =>
            Send(WarpMessage.Request("updateRoomProperties", new { room = roomId, props = tableProperties, remove = removeArray }),
                () => Each(roomListeners, l => l.onUpdatePropertyDone(RoomInfoError())));

        public void SetCustomUserData(string userName, string customData) =>
            Send(WarpMessage.Request("setCustomUserData", new { user = userName, data = customData }),
                () => Each(zoneListeners, l => l.onSetCustomUserDataDone(new LiveUserInfoEvent(Error, null))));

        public void GetLiveUserInfo(string userName) =>
            Send(WarpMessage.Request("getLiveUserInfo", new { user = userName }),
                () => Each(zoneListeners, l => l.onGetLiveUserInfoDone(new LiveUserInfoEvent(Error, null))));

        public void SendChat(string message) =>
            Send(WarpMessage.Request("chat", new { message }), () => Each(chatListeners, l => l.onSendChatDone(Error)));

        public void sendPrivateChat(string userName, string message) =>
            Send(WarpMessage.Request("privateChat", new { user = userName, message }), () => Each(chatListeners, l => l.onSendPrivateChatDone(Error)));

        /// <summary>The move goes to the room last subscribed or joined; no listener here has an answer for it.</summary>
        public void sendMove(string moveData) => Send(WarpMessage.Request("move", new { data = moveData }), null);

        #endregion

        #region Connection

        private const byte Error = WarpResponseResultCode.CONNECTION_ERROR;

        private static RoomEvent RoomError(string roomId) => new RoomEvent(Error, new RoomData(roomId, null, null));

        private static LiveRoomInfoEvent RoomInfoError() => new LiveRoomInfoEvent(Error, new RoomData(null, null, null), null, new Dictionary<string, object>());

        /// <summary>Writes one request line; when there is no connection, queues onError instead.</summary>
        private bool Send(WarpMessage request, Action onError, bool connecting = false)
        {
            lock (gate)
            {
                try
                {
                    if (writer != null && (connected || connecting))
                    {
                        writer.WriteLine(request.ToLine());
                        return true;
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
            if (onError != null) Queue(onError);
            return false;
        }

        /// <summary>Closes the connection on purpose: its reader then queues nothing more.</summary>
        private void Close()
        {
            TcpClient old;
            lock (gate)
            {
                old = tcp;
                tcp = null;
                writer = null;
                connected = false;
            }
            old?.Close();
        }

        private void Read(TcpClient client)
        {
            try
            {
                var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false));
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    var message = WarpMessage.Parse(line);
                    lock (gate)
                    {
                        if (tcp != client) return;
                        if (message != null && message.Callback == "onConnectDone") connected = message.Result == WarpResponseResultCode.SUCCESS;
                        if (message != null) pending.Enqueue(() => Deliver(message));
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            lock (gate)
            {
                if (tcp != client) return;
                tcp = null;
                writer = null;
                connected = false;
            }
            client.Close();
            Queue(() => Each(connectionListeners, l => l.onConnectDone(new ConnectEvent(Error))));
        }

        private void Queue(Action action)
        {
            lock (gate) pending.Enqueue(action);
        }

        private static void Add<T>(List<T> list, T listener)
        {
            if (!list.Contains(listener)) list.Add(listener);
        }

        private static void Each<T>(List<T> list, Action<T> call)
        {
            foreach (var listener in list.ToArray()) call(listener);
        }

        /// <summary>Calls the listener method that a server line names in "cb"; unknown names are ignored.</summary>
        private void Deliver(WarpMessage m)
        {
            byte r = m.Result;
            switch (m.Callback)
            {
                case "onConnectDone": Each(connectionListeners, l => l.onConnectDone(new ConnectEvent(r))); break;
                case "onJoinLobbyDone": Each(lobbyListeners, l => l.onJoinLobbyDone(new LobbyEvent(r))); break;
                case "onGetOnlineUsersDone": Each(zoneListeners, l => l.onGetOnlineUsersDone(new AllUsersEvent(r, m.Strings("users") ?? new string[0]))); break;
                case "onGetAllRoomsDone": Each(zoneListeners, l => l.onGetAllRoomsDone(new AllRoomsEvent(r, m.Strings("roomIds") ?? new string[0]))); break;
                case "onGetMatchedRoomsDone": Each(zoneListeners, l => l.onGetMatchedRoomsDone(new MatchedRoomsEvent(r, m.Rooms("rooms")))); break;
                case "onCreateRoomDone": Each(zoneListeners, l => l.onCreateRoomDone(new RoomEvent(r, m.Room()))); break;
                case "onGetLiveUserInfoDone": Each(zoneListeners, l => l.onGetLiveUserInfoDone(new LiveUserInfoEvent(r, m.Text("customData")))); break;
                case "onSetCustomUserDataDone": Each(zoneListeners, l => l.onSetCustomUserDataDone(new LiveUserInfoEvent(r, m.Text("customData")))); break;
                case "onSubscribeRoomDone": Each(roomListeners, l => l.onSubscribeRoomDone(new RoomEvent(r, m.Room()))); break;
                case "onJoinRoomDone": Each(roomListeners, l => l.onJoinRoomDone(new RoomEvent(r, m.Room()))); break;
                case "onLeaveRoomDone": Each(roomListeners, l => l.onLeaveRoomDone(new RoomEvent(r, m.Room()))); break;
                case "onGetLiveRoomInfoDone": Each(roomListeners, l => l.onGetLiveRoomInfoDone(new LiveRoomInfoEvent(r, m.Room(), m.Strings("users"), m.Props("props")))); break;
                case "onUpdatePropertyDone": Each(roomListeners, l => l.onUpdatePropertyDone(new LiveRoomInfoEvent(r, m.Room(), m.Strings("users"), m.Props("props")))); break;
                case "onSendChatDone": Each(chatListeners, l => l.onSendChatDone(r)); break;
                case "onSendPrivateChatDone": Each(chatListeners, l => l.onSendPrivateChatDone(r)); break;
                case "onUserJoinedLobby": Each(notifyListeners, l => l.onUserJoinedLobby(new LobbyData(), m.Text("user"))); break;
                case "onUserLeftLobby": Each(notifyListeners, l => l.onUserLeftLobby(new LobbyData(), m.Text("user"))); break;
                case "onUserJoinedRoom": Each(notifyListeners, l => l.onUserJoinedRoom(m.Room(), m.Text("user"))); break;
                case "onUserLeftRoom": Each(notifyListeners, l => l.onUserLeftRoom(m.Room(), m.Text("user"))); break;
                case "onUserChangeRoomProperty":
                    Each(notifyListeners, l => l.onUserChangeRoomProperty(m.Room(), m.Text("sender"), m.Props("props"), Locked(m.Props("locked"))));
                    break;
                case "onChatReceived": Each(notifyListeners, l => l.onChatReceived(new ChatEvent(m.Text("sender"), m.Text("message")))); break;
                case "onPrivateChatReceived": Each(notifyListeners, l => l.onPrivateChatReceived(m.Text("sender"), m.Text("message"))); break;
                case "onMoveCompleted": Each(notifyListeners, l => l.onMoveCompleted(new MoveEvent(m.Text("sender"), m.Text("moveData"), m.Text("nextTurn")))); break;
                case "onGameStarted": Each(notifyListeners, l => l.onGameStarted(m.Text("sender"), m.Text("roomId"), m.Text("nextTurn"))); break;
            }
        }

        private static Dictionary<string, string> Locked(Dictionary<string, object> props)
        {
            var locked = new Dictionary<string, string>();
            foreach (var p in props) locked[p.Key] = p.Value?.ToString();
            return locked;
        }

        #endregion
    }
}
