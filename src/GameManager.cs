/*
 * Runs the table scene of a networked card game: it connects the player, finds or creates a room,
 * places seated players at on-screen seats and turns server messages into card, pot, bet and timer
 * updates. Network and player events arrive through static events that OnEnable subscribes and
 * OnDisable removes. The handlers share playerList, seatDifference, currentBetAmount and
 * isGameStarted. Joining starts in OnConnectionDone and moves through OnGetMatchedRooms or a
 * private room, then OnRoomSubscribed; SetPlayerCustomProperty sends the seated player's data, and
 * OnUpdatePlayerProperty joins the room. During a hand, server chat messages deal cards and
 * announce winners, while moves drive the bet panel and the turn timer, which is started by name
 * so other handlers can stop it by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using tag.network.appwarp;
using com.shephertz.app42.gaming.multiplayer.client.events;


public class GameManager : MonoBehaviour 
{
	public TextMesh					messageToDisplay;
	public TextMesh					localInfoText;
	public TextMesh					potValue;
	public TextMesh					betText;
	
	/// <summary>
	/// Four card sprite groups. GetSpriteAccordingToIndex maps group 0 to spriteCollection4 and
	/// group 3 to spriteCollection1, so the numbering here runs opposite to the group numbers.
	/// </summary>
	public Sprite[]					spriteCollection1;
	public Sprite[]					spriteCollection2;
	public Sprite[]					spriteCollection3;
	public Sprite[]					spriteCollection4;
	
	public SpriteRenderer			cardToCompareSpRenderer;
	public SpriteRenderer			dealerSpRenderer;
	
	public GameObject				ownPlayer;
	public GameObject				othersPlayer;
	public Vector3					cardOriginPosition = new Vector3(0,3,0);
	
	/// <summary>
	/// Holds the scripts of every player shown at the table, the local one included. Lookups scan
	/// it by playerId, and GetPlayerByPlayerID returns the first match or null.
	/// </summary>
	public List < PlayerScript >	playerList;
	public GameObject				playerPlaceObject;
	public GameObject				squareDisplayer;
	public GameObject				inviteFriendsObject;
	public GameObject				leaderboardButton;
	public GameObject				localPlayerRef;
	public GameObject				chatObject;
	
	public UISprite					playerTurnTimerFrame;
	
	public GameObject				betPanel;
	public TextMesh					playerWinningAmount;
	
	/// <summary>
	/// Seat anchors. Players are first placed at positionList[seatIndex] and then moved by the seat
	/// rotation, which wraps by adding 5, so the rotation expects indices 0 to 4.
	/// </summary>
	public Transform[]				positionList;
	public Transform				playerPositionSprite;
	public TextMesh					potAmount;
	public bool						isGameStarted = false;
	
	public GameObject				playerTurnFrame;
	
	public long						currentTableBootAmount;
	public bool						canIncreaseBet;
	/// <summary>
	/// The bet that OnChaalButton sends. It is set through SetBetTextAmount when the local player's
	/// turn comes or the local player starts the hand.
	/// </summary>
	public long						currentBetAmount;
	
	public static bool				isLoginNotificationSent = false;
	
	public delegate void			OnNewPlayerInstantitate();
	public static event				OnNewPlayerInstantitate onNewPlayerInstantitate;
	
	/// <summary>
	/// Length of a turn in seconds. DisplayTimer fills the timer frame at 1/maxTime per second.
	/// </summary>
	public static float				maxTime = 15f;
	
	/// <summary>
	/// Cached by getMyPositionIndex, and it keeps its last found value between calls.
	/// </summary>
	private int						myPositionIndex = -1;
	/// <summary>
	/// Is -1 while no rotation is applied. Otherwise it holds the local player's server seat, which
	/// ArrangeOtherPlayer subtracts from every seat so that the local player shows at position 0.
	/// </summary>
	private int						seatDifference = -1;
	
	/// <summary>
	/// Every running CountDownTimer reads and decrements this same field, so two countdowns running
	/// at once count it down together.
	/// </summary>
	private int						countDownTimer;
	private int						gameStarterCard;
	
	public static GameManager		Instance;
	
	private void DispatchOnNewPlayerInstantitate()
	{
		if(onNewPlayerInstantitate != null)
		{
			onNewPlayerInstantitate();
		}
	}
	
	/// <summary>
	/// Keeps the screen awake during play and makes sure a player id exists before connecting. When
	/// logged in, the id is the Facebook user id; otherwise it is the current UTC tick count as a
	/// string, which differs between launches.
	/// </summary>
	void Start () 
	{
		UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		if(NetworkManager.Instance.playerId == string.Empty)
		{
			NetworkManager.Instance.playerId = FB.IsLoggedIn ? FB.UserId : System.DateTime.UtcNow.Ticks.ToString();
		}
		
		NetworkManager.Instance.Connect( NetworkManager.Instance.playerId);
		
		if(FB.IsLoggedIn)
		{
			InviteFriends.Instance.InititalizeAllLists();
			InviteFriends.Instance.displayFriendsList();
		}
		
		// With the connection already there (from the home scene) the lobby is joined now; else the
		// connect's answer joins it, so the table is looked for once.
		if(NetworkManager.Instance.isConnected)
		{
			NetworkManager.Instance.isCheckForConnectionDone = true;
		}
	}
	
	void OnEnable()
	{
		Instance = this;
		
		// Each handler is removed again in OnDisable. Without that, the static events would keep a
		// reference to this object and call into it after it is disabled or destroyed.
		NetworkManager.onConnectionDone 		+= OnConnectionDone;
		NetworkManager.onGetAllRooms			+= OnGetAllRooms;
		NetworkManager.onRoomSubscribed			+= OnRoomSubscribed;
		NetworkManager.onGetMatchedRooms		+= OnGetMatchedRooms;
		NetworkManager.onUpdatePlayerProperty	+= OnUpdatePlayerProperty;
		PlayerManager.onNewUserConnect				+= OnNewUserConnect;
		NetworkManager.onNetworkChatReceived		+= OnNetworkChatReceived;
		NetworkManager.onMoveComplete		+= HandleOnMoveComplete;
		NetworkManager.onGameStart			+= HandleOnGameStart;
		NetworkManager.onGameStop			+= OnGameStop;
		NetworkManager.onLeaveRoom			+= OnLeaveRoom;
		NetworkManager.onDisconnect			+= OnDisconnect;
	}
	
	void OnDisable()
	{
		Instance = null;
		
		// Mirrors OnEnable one for one. A handler added there but not removed here stays attached
		// to the static event.
		NetworkManager.onConnectionDone			-= OnConnectionDone;
		NetworkManager.onGetAllRooms			-= OnGetAllRooms;
		NetworkManager.onRoomSubscribed			-= OnRoomSubscribed;
		NetworkManager.onGetMatchedRooms		-= OnGetMatchedRooms;
		NetworkManager.onUpdatePlayerProperty	-= OnUpdatePlayerProperty;
		PlayerManager.onNewUserConnect				-= OnNewUserConnect;
		NetworkManager.onNetworkChatReceived		-= OnNetworkChatReceived;
		NetworkManager.onMoveComplete		-= HandleOnMoveComplete;
		NetworkManager.onGameStart			-= HandleOnGameStart;
		NetworkManager.onGameStop			-= OnGameStop;
		NetworkManager.onLeaveRoom			-= OnLeaveRoom;
		NetworkManager.onDisconnect			-= OnDisconnect;
	}
	
	/// <summary>
	/// Builds the local player's object from the server's seat data and places it at its server
	/// seat; ArrangePlayer then rotates the table so this player sits at position 0. The id is also
	/// written to NetworkManager so that later comparisons against playerId match this client. Only
	/// the first word of the name is shown, cut to six characters plus two dots, so "Jonathan Lee"
	/// becomes "Jonath..", and that cut name is also used in the welcome message.
	/// </summary>
	public void CreateOwnPlayer(Client client)
	{
		GameObject	ownPlayerObject 	= (GameObject)UnityEngine.Object.Instantiate(ownPlayer);
		NetworkManager.Instance.playerId	= client.playerID;
		PlayerScript	playerScript 		= ownPlayerObject.GetComponent<PlayerScript>();
		playerScript.playerId 				= client.playerID;
		playerScript.positionIndex 			= client.seatIndex;
		playerScript.localSeatIndex			= client.localSeatIndex;
		
		ownPlayerObject.name 				= client.playerName;
		playerScript.playerName				= client.playerName;
		
		playerScript.idDisplayer.text 		= ownPlayerObject.name.Split()[0];
		
		Vector3	newPos 						= positionList[client.seatIndex].position;
		newPos.z 							= 0;
		ownPlayerObject.transform.position 	= newPos;
		playerScript.coins.text 			= string.Empty + client.totalChips;
		playerScript.avatarNum				= client.avatarNum;
		playerScript.fbProfilePicLink		= client.fbProfilePicLink;
		playerScript.getProfilePicture();
		
		string name = playerScript.idDisplayer.text;
		if(name.Length > 6)
		{
			name = name.Remove(6); name += "..";
			playerScript.idDisplayer.text = name;
		}
		
		playerList.Add(playerScript);
		
		if(playerPlaceObject.activeSelf)
		{
			playerPlaceObject.SetActive(false);
		}
		
		localInfoText.text = string.Empty;
		
		if(DataManagerScript.getIsFaceBookLoggedIn())
		{
			inviteFriendsObject.SetActive(true);
			leaderboardButton.SetActive(true);
		}

		// ArrangePlayer and ArrangeOtherPlayer use this to place the local player at
		// playerPositionSprite. OnLeaveRoom clears it.
		localPlayerRef = ownPlayerObject;
		
		chatObject.SetActive(true);
		ArrangePlayer();
		DealerManagerScript.instance.ShowWelcomePlayerMessage(name);
		
		DispatchOnNewPlayerInstantitate();
		Consts.initialChips = client.totalChips;
		// If the player is seated while a hand is running, the table status is left alone and only
		// a wait message is shown locally.
		if(isGameStarted == true)
		{
			SetLocalStatusMessage("Wait for game to finish");
		}
	}
	
	/// <summary>
	/// Checks that the player can cover the room's boot amount before seating. Chips come from
	/// Consts when logged in to Facebook, otherwise from the locally stored string, and long.Parse
	/// throws on text that is not a number. With 400 chips against a boot of 500, the in-app panel
	/// opens and nothing is sent. With 500 or more, a Client is built, stored as PlayerManager's
	/// own player, and its serialized data is sent as the player's properties.
	/// </summary>
	public void SetPlayerCustomProperty(
		string playerId, 
		string playerName, 
		int seatIndex, 
		int avatarNum, 
	    string fbProfilePicLink, 
		long totalHandsPlayed, 
		long totalHandsWon)
	{
		long chipsValue	= DataManagerScript.getIsFaceBookLoggedIn() ? Consts.getChipsValue() : long.Parse(DataManagerScript.getChips());
		long bootValue 	= long.Parse(NetworkManager.Instance.currentRoomProperty[Constants.ROOM_PROP_BOOT_AMOUNT].ToString());
		
		if( chipsValue >= bootValue)
		{
			Client client 	= new Client(
				playerId, 
				playerName, 
				seatIndex, 
				false, 
				chipsValue, 
				avatarNum, 
				fbProfilePicLink, 
				totalHandsPlayed, 
				totalHandsWon);
			
			PlayerManager.Instance.ownPlayer = client;
			
			NetworkManager.Instance.UpdatePlayerProperties( client.GetSerializedData());
		}
		else
		{
			UIManager.Instance.inAppPanel.gameObject.SetActive(true);
		}
	}
	
	public void CreateOtherPlayer(string userInfo)
	{
		Client 	client 			= JsonConvert.DeserializeObject<Client>(userInfo);
		GameObject playerObject	= (GameObject)UnityEngine.Object.Instantiate(othersPlayer);
	}
	
	public void SetTableStatusMessage(string msg)
	{
		messageToDisplay.text 	 = msg;
	}
	
	public void SetLocalStatusMessage(string msg)
	{
		localInfoText.text = msg;
	}
	
	/// <summary>
	/// Sends a chaal of currentBetAmount for this player. The bet panel stays open until the next
	/// move-complete event hides it.
	/// </summary>
	public void OnChaalButton()
	{
		CutPattiMove move 	= new CutPattiMove();
		move.betAmount 		= currentBetAmount;
		move.userId 		= NetworkManager.Instance.playerId;
		move.isMove 		= true;
		move.isPack 		= false;
		
		NetworkManager.Instance.SendMove(JsonConvert.SerializeObject(move));
	}
	
	/// <summary>
	/// A pack carries no bet amount, and the panel is hidden at once instead of waiting for the
	/// move-complete event.
	/// </summary>
	public void OnPackButton()
	{
		CutPattiMove move = new CutPattiMove();
		move.userId 	= NetworkManager.Instance.playerId;
		move.isMove 	= true;
		move.isPack 	= true;
		
		NetworkManager.Instance.SendMove(JsonConvert.SerializeObject(move));
		betPanel.SetActive(false);
	}
	
	/// <summary>
	/// StopCoroutine with a string only stops coroutines that were started with the same string,
	/// which is how DisplayTimer is started in this class.
	/// </summary>
	public void StopTimerCoroutineAndHideBetPanel()
	{
		 StopCoroutine("coroutineToMakeChal");
		 StopCoroutine("DisplayTimer");
		SoundManager.Instance.stopCountDownTimer();
		playerTurnTimerFrame.gameObject.SetActive(false);
		betPanel.SetActive(false);
	}
	
	/// <summary>
	/// Ends the hand on this client. A won hand is recorded only for the local player. Every turn
	/// frame whose player id is not empty is turned off. The timed win sequence is then handed to
	/// WinnerDisplay.
	/// </summary>
	public void WinningPlayerHighlight(string playerId, long chipsAmount, long totalChipsAfterWin)
	{
		if(playerId == NetworkManager.Instance.playerId)
		{
			ApiData.Instance.SetHandAsWon();
		}
		
		SoundManager.Instance.stopCountDownTimer();
		SetPlayerTurnFrame(string.Empty);
		isGameStarted 			= false;
		StartCoroutine(WinnerDisplay(playerId, chipsAmount, totalChipsAfterWin));
	}
	
	/// <summary>
	/// Maps a chip count to a boot amount: it finds the first slab the count is below and takes the
	/// amount at the same index. For example, 7,500 chips is below 10,000 at index 1, giving 50,
	/// and 999 gives 20. Any count of 50,000,000 or more gives the last amount, 50,000. Negative
	/// counts fall below the first slab and also give 20.
	/// </summary>
	public int GetBootAmount(long NumberOfChips)
    {
        double[] BootSlab = { 1000, 10000, 50000,100000,500000,1000000,2500000,5000000,10000000,50000000 };
        int[] BootAmount = { 20, 50, 100, 500, 750, 1000, 5000, 10000, 20000, 50000 };
        int index = 0;
        int bootAmount = 0;

        if (NumberOfChips >= BootSlab[BootSlab.Length - 1])
        {
            index = BootSlab.Length;
            bootAmount = BootAmount[BootAmount.Length - 1];
        }
        else
        {
            for (int i = 0; i < BootSlab.Length; i++)
            {
                if (NumberOfChips < BootSlab[i])
                {
                    index = i;
                    bootAmount = BootAmount[index];
                    break;
                }
            }
        }

        return bootAmount;
    }
	
	/// <summary>
	/// Splits a card number into a group of 13 and a position within it. For example, 30 is below
	/// 39 but not below 26, so it is group 2, position 30 - 26 = 4, and spriteCollection2[4] is
	/// shown. Any number of 39 or more lands in group 3.
	/// </summary>
	public void GenerateDealerCard(int dealerCardNum)
	{
		int typeID;
		int sequence;
		
		if(dealerCardNum < 13)
		{
			typeID 	= 0;
			sequence = dealerCardNum;
		}
		else if(dealerCardNum < 26)
		{
			typeID 	= 1;
			sequence = dealerCardNum - 13;
		}
		else if(dealerCardNum < 39)
		{
			typeID 	= 2;
			sequence = dealerCardNum - 26;
		}
		else
		{
			typeID 	= 3;
			sequence = dealerCardNum - 39;
		}
		cardToCompareSpRenderer.sprite = GetSpriteAccordingToIndex(typeID, sequence);
	}
	
	public Sprite GetSpriteAccordingToIndex(int typeId, int Sequence)
	{
		switch(typeId)
		{
			case 0 : return spriteCollection4[Sequence];
			case 1 : return spriteCollection3[Sequence];
			case 2 : return spriteCollection2[Sequence];
			default : return spriteCollection1[Sequence];
		}
	}
	
	/// <summary>
	/// A pot of zero shows blank text rather than 0; OnGameStop and WinnerDisplay use this to clear
	/// the pot.
	/// </summary>
	public void DisplayPotAmount(long chips)
	{
		if(chips == 0)
		{
			potValue.text = string.Empty;
		}
		else
		{
			potValue.text			 = string.Empty + chips;
		}
	}
	
	/// <summary>
	/// The message is cleared after 2 seconds through Invoke by method name, so renaming
	/// SetLocalMessageToNull would stop the clear without any compile error.
	/// </summary>
	public void SetInvitationRejectMessage(string playerName)
	{
		SetLocalStatusMessage(playerName + " Has Rejected Your Request");
		Invoke("SetLocalMessageToNull", 2);
	}
	
	/// <summary>
	/// Returns the positionIndex of the last list entry whose id matches the local player. If no
	/// entry has ever matched, it returns 0.
	/// </summary>
	private int getMyPositionIndex()
	{
		for(int i = 0; i < playerList.Count; i++)
		{
			if(playerList[i].GetComponent<PlayerScript>().playerId == NetworkManager.Instance.playerId)
			{
				myPositionIndex = playerList[i].GetComponent<PlayerScript>().positionIndex;
			}
		}
		
		if(myPositionIndex == -1) myPositionIndex = 0;
		return myPositionIndex;
	}
	
	/// <summary>
	/// Marks the hand as started before dealing, because GenerateInitialCards deals only if
	/// isGameStarted is still true after its 1.5-second wait. A winner announced in between cancels
	/// the deal.
	/// </summary>
	private void DistributeInitialCards(CutPattiInitialCard initialCards)
	{
		isGameStarted 			= true;
		SetTableStatusMessage("Collecting Boot Amount of " + initialCards.betAmount);
		SetLocalMessageToNull();
		CollectBootAmount(initialCards.betAmount, initialCards.potAmount);
		StartCoroutine(GenerateInitialCards(initialCards));
		
		ApiData.Instance.SetHandAsPlayed();
	}
	
	/// <summary>
	/// Rotates the table once the local player exists. With a server seat of 3, every player moves
	/// back 3 seats, and seatDifference keeps 3 so that later arrivals get the same shift. A seat
	/// of 0 needs no rotation and leaves seatDifference at -1.
	/// </summary>
	private void ArrangePlayer()
	{
		foreach(PlayerScript	player in playerList)
		{
			if(player.playerId == NetworkManager.Instance.playerId)
			{
				if(player.positionIndex != 0)
				{
					seatDifference = player.positionIndex;
					MoveAllPlayerBackward(player.positionIndex);
				}
			}
		}
		
		if(localPlayerRef != null)
		{
			localPlayerRef.GetComponent<PlayerScript>().setPositionOfLocalPlayer(playerPositionSprite.transform.position);
		}
	}
	
	/// <summary>
	/// Reapplies the stored rotation to every player. With seatDifference 3, seat 4 goes to 1 and
	/// seat 1 goes to 1 - 3 + 5 = 3. Subtracting the anchor's z puts every player at z 0, and
	/// localSeatIndex is updated to the rotated seat.
	/// </summary>
	private void ArrangeOtherPlayer()
	{
		int newIndex;
		foreach(PlayerScript	player in playerList)
		{
			if(player.positionIndex - seatDifference < 0)
			{
				newIndex = player.positionIndex - seatDifference + 5;
			}
			else
			{
				newIndex = player.positionIndex - seatDifference;
			}
			
			player.transform.position = positionList[newIndex].position - new Vector3(0,0,positionList[newIndex].position.z);
			player.localSeatIndex	  = newIndex;
			player.checkForCardPositions();
		}
		
		if(localPlayerRef != null)
		{
			localPlayerRef.GetComponent<PlayerScript>().setPositionOfLocalPlayer(playerPositionSprite.transform.position);
		}
	}
	
	/// <summary>
	/// Uses the same wrap as ArrangeOtherPlayer, but takes the shift as a parameter instead of
	/// reading seatDifference.
	/// </summary>
	private void MoveAllPlayerBackward(int moveSteps)
	{
		int newIndex;
		foreach(PlayerScript	player in playerList)
		{
			if(player.positionIndex - moveSteps < 0)
			{
				newIndex = player.positionIndex - moveSteps + 5;
			}
			else
			{
				newIndex = player.positionIndex - moveSteps;
			}
			player.transform.position = positionList[newIndex].position - new Vector3(0,0,positionList[newIndex].position.z);
			player.localSeatIndex	  = newIndex;
			player.checkForCardPositions();
		}
	}
	
	/// <summary>
	/// Undoes the rotation after the local player leaves by putting each remaining player back at
	/// the anchor of its server seat.
	/// </summary>
	private void SetPlayerAtOriginalPosition()
	{
		for(int i = 0; i < playerList.Count; i++)
		{
			playerList[i].transform.position = positionList[playerList[i].positionIndex].position 
				- new Vector3(0, 0, positionList[playerList[i].positionIndex].position.z);
		}
	}

	public PlayerScript GetPlayerByPlayerID(string playerID)
	{
		for(int i = 0; i < playerList.Count; i++)
		{
			if(playerList[i].playerId.Equals(playerID))
			{
				return playerList[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Every listed player pays the boot at once, but the pot text changes one second later through
	/// DisplayPotAmountToPot.
	/// </summary>
	private void CollectBootAmount(long betAmount, long potAmount)
	{
		for(int i = 0; i < playerList.Count; i++)
		{
			playerList[i].CollectBootAmount(betAmount); 
		}
		StartCoroutine(DisplayPotAmountToPot(potAmount));
	}
	
	/// <summary>
	/// Keeps the stored bet and its label in step; OnChaalButton sends whatever was stored last.
	/// </summary>
	public void SetBetTextAmount(long amount)
	{
		currentBetAmount 		= amount;
		betText.text			= string.Empty + currentBetAmount;
	}
	
	private void SetLocalMessageToNull()
	{
		SetLocalStatusMessage(string.Empty);
	}
	
	//*************Network Methods ************************************
	
	private void OnConnectionDone(bool state)
	{
		if(state)
		{
			if( Consts.isPlayPrivate)
			{
				NetworkManager.Instance.CreateRoom(true);
			}
			else
			{
				if( Consts.invitationRoomID.Equals(string.Empty))
				{
					NetworkManager.Instance.GetRoomsWithProperty();
				}
				else
				{
					NetworkManager.Instance.SubscribeRoom(Consts.invitationRoomID);
				}
			}
		}
	}
	
	private void OnGetAllRooms(Room[] rooms)
	{
	}
	
	private void OnRoomJoined(Room room)
	{
		playerPlaceObject.SetActive(false);
		
		if(FB.IsLoggedIn)
		{
			inviteFriendsObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Subscribing only shows the chairs. The room itself is joined later, in
	/// OnUpdatePlayerProperty.
	/// </summary>
	private void OnRoomSubscribed(string room)
	{
		localInfoText.GetComponent<TextMesh>().text = "Click on any chair to sit";
		playerPlaceObject.SetActive(true);
	}
	
	/// <summary>
	/// If no room matches, a public room is created. Otherwise one match is picked at random; the
	/// integer Random.Range excludes its upper bound, so the index is always valid.
	/// </summary>
	private void OnGetMatchedRooms(string[] roomIds)
	{
		if(roomIds.Length == 0)
		{
			NetworkManager.Instance.CreateRoom(false);
		}
		else
		{
			NetworkManager.Instance.SubscribeRoom(
				roomIds[ UnityEngine.Random.Range(0, roomIds.Length)]);
		}
	}
	
	/// <summary>
	/// Joins the room held in NetworkManager.roomId after the player's properties have been
	/// updated.
	/// </summary>
	private void OnUpdatePlayerProperty(string userInfo)
	{
		NetworkManager.Instance.JoinRoom(NetworkManager.Instance.roomId);
	}
	
	/// <summary>
	/// Builds an opponent's object the same way as CreateOwnPlayer, with the same six-character
	/// name cut. The current rotation is applied only when one is in effect, that is, when
	/// seatDifference is above 0. A gift the client already carries is shown only when both gift
	/// ids differ from -1.
	/// </summary>
	private void OnNewUserConnect(Client client)
	{
		GameObject			opponentPlayer 		= (GameObject)UnityEngine.Object.Instantiate(othersPlayer);
		PlayerScript		playerScript	 	= opponentPlayer.GetComponent<PlayerScript>();
		
		playerScript.playerId 					= client.playerID;
		playerScript.positionIndex 				= client.seatIndex;
		playerScript.localSeatIndex				= client.localSeatIndex;
		
		opponentPlayer.name						= client.playerName;
		playerScript.playerName					= client.playerName;
		playerScript.avatarNum					= client.avatarNum;
		Vector3		newPos 						= positionList[client.seatIndex].position;
		newPos.z 								= 0;
		opponentPlayer.transform.position 		= newPos;
		
		playerScript.fbProfilePicLink			= client.fbProfilePicLink;
		
		playerScript.getProfilePicture();
		
		playerScript.idDisplayer.text 			= client.playerName.Split()[0];
		playerScript.coins.text 			    = string.Empty + client.totalChips;
		
		string name = playerScript.idDisplayer.text;
		if(name.Length > 6)
		{
			name = name.Remove(6); name += "..";
			playerScript.idDisplayer.text = name;
		}
		 
		playerList.Add(playerScript);
		
		if(seatDifference > 0)
		{
			ArrangeOtherPlayer();
		}
		
		if(client.giftGridID != -1 && client.giftID != -1)
		{
			GiftManagerScript.instance.SetInitialGiftOfPlayer(client.playerID, client.giftGridID, client.giftID);
		}
		DealerManagerScript.instance.ShowWelcomePlayerMessage(name);
		
		DispatchOnNewPlayerInstantitate();
	}
	
	/// <summary>
	/// Dispatches server chat by its state and deserializes the payload into the matching type; any
	/// other state is ignored. CountDounStart starts a countdown from 4. GenerateDealerCard clears
	/// the status, shows the card to compare and removes every player's cards.
	/// </summary>
	private void OnNetworkChatReceived(ServerChat chat)
	{
		switch(chat.networkMessageState)
		{
			case NetworkMessageState.InitialCards:
				CutPattiInitialCard initialCards 	= JsonConvert.DeserializeObject < CutPattiInitialCard >
					(chat.chatMessage);
				DistributeInitialCards(initialCards);
				break;
			
			case NetworkMessageState.Winner:
				CutPattiWinner winner	= JsonConvert.DeserializeObject <CutPattiWinner> (chat.chatMessage);
				WinningPlayerHighlight(winner.userId, winner.potAmount, winner.totalChips);
				break;
				
			case NetworkMessageState.Chat:
				CutPattiChatMessageTemplate chatmsg 	= JsonConvert.DeserializeObject < CutPattiChatMessageTemplate > (chat.chatMessage);
				ChatManagerScript.instance.PublicChatReceived(chatmsg.senderID ,chatmsg.chatMessage, chatmsg.receiverID);
				break;
			
			case NetworkMessageState.Gift:
				Client gift			= JsonConvert.DeserializeObject < Client > (chat.chatMessage);
				DisplayGift(gift);
				break;
				
			case NetworkMessageState.Tip:
				CutPattiTip tip 	= JsonConvert.DeserializeObject < CutPattiTip > (chat.chatMessage);
				DealerManagerScript.instance.DisplayTipGiving(tip.playerID, tip.tipAmount);
				break;
				
			case NetworkMessageState.CountDounStart:
				countDownTimer		= 4;
				StartCoroutine(CountDownTimer());
				break;
				
			case NetworkMessageState.HighCardUserDeclare:
				HighCardUser	highCardUser = JsonConvert.DeserializeObject< HighCardUser > (chat.chatMessage);
				SetTableStatusMessage(GetPlayerByPlayerID(highCardUser.highCardUser).playerName.Split()[0] + " is Having High Card");
				break;
				
			case NetworkMessageState.GenerateDealerCard:
				SetTableStatusMessage(string.Empty);
				DealerCard		dealerCard			= JsonConvert.DeserializeObject <DealerCard> (chat.chatMessage);
				GenerateDealerCard(dealerCard.dealerCard);
				RemoveAllPlayerCards();
				break;
				
			case NetworkMessageState.GameStarterUser:
				GameStarterUser	gameStarterUser		= JsonConvert.DeserializeObject < GameStarterUser > (chat.chatMessage);
				GenerateGameStarterCard(gameStarterUser.gameStarterID, gameStarterUser.gameStarterCardNum);
				break;
				
			case NetworkMessageState.UserCustomDataUpdatedMessage:
				Client userCustomData				= JsonConvert.DeserializeObject < Client > (chat.chatMessage);
				SetClientData(userCustomData);
				break;
				
			case NetworkMessageState.PrivateMessage:
				PrivateMessage privateMessage 		= JsonConvert.DeserializeObject< PrivateMessage > (chat.chatMessage);
				SetTableConstraints(privateMessage);
				break;
		}
	}
	
	/// <summary>
	/// An empty receiver id sends the gift to every player; otherwise it goes only to the named
	/// receiver.
	/// </summary>
	private void DisplayGift(Client gift)
	{
		
		if(gift.giftReceiverID == string.Empty)
		{
			GiftManagerScript.instance.SetGiftForAllPlayers(gift.giftSenderID, gift.giftGridID, gift.giftID, gift.giftPrice);
		}
		else
		{
			GiftManagerScript.instance.SetGiftForPlayer(gift.giftSenderID, gift.giftReceiverID, gift.giftGridID, gift.giftID, gift.giftPrice);
		}
	}
	
	/// <summary>
	/// Handles a finished move. It stops the turn sound and timer, deals the move's card to the
	/// next player, and updates the sender's chips and status. Only a chaal moves chips, so a pack
	/// or a timeout just shows its status, and timeout is checked before pack. If the local player
	/// was forced to stand up, the room is left and no next turn is shown. Otherwise the bet panel
	/// opens only when the next turn is the local player's, and the timer restarts for whoever is
	/// next.
	/// </summary>
	private void HandleOnMoveComplete(MoveEvent moveEvent)
	{
		SoundManager.Instance.stopCountDownTimer();
		SoundManager.Instance.PlayChipsSound();
		StopCoroutine("DisplayTimer");
		betPanel.SetActive(false);
		
		Client client 			= PlayerManager.Instance.GetAssociatedClient(moveEvent.getSender());
		
		CutPattiMove moveClass 	= JsonConvert.DeserializeObject < CutPattiMove > (moveEvent.getMoveData());
		
		PlayerScript player = GetPlayerByPlayerID(moveEvent.getNextTurn());
		if(player != null)
		{
			player.GenerateCard(moveClass.card);
		}
		
		if(moveEvent.getSender() != null && GetPlayerByPlayerID(moveEvent.getSender()) != null)
		{
			if(!moveClass.isPack && !moveClass.isTimeOut)
			{
				GetPlayerByPlayerID(moveEvent.getSender()).MoveAmountToPot(moveClass.betAmount, moveClass.potAmount);
				client.totalChips		= moveClass.totalChips;	
				GetPlayerByPlayerID(moveEvent.getSender()).SetTotalChips(moveClass.totalChips);
			}
			
			string statusMessage 	= string.Empty;
			if(moveClass.isTimeOut)
			{
				statusMessage 		= "Time Out";
			}
			else if(moveClass.isPack)
			{
				statusMessage 		= "Pack";
			}
			else
			{
				statusMessage 		= "Chaal";
			}
			GetPlayerByPlayerID(moveEvent.getSender()).SetStatusMessage(statusMessage);
		}
		
		if(moveClass.isForceToStandUp && moveEvent.getSender() == NetworkManager.Instance.playerId)
		{
			NetworkManager.Instance.LeaveRoom();
			return;
		}
			
		if(moveEvent.getNextTurn() == NetworkManager.Instance.playerId)
		{
			canIncreaseBet 	= moveClass.canIncreaseBet;
			SetBetTextAmount(moveClass.betAmount);
			betPanel.SetActive(true);
			if(Consts.isVibrateEnabled)
			{
				Handheld.Vibrate();
			}
		}
		
		SetPlayerTurnFrame(moveEvent.getNextTurn());
		// Started by name so that StopCoroutine("DisplayTimer") in the other handlers can stop it.
		StartCoroutine("DisplayTimer");
	}
	
	/// <summary>
	/// Shows the turn frame of the matching player and hides all the others; an id that no player
	/// has hides every frame.
	/// </summary>
	private void SetPlayerTurnFrame(string playerID)
	{
		for(int i = 0; i < playerList.Count; i++)
		{
			if(playerList[i].playerId == playerID)
			{
				playerList[i].turnFrame.SetActive(true);
			}
			else
			{
				playerList[i].turnFrame.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The starter's first bet is the room's boot amount, and raising is allowed on that first
	/// turn.
	/// </summary>
	private void HandleOnGameStart(string gameStarter)
	{
		if(gameStarter == NetworkManager.Instance.playerId)
		{
			currentBetAmount = long.Parse( NetworkManager.Instance.currentRoomProperty[Constants.ROOM_PROP_BOOT_AMOUNT].ToString());
			canIncreaseBet	 = true;
			SetBetTextAmount(currentBetAmount);
			betPanel.SetActive(true);
		}
		else
		{
			betPanel.SetActive(false);
		}
		
		SetPlayerTurnFrame(gameStarter);
		playerTurnTimerFrame.gameObject.SetActive(true);
		StartCoroutine("DisplayTimer");
	}
	
	private void OnGameStop()
	{
		isGameStarted = false;
		DisplayPotAmount(0);
	}
	
	/// <summary>
	/// The object is taken before the player leaves the list and destroyed afterwards. When the
	/// local player leaves, the table UI goes back to the chair picker and seatDifference returns
	/// to -1 so that the remaining players are unrotated. When someone else leaves, a message shows
	/// for 2 seconds. Cards and statuses are cleared in both cases.
	/// </summary>
	private void OnLeaveRoom(string playerId)
	{
		PlayerScript 	player = GetPlayerByPlayerID(playerId);
		if(player == null) return;
		
		GameObject obj = GetPlayerByPlayerID(playerId).gameObject;
		PlayerManager.Instance.RemovePlayerByID(playerId);
		playerList.Remove(GetPlayerByPlayerID(playerId));
		Destroy(obj);
		
		if(playerId == NetworkManager.Instance.playerId)
		{
			betPanel.SetActive(false);
			cardToCompareSpRenderer.sprite = null;
			playerTurnTimerFrame.gameObject.SetActive(false);
			SetPlayerTurnFrame(string.Empty);
			chatObject.SetActive(false);
			playerPlaceObject.SetActive(true);
			inviteFriendsObject.SetActive(false);
			leaderboardButton.SetActive(false);
			localPlayerRef	= null;
			potAmount.text	= string.Empty;
			seatDifference	= -1;
			SetPlayerAtOriginalPosition();
		}
		else
		{
			// Started by name with a single argument, which is the form Unity allows for
			// coroutines started with a string.
			StartCoroutine("DisplayPlayerLeftMessage", player.playerName);
		}
		
		RemoveAllPlayerCards();
	}
	
	private void RemoveAllPlayerCards()
	{
		for(int i = 0; i < playerList.Count; i++)
		{
			playerList[i].RemoveAllCards();
			playerList[i].statusMessage.text 	= string.Empty;
		}
	}
	
	private void CheckForMinusChipsPlayer()
	{
		for(int i = 0; i < playerList.Count; i++)
		{
			playerList[i].CheckForMinusChips();
		}
	}
	
	private void GenerateGameStarterCard(string playerID, int cardNum)
	{
		
		GetPlayerByPlayerID(playerID).GenerateCard(cardNum);
	}
	
	/// <summary>
	/// Copies only the game statistics onto the client held by PlayerManager; chips and seat stay
	/// as they are.
	/// </summary>
	private void SetClientData(Client client)
	{
		Client	playerClient = PlayerManager.Instance.GetAssociatedClient(client.playerID);
		playerClient.numOfGamesPlayed 	= client.numOfGamesPlayed;
		playerClient.numOfGamesWon		= client.numOfGamesWon;
		playerClient.totalHandsPlayed	= client.totalHandsPlayed;
		playerClient.totalHandsWon		= client.totalHandsWon;
		playerClient.chipsWon			= client.chipsWon;
	}
	
	/// <summary>
	/// Only the named receiver applies this message. It marks a hand as running and shows the
	/// dealer card and pot total, so the table reflects the hand in progress.
	/// </summary>
	private void SetTableConstraints(PrivateMessage msg)
	{
		if(NetworkManager.Instance.playerId == msg.receiverID)
		{
			isGameStarted			= true;
			SetTableStatusMessage(string.Empty);
			GenerateDealerCard(msg.dealerCardNum);
			potAmount.text			= string.Empty + msg.totalPotAmount;
		}
	}
	
	private void OnDisconnect(bool state)
	{
		if(FB.IsLoggedIn)
		{
			// Facebook users return to the home scene; everyone else returns to the menu.
			Application.LoadLevel((int)GameLevel.Home);
			return;
		}
		Application.LoadLevel((int)GameLevel.Splash);
	}
	//**********************************************begin of IEnumerators
	IEnumerator MoveBetAmountToPotAmount(GameObject statusAmount, Vector3 targetPos)
	{
		Vector3 fromPos = statusAmount.transform.position; fromPos.z = -5;
		statusAmount.transform.position = fromPos;
		Vector3 toPos	= potValue.transform.position; toPos.z = -5;
		iTween.MoveTo(statusAmount, toPos, 1);
		SoundManager.Instance.PlayChipsSound();
		yield return new WaitForSeconds(1.0f);
		Destroy(statusAmount.gameObject);
	}
	
	/// <summary>
	/// Fills the turn frame from 0 to 1 over maxTime seconds, advancing by deltaTime / maxTime each
	/// frame. Past 0.75, which is 11.25 seconds of the default 15, the frame turns red and the tick
	/// sound starts once.
	/// </summary>
	IEnumerator DisplayTimer()
	{
		bool			isTickSoundEnable = false;
		playerTurnTimerFrame.gameObject.SetActive(true);
		playerTurnTimerFrame.fillAmount = 0;
		playerTurnTimerFrame.GetComponent<UISprite>().color = Color.green;
		float i = 0;
		float rate = 1 / maxTime;
        while (i < 1)
        {
            i += rate * Time.deltaTime;
            playerTurnTimerFrame.fillAmount = Mathf.Lerp(0, 1, i);
			if ( i > 0.75f)
			{
				if( isTickSoundEnable == false)
				{
					isTickSoundEnable = true;
					SoundManager.Instance.playCountDownTimer();
				}
				playerTurnTimerFrame.color = Color.red;
			}
            yield return 0;
        }
		SoundManager.Instance.stopCountDownTimer();
	}
	
	/// <summary>
	/// Shows the tip panel for 8 seconds.
	/// </summary>
	IEnumerator TipDealer()
	{
		UIManager.Instance.panelTipDealer.gameObject.SetActive(true);
		yield return new WaitForSeconds(8.0f);
		UIManager.Instance.panelTipDealer.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Clears the table 2 seconds after a win: the winner highlight, the status, the cards and the
	/// dealer card. It then runs each player's negative-chip check.
	/// </summary>
	IEnumerator DestroyAllCards()
	{
		yield return new WaitForSeconds(2.0f);
		UIManager.Instance.winnerHighlightAnimation.gameObject.SetActive(false);
		SetTableStatusMessage(string.Empty);
		RemoveAllPlayerCards();
		cardToCompareSpRenderer.sprite = null;
		CheckForMinusChipsPlayer();
	}
	
	/// <summary>
	/// One second later it sets the given value as the player's total; it does not add to the
	/// total.
	/// </summary>
	IEnumerator AddPotAmountToTotalChips(string playerId, long chipsToAdd)
	{
		yield return new WaitForSeconds(1.0f);
		GetPlayerByPlayerID(playerId).SetTotalChips(chipsToAdd);
	}
	
	/// <summary>
	/// Waits 4 seconds, then counts down once per second from countDownTimer to 0. A start of 4
	/// shows five numbers over five seconds, and the field ends at -1.
	/// </summary>
	IEnumerator CountDownTimer()
	{
		yield return new WaitForSeconds(4.0f);
		SetLocalStatusMessage(string.Empty);
		UIManager.Instance.winnerHighlightAnimation.gameObject.SetActive(false);
		while(countDownTimer >= 0)
		{
			SetTableStatusMessage("Starting Game in : " + countDownTimer);
			countDownTimer--;
			yield return new WaitForSeconds(1.0f);
		}
		SetTableStatusMessage(string.Empty);
	}
	
	/// <summary>
	/// Runs the win sequence on a timeline. At 0 seconds the table clear is scheduled for 2 seconds
	/// later, the winner is named, and the bet panel and timer are closed. At 1 second the winner
	/// is highlighted, the pot is cleared, and a "+amount" label flies from the pot to the winner
	/// and is destroyed after 1.5 seconds. At 2 seconds the winner's total updates. The countdown
	/// from 8 starts showing numbers 4 seconds after it begins.
	/// </summary>
	IEnumerator WinnerDisplay(string playerId, long chipsAmount, long totalChipsAfterWin)
	{
		
		StartCoroutine(DestroyAllCards());
		SetTableStatusMessage(GetPlayerByPlayerID(playerId).playerName.Split()[0] + " Won The Game");
		betPanel.SetActive(false);
		playerTurnTimerFrame.gameObject.SetActive(false);
		StopCoroutine("DisplayTimer");
		yield return new WaitForSeconds(1.0f);
		GameObject player 	= GetPlayerByPlayerID(playerId).gameObject;
		UIManager.Instance.winnerHighlightAnimation.gameObject.SetActive(true);
		UIManager.Instance.winnerHighlightAnimation.position = player.transform.position;
		SoundManager.Instance.PlayApplauseSound();
		DisplayPotAmount(0);
		GameObject	amount	= (GameObject)GameObject.Instantiate(playerWinningAmount.gameObject);
		amount.GetComponent<TextMesh>().text = "+" + chipsAmount;
		amount.transform.position 	= potValue.transform.position - new Vector3(0, 0, -4);
		iTween.MoveTo(amount, player.transform.position - new Vector3(0, -2, 3), 1);
		Destroy(amount, 1.5f);
		
		if(playerId == NetworkManager.Instance.playerId)
		{
			StartCoroutine(TipDealer());
		}
		
		StartCoroutine(AddPotAmountToTotalChips(playerId, totalChipsAfterWin));
		countDownTimer		= 8;
		StartCoroutine(CountDownTimer());
	}
	
	/// <summary>
	/// Deals one card to each listed player, looking up each card in usersCard by player id.
	/// </summary>
	IEnumerator GenerateInitialCards(CutPattiInitialCard initialCards)
	{
		yield return new WaitForSeconds(1.5f);
		if(isGameStarted == true)
		{
			for(int i = 0; i < playerList.Count; i++)
			{
				int cardNum = initialCards.usersCard[playerList[i].playerId];
				playerList[i].GenerateCard(cardNum);
			}
		}
	}
	
	IEnumerator DisplayPotAmountToPot(long chips)
	{
		yield return new WaitForSeconds(1.0f);
		DisplayPotAmount(chips);
	}
	
	/// <summary>
	/// Shows who left for two seconds. The final clear also erases any other local message shown in
	/// that time.
	/// </summary>
	IEnumerator DisplayPlayerLeftMessage(string playerName)
	{
		SetLocalStatusMessage(playerName + " has Left Game");
		yield return new WaitForSeconds(2.0f);
		SetLocalMessageToNull();
	}
}
