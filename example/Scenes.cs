// The scenes, built in code from the game's classes with blank art, each field a script reads
// wired as the scene in the editor would have it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Program.Main calls this first, before it loads scene 0, so that Build is the engine's scene
	/// builder by the time any level is loaded.
	/// </summary>
	public static void Install() { Engine.SceneBuilder = Build; }

	public static void Build(int level)
	{
		// A level number from 0 to 4 builds one scene. Any other number matches no case, and since
		// the switch has no default it builds nothing.
		switch (level)
		{
			case 0: MainMenu(); break;
			case 1: Guest(); break;
			case 2: FacebookHome(); break;
			case 3: Table(); break;
			case 4: Tutorial(); break;
		}
	}

	#region Helpers

	/// <summary>
	/// The parent is set before SetActive, so activeInHierarchy reflects both this flag and every
	/// ancestor. A child made with active true under an inactive panel stays hidden, and
	/// Program.Find cannot reach it, until the panel is shown. A null tag leaves the default tag,
	/// and the object can then be found only by its name.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, bool active = true, string tag = null)
	{
		GameObject go = new GameObject(name);
		// Set before activation, so the new object takes its place in the tree that
		// Program.InOrder walks, after any children the parent already has.
		if (parent != null) go.transform.parent = parent.transform;
		if (tag != null) go.tag = tag;
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// The component is added after Obj has set the active flag, so the flag is the same whether or
	/// not the object carries a script.
	/// </summary>
	static T New<T>(string name, GameObject parent = null, bool active = true) where T : Component { return Obj(name, parent, active).AddComponent<T>(); }

	static UILabel Label(string name, GameObject parent, string text = "")
	{
		// The text defaults to empty. Program.Show skips empty texts, so such a label appears only
		// once a script writes to it.
		UILabel label = New<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	static TextMesh Text(string name, GameObject parent, string text = "")
	{
		// As with Label, but a TextMesh: Program.Show reads a TextMesh's text before a UILabel's.
		TextMesh mesh = New<TextMesh>(name, parent);
		mesh.text = text;
		return mesh;
	}

	/// <summary>
	/// The type command writes straight into this input's value by object name, and the show
	/// command prints that value.
	/// </summary>
	static UIInput Input(string name, GameObject parent) { return New<UIInput>(name, parent); }

	/// <summary>A tapped button: a collider with the game's ButtonScript, found by its tag.</summary>
	static GameObject TapButton(string name, string tag, GameObject parent = null)
	{
		// The tag is what Program.Find falls back on when no object of that name is shown, so a
		// button can be tapped by its name or by its tag. For example, "tap PlayNow" reaches
		// PlayNowButton.
		GameObject go = Obj(name, parent, true, tag);
		// Program.Tap presses and releases the mouse on this object, then sends OnClick if it is
		// still active. The collider and ButtonScript are what receive these.
		go.AddComponent<BoxCollider>();
		go.AddComponent<ButtonScript>();
		return go;
	}

	/// <summary>An NGUI button that opens a panel.</summary>
	static void Opener(string name, GameObject panel, GameObject parent = null)
	{
		// Tapping the button activates its target. In scene 2 this is how the bet and own-info
		// panels are opened from the lobby.
		UIButtonActivate button = New<UIButtonActivate>(name, parent);
		button.target = panel;
	}

	static Sprite Blank(string name)
	{
		// A 1x1 texture stands in for every picture. What matters is the name, because
		// Program.Show prints a sprite as its name in brackets, for example "[Heart3]".
		Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		// The texture gets the same name as the sprite, so either one identifies the card, avatar
		// or dealer picture.
		sprite.name = name;
		sprite.texture.name = name;
		return sprite;
	}

	/// <summary>
	/// Makes 13 sprites indexed 0 to 12 and named after the suit. For example, Suit("Spade")[12] is
	/// named "Spade12".
	/// </summary>
	static Sprite[] Suit(string suit) { return Enumerable.Range(0, 13).Select(i => Blank(suit + i)).ToArray(); }

	/// <summary>
	/// The delegate names its method by string, so the set command's change of the toggle's value
	/// reaches that method on the target view.
	/// </summary>
	static void OnChange(UIToggle toggle, MonoBehaviour target, string method) { toggle.onChange.Add(new EventDelegate(target, method)); }
	/// <summary>
	/// The same for a slider. Program.Set parses the value with the invariant culture, so "set
	/// VolumeSlider 0.5" always uses a dot.
	/// </summary>
	static void OnChange(UISlider slider, MonoBehaviour target, string method) { slider.onChange.Add(new EventDelegate(target, method)); }

	/// <summary>
	/// Program.Visible hides any object under an ancestor whose name contains "Panel" and whose
	/// tweener is not playing forward. So the tween added here decides whether Find and Show see
	/// that panel's contents.
	/// </summary>
	static T Tween<T>(GameObject go) where T : UITweener { return go.AddComponent<T>(); }

	#endregion

	#region Persistent objects (made by ApiDataInstantiation)

	static GameObject ApiDataPrefab()
	{
		// Made as a prefab, not a scene object. ApiDataInstantiation in MainMenu receives it, and
		// ApiData and the web service manager sit on the same object.
		GameObject prefab = Engine.NewPrefab("ApiData");
		prefab.AddComponent<ApiData>();
		prefab.AddComponent<WebServiceManager>().url = "http://game-server.example/Unity/CutPatti/";
		return prefab;
	}

	static GameObject SoundPrefab()
	{
		GameObject prefab = Engine.NewPrefab("SoundManager");
		// Each sound is its own child object with its own AudioSource, so the manager's fields
		// point to distinct sources.
		SoundManager sound = prefab.AddComponent<SoundManager>();
		sound.backgroundSound = New<AudioSource>("BackgroundMusic", prefab);
		sound.chips = New<AudioSource>("ChipsSound", prefab);
		sound.click = New<AudioSource>("ClickSound", prefab);
		sound.notify = New<AudioSource>("NotifySound", prefab);
		sound.countDownTimer = New<AudioSource>("CountDownSound", prefab);
		sound.shuffle = New<AudioSource>("ShuffleSound", prefab);
		// The applause array holds two sources, ApplauseSound1 and ApplauseSound2, in that order.
		sound.applause = new[] { New<AudioSource>("ApplauseSound1", prefab), New<AudioSource>("ApplauseSound2", prefab) };
		return prefab;
	}

	static GameObject NetworkPrefab()
	{
		GameObject prefab = Engine.NewPrefab("NetworkManager");
		// The type is written with its full namespace, so it reads the same however the file's
		// using lines change.
		prefab.AddComponent<tag.network.appwarp.NetworkManager>();
		return prefab;
	}

	#endregion

	#region Shared panels

	static PopUpView PopUp(GameObject parent = null)
	{
		// Starts inactive. Its name contains "Panel", so once it is shown, its own TweenPosition
		// decides through Program.Visible whether its message counts as on screen.
		PopUpView popUp = New<PopUpView>("PopUpPanel", parent, false);
		popUp.panelAnimation = Tween<TweenPosition>(popUp.gameObject);
		// The message text is set here. A view that writes its own text replaces it.
		Label("PopUpMessage", popUp.gameObject, "Do you really want to exit?");
		return popUp;
	}

	static RateUsView RateUs(GameObject parent = null)
	{
		// Starts inactive, with no tween of its own, so once it is active it counts as shown
		// unless a Panel-named ancestor's tween says otherwise.
		RateUsView rateUs = New<RateUsView>("RateUsPanel", parent, false);
		Label("RateUsMessage", rateUs.gameObject, "Do you enjoy the game?");
		return rateUs;
	}

	static FeedbackPanelView Feedback(GameObject parent = null)
	{
		// Starts inactive, and its children are its own, so all of them stay hidden until the
		// view's object is activated.
		FeedbackPanelView feedback = New<FeedbackPanelView>("FeedbackPanel", parent, false);
		GameObject go = feedback.gameObject;
		feedback.playerName = Label("FeedbackPlayerName", go);
		feedback.feedbackText = Input("FeedbackText", go);
		feedback.submitButton = Obj("FeedbackSubmitButton", go);
		// Loading starts hidden, while the submit button starts active under the inactive panel.
		feedback.loading = Obj("FeedbackLoading", go, false);
		feedback.messageLabel = Label("FeedbackThanks", go, Constants.MESSAGE_FEEDBACK_ADDED).gameObject;
		// Label always makes an active object, so the thanks message is turned off only after it
		// has been made and its text set.
		feedback.messageLabel.SetActive(false);
		return feedback;
	}

	static DailyBonusPanel DailyBonus(GameObject parent = null)
	{
		DailyBonusPanel bonus = New<DailyBonusPanel>("DailyBonusPanel", parent, false);
		// The amount label starts empty and so is not printed by show until the panel's script
		// writes an amount.
		bonus.message = Label("DailyBonusAmount", bonus.gameObject);
		return bonus;
	}

	#endregion

	#region Scene 0: main menu

	static void MainMenu()
	{
		// Every prefab field the instantiation script reads is filled before the scene ends, so
		// that it can create ApiData, SoundManager and NetworkManager from them.
		ApiDataInstantiation instantiation = New<ApiDataInstantiation>("ApiDataInstantiation");
		instantiation.apiDataObj = ApiDataPrefab();
		instantiation.soundMangerObj = SoundPrefab();
		instantiation.networkManagerPrefab = NetworkPrefab();

		MainMenuManagerScript menu = New<MainMenuManagerScript>("MainMenuManager");
		// Both the waiting panel and the main panel start hidden. Its script decides which one to
		// show.
		menu.waitingForNetwork = Obj("WaitingForNetworkPanel", null, false);
		Label("WaitingForNetworkMessage", menu.waitingForNetwork, "Waiting for network...");
		menu.panelMain = Obj("MainPanel", null, false);
		// These two buttons carry only a tag and ModeselectScript, with no collider. Tap still
		// sends them OnClick once MainPanel is active.
		Obj("FacebookLoginButton", menu.panelMain, true, "FaceBookLogin").AddComponent<ModeselectScript>();
		Obj("PlayAsGuestButton", menu.panelMain, true, "PlayAsAGuest").AddComponent<ModeselectScript>();
		menu.panelPopUp = PopUp().gameObject;
		menu.rateUsPanel = RateUs().gameObject;
		menu.feedbackPanel = Feedback().gameObject;
	}

	#endregion

	#region Scene 4: tutorial

	static void Tutorial()
	{
		TutorialManager tutorial = New<TutorialManager>("TutorialManager");
		GameObject go = tutorial.gameObject;
		// Seat objects start active. The player object starts inactive, placed at (0, -3, 0), the
		// same spot as the table's OwnSeat in scene 3.
		tutorial.seatObject = Obj("TutorialSeat", go);
		tutorial.playerObject = Obj("TutorialPlayer", go, false);
		tutorial.playerObject.transform.position = new Vector3(0, -3, 0);
		tutorial.arrow = Obj("SeatArrow", go).transform;
		tutorial.messageText = Text("TableMessage", go);
		tutorial.potAmountText = Text("PotAmount", go, "0");
		tutorial.robotObject = Obj("Robot", go);
		// The robot sits opposite the player at (0, 3, 0). Its chips text and status text are
		// children of it, so they move and hide with it.
		tutorial.robotObject.transform.position = new Vector3(0, 3, 0);
		tutorial.robotAmountText = Text("RobotChips", tutorial.robotObject, "100000");
		tutorial.playerAmountText = Text("PlayerChips", tutorial.playerObject, "100000");
		// The lists come in heart, club, diamond, spade order; the field flower receives the Club
		// sprites.
		tutorial.heart = Suit("Heart").ToList();
		tutorial.flower = Suit("Club").ToList();
		tutorial.diamond = Suit("Diamond").ToList();
		tutorial.spade = Suit("Spade").ToList();
		tutorial.playerStatusMessage = Text("PlayerStatus", tutorial.playerObject);
		tutorial.robotStatusMessage = Text("RobotStatus", tutorial.robotObject);
		tutorial.playerCardParent = Obj("PlayerCards", tutorial.playerObject).transform;
		tutorial.robotCardParent = Obj("RobotCards", tutorial.robotObject).transform;
		tutorial.cardPrefab = Engine.NewPrefab("Card");
		tutorial.cardPrefab.AddComponent<SpriteRenderer>();
		tutorial.panelBet = Obj("BetPanel", go, false);
		tutorial.betAmount = Label("BetAmount", tutorial.panelBet, "1000");
		tutorial.increseButton = Obj("IncreaseButton", tutorial.panelBet);
		tutorial.decreseButton = Obj("DecreaseButton", tutorial.panelBet);
		// Both bet buttons get the same pair of components. The loop only saves writing the two
		// lines twice.
		foreach (GameObject button in new[] { tutorial.increseButton, tutorial.decreseButton })
		{
			button.AddComponent<UIButton>();
			button.AddComponent<UITexture>();
		}
		// The win highlight, game-complete panel and timer panel all start hidden, and the timer
		// image lies inside the timer panel.
		tutorial.winnerAnimation = Obj("WinnerHighlight", go, false);
		tutorial.panelGameComplete = Obj("GameCompletePanel", go, false);
		tutorial.panelTimer = Obj("TimerPanel", go, false);
		tutorial.timerImage = New<UITexture>("TimerImage", tutorial.panelTimer);
	}

	#endregion

	#region Scene 1: guest

	static void Guest()
	{
		MainMenuScript guest = New<MainMenuScript>("GuestMenu");
		// Both panels start hidden. The guest menu script decides whether the loading panel or the
		// first-time panel is shown.
		guest.loadingPanel = Obj("LoadingPanel", null, false);
		Label("LoadingMessage", guest.loadingPanel, "Loading...");
		guest.panelForfirstTime = Obj("FirstTimePanel", null, false);
		// The chip count in the greeting is read from Constants when the scene is built, so it
		// follows whatever value the game defines.
		Label("FirstTimeMessage", guest.panelForfirstTime, "Welcome! You get " + Constants.INITIAL_CHIPS_ON_FIRST_TIME + " chips");
		guest.playerNameInput = Input("PlayerNameInput", guest.panelForfirstTime);
		// Tagged and named alike, under the hidden first-time panel, so "tap ClickToPlay" works
		// only once that panel is shown.
		TapButton("ClickToPlay", "ClickToPlay", guest.panelForfirstTime);
		guest.dailyBonusPanel = DailyBonus();
		New<PlayLocalBackButtonHandling>("BackButtonHandling");
	}

	#endregion

	#region Scene 2: Facebook home

	static GameObject FriendInfoPrefab()
	{
		GameObject prefab = Engine.NewPrefab("FriendInfo");
		InviteFriendInfo info = prefab.AddComponent<InviteFriendInfo>();
		info.profilePic = New<UITexture>("FriendPicture", prefab);
		info.playerName = Label("FriendName", prefab);
		// The invite row's two modes are both inactive children. A script turns on either the
		// received request or the send invitation, so only the buttons of that mode can be found.
		info.receivedRequestObject = Obj("ReceivedRequest", prefab, false);
		Label("ReceivedRequestMessage", info.receivedRequestObject, "invites you to a table");
		// The buttons send their method to the prefab's root, where InviteFriendInfo sits, rather
		// than to the button's own object.
		Message("AcceptButton", info.receivedRequestObject, prefab, "OnAcceptFriendRequest");
		Message("DeclineButton", info.receivedRequestObject, prefab, "OnDeclineFriendRequest");
		info.sendInvitationObject = Obj("SendInvitation", prefab, false);
		info.toggleButton = New<UIToggle>("InviteToggle", info.sendInvitationObject);
		// Toggling the invite checkbox calls OnCheckBox on this row's InviteFriendInfo.
		OnChange(info.toggleButton, info, "OnCheckBox");
		info.onlineButton = Obj("OnlineMark", prefab, false);
		return prefab;
	}

	/// <summary>An NGUI button that calls a method of the scripts on its target.</summary>
	static GameObject Message(string name, GameObject parent, GameObject target, string method)
	{
		// Clicking sends functionName to the scripts on target. The button's own object is
		// returned so that a view can keep it as a field.
		UIButtonMessage button = New<UIButtonMessage>(name, parent);
		button.target = target;
		button.functionName = method;
		return button.gameObject;
	}

	static InviteFriends Friends(GameObject panelParent)
	{
		InviteFriends friends = New<InviteFriends>("InviteFriends");
		// This panel starts active, unlike the other panels. Its tween sits on the panel itself,
		// so Visible counts it as shown only while that tween plays forward.
		GameObject panel = Obj("InviteFriendsPanel", panelParent);
		friends.panelAnimation = Tween<TweenPosition>(panel);
		friends.scrollViewGrid = New<UIGrid>("FriendsGrid", panel);
		friends.sendRequestButton = Obj("SendRequestButton", panel, false);
		friends.facebookFriendInfoPrefeb = FriendInfoPrefab();
		// The invitation and friend-online prefabs each carry their own tween, separate from the
		// panel's.
		friends.friendInvitationPrefab = Engine.NewPrefab("InvitationReceived");
		InvitationReceived received = friends.friendInvitationPrefab.AddComponent<InvitationReceived>();
		received.buttonAnimation = Tween<TweenScale>(friends.friendInvitationPrefab);
		received.blinkObject = Obj("InvitationBlink", friends.friendInvitationPrefab);
		friends.friendOnlinePrefab = Engine.NewPrefab("FriendOnline");
		FriendOnline online = friends.friendOnlinePrefab.AddComponent<FriendOnline>();
		online.onlineMsg = Label("FriendOnlineMessage", friends.friendOnlinePrefab);
		online.tweenObject = Tween<TweenPosition>(friends.friendOnlinePrefab);
		// A SpriteRenderer object inside the panel, kept as the template for friend pictures.
		friends.uiTexturePrefabRef = New<SpriteRenderer>("FriendPictureTemplate", panel);
		return friends;
	}

	static GameObject LeaderboardRowPrefab()
	{
		// Each call makes a new prefab, so the scene 2 leaderboard and the scene 3 leaderboard
		// each get their own.
		GameObject prefab = Engine.NewPrefab("LeaderboardRow");
		LeaderboardObj row = prefab.AddComponent<LeaderboardObj>();
		row.leaderboardObjPic = New<UITexture>("RowPicture", prefab);
		row.leaderboardObjName = Label("RowName", prefab);
		row.leaderboardObjChips = Label("RowChips", prefab);
		return prefab;
	}

	static void FacebookHome()
	{
		// Built first and not kept: the InviteFriends object and its panel exist in the scene for
		// any script that looks them up.
		Friends(null);
		New<FacebookLoginScript>("FacebookLogin");
		FBSceneInfoManager home = New<FBSceneInfoManager>("FBSceneInfoManager");
		FbLoginView lobby = New<FbLoginView>("Lobby");
		lobby.imageToShare = new Texture2D(1, 1);
		// Total chips and the player image sit on the lobby object, so they are shown whenever the
		// lobby is.
		home.totalChips = Label("TotalChips", lobby.gameObject, "0");
		home.playerImage = New<UITexture>("PlayerImage", lobby.gameObject);
		TapButton("PlayNowButton", "PlayNow", lobby.gameObject);
		TapButton("PlayPrivateButton", "PlayPrivate", lobby.gameObject);

		// Starts hidden. The reference rows made from playerPrefab go into its grid, and chips won
		// is shown on its own label.
		FriendsReferencePanel references = New<FriendsReferencePanel>("FriendsReferencesPanel", null, false);
		references.grid = New<UIGrid>("ReferencesGrid", references.gameObject);
		references.chipsWonText = Label("ReferencesChipsWon", references.gameObject);
		references.playerPrefab = Engine.NewPrefab("ReferenceRow");
		ReferenceListObj referenceRow = references.playerPrefab.AddComponent<ReferenceListObj>();
		referenceRow.referalPlayerName = Label("ReferenceName", references.playerPrefab);
		referenceRow.referalPlayerImage = New<UITexture>("ReferencePicture", references.playerPrefab);
		home.friendsReferencesPanel = references.gameObject;

		// The same names as scene 1's first-time panel, so commands written for either scene read
		// the same.
		home.panelLoginForFirstTime = Obj("FirstTimePanel", null, false);
		Label("FirstTimeMessage", home.panelLoginForFirstTime, "Welcome! You get " + Constants.INITIAL_CHIPS_ON_FIRST_TIME + " chips");
		ReferalCodeView referal = New<ReferalCodeView>("ReferalCodePanel", null, false);
		referal.referalCode = Input("ReferalCodeInput", referal.gameObject);
		referal.errorMessage = Label("ReferalCodeError", referal.gameObject);
		// The submit button sends OnSubmit to the view's own object, where ReferalCodeView sits.
		referal.submitButton = Message("ReferalCodeSubmitButton", referal.gameObject, referal.gameObject, "OnSubmit");
		referal.loaderObject = Obj("ReferalCodeLoading", referal.gameObject, false);
		home.enterReferalCodePanel = referal;
		home.dailyBonusPanel = DailyBonus();

		// Both the chips-over panel and the store start hidden, and the home manager keeps only
		// their objects.
		home.panelChipsOver = New<ChipsOverView>("ChipsOverPanel", null, false).gameObject;
		Label("ChipsOverMessage", home.panelChipsOver, "You do not have enough chips");
		home.panelInApp = Store(null).gameObject;

		SettingsView settings = New<SettingsView>("SettingsPanel", null, false);
		GameObject go = settings.gameObject;
		settings.soundToggle = New<UIToggle>("SoundToggle", go);
		settings.musicToggle = New<UIToggle>("MusicToggle", go);
		settings.blockChatToggle = New<UIToggle>("BlockChatToggle", go);
		settings.vibrateToggle = New<UIToggle>("VibrateToggle", go);
		settings.volumeSlider = New<UISlider>("VolumeSlider", go);
		// Each of the four toggles and the volume slider calls its own handler on SettingsView by
		// name, so "set SoundToggle false" reaches OnSoundToggleButtonClicked.
		OnChange(settings.soundToggle, settings, "OnSoundToggleButtonClicked");
		OnChange(settings.musicToggle, settings, "OnMusicToggleButtonClicked");
		OnChange(settings.blockChatToggle, settings, "OnBlockChatToggleButtonClicked");
		OnChange(settings.vibrateToggle, settings, "OnVibrateToggleButtonClicked");
		OnChange(settings.volumeSlider, settings, "OnVolumeChange");
		home.panelSettings = go;

		LeaderboardPanel leaderboard = New<LeaderboardPanel>("LeaderboardPanel", null, false);
		// As with the other tweened panels, the tween on the leaderboard panel itself decides
		// whether it counts as shown.
		leaderboard.panelAnimation = Tween<TweenPosition>(leaderboard.gameObject);
		leaderboard.facebookFriendInfoPrefab = LeaderboardRowPrefab();
		leaderboard.scrollViewGrid = New<UIGrid>("LeaderboardGrid", leaderboard.gameObject);
		leaderboard.dummyParent = Obj("LeaderboardLoadingRows", leaderboard.gameObject).transform;
		home.panelLeaderBoard = leaderboard;
		home.panelLoading = Obj("LoadingPanel", null, false);
		home.rateUsPanel = RateUs().gameObject;
		home.feedbackPanel = Feedback().gameObject;

		BetAmountView bet = New<BetAmountView>("BetAmountPanel", null, false);
		bet.amountSlider = New<UISlider>("BetAmountSlider", bet.gameObject);
		OnChange(bet.amountSlider, bet, "OnChangeAmount");
		// The boot and max bet labels start with these texts. The slider's change calls
		// OnChangeAmount, which the bet view answers.
		bet.betAmountValue = Label("BootAmount", bet.gameObject, "20");
		bet.maxBetAmountValue = Label("MaxBetAmount", bet.gameObject, "160");
		bet.potLimitValue = Label("PotLimit", bet.gameObject);
		bet.createTableButton = New<UISprite>("CreateTableButton", bet.gameObject);
		// The opener lies in the lobby but activates the bet panel, which is a scene root, so the
		// panel shows although it is not the lobby's child.
		Opener("PrivateTableButton", bet.gameObject, lobby.gameObject);

		OwnPlayerInfoView info = New<OwnPlayerInfoView>("OwnInfoPanel", null, false);
		info.playerProfilePicture = New<UITexture>("OwnPicture", info.gameObject);
		info.playerName = Label("OwnName", info.gameObject);
		info.totalHandsPlayed = Label("OwnHandsPlayed", info.gameObject);
		info.totalHandsWon = Label("OwnHandsWon", info.gameObject);
		Opener("OwnInfoButton", info.gameObject, lobby.gameObject);
	}

	static InAppPanel Store(GameObject parent)
	{
		// Starts hidden, with the loader hidden inside it. InAppView is added to the same object,
		// so GetComponent<InAppView> on the returned panel finds it.
		InAppPanel store = New<InAppPanel>("InAppPanel", parent, false);
		store.inAppLoader = Obj("InAppLoader", store.gameObject, false);
		InAppView view = store.gameObject.AddComponent<InAppView>();
		// The six price texts are fixed labels. Show prints them once the store panel is active.
		view.item1Price = Label("Item1Price", store.gameObject, "2.5 Lakh chips");
		view.item2Price = Label("Item2Price", store.gameObject, "6 Lakh chips");
		view.item3Price = Label("Item3Price", store.gameObject, "12.5 Lakh chips");
		view.item4Price = Label("Item4Price", store.gameObject, "30 Lakh chips");
		view.item5Price = Label("Item5Price", store.gameObject, "1.5 Crore chips");
		view.item6Price = Label("Item6Price", store.gameObject, "5 Crore chips");
		return store;
	}

	#endregion

	#region Scene 3: table

	/// <summary>
	/// Ten messages. The rows built from them in Table are named "0" to "9" by index, so "tap 4"
	/// taps the row "Thanks".
	/// </summary>
	static readonly string[] predefinedMessages = { "Hello", "Good luck", "Well played", "Nice hand", "Thanks", "Hurry up", "Bye", "Great dealer", "One more game", "See you" };

	static GameObject PlayerPrefab(string name, GameObject card)
	{
		GameObject prefab = Engine.NewPrefab(name);
		// The renderer and collider sit on the player's root, next to PlayerScript, so that a tap
		// or a sprite change reaches the player as a whole.
		prefab.AddComponent<SpriteRenderer>();
		prefab.AddComponent<BoxCollider>();
		PlayerScript player = prefab.AddComponent<PlayerScript>();
		player.idDisplayer = Text("PlayerName", prefab);
		player.coins = Text("PlayerChips", prefab);
		player.statusMessage = Text("PlayerStatus", prefab);
		player.chatMessage = Text("PlayerChat", prefab);
		player.turnFrame = Obj("TurnFrame", prefab, false);
		player.cardPosition = Obj("CardPosition", prefab).transform;
		// Cards are placed from a point 1.2 units to the right of the player, in local space, so
		// they move with the seat.
		player.cardPosition.localPosition = new Vector3(1.2f, 0, 0);
		// Six avatar sprites, named "Avatar0" to "Avatar5".
		player.avatarList = Enumerable.Range(0, 6).Select(i => Blank("Avatar" + i)).ToArray();
		// Both player prefabs are given the same card prefab.
		player.cardPrefab = card;
		return prefab;
	}

	static GameObject Button2D(string name, string tag, GameObject parent)
	{
		GameObject go = TapButton(name, tag, parent);
		// On top of TapButton's 3D collider, a 2D collider and a renderer are added.
		// BetPanelScript keeps the 2D collider of each bet button.
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	static GameObject UIButtonObject(string name, GameObject parent)
	{
		// No tag, so these buttons are found only by name.
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UISprite>();
		return go;
	}

	static void Table()
	{
		// Tagged MainCamera so that Camera.main can find it.
		New<Camera>("Main Camera").tag = "MainCamera";
		GameObject ui = Obj("TableUI");
		InGameUIManagerScript inGame = New<InGameUIManagerScript>("InGameUIManager");
		inGame.maskPanel = Obj("MaskPanel", ui, false);
		InviteFriends friends = Friends(ui);
		friends.panelAnimation.gameObject.SetActive(true);

		GameObject card = Engine.NewPrefab("Card");
		card.AddComponent<SpriteRenderer>();
		GameManager game = New<GameManager>("GameManager");
		GameObject table = game.gameObject;
		// The table's texts are TextMesh children of GameManager's object, so Show prints them as
		// GameManager/TableMessage and the like.
		game.messageToDisplay = Text("TableMessage", table);
		game.localInfoText = Text("LocalInfo", table);
		game.potValue = Text("PotValue", table);
		game.potValue.transform.position = new Vector3(0, 1, 0);
		// The pot a mid-hand joiner is told (SetTableConstraints) shows, and is cleared, on the same text.
		game.potAmount = game.potValue;
		game.spriteCollection1 = Suit("Heart");
		game.spriteCollection2 = Suit("Club");
		game.spriteCollection3 = Suit("Diamond");
		game.spriteCollection4 = Suit("Spade");
		game.cardToCompareSpRenderer = New<SpriteRenderer>("MiddleCard", table);
		game.ownPlayer = PlayerPrefab("OwnPlayer", card);
		game.othersPlayer = PlayerPrefab("OtherPlayer", card);
		game.playerPlaceObject = Obj("ChairsPanel", table, false);
		// Chairs are tagged PlayerPlaceCollider1 to PlayerPlaceCollider5 and lie under the hidden
		// ChairsPanel, so they can be tapped only while that panel is shown.
		for (int i = 1; i <= 5; i++) TapButton("Chair" + i, "PlayerPlaceCollider" + i, game.playerPlaceObject);
		game.squareDisplayer = Obj("SquareDisplayer", table);
		game.inviteFriendsObject = Obj("InviteFriendsButton", ui, false);
		game.leaderboardButton = Obj("LeaderboardButton", ui, false);
		game.chatObject = Obj("ChatButton", ui, false);
		game.playerTurnTimerFrame = New<UISprite>("TurnTimer", ui, false);
		game.playerTurnFrame = Obj("PlayerTurnFrame", table, false);
		game.playerWinningAmount = Text("WinningAmount", table);
		// Five seats, in index order.
		game.positionList = new Transform[5];
		for (int i = 0; i < 5; i++)
		{
			game.positionList[i] = Obj("Seat" + (i + 1), table).transform;
			// Seat i takes the i-th entries of the two arrays. For example, i = 2 gives Seat3 at
			// (-4, 2.5), and i = 0 gives Seat1 at (0, -3), the same spot as OwnSeat.
			game.positionList[i].position = new Vector3(new[] { 0f, -5f, -4f, 4f, 5f }[i], new[] { -3f, -1f, 2.5f, 2.5f, -1f }[i], 0);
		}
		game.playerPositionSprite = Obj("OwnSeat", table).transform;
		game.playerPositionSprite.position = new Vector3(0, -3, 0);

		game.betPanel = Obj("BetPanel", ui, false);
		game.betText = Text("BetText", game.betPanel);
		// The bet panel script sits on the panel's own object, next to its text and its four
		// buttons.
		BetPanelScript betPanel = game.betPanel.AddComponent<BetPanelScript>();
		betPanel.plusSignBoxCollider = Button2D("IncreaseBetButton", "IncreaseBet", game.betPanel).GetComponent<BoxCollider2D>();
		betPanel.minusSignBoxCollider = Button2D("DecreaseBetButton", "DecreaseBet", game.betPanel).GetComponent<BoxCollider2D>();
		TapButton("ChalButton", "ChalButton", game.betPanel);
		TapButton("PackButton", "PackButton", game.betPanel);

		New<PlayerManager>("PlayerManager");

		DealerManagerScript dealer = New<DealerManagerScript>("DealerManager");
		// Seven blank dealer sprites. The array field on the next line is built from the same
		// list, so both hold the same sprites in the same order.
		dealer.delaerSpriteList = Enumerable.Range(0, 7).Select(i => Blank("Dealer" + i)).ToList();
		dealer.dealerSpriteList = dealer.delaerSpriteList.ToArray();
		// The display names run from "Dealer 1" to "Dealer 7", one for each sprite index 0 to 6.
		dealer.dealerName = Enumerable.Range(0, 7).Select(i => "Dealer " + (i + 1)).ToArray();
		dealer.delaerObject = New<SpriteRenderer>("Dealer", table).gameObject;
		dealer.delaerObject.transform.position = new Vector3(0, 4, 0);
		// Starts on the first dealer sprite. GameManager's dealer renderer is this same renderer,
		// so a change from either script shows on the one object.
		dealer.delaerObject.GetComponent<SpriteRenderer>().sprite = dealer.delaerSpriteList[0];
		dealer.dealerSpriteGamePlay = dealer.delaerObject;
		game.dealerSpRenderer = dealer.delaerObject.GetComponent<SpriteRenderer>();
		// The dealer and InGameUIManager share one mask panel object.
		dealer.maskPanel = inGame.maskPanel;
		dealer.delaerMessageParent = Obj("DealerMessages", table);
		dealer.dealerChatBoxPrefeb = Engine.NewPrefab("DealerChatBox");
		Label("DealerChatText", dealer.dealerChatBoxPrefeb);
		dealer.tipPrefeb = Engine.NewPrefab("TipChips");
		dealer.tipPrefeb.AddComponent<TextMesh>();
		dealer.dealerSelectDialogBox = Obj("DealerSelectPanel", ui, false);
		dealer.dealerInfoDialogBox = Obj("DealerInfoPanel", ui, false);
		dealer.dealerSpriteDialogBox = New<UITexture>("DealerPicture", dealer.dealerInfoDialogBox).gameObject;
		dealer.totalTipAmount = Label("DealerTotalTip", dealer.dealerInfoDialogBox);
		dealer.tipButton = UIButtonObject("TipButton", dealer.dealerInfoDialogBox);
		dealer.dealerTipPanel = Obj("DealerTipPanel", dealer.dealerInfoDialogBox, false);
		dealer.TipAmountLbl = Label("DealerTipAmount", dealer.dealerTipPanel, "10");
		dealer.increaseButton = UIButtonObject("DealerTipIncrease", dealer.dealerTipPanel);
		dealer.decreaseButton = UIButtonObject("DealerTipDecrease", dealer.dealerTipPanel);
		dealer.changeDealerPanel = Obj("ChangeDealerPanel", ui, false);
		// Children named "0" to "6", one for each dealer index. These names are shared with the
		// chat rows "0" to "9", so while both panels are shown, Find takes the one that comes
		// first in the scene.
		for (int i = 0; i < 7; i++) Obj(i.ToString(), dealer.changeDealerPanel);

		ChatManagerScript chat = New<ChatManagerScript>("ChatManager");
		inGame.publicChatPanel = Obj("PublicChatPanel", ui, false);
		chat.labelInput = Input("PublicChatInput", inGame.publicChatPanel);
		// The send button reads the same input the chat manager keeps, so text typed into
		// PublicChatInput is what gets sent.
		New<PublicChatSendButton>("PublicChatSendButton", inGame.publicChatPanel).input = chat.labelInput;
		chat.newPDMLabelToAdd = Input("NewMessageInput", inGame.publicChatPanel);
		chat.scrollViewParent = Obj("PredefinedMessages", inGame.publicChatPanel);
		chat.scrollViewParent.AddComponent<UIGrid>();
		chat.chatPDMPrefeb = Engine.NewPrefab("PredefinedMessage");
		chat.chatPDMPrefeb.AddComponent<UILabel>();
		chat.chatPDMPrefeb.AddComponent<BoxCollider>();
		chat.chatPDMPrefeb.AddComponent<PublicChatButtonScript>();
		chat.pdmList = predefinedMessages.ToList();
		for (int i = 0; i < predefinedMessages.Length; i++)
		{
			// Rows are cloned from the prefab here. Each gets its index as its name and its
			// message as its text, and is then placed under the grid.
			GameObject row = (GameObject)Object.Instantiate(chat.chatPDMPrefeb);
			row.name = i.ToString();
			row.GetComponent<UILabel>().text = predefinedMessages[i];
			// The parent is set after the text, so a row is already complete when it joins the
			// grid.
			row.transform.parent = chat.scrollViewParent.transform;
		}
		inGame.privateChatPanel = Obj("PrivateChatPanel", ui, false);
		GameObject box = inGame.privateChatPanel;
		chat.txtPlayerName = Label("InfoName", box);
		chat.txtChipsWon = Label("InfoChipsWon", box);
		chat.txtHandsWon = Label("InfoHandsWon", box);
		chat.txtTotalChips = Label("InfoTotalChips", box);
		chat.txtHandsWonAllTimes = Label("InfoHandsWonAllTimes", box);
		chat.txtExpLevel = Label("InfoLevel", box);
		chat.expLevelSlider = New<UISlider>("InfoLevelSlider", box);
		chat.PlayerInfoScreenPlayerSprite = New<UITexture>("InfoPicture", box).gameObject;
		chat.messageText = Input("PrivateChatInput", box);
		inGame.blockButton = Obj("BlockButton", box);
		inGame.unblockButton = Obj("UnblockButton", box, false);
		chat.chatView = New<UITextList>("ChatView", ui);

		GiftManagerScript gifts = New<GiftManagerScript>("GiftManager");
		// Three grids of six gift sprites each, named "Gift0_0" to "Gift2_5", with the grid index
		// first.
		gifts.giftGrids = Enumerable.Range(0, 3).Select(g => new GiftManagerScript.GiftGrid { gifts = Enumerable.Range(0, 6).Select(i => Blank("Gift" + g + "_" + i)).ToArray() }).ToArray();
		gifts.giftPrefab = Engine.NewPrefab("Gift");
		gifts.giftPrefab.AddComponent<SpriteRenderer>();

		UIManager manager = New<UIManager>("UIManager");
		PausePanelView pause = New<PausePanelView>("PausePanel", ui, false);
		pause.closeButton = Tween<TweenPosition>(Obj("PauseCloseButton", pause.gameObject));
		pause.standUpButton = Tween<TweenPosition>(Obj("StandUpButton", pause.gameObject));
		pause.leaveButton = Tween<TweenPosition>(Obj("LeaveTableButton", pause.gameObject));
		// The three pause buttons share one tween length, set in a single chained assignment.
		pause.closeButton.duration = pause.standUpButton.duration = pause.leaveButton.duration = 0.3f;
		manager.pausePanel = pause;
		// The store is built under TableUI, and the UI manager keeps its InAppView rather than the
		// InAppPanel.
		manager.inAppPanel = Store(ui).GetComponent<InAppView>();
		manager.panelChipsWon = New<ChipsWonView>("ChipsWonPanel", ui, false);
		manager.panelChipsWon.messageToShow = Label("ChipsWonMessage", manager.panelChipsWon.gameObject);
		InstructionView instruction = New<InstructionView>("InstructionPanel", ui, false);
		instruction.rightButton = Obj("InstructionRight", instruction.gameObject);
		instruction.leftButton = Obj("InstructionLeft", instruction.gameObject);
		instruction.gridScroll = New<SpringPanel>("InstructionPages", instruction.gameObject);
		manager.instructionPanel = instruction;
		InformationView information = New<InformationView>("InformationPanel", ui, false);
		information.betAmount = Label("InfoBootAmount", information.gameObject);
		information.maxBetAmount = Label("InfoMaxBet", information.gameObject);
		information.noOfActivePlayers = Label("InfoPlayers", information.gameObject);
		information.TopGainer = Label("InfoTopGainer", information.gameObject);
		manager.informationPanel = information;
		// The chat manager and the UI manager share this one information view.
		chat.informationViewRef = information;

		LeaderboardManager leaderboard = New<LeaderboardManager>("InGameLeaderboardPanel", ui, false);
		leaderboard.facebookFriendInfoPrefab = LeaderboardRowPrefab();
		leaderboard.scrollViewGrid = New<UIGrid>("InGameLeaderboardGrid", leaderboard.gameObject);
		leaderboard.panelAnimation = Tween<TweenPosition>(leaderboard.gameObject);
		// The arrow's tween is a rotation, separate from the panel's own position tween, which is
		// the one Visible reads.
		leaderboard.leaderboardArrow = Tween<TweenRotation>(Obj("LeaderboardArrow", leaderboard.gameObject));
		leaderboard.loadingObject = Obj("InGameLeaderboardLoading", leaderboard.gameObject, false);
		leaderboard.backCollider = Obj("LeaderboardBackCollider", leaderboard.gameObject, false);
		leaderboard.dummyParent = Obj("InGameLeaderboardLoadingRows", leaderboard.gameObject).transform;
		manager.leaderboardPanel = leaderboard.gameObject;

		TipDealer tip = New<TipDealer>("TipDealerPanel", ui, false);
		// Its own tip amount label and buttons, separate from the dealer info panel's.
		tip.tipAmountLbl = Label("TipAmount", tip.gameObject, "10");
		tip.increaseButton = UIButtonObject("TipIncrease", tip.gameObject);
		tip.decreaseButton = UIButtonObject("TipDecrease", tip.gameObject);
		manager.panelTipDealer = tip;
		manager.winnerHighlightAnimation = Obj("WinnerHighlight", table, false).transform;

		// Starts hidden, with its message as a child, so the message shows only with the panel.
		inGame.connectionLostPanel = New<ConnectionLostView>("ConnectionLostPanel", ui, false);
		Label("ConnectionLostMessage", inGame.connectionLostPanel.gameObject, "Connection lost");
	}

	#endregion
}

/// <summary>
/// The public chat's send button: its On Click hands the input's text to the chat, as the NGUI
/// button's click does with its parameter bound to the input's value.
/// </summary>
public class PublicChatSendButton : MonoBehaviour
{
	/// <summary>
	/// Set in Table to the chat manager's PublicChatInput.
	/// </summary>
	public UIInput input;
	/// <summary>
	/// Reads the input's value at the moment of the click, so "type PublicChatInput hello" followed
	/// by "tap PublicChatSendButton" sends "hello". Program.Tap sends OnClick only while this
	/// object is active.
	/// </summary>
	void OnClick() { ChatManagerScript.instance.sendPublicChatMessage(input.value); }
}
