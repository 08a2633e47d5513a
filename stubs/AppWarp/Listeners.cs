// Stand-in for the AppWarp client (its listener interfaces): the stand-in WarpClient talks to the
// stand-in server (stubs/Server/WarpServer.cs) over loopback and calls these from WarpClient.Update().
using System.Collections.Generic;
using com.shephertz.app42.gaming.multiplayer.client.events;

namespace com.shephertz.app42.gaming.multiplayer.client.listener
{
    public interface ConnectionRequestListener
    {
        void onConnectDone(ConnectEvent eventObj);
        void onDisconnectDone(ConnectEvent eventObj);
    }

    public interface LobbyRequestListener
    {
        void onJoinLobbyDone(LobbyEvent eventObj);
    }

    /// <summary>
    /// Has no callback for deleting a room, which AppWarp's ZoneRequestListener declares, so
    /// implementers here need not provide one.
    /// </summary>
    public interface ZoneRequestListener
    {
        void onGetAllRoomsDone(AllRoomsEvent eventObj);
        void onCreateRoomDone(RoomEvent eventObj);
        void onGetOnlineUsersDone(AllUsersEvent eventObj);
        void onGetLiveUserInfoDone(LiveUserInfoEvent eventObj);
        void onSetCustomUserDataDone(LiveUserInfoEvent eventObj);
        void onGetMatchedRoomsDone(MatchedRoomsEvent eventObj);
    }

    public interface RoomRequestListener
    {
        void onSubscribeRoomDone(RoomEvent eventObj);
        void onJoinRoomDone(RoomEvent eventObj);
        void onLeaveRoomDone(RoomEvent eventObj);
        void onGetLiveRoomInfoDone(LiveRoomInfoEvent eventObj);
        void onUpdatePropertyDone(LiveRoomInfoEvent eventObj);
    }

    public interface ChatRequestListener
    {
        void onSendChatDone(byte result);
        void onSendPrivateChatDone(byte result);
    }

    /// <summary>
    /// Empty here, unlike AppWarp, whose UpdateRequestListener declares the callback that answers
    /// an update sent to peers.
    /// </summary>
    public interface UpdateRequestListener
    {
    }

    /// <summary>Notifications from the server about other users and rooms.</summary>
    public interface NotifyListener
    {
        void onUserLeftRoom(RoomData eventObj, string username);
        void onUserJoinedRoom(RoomData eventObj, string username);
        void onUserLeftLobby(LobbyData eventObj, string username);
        void onUserJoinedLobby(LobbyData eventObj, string username);
        void onUserChangeRoomProperty(RoomData roomData, string sender, Dictionary<string, object> properties, Dictionary<string, string> lockedPropertiesTable);
        void onPrivateChatReceived(string sender, string message);
        void onMoveCompleted(MoveEvent move);
        void onChatReceived(ChatEvent eventObj);
        void onGameStarted(string sender, string roomId, string nextTurn);
    }
}
