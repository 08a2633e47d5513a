/*
 * Holds one player's seat, chips, gift and statistics fields in public fields. GetSerializedData
 * turns the whole object into JSON, so every public field below travels in that string.
 */
using Newtonsoft.Json;
using UnityEngine;

public class Client
{
	public string playerID;
	public string playerName;
	public int seatIndex;
	public bool isPlaying;
	public float betAmount ;
	public int cardIndex;
	public int localSeatIndex;
	public int totalTimeOutInGame;
	public long totalChips;
    public int avatarNum;
	public string fbProfilePicLink;

	public int giftID;
	public int giftGridID;
	public string giftSenderID;
	public string giftReceiverID;
	public int giftPrice;

	public long numOfGamesPlayed;
	public long numOfGamesWon;
	public long totalHandsPlayed;
	public long totalHandsWon;
	public long chipsWon;
	public long initialAmount;
	
	/// <summary>
	/// Leaves every field at its type default (0, null, false), so the gift fields here are 0, not
	/// the -1 that the other constructor sets.
	/// </summary>
	public Client (){}

    public Client(string playerID, string name, int seatIndex, bool isPlaying, long totalChips, int avatarNum,string fbProfilePicLink,long totalHandsPlayed,long totalHandsWon)
	{
		this.playerID = playerID;
		this.playerName = name;
		this.seatIndex = seatIndex;
		this.isPlaying = isPlaying;
		this.totalChips = totalChips;
		// initialAmount starts equal to totalChips and is not changed in this class.
		this.initialAmount =totalChips;
		this.avatarNum = avatarNum;
		this.fbProfilePicLink = fbProfilePicLink;

		// The gift number fields start at -1 as the unset value. giftSenderID and giftReceiverID
		// stay null.
		this.giftGridID = -1;
		this.giftID = -1;
		this.giftPrice = -1;

		this.numOfGamesPlayed = 0;
		this.numOfGamesWon = 0;
		this.totalHandsPlayed = totalHandsPlayed;
		this.totalHandsWon = totalHandsWon;
		this.chipsWon = 0;
	}

	public string GetSerializedData()
	{
		return Newtonsoft.Json.JsonConvert.SerializeObject(this);
	}

    
}
