// Stand-in for the AppWarp multiplayer server (the cloud the game's WarpClient reaches), on 127.0.0.1
// only; the AppWarp client stand-in (stubs/AppWarp) talks to it over loopback. Plain: it holds state
// and answers from it, no game rules.
//
// One JSON object a line each way, UTF-8. Requests have "op", answers and notifications "cb" (the
// listener method they are delivered to). By hand, e.g. `nc 127.0.0.1 12346`:
//   {"op":"connect","user":"dealer"}
//   {"op":"chat","room":"1","message":{"networkMessageState":"CountDounStart","chatMessage":""}}
//   {"op":"startGame","room":"1","nextTurn":"alice"}
//   {"op":"serve","room":"1"}   then the players' moves come to this client, which sends each result:
//   {"op":"move","room":"1","sender":"alice","data":{"userId":"alice","isMove":true,"betAmount":100,"potAmount":300,"totalChips":4900,"card":7}}
// A "message" or "data" that is a JSON object instead of a string is sent on as its JSON text.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer;

public sealed class WarpServer : IDisposable
{
    private const int Success = 0, NotFound = 3, Refused = 4;

    private sealed class Session
    {
        public TcpClient Tcp;
        public StreamWriter Out;
        public string User;        // null until connected
        public string Room;        // room last subscribed or joined
        public string CustomData;
    }

    private sealed class TurnRoom
    {
        public string Id, Name, Owner;
        public int MaxUsers;
        public JObject Props = new JObject();
        public List<string> Joined = new List<string>();
        public List<string> Subscribers = new List<string>();
        public string GameServer;
    }

    private readonly TcpListener listener;
    private readonly object gate = new object();
    private readonly List<Session> sockets = new List<Session>();
    private readonly Dictionary<string, Session> users = new Dictionary<string, Session>();
    private readonly List<string> lobby = new List<string>();
    private readonly List<TurnRoom> rooms = new List<TurnRoom>();
    private int lastRoomId;

    public int Port { get; }

    private WarpServer(TcpListener listener)
    {
        this.listener = listener;
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>Listens on 127.0.0.1:port (0 picks a free port).</summary>
    public static WarpServer Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        var server = new WarpServer(listener);
        new Thread(server.Accept) { IsBackground = true, Name = "WarpServer accept" }.Start();
        return server;
    }

    public void Dispose()
    {
        listener.Stop();
        lock (gate)
        {
            foreach (var s in sockets) s.Tcp.Close();
        }
    }

    private void Accept()
    {
        try
        {
            while (true)
            {
                var tcp = listener.AcceptTcpClient();
                var s = new Session { Tcp = tcp, Out = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
                lock (gate) sockets.Add(s);
                new Thread(() => Serve(s)) { IsBackground = true, Name = "WarpServer session" }.Start();
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
    }

    private void Serve(Session s)
    {
        try
        {
            var reader = new StreamReader(s.Tcp.GetStream(), new UTF8Encoding(false));
            for (string line; (line = reader.ReadLine()) != null;)
            {
                if (line.Trim().Length == 0) continue;
                lock (gate)
                {
                    try
                    {
                        Handle(s, line);
                    }
                    catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidCastException || e is OverflowException)
                    {
                        Reply(s, "error", new { result = Refused, message = e.Message });
                    }
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        lock (gate)
        {
            Drop(s);
            sockets.Remove(s);
        }
        s.Tcp.Close();
    }

    private void Handle(Session s, string line)
    {
        JObject req;
        try
        {
            req = JToken.ReadFrom(new JsonTextReader(new StringReader(line)) { DateParseHandling = DateParseHandling.None }) as JObject;
        }
        catch (JsonException)
        {
            req = null;
        }
        string op = (string)req?["op"];
        if (req == null || op == null)
        {
            Reply(s, "error", new { result = Refused, message = "expected a JSON object with \"op\"" });
            return;
        }
        if (op != "connect" && s.User == null)
        {
            Reply(s, "error", new { result = Refused, message = "send {\"op\":\"connect\",\"user\":\"name\"} first" });
            return;
        }
        string user = s.User;
        TurnRoom room = Find((string)req["room"]);
        switch (op)
        {
            case "connect":
                Connect(s, (string)req["user"]);
                break;
            case "disconnect":
                Reply(s, "onDisconnectDone", new { result = Success });
                Drop(s);
                s.Tcp.Close();
                break;
            case "joinLobby":
                if (!lobby.Contains(user))
                {
                    Notify(lobby, "onUserJoinedLobby", new { user });
                    lobby.Add(user);
                }
                Reply(s, "onJoinLobbyDone", new { result = Success });
                break;
            case "getOnlineUsers":
                Reply(s, "onGetOnlineUsersDone", new { result = Success, users = users.Keys.ToArray() });
                break;
            case "getAllRooms":
                Reply(s, "onGetAllRoomsDone", new { result = Success, roomIds = rooms.Select(r => r.Id).ToArray() });
                break;
            case "getRoomWithProperties":
                var wanted = req["props"] as JObject ?? new JObject();
                var matched = rooms.Where(r => wanted.Properties().All(p => r.Props.TryGetValue(p.Name, out var v) && Same(v, p.Value)));
                Reply(s, "onGetMatchedRoomsDone", new { result = Success, rooms = matched.Select(Data).ToArray() });
                break;
            // Any turn-time field in the request is ignored and no turn timer runs, so a turn
            // never passes on its own. An AppWarp turn room created with a turn time passes the
            // turn when that time runs out.
            case "createTurnRoom":
                var created = new TurnRoom
                {
                    Id = (++lastRoomId).ToString(),
                    Owner = (string)req["owner"] ?? user,
                    MaxUsers = (int?)req["maxUsers"] ?? 0,
                    Props = req["props"] as JObject ?? new JObject(),
                };
                created.Name = (string)req["name"] ?? created.Id;
                rooms.Add(created);
                Reply(s, "onCreateRoomDone", new { result = Success, room = Data(created) });
                break;
            case "subscribeRoom":
                if (room == null)
                {
                    Reply(s, "onSubscribeRoomDone", new { result = NotFound, room = new { id = (string)req["room"] } });
                    break;
                }
                if (!room.Subscribers.Contains(user)) room.Subscribers.Add(user);
                s.Room = room.Id;
                Reply(s, "onSubscribeRoomDone", new { result = Success, room = Data(room) });
                break;
            case "joinRoom":
                if (room == null || (!room.Joined.Contains(user) && room.MaxUsers > 0 && room.Joined.Count >= room.MaxUsers))
                {
                    Reply(s, "onJoinRoomDone", new { result = room == null ? NotFound : Refused, room = new { id = (string)req["room"] } });
                    break;
                }
                s.Room = room.Id;
                Reply(s, "onJoinRoomDone", new { result = Success, room = Data(room) });
                if (!room.Joined.Contains(user))
                {
                    room.Joined.Add(user);
                    Notify(room.Subscribers, "onUserJoinedRoom", new { room = Data(room), user });
                }
                break;
            case "leaveRoom":
                if (room == null || !room.Joined.Remove(user))
                {
                    Reply(s, "onLeaveRoomDone", new { result = room == null ? NotFound : Refused, room = new { id = (string)req["room"] } });
                    break;
                }
                Reply(s, "onLeaveRoomDone", new { result = Success, room = Data(room) });
                Notify(room.Subscribers, "onUserLeftRoom", new { room = Data(room), user });
                break;
            case "getLiveRoomInfo":
                Reply(s, "onGetLiveRoomInfoDone", RoomInfo(room, (string)req["room"]));
                break;
            case "updateRoomProperties":
                if (room != null)
                {
                    var changed = req["props"] as JObject ?? new JObject();
                    foreach (var p in changed.Properties()) room.Props[p.Name] = p.Value.DeepClone();
                    foreach (var key in req["remove"] as JArray ?? new JArray()) room.Props.Remove((string)key);
                    Reply(s, "onUpdatePropertyDone", RoomInfo(room, null));
                    Notify(room.Subscribers, "onUserChangeRoomProperty", new { room = Data(room), sender = user, props = changed, locked = new JObject() });
                }
                else
                {
                    Reply(s, "onUpdatePropertyDone", RoomInfo(null, (string)req["room"]));
                }
                break;
            case "getLiveUserInfo":
            case "setCustomUserData":
                bool set = op == "setCustomUserData";
                string name = (string)req["user"] ?? user;
                users.TryGetValue(name, out var target);
                if (target != null && set) target.CustomData = Text(req["data"]);
                Reply(s, set ? "onSetCustomUserDataDone" : "onGetLiveUserInfoDone",
                    new { result = target == null ? NotFound : Success, user = name, customData = target?.CustomData });
                break;
            case "chat":
                room ??= Find(s.Room);
                Reply(s, "onSendChatDone", new { result = room == null ? NotFound : Success });
                if (room != null) Notify(room.Subscribers, "onChatReceived", new { sender = user, message = Text(req["message"]), roomId = room.Id });
                break;
            case "privateChat":
                users.TryGetValue((string)req["user"] ?? "", out var to);
                Reply(s, "onSendPrivateChatDone", new { result = to == null ? NotFound : Success });
                if (to != null) Reply(to, "onPrivateChatReceived", new { sender = user, message = Text(req["message"]) });
                break;
            case "serve":
                // The game's own server (played by hand) takes the room's moves and sends their results.
                if (room != null) room.GameServer = user;
                Reply(s, "onServeDone", new { result = room == null ? NotFound : Success });
                break;
            // Any connected user may send a move at any time, and the next turn comes from the
            // request or from join order. An AppWarp turn room takes a move only from the user
            // whose turn it is.
            case "move":
                room ??= Find(s.Room);
                Reply(s, "onSendMoveDone", new { result = room == null ? NotFound : Success });
                if (room != null)
                {
                    string sender = user == room.GameServer ? (string)req["sender"] ?? user : user;
                    int i = room.Joined.IndexOf(sender);   // not joined: the next turn is the first joined user
                    string nextTurn = (string)req["nextTurn"] ?? (room.Joined.Count == 0 ? null : room.Joined[(i + 1) % room.Joined.Count]);
                    var served = room.GameServer != null && user != room.GameServer && users.ContainsKey(room.GameServer);
                    Notify(served ? new List<string> { room.GameServer } : room.Subscribers, "onMoveCompleted",
                        new { sender, moveData = Text(req["data"]), roomId = room.Id, nextTurn });
                }
                break;
            case "startGame":
                room ??= Find(s.Room);
                Reply(s, "onStartGameDone", new { result = room == null ? NotFound : Success });
                if (room != null)
                {
                    string nextTurn = (string)req["nextTurn"] ?? room.Joined.FirstOrDefault();
                    Notify(room.Subscribers, "onGameStarted", new { sender = user, roomId = room.Id, nextTurn });
                }
                break;
            default:
                Reply(s, "error", new { result = Refused, message = "unknown op: " + op });
                break;
        }
    }

    /// <summary>
    /// Only a non-empty name is checked: no API key or signature is asked for, while the AppWarp
    /// cloud checks the app's keys when a client connects.
    /// </summary>
    private void Connect(Session s, string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            Reply(s, "onConnectDone", new { result = Refused });
            return;
        }
        Drop(s);   // connecting again on the same socket starts a fresh session
        if (users.TryGetValue(name, out var old))
        {
            Drop(old);
            old.Tcp.Close();
        }
        users[name] = s;
        s.User = name;
        Reply(s, "onConnectDone", new { result = Success });
    }

    /// <summary>The session's user leaves its rooms, its subscriptions, the lobby and the online list.</summary>
    private void Drop(Session s)
    {
        string user = s.User;
        if (user == null) return;
        s.User = null;
        s.Room = null;
        s.CustomData = null;
        if (users.TryGetValue(user, out var current) && current == s) users.Remove(user);
        foreach (var room in rooms)
        {
            room.Subscribers.Remove(user);
            if (room.Joined.Remove(user)) Notify(room.Subscribers, "onUserLeftRoom", new { room = Data(room), user });
        }
        if (lobby.Remove(user)) Notify(lobby, "onUserLeftLobby", new { user });
    }

    private TurnRoom Find(string id) => id == null ? null : rooms.Find(r => r.Id == id);

    private static JObject Data(TurnRoom r) => new JObject { ["id"] = r.Id, ["name"] = r.Name, ["owner"] = r.Owner, ["maxUsers"] = r.MaxUsers };

    /// <summary>Live room info: joined users in join order (null when none) and the properties.</summary>
    private static object RoomInfo(TurnRoom r, string askedId) => r == null
        ? new { result = NotFound, room = new { id = askedId }, users = (string[])null, props = new JObject() }
        : new { result = Success, room = Data(r), users = r.Joined.Count == 0 ? null : r.Joined.ToArray(), props = r.Props };

    /// <summary>Equal JSON values; numbers compare by value, so 50 and 50.0 match.</summary>
    private static bool Same(JToken a, JToken b)
    {
        bool number(JToken t) => t.Type == JTokenType.Integer || t.Type == JTokenType.Float;
        if (number(a) && number(b)) return (double)a == (double)b;
        return JToken.DeepEquals(a, b);
    }

    /// <summary>A text field: a string as is, other JSON as its compact text.</summary>
    private static string Text(JToken t) =>
        t == null || t.Type == JTokenType.Null ? null : t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);

    private void Notify(IEnumerable<string> names, string cb, object fields)
    {
        foreach (var name in names.ToArray())
        {
            if (users.TryGetValue(name, out var s)) Reply(s, cb, fields);
        }
    }

    private static void Reply(Session s, string cb, object fields)
    {
        var line = JObject.FromObject(fields);
        line.AddFirst(new JProperty("cb", cb));
        try
        {
            s.Out.WriteLine(line.ToString(Formatting.None));
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        catch (InvalidOperationException) { }
    }
}
