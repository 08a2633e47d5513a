/*
 * Covers the start scene, level 0. It checks the persistent managers and that they are made only
 * once, the settings read at start, the offline wait, and the buttons into scenes 1 and 2. It also
 * covers the exit popup with its rate-us and feedback branches, which end in a quit request. Each
 * test starts a fresh run with its own prefs, and Engine.QuitRequested shows whether quitting was
 * asked for.
 */
using UnityEngine;
using Xunit;

/// <summary>Scene 0: start-up, the menu's choices, the exit popup, rate-us and feedback.</summary>
public class MenuTests
{
	[Fact]
	public void StartUpMakesThePersistentManagersAndShowsTheMenu()
	{
		// Prefs hold these flags as 0/1 integers; these two values must turn music off and chat
		// blocking on.
		Game.Start(prefs: new() { ["CutPatti_Music"] = 0, ["CutPatti_Chat_Blocked"] = 1 });
		Assert.True(Game.Shown("API_DATA") && Game.Shown("SOUND_MANAGER") && Game.Shown("NETWORK_MANAGER"));
		Assert.True(Game.Shown("MainPanel"));
		Assert.False(Consts.ismusicEnabled);
		Assert.True(Consts.isChatBlocked);

		// The managers are made once: a second visit to the menu finds them.
		Game.Do("tap PlayAsAGuest");
		Game.Level(1);
		Game.Do("key Escape");
		Game.Level(0);
		Game.Run(0.2f);
		// After a round trip through level 1, exactly one API_DATA object may exist in the scene.
		Assert.Single(Engine.SceneObjects(), o => o.name == "API_DATA");
	}

	[Fact]
	public void AStoredFacebookLoginGoesStraightHome()
	{
		// A run started with a stored Facebook user skips the menu.
		Game.Start(facebookUser: "1004");
		Game.Level(2);
	}

	[Fact]
	public void OfflineTheMenuWaitsAndLooksAgainEveryFiveSeconds()
	{
		Game.Start(offline: true);
		Assert.True(Game.Shown("WaitingForNetworkPanel"));
		Assert.False(Game.Shown("MainPanel"));
		// Clearing OFFLINE restores the network; the menu must notice at its next check, within 5
		// s.
		Environment.SetEnvironmentVariable("OFFLINE", null);
		Game.Run(5.1f);
		Assert.True(Game.Shown("MainPanel"));
		Assert.False(Game.Shown("WaitingForNetworkPanel"));
	}

	[Fact]
	public void TheMenuButtonsOpenTheGuestAndFacebookScenes()
	{
		Game.Start();
		Game.Do("call MainMenuManagerScript.OnFacbookLogin");
		Game.Level(2);
		Game.Start();
		Game.Do("tap FaceBookLogin");
		Game.Level(2);
		Game.Start();
		// The menu script's two handlers must lead to the same scenes as their buttons.
		Game.Do("call MainMenuManagerScript.OnPlayAsGuest");
		Game.Level(1);
	}

	[Fact]
	public void EscapeAsksBeforeQuittingAndNoClosesThePopup()
	{
		Game.Start();
		Game.Do("key Escape");
		Assert.True(Game.Shown("PopUpPanel"));
		Game.Do("call PopUpView.OnNo", "wait 0.5");
		Assert.False(Game.Shown("PopUpPanel"));

		// Without a stored name there is nobody to ask for a rating: Yes quits.
		Game.Do("key Escape", "call PopUpView.OnYes");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void YesAsksANamedPlayerToRateUntilFeedbackIsTaken()
	{
		Game.Start(prefs: new() { ["CurrentPlayerName"] = "Gita" });
		Game.Do("key Escape", "call PopUpView.OnYes");
		Assert.False(Engine.QuitRequested);
		Assert.True(Game.Shown("RateUsPanel"));
		Game.Do("call RateUsView.OnHappy");
		Assert.Contains("[device] open URL market://", Game.Output);
		// The happy answer records feedback as taken; a later start with Cutpatti_Feedback set
		// skips the rating and quits.
		Assert.True(DataManagerScript.GetIsFeedbackTaken());
		Game.Do("call RateUsView.OnClose");
		Assert.True(Engine.QuitRequested);

		Game.Start(prefs: new() { ["CurrentPlayerName"] = "Gita", ["Cutpatti_Feedback"] = 1 });
		Game.Do("key Escape", "call PopUpView.OnYes");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void FeedbackReachesTheWebApiThenTheAppQuits()
	{
		Game.Start(prefs: new() { ["CurrentPlayerName"] = "Gita" });
		Game.Do("key Escape", "call PopUpView.OnYes", "call RateUsView.OnUnhappy");
		Assert.True(Game.Shown("FeedbackPanel"));

		// An empty text sends nothing.
		Game.Do("call FeedbackPanelView.OnSubmit");
		Assert.False(Game.Shown("FeedbackLoading"));

		Game.Do("type FeedbackText More dealers please", "call FeedbackPanelView.OnSubmit");
		Game.Until(() => Game.Shown("FeedbackThanks"), "the thank-you message");
		// The text must reach the API file, and the app quits only after about 2 s more.
		Assert.Contains("More dealers please", File.ReadAllText(Game.ServerData));
		Assert.False(Engine.QuitRequested);
		Game.Run(2.1f);
		Assert.True(Engine.QuitRequested);
	}
}
