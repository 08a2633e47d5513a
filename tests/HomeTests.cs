/*
 * Covers the Facebook home scene, level 2, and the lobby and table flows reached from it, with
 * users given by id. The web API's state is a JSON file at Game.ServerData. Players and SetPlayer
 * rewrite it before a login, and Game.Player reads it back afterwards. So each test sets its
 * players first, then calls Home, then checks both the screen dump and the file. Peer objects act
 * as other online users, and Invite and the Chat helpers build and read the nested JSON that
 * private chat carries.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using tag.network.appwarp;
using UnityEngine;
using Xunit;

/// <summary>
/// Scene 2, the Facebook home: login, referral code, leaderboard, settings, store, tables,
/// own info and friends. Players are set in the web API's file before a login, as a run does.
/// </summary>
public class HomeTests
{
	/// <summary>
	/// Same yyyy-MM-dd form the API file stores as LastLoginDay; any other stored day makes the
	/// login a new day with a daily bonus.
	/// </summary>
	static string Today => DateTime.Now.ToString("yyyy-MM-dd");

	static void Players(Action<JObject> edit)
	{
		string file = Game.ServerData;
		// Reads the whole file, or starts from empty Players and Feedback when it doesn't exist,
		// so the first edit creates it. edit changes the Players object in place, and the whole
		// document is written back.
		JObject all = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject { ["Players"] = new JObject(), ["Feedback"] = new JArray() };
		edit((JObject)all["Players"]);
		File.WriteAllText(file, all.ToString());
	}

	/// <summary>
	/// Replaces any earlier entry for id as a whole, so fields set on it before (hand counts,
	/// references) are lost. The referral code is always CODE followed by the id, which the
	/// referral test types in.
	/// </summary>
	static void SetPlayer(string id, long chips, string lastLogin = null, params string[] references) =>
		Players(p => p[id] = new JObject { ["TotalChips"] = chips, ["LastLoginDay"] = lastLogin ?? Today, ["UniqueID"] = "CODE" + id, ["References"] = new JArray(references) });

	/// <summary>A run signed in as that user, in the lobby once the web API login has answered.</summary>
	static void Home(string user, Dictionary<string, object> prefs = null)
	{
		Game.Start(user, prefs);
		Game.Level(2);
		// Reaching level 2 is not enough: the chips and panels the tests read come from the API
		// answer, so the helper also waits for isApiDataRetrieved.
		Game.Until(() => FacebookLoginScript.Instance != null && FacebookLoginScript.Instance.isApiDataRetrieved, "the web API login");
	}

	/// <summary>
	/// Used wherever peers must find the game already registered as online before they talk to it.
	/// </summary>
	static void InLobby() => Game.Until(() => GameManager.isLoginNotificationSent, "the lobby's online users");

	/// <summary>
	/// The message is a serialized ServerChat whose text can itself be another serialized object,
	/// as Invite builds it.
	/// </summary>
	static string Chat(NetworkMessageState state, string message) => JsonConvert.SerializeObject(new ServerChat(state, message));

	/// <summary>
	/// Turns the message field of a received private chat back into a ServerChat.
	/// </summary>
	static ServerChat Chat(JObject privateChat) => JsonConvert.DeserializeObject<ServerChat>((string)privateChat["message"]);

	/// <summary>
	/// The invitation is a FriendInvitationTemplete serialized inside a ServerChat. It is always
	/// sent to user 1001, so the invitation tests log in as 1001.
	/// </summary>
	static void Invite(Peer from, string room, long boot) =>
		from.Send(new { op = "privateChat", user = "1001", message = Chat(NetworkMessageState.FBFriendInvitation, JsonConvert.SerializeObject(new FriendInvitationTemplete { roomID = room, bootAmount = boot })) });

	[Fact]
	public void LoginTheFirstTimeGivesChipsAndTheFirstTimePanels()
	{
		// Removing the entry first makes this a first login whatever earlier tests left in the
		// shared file.
		Players(p => p.Remove("1004"));
		Home("1004");
		Assert.Contains("TotalChips: 50000", Game.Screen());
		Assert.True(Game.Shown("FirstTimePanel") && Game.Shown("ReferalCodePanel"));
		// The screen shows 50000 at once, but the write to the API file can come later, so the
		// file is polled.
		Game.Until(() => (long)Game.Player("1004")["TotalChips"] == 50000, "the chips on the web API");

		// A friends request that fails is asked again 5 s later, not at once.
		FB.Logout();
		Game.Do("call InviteFriends.GetAllFriendList");
		FB.Login("");
		Game.Run(5f);
		// Splitting on the text and subtracting one counts how often it was printed; exactly two
		// receipts are expected within the 5 s.
		Assert.Equal(2, Game.Output.Split("Friend List Received").Length - 1);

		// With the web API down the login gets no chips, and its empty answer is not read.
		Game.WebApiDown(() =>
		{
			Game.Start("1004");
			Game.Level(2);
			Game.Run(1);
			Assert.False(FacebookLoginScript.Instance.isApiDataRetrieved);
			Assert.DoesNotContain("Exception", Game.Output);
		});
	}

	[Fact]
	public void ANewDayGivesTheDailyBonusAndEachReference100000ThenTodayNothingMore()
	{
		// The last login is long past and there are two references, so the expected total is
		// 100000 + 2 × 100000 + the bonus.
		SetPlayer("1001", 100000, "2000-01-01", "1002", "1003");
		Home("1001");
		Assert.True(Game.Shown("DailyBonusPanel"));
		long bonus = long.Parse(Game.Live<DailyBonusPanel>().message.text);
		Assert.InRange(bonus, 10000, 14000);   // 10 to 14 % of the chips, at least 10000
		// Time runs past 1 s before the reference panel's lines are read from the screen.
		Game.Run(1.1f);
		string screen = Game.Screen();
		Assert.Contains("You Got 200000 Chips", screen);
		Assert.Contains("ReferenceName: Ravi Kapoor", screen);
		Assert.Contains("ReferenceName: Meera Iyer", screen);
		// 300000 is the starting 100000 plus 100000 for each of the two references; the bonus
		// comes on top, both on screen and in the file.
		Assert.Contains("TotalChips: " + (300000 + bonus), screen);
		Assert.Equal(300000 + bonus, (long)Game.Player("1001")["TotalChips"]);

		// Closed and opened by a later login's references, the panel lists only those.
		Game.Do("call FriendsReferencePanel.ClosePanel");
		FriendsReferencePanel.referencesList = new List<object> { "1002" };
		FBSceneInfoManager.getInstance().friendsReferencesPanel.SetActive(true);
		Game.Run(1.1f);
		// Only one live row may remain, so the rows from the first opening must have been removed.
		Assert.Single(Game.Live<FriendsReferencePanel>().grid.transform.Cast<Transform>(), t => t.gameObject != null);

		Home("1001");
		// A same-day login shows none of the three panels.
		Assert.False(Game.Shown("DailyBonusPanel") || Game.Shown("FriendsReferencesPanel") || Game.Shown("FirstTimePanel"));
		Assert.Contains("TotalChips: " + (400000 + bonus), Game.Screen());

		// Tens of millions of chips reach the web API exactly.
		SetPlayer("1002", 98765432, "2000-01-01");
		Home("1002");
		// 20000 is the capped bonus, since 98765432 chips are far above the point where the cap
		// applies; the sum must arrive in the file exactly.
		Game.Until(() => (long)Game.Player("1002")["TotalChips"] == 98765432 + 20000, "the chips with the bonus");

		// A failed Facebook sign-in goes back to the menu, logged out.
		Game.Start("9999");
		Game.Until(() => Game.Shown("MainPanel"), "the menu");
		Assert.False(DataManagerScript.getIsFaceBookLoggedIn());
	}

	[Fact]
	public void AReferralCodeClosesThePanelOnlyWhenTheWebApiKnowsIt()
	{
		// 1003 must exist with its code CODE1003, and 1004 must be new so that the referral panel
		// shows.
		SetPlayer("1003", 50000);
		Players(p => p.Remove("1004"));
		Home("1004");
		// An empty code is expected to be ignored without showing the loader.
		Game.Do("call ReferalCodeView.OnSubmit");
		Assert.False(Game.Shown("ReferalCodeLoading"));

		Game.Do("type ReferalCodeInput NOSUCH", "call ReferalCodeView.OnSubmit");
		// The error text comes from the API's answer, and the panel stays open.
		Game.Until(() => Game.Live<ReferalCodeView>().errorMessage.text == "Invalid referral code", "the API's error");
		Assert.True(Game.Shown("ReferalCodePanel"));

		Assert.False(Game.Shown("ReferalCodeLoading"));
		Game.Do("type ReferalCodeInput CODE1003", "tap ReferalCodeSubmitButton");
		Game.Until(() => !Game.Shown("ReferalCodePanel"), "the panel to close");
		// The API records the new player under the referrer's References.
		Assert.Equal(new[] { "1004" }, Game.Player("1003")["References"].Values<string>());
		// Empties the references again so that later readers of 1003's entry start clean.
		Players(p => p["1003"]["References"] = new JArray());
	}

	[Fact]
	public void TheLeaderboardListsFriendsAndYouHighestFirst()
	{
		SetPlayer("1001", 100000);
		SetPlayer("1002", 300000);
		Players(p => p.Remove("1003"));   // never played: 0, last
		Home("1001");
		Game.Do("call FbLoginView.OnLeaderBoard");
		Game.Until(() => !Game.Shown("LoadingPanel"), "every row's chips");
		string screen = Game.Screen();
		// Rows are found as name/RowChips pairs in the screen dump. Their positions in the text
		// must run 300000, then the logged-in player as You with 100000, then 0.
		int ravi = screen.IndexOf("Ravi Kapoor/RowChips: 300000"), you = screen.IndexOf("You/RowChips: 100000"), meera = screen.IndexOf("Meera Iyer/RowChips: 0");
		Assert.True(ravi >= 0 && ravi < you && you < meera, screen);

		// With the web API down every row shows 0, and the list still comes.
		Game.WebApiDown(() =>
		{
			Game.Do("call FbLoginView.OnLeaderBoard");
			Game.Until(() => !Game.Shown("LoadingPanel"), "every row's failed answer");
			Assert.Contains("Ravi Kapoor/RowChips: 0", Game.Screen());
		});
	}

	[Fact]
	public void SettingsAreKeptAcrossRunsAndLogOutGoesBackToTheMenu()
	{
		SetPlayer("1002", 50000);
		Home("1002");
		Game.Do("call FbLoginView.OnSettings", "set SoundToggle true", "set MusicToggle false", "set BlockChatToggle true",
			"set VibrateToggle true", "set VolumeSlider 0.4", "call SettingsView.OnClose");
		// KeptPrefs gives the prefs as stored after this run; the next Home starts from them, so
		// the settings must survive a restart.
		var kept = Game.KeptPrefs();

		Home("1002", kept);
		Assert.True(Consts.isSoundEnabled && !Consts.ismusicEnabled && Consts.isChatBlocked && Consts.isVibrateEnabled);
		Game.Do("call FbLoginView.OnSettings");
		SettingsView settings = Game.Live<SettingsView>();
		Assert.True(settings.soundToggle.value && !settings.musicToggle.value && settings.blockChatToggle.value && settings.vibrateToggle.value);
		// The slider's 0.4 must be the background sound's volume, compared to three decimals.
		Assert.Equal(0.4f, SoundManager.Instance.backgroundSound.volume, 3);

		Game.Do("call SettingsView.OnLogOut");
		Game.Until(() => Game.Shown("MainPanel"), "the menu");
		Assert.False(FB.IsLoggedIn || DataManagerScript.getIsFaceBookLoggedIn());

		// Logging in again in the same run goes online again.
		Game.Do("tap FaceBookLogin");
		Game.Level(2);
		InLobby();
		using var meera = new Peer("1003");
		// A separate peer asks for the online users, so finding 1002 in the list shows that the
		// second login reached the network again after the log-out.
		meera.Send(new { op = "getOnlineUsers" });
		Assert.Contains("1002", meera.Next("onGetOnlineUsersDone")["users"].Values<string>());
	}

	[Fact]
	public void TheStoreAnswersUnpaidHidesTheLoaderAndGivesNoChips()
	{
		SetPlayer("1002", 50000);
		Home("1002");
		Game.Do("call FbLoginView.OnBuyChips", "call InAppPanel.Item6_Purchase");
		// The Item6_Purchase button logs its item as 5.
		Assert.Contains("purchase of item 5 was not paid", Game.Output);
		Assert.True(Game.Shown("InAppPanel"));
		Assert.False(Game.Shown("InAppLoader"));
		// After a further second, neither the screen nor the file shows any added chips.
		Game.Run(1);
		Assert.Contains("TotalChips: 50000", Game.Screen());
		Assert.Equal(50000, (long)Game.Player("1002")["TotalChips"]);
	}

	[Fact]
	public void PlayNowAndAPrivateTableWithTheSlidersBootOnlyWithEnoughChips()
	{
		SetPlayer("1003", 50000);
		Home("1003");
		Game.Do("tap PrivateTableButton", "set BetAmountSlider 1");
		BetAmountView bet = Game.Live<BetAmountView>();
		// With the slider at 1 the boot is 50000 and the max bet 400000, eight boots. 50000 chips
		// do not cover that, so the button is dimmed to 0.5 and creating the table leaves the
		// level at 2.
		Assert.Equal(("50000", "400000", 0.5f), (bet.betAmountValue.text, bet.maxBetAmountValue.text, bet.createTableButton.alpha));
		Game.Do("call BetAmountView.OnCreateTable");
		Assert.Equal(2, Application.loadedLevel);
		Game.Do("set BetAmountSlider 0");
		// At 0 the boot is 20 and the max 160, again eight boots.
		Assert.Equal(("20", "160"), (bet.betAmountValue.text, bet.maxBetAmountValue.text));
		Game.Do("set BetAmountSlider 0.35");
		// At 0.35 the boot is 500 and the max 4000, and the button is back to full alpha.
		Assert.Equal(("500", "4000", 1f), (bet.betAmountValue.text, bet.maxBetAmountValue.text, bet.createTableButton.alpha));

		Game.Do("call BetAmountView.OnCreateTable");
		Game.Level(3);
		Game.Until(() => NetworkManager.Instance.currentRoomProperty != null, "the private table");
		var table = NetworkManager.Instance.currentRoomProperty;
		// The room's properties must show the chosen boot of 500 and the private flag.
		Assert.Equal(500L, Convert.ToInt64(table[Constants.ROOM_PROP_BOOT_AMOUNT]));
		Assert.True((bool)table[Constants.ROOM_PROP_IS_PRIVATE_TABLE]);

		Home("1003");
		// Play Now from a fresh home must join a table marked not private.
		Game.Do("tap PlayNow");
		Game.Level(3);
		Game.Until(() => NetworkManager.Instance.currentRoomProperty != null, "a public table");
		Assert.False((bool)NetworkManager.Instance.currentRoomProperty[Constants.ROOM_PROP_IS_PRIVATE_TABLE]);
	}

	[Fact]
	public void OwnInfoRateUsReferAndEarnAndTheTutorial()
	{
		SetPlayer("1001", 100000);
		// Hand counts are added after SetPlayer, since SetPlayer replaces the whole entry.
		Players(p => { p["1001"]["TotalHandPlayed"] = 7; p["1001"]["TotalHandWon"] = 3; });
		Home("1001");
		Game.Do("tap OwnInfoButton");
		string screen = Game.Screen();
		Assert.Contains("OwnName: Asha Mehta", screen);
		Assert.Contains("OwnHandsPlayed: 7", screen);
		Assert.Contains("OwnHandsWon: 3", screen);

		Game.Do("call OwnPlayerInfoView.OnBack", "call FbLoginView.OnRateUs", "call FbLoginView.OnReferAndEarn");
		// The rate-us and refer-and-earn actions show only as logged device requests; the share
		// text carries the player's code, CODE1001.
		Assert.Contains("[device] open URL market://details?id=com.graphx.cutpatti", Game.Output);
		Assert.Contains("[device] startActivity: setAction(android.content.Intent.ACTION_SEND)", Game.Output);
		Assert.Contains("use this code on Sign Up..CODE1001", Game.Output);
		Game.Do("call FbLoginView.OnTutorial");
		// The tutorial is level 4.
		Game.Level(4);
	}

	[Fact]
	public void OnlineFriendsGetAConnectNoticeAndAFriendInTheLobbyTheInviteButton()
	{
		SetPlayer("1001", 100000);
		using var meera = new Peer("1003");
		Home("1001");
		InLobby();
		// The peer is online before the login, so once in the lobby the game sends it a connect
		// notice. Next's filter skips messages from other senders.
		Assert.Equal(NetworkMessageState.ConnectNotification, Chat(meera.Next("onPrivateChatReceived", m => (string)m["sender"] == "1001")).networkMessageState);

		using var ravi = new Peer("1002");
		ravi.Send(new { op = "joinLobby" });
		InviteFriendInfo row = InviteFriends.Instance.GetFBFriendInfoByPlayerID("1002");
		// Once the friend joins the lobby, that friend's row must turn on both its invite and
		// online buttons.
		Game.Until(() => row.sendInvitationObject.activeSelf && row.onlineButton.activeSelf, "Ravi's invite button");

		// A connect notice from the friend must bring up an online notice naming them.
		ravi.Send(new { op = "privateChat", user = "1001", message = Chat(NetworkMessageState.ConnectNotification, "") });
		Game.Until(() => Game.Live<FriendOnline>() != null, "the notice");
		Assert.Contains("Ravi Kapoor is Online.", Game.Screen());
	}

	[Fact]
	public void AFriendsInvitationIsDeclinedOrAcceptedWhenTheChipsAreEnough()
	{
		SetPlayer("1001", 100000);
		using var ravi = new Peer("1002");
		// The props are the same four the game reads for a table: dealer, tip total, boot and the
		// private flag.
		ravi.Send(new { op = "createTurnRoom", name = "Ravi's table", maxUsers = 5, props = new Dictionary<string, object>
		{
			[Constants.ROOM_PROP_DEALER_NUM] = 0, [Constants.ROOM_PROP_CURRENT_DEALER_TOTAL_TIP] = 0,
			[Constants.ROOM_PROP_BOOT_AMOUNT] = 1000, [Constants.ROOM_PROP_IS_PRIVATE_TABLE] = true
		} });
		string room = (string)ravi.Next("onCreateRoomDone")["room"]["id"];
		Home("1001");
		InLobby();

		Invite(ravi, room, 1000);
		Game.Until(() => Game.Live<InvitationReceived>() != null, "the invitation");
		Game.Do("call InvitationReceived.showReceivedInvitations");
		Assert.Contains("ReceivedRequestMessage", Game.Screen());
		Game.Do("tap DeclineButton");
		// Declining sends an FBInvitationReject private chat whose text is the decliner's name.
		ServerChat reject = Chat(ravi.Next("onPrivateChatReceived", m => Chat(m).networkMessageState == NetworkMessageState.FBInvitationReject));
		Assert.Equal("Asha Mehta", reject.chatMessage);

		// A boot above the chips opens the chips-over panel, which opens the store.
		Invite(ravi, room, 1000000);
		Game.Until(() => Game.Live<InvitationReceived>() != null, "the second invitation");
		Game.Do("call InvitationReceived.showReceivedInvitations", "tap AcceptButton");
		Assert.True(Game.Shown("ChipsOverPanel"));
		// The level stays 2: the invitation is not taken.
		Assert.Equal(2, Application.loadedLevel);
		Game.Do("call ChipsOverView.OnBuyChips");
		Assert.True(Game.Shown("InAppPanel") && !Game.Shown("ChipsOverPanel"));
		Game.Do("call InAppView.OnBack");

		Invite(ravi, room, 1000);
		InviteFriendInfo row = InviteFriends.Instance.GetFBFriendInfoByPlayerID("1002");
		// The third invitation is awaited through the friend row's bootAmount rather than a new
		// panel; Accept then joins the inviter's room by its id.
		Game.Until(() => row.bootAmount == 1000, "the third invitation");
		Game.Do("tap AcceptButton");
		Game.Level(3);
		Game.Until(() => NetworkManager.Instance.roomId == room, "Ravi's table");
	}

	[Fact]
	public void AtTheTableTheInviterSendsTheRoomAndSeesTheRejection()
	{
		SetPlayer("1001", 100000);
		using var ravi = new Peer("1002");
		Home("1001");
		Game.Do("tap PlayNow");
		Game.Level(3);
		Game.Until(() => NetworkManager.Instance.currentRoomProperty != null, "a table");
		// Fetching online users is what marks the friend's row as invitable.
		Game.Do("call InviteFriends.GetOnlineUsers");
		Game.Until(() => InviteFriends.Instance.GetFBFriendInfoByPlayerID("1002").sendInvitationObject.activeSelf, "Ravi online");
		// Ticking the friend and inviting sends an FBFriendInvitation carrying the current room's
		// id and boot.
		Game.Do("set InviteToggle true", "call InviteFriends.OnInviteFacebookFriends");
		ServerChat chat = Chat(ravi.Next("onPrivateChatReceived", m => Chat(m).networkMessageState == NetworkMessageState.FBFriendInvitation));
		var invitation = JsonConvert.DeserializeObject<FriendInvitationTemplete>(chat.chatMessage);
		Assert.Equal(NetworkManager.Instance.roomId, invitation.roomID);
		Assert.Equal(Convert.ToInt64(NetworkManager.Instance.currentRoomProperty[Constants.ROOM_PROP_BOOT_AMOUNT]), invitation.bootAmount);

		// The text of a reject message is the name shown in the table's info line.
		ravi.Send(new { op = "privateChat", user = "1001", message = Chat(NetworkMessageState.FBInvitationReject, "Ravi Kapoor") });
		Game.Until(() => Game.Live<GameManager>().localInfoText.text == "Ravi Kapoor Has Rejected Your Request", "the rejection");
	}
}
