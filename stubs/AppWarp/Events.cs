// Stand-in for the AppWarp client (its event and data classes): the stand-in WarpClient builds these
// from the lines of the stand-in server (stubs/Server/WarpServer.cs), reached over loopback.
using System.Collections.Generic;

namespace com.shephertz.app42.gaming.multiplayer.client.events
{
    /// <summary>
    /// Keeps only the id, name and owner; AppWarp's RoomData also reports the room's maximum number
    /// of users.
    /// </summary>
    public class RoomData
    {
        private readonly string id, name, owner;

        public RoomData(string id, string name, string owner)
        {
            this.id = id;
            this.name = name;
            this.owner = owner;
        }

        public string getId() => id;
        public string getName() => name;
        public string getRoomOwner() => owner;
    }

    /// <summary>The lobby a lobby notification is about (the stand-in server has one).</summary>
    public class LobbyData
    {
    }

    public class ConnectEvent
    {
        private readonly byte result;
        public ConnectEvent(byte result) => this.result = result;
        public byte getResult() => result;
    }

    public class LobbyEvent
    {
        private readonly byte result;
        public LobbyEvent(byte result) => this.result = result;
        public byte getResult() => result;
    }

    public class RoomEvent
    {
        private readonly byte result;
        private readonly RoomData data;

        public RoomEvent(byte result, RoomData data)
        {
            this.result = result;
            this.data = data;
        }

        public byte getResult() => result;
        public RoomData getData() => data;
    }

    public class LiveRoomInfoEvent
    {
        private readonly byte result;
        private readonly RoomData data;
        private readonly string[] joinedUsers;
        private readonly Dictionary<string, object> properties;

        public LiveRoomInfoEvent(byte result, RoomData data, string[] joinedUsers, Dictionary<string, object> properties)
        {
            this.result = result;
            this.data = data;
            this.joinedUsers = joinedUsers;
            this.properties = properties;
        }

        public byte getResult() => result;
        /// <summary>The room the info is about.</summary>
        public RoomData getData() => data;
        /// <summary>Users in the room in join order; null when nobody has joined.</summary>
        public string[] getJoinedUsers() => joinedUsers;
        public Dictionary<string, object> getProperties() => properties;
    }

    public class LiveUserInfoEvent
    {
        private readonly byte result;
        private readonly string customData;

        public LiveUserInfoEvent(byte result, string customData)
        {
            this.result = result;
            this.customData = customData;
        }

        public byte getResult() => result;
        public string getCustomData() => customData;
    }

    public class MatchedRoomsEvent
    {
        private readonly byte result;
        private readonly RoomData[] roomsData;

        public MatchedRoomsEvent(byte result, RoomData[] roomsData)
        {
            this.result = result;
            this.roomsData = roomsData;
        }

        public byte getResult() => result;
        public RoomData[] getRoomsData() => roomsData;
    }

    public class AllRoomsEvent
    {
        private readonly byte result;
        private readonly string[] roomIds;

        public AllRoomsEvent(byte result, string[] roomIds)
        {
            this.result = result;
            this.roomIds = roomIds;
        }

        public byte getResult() => result;
        public string[] getRoomIds() => roomIds;
    }

    public class AllUsersEvent
    {
        private readonly byte result;
        private readonly string[] userNames;

        public AllUsersEvent(byte result, string[] userNames)
        {
            this.result = result;
            this.userNames = userNames;
        }

        public byte getResult() => result;
        public string[] getUserNames() => userNames;
    }

    public class ChatEvent
    {
        private readonly string sender, message;

        public ChatEvent(string sender, string message)
        {
            this.sender = sender;
            this.message = message;
        }

        public string getSender() => sender;
        public string getMessage() => message;
    }

    public class MoveEvent
    {
        private readonly string sender, moveData, nextTurn;

        public MoveEvent(string sender, string moveData, string nextTurn)
        {
            this.sender = sender;
            this.moveData = moveData;
            this.nextTurn = nextTurn;
        }

        public string getSender() => sender;
        public string getMoveData() => moveData;
        public string getNextTurn() => nextTurn;
    }

    /// <summary>Peer-to-peer update; the stand-in never sends one.</summary>
    public class UpdateEvent
    {
        /// <summary>
        /// Holds only the UDP flag; AppWarp's UpdateEvent also carries the bytes of the update
        /// itself.
        /// </summary>
        private readonly bool isUdp;
        public UpdateEvent(bool isUdp) => this.isUdp = isUdp;
        public bool getIsUdp() => isUdp;
    }

    /// <summary>Answer to a remote procedure call; the stand-in never sends one.</summary>
    public class RPCEvent
    {
    }
}
