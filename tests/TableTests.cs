/*
 * Plays the table scene, level 3, with the game connected to its multiplayer server. Peer objects
 * act as other players, as table hosts and as the game's own move server. Guest and FacebookTable
 * bring a run to the table; Seated and Watching wait for the resulting state. Join, Hosted and
 * Server add peers to the current Room. Moves go out to the server peer and results come back
 * through Result. Room chat, read by Heard, carries tips, messages and dealer notices as nested
 * JSON. The helpers read NetworkManager and GameManager statics, so they only work once a table
 * exists.
 */
using Newtonsoft.Json;
using tag.network.appwarp;
using UnityEngine;
using Xunit;

/// <summary>Scene 3, the table. Other players and the game's own server are Peers.</summary>
public class TableTests
{
	static GameManager Table => GameManager.Instance;
	static string Me => NetworkManager.Instance.playerId;
	static string Room => NetworkManager.Instance.roomId;
	static PlayerScript Seat(string id) => Table.GetPlayerByPlayerID(id);
	/// <summary>
	/// The boot is a room property that may arrive as any integer type, hence Convert.ToInt64.
	/// </summary>
	static long Boot => Convert.ToInt64(NetworkManager.Instance.currentRoomProperty[Constants.ROOM_PROP_BOOT_AMOUNT]);

	/// <summary>A guest who played today goes straight to the table.</summary>
	static void Guest(long chips = 50000, Dictionary<string, object> prefs = null)
	{
		prefs ??= new();
		// TryAdd keeps any value the caller passed, while Chips is always overwritten. A login day
		// of today skips the first-time and bonus panels, so the run goes straight to the table.
		prefs.TryAdd("CutPatti_LastLoginDate", int.Parse(DateTime.Now.ToString("yyyyMMdd")));
		prefs.TryAdd("CurrentPlayerName", "Gita Rao");
		prefs.TryAdd("CurrentPlayer", 2);
		prefs["Chips"] = chips.ToString();
		Game.Start(prefs: prefs);
		Game.Do("tap PlayAsAGuest");
		Game.Level(3);
	}

	static void FacebookTable(string user)
	{
		Game.Start(user);
		Game.Level(2);
		Game.Until(() => FacebookLoginScript.Instance != null && FacebookLoginScript.Instance.isApiDataRetrieved, "the web API login");
		Game.Do("tap PlayNow");
		Game.Level(3);
	}

	static void Seated() => Game.Until(() => Table != null && Table.localPlayerRef != null, "a seat");

	/// <summary>Another player sits at my table.</summary>
	static Peer Join(string name, int seat, Client data = null)
	{
		var peer = new Peer(name);
		peer.Send(new { op = "subscribeRoom", room = Room });
		// The custom data, holding seat, chips and picture, is set before joining; the test then
		// expects the game to seat the peer where that data says. The default has 50000 chips and
		// picture 1.
		peer.Send(new { op = "setCustomUserData", user = name, data = (data ?? new Client(name, name + " Peer", seat, false, 50000, 1, "", 0, 0)).GetSerializedData() });
		peer.Send(new { op = "joinRoom", room = Room });
		Game.Until(() => Seat(name) != null, name + " at the table");
		return peer;
	}

	static string NewRoom(Peer peer, string name, long boot, int dealer = 0)
	{
		// The room is not private so that the game's public search can find it by boot.
		peer.Send(new { op = "createTurnRoom", name, maxUsers = 5, props = new Dictionary<string, object> { [Constants.ROOM_PROP_DEALER_NUM] = dealer,
			[Constants.ROOM_PROP_CURRENT_DEALER_TOTAL_TIP] = 0, [Constants.ROOM_PROP_BOOT_AMOUNT] = boot, [Constants.ROOM_PROP_IS_PRIVATE_TABLE] = false } });
		return (string)peer.Next("onCreateRoomDone")["room"]["id"];
	}

	/// <summary>A public table someone sits at, at a boot no other test plays, so the game finds it.</summary>
	static Peer Hosted(long boot)
	{
		var host = new Peer("host");
		// The host sits at seat 0 with 100000000 chips, enough never to run short.
		host.Sit(NewRoom(host, "t", boot), 0, 100000000);
		return host;
	}

	/// <summary>
	/// Watching means the host is seen but the local player has no seat, so the chairs panel is up.
	/// </summary>
	static void Watching() => Game.Until(() => Table != null && Seat("host") != null && Game.Shown("ChairsPanel"), "the host's table");

	/// <summary>The game's own server, taking my table's moves.</summary>
	static Peer Server()
	{
		var server = new Peer("server");
		// serve gives this peer the room's moves; onServeDone must arrive before any move results
		// are sent.
		server.Send(new { op = "serve", room = Room });
		server.Next("onServeDone");
		return server;
	}

	/// <summary>
	/// Sends a move result as if from sender, and the game shows it on that sender's seat.
	/// </summary>
	static void Result(Peer server, string sender, CutPattiMove move) => server.Send(new { op = "move", room = Room, sender, data = move });

	/// <summary>
	/// The game's own move arrives as a JSON string in moveData.
	/// </summary>
	static CutPattiMove Move(Peer server) => JsonConvert.DeserializeObject<CutPattiMove>((string)server.Next("onMoveCompleted")["moveData"]);

	/// <summary>The next room chat from me that the peer gets (and matches).</summary>
	static T Heard<T>(Peer peer, Func<T, bool> match = null)
	{
		while (true)
		{
			// Loops over room chat from the local player, reading the inner message as T, until
			// one passes match; with no match the first one wins. Messages it skips are consumed.
			T said = JsonConvert.DeserializeObject<T>(ServerChat.ToGameChat((string)peer.Next("onChatReceived", m => (string)m["sender"] == Me)["message"]).chatMessage);
			if (match == null || match(said)) return said;
		}
	}

	static void Say(Peer peer, string text, string to) =>
		peer.Chat(Room, NetworkMessageState.Chat, new CutPattiChatMessageTemplate { chatMessage = text, senderID = peer.Name, receiverID = to });

	/// <summary>The pictures of a player's cards (or gifts), in order.</summary>
	static string On(PlayerScript player, string what = "Card(Clone)") => string.Join(" ", player.transform.Cast<Transform>()
		.Where(t => t.gameObject != null && t.name == what).Select(t => t.GetComponent<SpriteRenderer>().sprite.name));

	/// <summary>
	/// Each visible row of the predefined-message list as name:text, the name being its index.
	/// </summary>
	static string Rows() => string.Join(",", ChatManagerScript.instance.scrollViewParent.transform.Cast<Transform>()
		.Where(t => t.gameObject != null && t.gameObject.activeSelf).Select(t => t.name + ":" + t.GetComponent<UILabel>().text));

	[Fact]
	public void APublicTableIsFoundByTheBootForTheChipsAndWatchedElseMade()
	{
		using (Peer host = Hosted(20000))
		{
			// The hosted table's boot is 20000, and 7000000 chips fall in the 5000000..9999999
			// slab, which also gives 20000. So the game finds that table and watches it.
			Guest(7000000);
			Watching();
			Assert.Equal("Click on any chair to sit", Table.localInfoText.text);
			Assert.Null(Table.localPlayerRef);
		}
		// No table at this boot yet: a public one is made, and in an empty room the player sits at once.
		Guest(60000000);
		Seated();
		Assert.Equal(50000L, Boot);
		Assert.False((bool)NetworkManager.Instance.currentRoomProperty[Constants.ROOM_PROP_IS_PRIVATE_TABLE]);
	}

	[Fact]
	public void SittingSetsTheCustomDataJoinsAndTurnsTheSeatsOrOpensTheStoreWhenShort()
	{
		using (Peer host = Hosted(10000))
		{
			// 3000000 chips fall in the 2500000..4999999 slab, boot 10000, matching the host.
			Guest(3000000);
			Watching();
			Game.Do("tap Chair3");
			Seated();
			host.Next("onUserJoinedRoom", m => (string)m["user"] == Me);
			host.Send(new { op = "getLiveUserInfo", user = Me });
			Client mine = JsonConvert.DeserializeObject<Client>((string)host.Next("onGetLiveUserInfoDone")["customData"]);
			// Tapping Chair3 stores seat index 2, and the name and picture come from the guest
			// prefs.
			Assert.Equal((2, "Gita Rao", 3000000L, 2), (mine.seatIndex, mine.playerName, mine.totalChips, mine.avatarNum));
			Assert.False(Game.Shown("ChairsPanel"));
			Game.Until(() => Game.Screen().Contains("DealerChatText: Welcome Gita"), "the dealer's welcome");

			// Seat 2 is turned to the bottom: seat 0 goes to the fourth place, a later seat 1 to the fifth.
			Assert.Equal(Table.playerPositionSprite.position, Seat(Me).transform.position);
			Assert.Equal((Table.positionList[3].position, 3), (Seat("host").transform.position, Seat("host").localSeatIndex));
			using Peer late = Join("late", 1);
			Assert.Equal(Table.positionList[4].position, Seat("late").transform.position);
			Assert.Equal(Table.positionList[3].position, Seat("host").transform.position);

			// Standing up turns the seats back, and a later arrival sits in its own seat.
			Game.Do("call InGameUIManagerScript.showPausePanel", "call PausePanelView.OnStandUpButtonClicked");
			Game.Until(() => Table.localPlayerRef == null, "the stand-up");
			using Peer third = Join("third", 4);
			// With no local player, seats are no longer turned: the host's seat 0 takes place 0
			// and seat 4 takes place 4.
			Assert.Equal((Table.positionList[0].position, Table.positionList[4].position), (Seat("host").transform.position, Seat("third").transform.position));
		}
		using (Peer host = Hosted(20))
		{
			// 10 chips fall in the 0..999 slab, boot 20, which 10 chips cannot cover; tapping a
			// chair opens the store instead of seating.
			Guest(10);
			Watching();
			Game.Do("tap Chair2");
			Assert.True(Game.Shown("InAppPanel"));
			Assert.Null(Table.localPlayerRef);
		}
	}

	[Fact]
	public void OthersAppearWithNameChipsAndPictureAndGoWithAMessage()
	{
		Guest();
		Seated();
		using Peer ravi = Join("Ravindra", 3);
		PlayerScript seat = Seat("Ravindra");
		// Names longer than six letters are cut to six letters plus two dots, and picture 1 comes
		// from the default data.
		Assert.Equal(("Ravind..", "50000", "Avatar1"), (seat.idDisplayer.text, seat.coins.text, seat.GetComponent<SpriteRenderer>().sprite.name));
		ravi.Send(new { op = "leaveRoom", room = Room });
		Game.Until(() => Seat("Ravindra") == null, "Ravindra leaving");
		// The message uses the display name from the custom data, and it clears after about 2 s.
		Assert.Equal("Ravindra Peer has Left Game", Table.localInfoText.text);
		Game.Run(2.1f);
		Assert.Equal("", Table.localInfoText.text);
	}

	[Fact]
	public void AHandDealsBetsAndPaysTheWinnerAndTheWebApiKeepsItsCounts()
	{
		FacebookTable("1004");
		Seated();
		long boot = Boot;
		// Counts are read from the API file first, so the end can check that each rose by one.
		long chips = Seat(Me).getChipsValue(), played = (long)Game.Player("1004")["TotalHandPlayed"], won = (long)Game.Player("1004")["TotalHandWon"];
		using Peer ravi = Join("ravi", 2);
		using Peer server = Server();
		server.Chat(Room, NetworkMessageState.CountDounStart, "");
		Game.Until(() => Table.messageToDisplay.text.StartsWith("Starting Game in"), "the countdown");
		Assert.Equal("Starting Game in : 4", Table.messageToDisplay.text);
		Game.Until(() => Table.messageToDisplay.text == "", "the countdown's end");
		// usersCard maps player id to card number: by the suit layout tested below, 5 is Spade5
		// and 20 is Diamond7. Each player pays the boot, so the pot is two boots.
		server.Chat(Room, NetworkMessageState.InitialCards, new CutPattiInitialCard { usersCard = { [Me] = 5, ["ravi"] = 20 }, betAmount = boot, potAmount = 2 * boot });
		Game.Until(() => On(Seat("ravi")) == "Diamond7", "the dealt cards");
		Assert.Equal(("Spade5", "Collecting Boot Amount of " + boot, "" + 2 * boot), (On(Seat(Me)), Table.messageToDisplay.text, Table.potValue.text));
		Assert.Equal((chips - boot, 50000 - boot), (Seat(Me).getChipsValue(), Seat("ravi").getChipsValue()));

		server.Chat(Room, NetworkMessageState.HighCardUserDeclare, new HighCardUser { highCardUser = "ravi" });
		Game.Until(() => Table.messageToDisplay.text == "ravi is Having High Card", "the high card");
		// Dealer card 27 is Club1, since 27 − 26 = 1; the starter's card 3 is Spade3, and the
		// other seat's card is cleared.
		server.Chat(Room, NetworkMessageState.GenerateDealerCard, new DealerCard { dealerCard = 27 });
		server.Chat(Room, NetworkMessageState.GameStarterUser, new GameStarterUser { gameStarterID = Me, gameStarterCardNum = 3 });
		Game.Until(() => On(Seat(Me)) == "Spade3", "the starter's card");
		Assert.Equal(("Club1", ""), (Table.cardToCompareSpRenderer.sprite.name, On(Seat("ravi"))));

		server.Send(new { op = "startGame", room = Room, nextTurn = Me });
		Game.Until(() => Game.Shown("BetPanel"), "my turn");
		Assert.True(Game.Shown("TurnTimer") && Seat(Me).turnFrame.activeSelf);
		Assert.Equal("" + boot, Table.betText.text);
		// Increase doubles the bet, so the chaal carries 2 × boot and isPack false.
		Game.Do("tap IncreaseBet", "tap ChalButton");
		CutPattiMove chaal = Move(server);
		Assert.Equal((Me, 2 * boot, false), (chaal.userId, chaal.betAmount, chaal.isPack));

		// The result moves my bet to the pot, and the card goes to the next turn's player.
		Result(server, Me, new CutPattiMove { isMove = true, betAmount = 2 * boot, potAmount = 4 * boot, totalChips = 48000, card = 40, canIncreaseBet = true });
		Game.Until(() => Table.potValue.text == "" + 4 * boot, "the pot");
		Assert.Equal(("Chaal", 48000L, "Heart1"), (Seat(Me).statusMessage.text, Seat(Me).getChipsValue(), On(Seat("ravi"))));
		Assert.True(Seat("ravi").turnFrame.activeSelf && !Game.Shown("BetPanel"));

		// The other player packs, and the turn comes back to the local player.
		Result(server, "ravi", new CutPattiMove { isMove = true, isPack = true, betAmount = 2 * boot, card = 12 });
		Game.Until(() => Game.Shown("BetPanel"), "my turn again");
		Game.Do("tap PackButton");
		Assert.True(Move(server).isPack);
		server.Chat(Room, NetworkMessageState.Winner, new CutPattiWinner { userId = Me, potAmount = 4 * boot, totalChips = 52000 });
		// The winner line uses the local player's profile name.
		Game.Until(() => Table.messageToDisplay.text == "Karan Won The Game", "the winner");
		Game.Until(() => Seat(Me).getChipsValue() == 52000, "the pot to the winner");
		Assert.True(Game.Shown("TipDealerPanel"));
		// The API file must get the new chips and one more hand won.
		Game.Until(() => (long)Game.Player("1004")["TotalChips"] == 52000 && (long)Game.Player("1004")["TotalHandWon"] == won + 1, "the win on the web API");
		Assert.Equal(played + 1, (long)Game.Player("1004")["TotalHandPlayed"]);
	}

	[Fact]
	public void MoveResultsSetChipsAndPotForAChaalOnlyAndAForcedStandUpLeaves()
	{
		Guest();
		Seated();
		using Peer ravi = Join("ravi", 1);
		using Peer server = Server();
		// Time-out and pack results change only the status text: chips stay 50000 and the pot
		// stays empty, although both moves carry amounts.
		Result(server, "ravi", new CutPattiMove { isMove = true, isTimeOut = true, betAmount = 500, potAmount = 9000, totalChips = 1 });
		Result(server, Me, new CutPattiMove { isMove = true, isPack = true, betAmount = 500, potAmount = 9000, totalChips = 1 });
		Game.Until(() => Seat(Me).statusMessage.text == "Pack" && Seat("ravi").statusMessage.text == "Time Out", "the pack and time-out");
		Game.Run(1.5f);
		Assert.Equal((50000L, 50000L, ""), (Seat("ravi").getChipsValue(), Seat(Me).getChipsValue(), Table.potValue.text));

		// A plain move is a chaal: the pot, the seat's chips and the stored guest chips all take
		// the move's values.
		Result(server, Me, new CutPattiMove { isMove = true, betAmount = 1000, potAmount = 1000, totalChips = 49000 });
		Game.Until(() => Table.potValue.text == "1000", "the pot");
		Assert.Equal(("Chaal", 49000L, "49000"), (Seat(Me).statusMessage.text, Seat(Me).getChipsValue(), DataManagerScript.getChips()));

		// A forced stand-up leaves the room, which other peers see as onUserLeftRoom, and the
		// chairs panel returns.
		Result(server, Me, new CutPattiMove { isMove = true, isForceToStandUp = true });
		Game.Until(() => Table.localPlayerRef == null, "the stand-up");
		ravi.Next("onUserLeftRoom", m => (string)m["user"] == Me);
		Assert.True(Game.Shown("ChairsPanel"));
	}

	[Fact]
	public void AMidHandWatcherIsToldTheDealerCardAndPotAndWaitsToPlay()
	{
		using Peer host = Hosted(1000);
		// 600000 chips fall in the 500000..999999 slab, boot 1000, matching the host.
		Guest(600000);
		Watching();
		// A private message for another receiver must change nothing here.
		host.Chat(Room, NetworkMessageState.PrivateMessage, new PrivateMessage { receiverID = "host", dealerCardNum = 1, totalPotAmount = 1 });
		Game.Run(0.5f);
		Assert.Null(Table.cardToCompareSpRenderer.sprite);
		// 14 is Diamond1, since 14 − 13 = 1.
		host.Chat(Room, NetworkMessageState.PrivateMessage, new PrivateMessage { receiverID = Me, dealerCardNum = 14, totalPotAmount = 10000 });
		Game.Until(() => Table.cardToCompareSpRenderer.sprite != null, "the dealer card");
		Assert.Equal(("Diamond1", "10000"), (Table.cardToCompareSpRenderer.sprite.name, Table.potValue.text));
		Game.Do("tap Chair2");
		Seated();
		Assert.Equal("Wait for game to finish", Table.localInfoText.text);
	}

	[Fact]
	public void BootAmountsGoByChipSlabsAndCardNumbersBySuit()
	{
		Guest();
		Seated();
		// Chips and expected boot at both edges of each slab; from 10000000 up the boot stays
		// 50000.
		var slabs = new (long, int)[] { (0, 20), (999, 20), (1000, 50), (9999, 50), (10000, 100), (49999, 100), (50000, 500), (99999, 500), (100000, 750),
			(499999, 750), (500000, 1000), (999999, 1000), (1000000, 5000), (2499999, 5000), (2500000, 10000), (4999999, 10000), (5000000, 20000),
			(9999999, 20000), (10000000, 50000), (49999999, 50000), (50000000, 50000) };
		Assert.All(slabs, s => Assert.Equal(s.Item2, Table.GetBootAmount(s.Item1)));

		// Type 0 is the fourth collection (spades here), type 3 the first.
		string sprites = "Spade0 Spade12 Diamond0 Diamond12 Club0 Club12 Heart0 Heart12";
		// Cards 0..51 come in blocks of 13: the block gives spade, diamond, club or heart, and the
		// remainder gives the rank. For example, 38 gives Club12.
		var dealt = new[] { 0, 12, 13, 25, 26, 38, 39, 51 }.Select(card =>
		{
			Table.GenerateDealerCard(card);
			Seat(Me).GenerateCard(card);
			return Table.cardToCompareSpRenderer.sprite.name;
		});
		// The Select is lazy, so the cards are generated only when Join runs it here; that must
		// happen before the seat's cards are read below.
		Assert.Equal(sprites, string.Join(" ", dealt));
		Assert.Equal(sprites, On(Seat(Me)));
	}

	[Fact]
	public void PredefinedMessagesAreListedAddedRemovedChosenAndKept()
	{
		Guest();
		Seated();
		// Two addNewPdm calls must leave a single new row.
		Game.Do("call InGameUIManagerScript.showPublicChatPanel", "type NewMessageInput Nice move", "call ChatManagerScript.addNewPdm", "call ChatManagerScript.addNewPdm");
		Assert.Equal("0:Hello,1:Good luck,2:Well played,3:Nice hand,4:Thanks,5:Hurry up,6:Bye,7:Great dealer,8:One more game,9:See you,10:Nice move", Rows());
		// Removing row 3 drops one entry and renumbers the rest; tapping row 3 then puts its new
		// text in the input.
		Game.Do("call ChatManagerScript.removeClickedPDM 3", "tap 3");
		Assert.Equal("Thanks", ChatManagerScript.instance.labelInput.value);
		string kept = "0:Hello,1:Good luck,2:Well played,3:Thanks,4:Hurry up,5:Bye,6:Great dealer,7:One more game,8:See you,9:Nice move";
		Assert.Equal(kept, Rows());

		// On the next run the list is expected to come back from the kept prefs.
		Guest(prefs: Game.KeptPrefs());
		Game.Until(() => Table != null && ChatManagerScript.instance != null, "the table");
		Game.Run(0.1f);
		Assert.Equal(kept, Rows());
	}

	[Fact]
	public void ChatGoesToAllOrToOnePlayerAndBlockedOrMutedSendersAreNotShown()
	{
		Guest();
		Seated();
		// The second peer's data feed its info panel, checked below: 41000 chips, 120 hands won of
		// 300, and 3.
		using (Peer ravi = Join("ravi", 1), meera = Join("meera", 2, new Client("meera", "Meera Iyer", 2, false, 41000, 3, "", 300, 120)))
		{
			// Row 4 is Thanks; a public message goes out with receiver None.
			Game.Do("call InGameUIManagerScript.showPublicChatPanel", "tap 4", "tap PublicChatSendButton");
			var all = Heard<CutPattiChatMessageTemplate>(ravi);
			Assert.Equal(("Thanks", "None"), (all.chatMessage, all.receiverID));
			Game.Until(() => Seat(Me).chatMessage.text == "Thanks", "my message over me");

			// A private message between two others is not shown here; one to me is, marked private.
			Say(ravi, "for meera", "meera");
			Game.Run(0.5f);
			Assert.Equal("", Seat("ravi").chatMessage.text);
			Say(ravi, "for you", Me);
			Game.Until(() => Seat("ravi").chatMessage.text == "(Private) for you", "ravi's private message");

			Game.Do("tap Meera Iyer");
			Game.Run(1.2f);
			var chat = ChatManagerScript.instance;
			Assert.Equal(("Meera Iyer", "41000", "120 / 300", "3"), (chat.txtPlayerName.text, chat.txtTotalChips.text, chat.txtHandsWonAllTimes.text, chat.txtExpLevel.text));
			Assert.Equal(0.4f, chat.expLevelSlider.value, 3);
			Game.Do("call ChatManagerScript.sendPrivateChatMessage", "type PrivateChatInput psst", "call ChatManagerScript.sendPrivateChatMessage");
			// The filter skips earlier public messages from the local player.
			var mine = Heard<CutPattiChatMessageTemplate>(meera, c => c.receiverID != "None");
			Assert.Equal(("psst", "meera"), (mine.chatMessage, mine.receiverID));
			Game.Until(() => Seat(Me).chatMessage.text == "(Private) psst", "my private message over me");

			// Blocking swaps the block button for unblock and hides that player's chat until they
			// are unblocked.
			Game.Do("call ChatManagerScript.blockUser");
			Assert.True(Game.Shown("UnblockButton") && !Game.Shown("BlockButton"));
			Say(meera, "blocked", "None");
			Game.Run(0.5f);
			Assert.Equal("", Seat("meera").chatMessage.text);
			Game.Do("call ChatManagerScript.unBlockUser");
			Say(meera, "heard", "None");
			Game.Until(() => Seat("meera").chatMessage.text == "heard", "meera unblocked");
		}

		// With chat blocked in the settings, nobody is shown.
		Guest(prefs: new() { ["CutPatti_Chat_Blocked"] = 1 });
		Seated();
		using Peer ravi2 = Join("ravi", 3);
		Say(ravi2, "muted", "None");
		Game.Run(0.5f);
		Assert.Equal("", Seat("ravi").chatMessage.text);
	}

	[Fact]
	public void ATipIsSeenByAllWithThanksAndTheTotalAndADealerChangeToo()
	{
		Guest();
		Seated();
		using Peer ravi = Join("ravi", 1);
		// The tip starts at 10, and one incrementTipAmount doubles it to 20; the second
		// showTipPanel call sends it.
		Game.Do("call DealerManagerScript.showDealerInfoDialogBox", "call DealerManagerScript.showTipPanel", "call DealerManagerScript.incrementTipAmount",
			"call DealerManagerScript.showTipPanel");
		// The total is read before the tip lands, so it is the earlier room total plus 20.
		long total = Constants.currentDealerTotalTip + 20;
		var tip = Heard<CutPattiTip>(ravi);
		Assert.Equal((Me, 20L), (tip.playerID, tip.tipAmount));
		// The tip also updates the room's total-tip property, which the peer sees.
		Assert.Equal(total, (long)ravi.Next("onUserChangeRoomProperty")["props"][Constants.ROOM_PROP_CURRENT_DEALER_TOTAL_TIP]);
		Game.Until(() => Seat(Me).getChipsValue() == 49980 && DealerManagerScript.instance.totalTipAmount.text == "Total Tip : " + total, "my tip");
		Game.Until(() => Game.Screen().Contains("Thanks for the tip, Gita !"), "the dealer's thanks");
		// Another player's tip comes off their own seat: 50000 − 40 = 49960.
		ravi.Chat(Room, NetworkMessageState.Tip, new CutPattiTip { playerID = "ravi", tipAmount = 40 });
		Game.Until(() => Seat("ravi").getChipsValue() == 49960, "ravi's tip");

		// Picks a dealer other than the current one, either 2 or 3.
		int dealer = DealerManagerScript.instance.currentDealerIndex == 2 ? 3 : 2;
		Game.Do("call DealerManagerScript.showChangeDealerPanel", "call DealerManagerScript.checkChipsToChangeDealer " + dealer);
		// The price list is indexed by dealer number: dealer 2 costs 750 and dealer 3 costs 900.
		Assert.Equal(49980 - new[] { 0, 0, 750, 900 }[dealer], Seat(Me).getChipsValue());
		Assert.Equal(dealer, (int)ravi.Next("onUserChangeRoomProperty")["props"][Constants.ROOM_PROP_DEALER_NUM]);
		Game.Until(() => Table.dealerSpRenderer.sprite.name == "Dealer" + dealer, "my dealer");
		// A property change by another player also changes the dealer picture, and a notice names
		// who asked.
		ravi.Send(new { op = "updateRoomProperties", room = Room, props = new Dictionary<string, object> { [Constants.ROOM_PROP_DEALER_NUM] = 5, [Constants.ROOM_PROP_CURRENT_DEALER_TOTAL_TIP] = 0 } });
		Game.Until(() => Table.dealerSpRenderer.sprite.name == "Dealer5", "ravi's dealer");
		Game.Until(() => Game.Screen().Contains("ravi Peer has requested to change the dealer"), "the dealer's notice");
	}

	[Fact]
	public void TipsDoubleWithinTheChipsAndADealerCostsItsPrice()
	{
		// With 1400 chips, dealer 0 at 500 and dealer 1 at 600 are both affordable.
		Guest(1400);
		Seated();
		var dealer = DealerManagerScript.instance;
		bool Up(GameObject button) => button.GetComponent<BoxCollider>().enabled;

		// The current dealer costs nothing, one dearer than the chips is refused.
		Game.Do("call DealerManagerScript.checkChipsToChangeDealer " + dealer.currentDealerIndex, "call DealerManagerScript.checkChipsToChangeDealer 5");
		Assert.Equal(1400, Seat(Me).getChipsValue());
		int cheap = dealer.currentDealerIndex == 0 ? 1 : 0;
		Game.Do("call DealerManagerScript.checkChipsToChangeDealer " + cheap);
		Assert.Equal(1400 - new[] { 500, 600 }[cheap], Seat(Me).getChipsValue());
		Game.Until(() => dealer.currentDealerIndex == cheap, "the new dealer");

		// Under 10 chips there is no tip, and with chips again there is; under 20 it cannot grow.
		Seat(Me).SetTotalChips(5);
		// Below 10 chips the tip button is disabled.
		Game.Do("call DealerManagerScript.showDealerInfoDialogBox", "call DealerManagerScript.hideDealerInfoDialogBox");
		Assert.False(Up(dealer.tipButton));
		Seat(Me).SetTotalChips(15);
		Game.Do("call DealerManagerScript.showDealerInfoDialogBox", "call DealerManagerScript.showTipPanel");
		// At 15 chips the tip starts at 10 but cannot double to 20.
		Assert.Equal(("10", true, false), (dealer.TipAmountLbl.text, Up(dealer.tipButton), Up(dealer.increaseButton)));
		Game.Do("call DealerManagerScript.hideDealerInfoDialogBox");

		Seat(Me).SetTotalChips(100);
		Game.Do("call DealerManagerScript.showDealerInfoDialogBox", "call DealerManagerScript.showTipPanel");
		// From 10, three doublings reach 80; the next, 160, would exceed 100 chips, so increase
		// turns off.
		for (int i = 0; i < 3; i++) Game.Do("call DealerManagerScript.incrementTipAmount");
		Assert.Equal(("80", false, true), (dealer.TipAmountLbl.text, Up(dealer.increaseButton), Up(dealer.decreaseButton)));
		// Halving back to 10 turns decrease off.
		for (int i = 0; i < 3; i++) Game.Do("call DealerManagerScript.decrementTipAmount");
		Assert.Equal(("10", true, false), (dealer.TipAmountLbl.text, Up(dealer.increaseButton), Up(dealer.decreaseButton)));
		Game.Do("call DealerManagerScript.hideDealerInfoDialogBox");

		// The tip panel after a win follows the same rule, and sends its tip.
		TipDealer panel = UIManager.Instance.panelTipDealer;
		panel.gameObject.SetActive(true);
		// Chips are still 100 here, so the same cap at 80 applies.
		for (int i = 0; i < 3; i++) Game.Do("call TipDealer.OnIncreseTip");
		Assert.Equal(("80", false, true), (panel.tipAmountLbl.text, Up(panel.increaseButton), Up(panel.decreaseButton)));
		// Opened again, it starts at 10 with increase on while 20 is within the chips.
		panel.gameObject.SetActive(false);
		panel.gameObject.SetActive(true);
		Assert.Equal(("10", true, false), (panel.tipAmountLbl.text, Up(panel.increaseButton), Up(panel.decreaseButton)));
		for (int i = 0; i < 3; i++) Game.Do("call TipDealer.OnIncreseTip");
		// 80 halved to 40 is tipped: 100 − 40 = 60, and the panel closes.
		Game.Do("call TipDealer.OnDecreseTip", "call TipDealer.TipToDealer");
		Game.Until(() => Seat(Me).getChipsValue() == 60, "the tip");
		Assert.False(panel.gameObject.activeSelf);
		Seat(Me).SetTotalChips(15);
		panel.gameObject.SetActive(true);
		// At 15 chips the reopened panel cannot offer 20, so increase stays off.
		Assert.False(Up(panel.increaseButton));
	}

	[Fact]
	public void AGiftGoesOnItsReceiverOrOnEveryPlayer()
	{
		Guest();
		Seated();
		using Peer ravi = Join("ravi", 1);
		// The gift picture is named from grid and id, here Gift1_3; an empty receiver puts it on
		// every seated player.
		ravi.Chat(Room, NetworkMessageState.Gift, new Client { giftSenderID = Me, giftReceiverID = "ravi", giftGridID = 1, giftID = 3, giftPrice = 100 });
		Game.Until(() => On(Seat("ravi"), "Gift(Clone)") == "Gift1_3", "ravi's gift");
		Assert.Equal("", On(Seat(Me), "Gift(Clone)"));
		ravi.Chat(Room, NetworkMessageState.Gift, new Client { giftSenderID = "ravi", giftReceiverID = "", giftGridID = 2, giftID = 0, giftPrice = 100 });
		Game.Until(() => On(Seat("ravi"), "Gift(Clone)") == "Gift2_0" && On(Seat(Me), "Gift(Clone)") == "Gift2_0", "a gift for all");
	}

	[Fact]
	public void PauseClosesStandsUpWithTheSessionsChipsOrLeavesTheTable()
	{
		Guest();
		Seated();
		using Peer ravi = Join("ravi", 1);
		Game.Do("call InGameUIManagerScript.showPausePanel", "call PausePanelView.OnCloseButtonClicked");
		Game.Run(0.5f);
		Assert.False(Game.Shown("PausePanel") || Game.Shown("MaskPanel"));

		// 49990 against the 50000 the session began with shows as a loss of 10.
		Seat(Me).SetTotalChips(49990);
		Game.Do("call InGameUIManagerScript.showPausePanel", "call PausePanelView.OnStandUpButtonClicked");
		Game.Run(0.5f);
		Assert.Equal("You Lost\n10 Chips\nIn Your Last Session", UIManager.Instance.panelChipsWon.messageToShow.text);
		ravi.Next("onUserLeftRoom", m => (string)m["user"] == Me);
		Assert.True(Game.Shown("ChipsWonPanel") && Game.Shown("ChairsPanel"));
		// The chips panel goes after a few seconds without leaving the table.
		Game.Run(5.5f);
		Assert.Equal(3, Application.loadedLevel);

		Game.Do("tap Chair1");
		Seated();
		Game.Do("call InGameUIManagerScript.showPausePanel", "call PausePanelView.OnLeaveRoomButtonClicked");
		Game.Run(0.5f);
		// The new session starts from the current chips, so leaving now shows 0; leaving the room
		// goes back to the menu.
		Assert.Equal("You Won\n0 Chips\nIn Your Last Session", UIManager.Instance.panelChipsWon.messageToShow.text);
		Game.Level(0);
	}

	[Fact]
	public void InformationShowsTheTableAndInstructionsTurnPages()
	{
		Guest();
		Seated();
		using Peer ravi = Join("ravi", 1);
		// The game server's tally of the session makes ravi the top gainer.
		ravi.Chat(Room, NetworkMessageState.UserCustomDataUpdatedMessage, new Client { playerID = "ravi", chipsWon = 3000 });
		Game.Until(() => PlayerManager.Instance.GetAssociatedClient("ravi").chipsWon == 3000, "the tally");
		Game.Do("call InGameUIManagerScript.showInformationPanel");
		InformationView info = UIManager.Instance.informationPanel;
		// The max bet is 8 boots, and two players are active.
		Assert.Equal(("" + Boot, "" + 8 * Boot, "2", "ravi Peer"), (info.betAmount.text, info.maxBetAmount.text, info.noOfActivePlayers.text, info.TopGainer.text));
		Game.Do("call InformationView.OnClose", "call InGameUIManagerScript.showInstructionPanel");
		(bool, bool) Arrows() => (Game.Shown("InstructionLeft"), Game.Shown("InstructionRight"));
		// The instructions have four pages: the left arrow is hidden on the first and the right
		// arrow on the last.
		Assert.Equal((false, true), Arrows());
		Game.Do("call InstructionView.OnRight");
		Assert.Equal((true, true), Arrows());
		Game.Do("call InstructionView.OnRight", "call InstructionView.OnRight");
		Assert.Equal((true, false), Arrows());
		Game.Do("call InstructionView.OnLeft", "call InstructionView.OnClose");
		Assert.False(Game.Shown("InstructionPanel") || Game.Shown("MaskPanel"));
	}

	[Fact]
	public void AFacebookPlayersLeaderboardOpensByArrowOrSwipeAndClosesBySwipe()
	{
		FacebookTable("1001");
		Seated();
		var board = LeaderboardManager.instance;
		Game.Do("swipe left");
		// Three rows are expected, the friends plus You, ordered by chips from highest.
		Game.Until(() => !board.loadingObject.activeSelf && board.leaderboardObjectList.Count == 3, "the leaderboard");
		Assert.True(board.isLeaderboardActivated && Game.Shown("MaskPanel"));
		Assert.Equal(board.leaderboardObjectList.Select(r => r.totalChips).OrderByDescending(c => c), board.leaderboardObjectList.Select(r => r.totalChips));
		Assert.Contains(board.leaderboardObjectList, r => r.leaderboardObjName.text == "You");
		Game.Do("swipe right");
		Assert.False(board.isLeaderboardActivated || Game.Shown("MaskPanel"));
		Game.Do("call LeaderboardManager.OnClickOnArrow");
		Assert.True(board.isLeaderboardActivated);
		// Opened again before the close's slide ended, the new rows stay.
		Game.Run(1f);
		Assert.Equal(3, board.leaderboardObjectList.Count);
	}

	[Fact]
	public void ALostConnectionShowsThePanelAndOkOrADisconnectLeavesTheTable()
	{
		Guest();
		Seated();
		// Connecting again under the player's name makes the server drop the game's connection.
		using (new Peer(Me))
			Game.Until(() => Game.Shown("ConnectionLostPanel"), "the connection-lost panel");
		Game.Do("call ConnectionLostView.OnOkButton");
		Game.Level(0);

		Guest();
		Seated();
		Game.Do("call NetworkManager.Disconnect");
		Game.Level(0);
	}

	[Fact]
	public void SoundsFollowTheSettings()
	{
		foreach (bool music in new[] { false, true })
		{
			Guest(prefs: new() { ["CutPatti_Sound"] = music ? 0 : 1, ["CutPatti_Music"] = music ? 1 : 0 });
			Seated();
			// The tip of 10 is the event whose sounds are checked below.
			Game.Do("call DealerManagerScript.showDealerInfoDialogBox", "call DealerManagerScript.showTipPanel", "call DealerManagerScript.showTipPanel");
			Game.Until(() => Seat(Me).getChipsValue() == 49990, "a tip");
			Assert.Equal(music, Game.Output.Contains("[device] sound ChipsSound"));
			Assert.Equal(!music, Game.Output.Contains("[device] sound BackgroundMusic"));
		}
	}

	[Fact]
	public void GetAllRoomsListsTheRoomsAndGetRoomInfoReadsTheCurrentOne()
	{
		Guest();
		Seated();
		int dealer = DealerManagerScript.instance.currentDealerIndex;
		using Peer host = new Peer("host");
		// The other room has a different dealer and a boot of 100, so the checks below show that
		// its info was not applied here.
		string other = NewRoom(host, "other", 100, (dealer + 1) % 7);
		Room[] rooms = null;
		// The handler is removed in finally so the static event does not keep it after the test.
		NetworkManager.OnGetAllRooms listed = r => rooms = r;
		NetworkManager.onGetAllRooms += listed;
		try
		{
			Game.Do("call NetworkManager.GetAllRooms");
			Game.Until(() => rooms != null, "the room list");
		}
		finally { NetworkManager.onGetAllRooms -= listed; }
		Assert.Contains(rooms, r => r.roomId == other && r.roomName == "other");
		Assert.Contains(rooms, r => r.roomId == Room);
		// The other rooms' info is not taken for this room's.
		Assert.Equal((dealer, 500L, 1), (DealerManagerScript.instance.currentDealerIndex, Boot, Table.playerList.Count));

		// After a different dealer is set locally, GetRoomInfo must bring back the room's own
		// dealer.
		DealerManagerScript.instance.setDealer((dealer + 3) % 7);
		Game.Do("call NetworkManager.GetRoomInfo");
		Game.Until(() => DealerManagerScript.instance.currentDealerIndex == dealer, "the room's dealer");
		Assert.Single(Table.playerList);
	}
}
