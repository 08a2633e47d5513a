/*
 * Plain data holders for networking: Room pairs a room id with a name, and ServerChat carries a
 * chat message with its message state, converted to and from JSON by Json.NET.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace tag.network.appwarp
{
    public class Room
	{
		public string roomId;
		public string roomName;

		public Room ()
		{
		}

		public Room (string roomId, string roomName)
		{
			this.roomId = roomId;
			this.roomName = roomName;
		}
	}

	public class ServerChat
	{
		public NetworkMessageState networkMessageState;
		public string chatMessage;

		public ServerChat (NetworkMessageState networkMessageState, string chatMessage)
		{
			this.networkMessageState = networkMessageState;
			this.chatMessage = chatMessage;
		}

		public string ToJson ()
		{
			return JsonConvert.SerializeObject (this);
		}

		/// <summary>
		/// Json.NET builds the object through the two-argument constructor, matching JSON keys to
		/// its parameter names.
		/// </summary>
		public static ServerChat ToGameChat (string json)
		{
			return JsonConvert.DeserializeObject<ServerChat> (json);
		}
	}
}
