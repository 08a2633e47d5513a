/*
 * Exercises the guest path of scene 1. Each test starts a run with chosen stored prefs and taps
 * the guest button. It then checks the panels shown, the chips and the stored login day.
 * PlayAsGuest is the shared entry: the last-login day it writes decides whether the test expects
 * the first-time panel, the daily bonus or a straight jump to level 3. The final test calls the
 * web service manager directly, issuing two requests back to back before either answers.
 */
using UnityEngine;
using Xunit;

/// <summary>Scene 1: the guest's start by the web API's date, the avatar, click to play and back; the web service call.</summary>
public class GuestTests
{
	/// <summary>
	/// Days are turned into yyyyMMdd integers, the same shape getLastLoginDate is compared with;
	/// anotherDay is yesterday, so it never equals today and always counts as a new day.
	/// </summary>
	static readonly int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
	static readonly int anotherDay = int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));

	/// <summary>Plays as a guest whose prefs hold that last login day and chips (0: never played).</summary>
	static void PlayAsGuest(int lastLoginDay, string chips = null)
	{
		// A day of 0 means no earlier login. Chips are written only when given, so the first-time
		// case starts with no stored chips at all.
		var prefs = new Dictionary<string, object> { ["CutPatti_LastLoginDate"] = lastLoginDay };
		if (chips != null) prefs["Chips"] = chips;
		Game.Start(prefs: prefs);
		Game.Do("tap PlayAsAGuest");
	}

	[Fact]
	public void AFirstTimeGuestGetsFiftyThousandChipsAndTheSameDayGoesToTheTable()
	{
		PlayAsGuest(0);
		Game.Until(() => Game.Shown("FirstTimePanel"), "the first-time panel");
		// By the time the first-time panel shows, the loading panel must be gone and the 50000
		// grant and today's day must already be stored.
		Assert.False(Game.Shown("LoadingPanel"));
		Assert.Equal("50000", DataManagerScript.getChips());
		Assert.Equal(today, DataManagerScript.getLastLoginDate());

		// A second start on the same day with 70000 stored goes straight to level 3 and adds
		// nothing, so the chips stay 70000.
		PlayAsGuest(today, "70000");
		Game.Level(3);
		Assert.Equal("70000", DataManagerScript.getChips());
	}

	[Fact]
	public void ANewDayAddsADailyBonusOfTenToTwentyThousandChips()
	{
		// A tenth to a seventh of the chips, in thousands, kept within 10000..20000.
		foreach (var (chips, least, most) in new[] { (2000L, 10000L, 10000L), (120000L, 12000L, 16000L), (1000000L, 20000L, 20000L) })
		{
			// Worked cases: 2000 chips would give far less than 10000, so the bonus is raised to
			// 10000. 120000 gives 12000 to about 16000. 1000000 would give far more than 20000, so
			// it is held at 20000.
			PlayAsGuest(anotherDay, chips.ToString());
			Game.Until(() => Game.Shown("DailyBonusPanel"), "the daily bonus");
			long bonus = long.Parse(Game.Live<DailyBonusPanel>().message.text);
			Assert.InRange(bonus, least, most);
			// The bonus is a whole number of thousands.
			Assert.Equal(0, bonus % 1000);
			// The stored total must be the old chips plus the shown bonus, for example 120000 +
			// 14000 = 134000.
			Assert.Equal((chips + bonus).ToString(), DataManagerScript.getChips());
			Assert.Equal(today, DataManagerScript.getLastLoginDate());
		}
		// Closing the last bonus panel must lead on to the table scene.
		Game.Do("call DailyBonusPanel.OnClose");
		Game.Level(3);
	}

	[Fact]
	public void PickAnAvatarAndClickToPlayKeepsThemAndOpensTheTable()
	{
		PlayAsGuest(0);
		Game.Until(() => Game.Shown("FirstTimePanel"), "the first-time panel");
		Game.Do("call MainMenuScript.OnSelectAvatar 2", "type PlayerNameInput Gita", "tap ClickToPlay");
		Game.Level(3);
		Assert.Equal(2, DataManagerScript.getCurrentPlayerIndex());
		Assert.Equal("Gita", DataManagerScript.getCurrentPlayerName());
	}

	[Fact]
	public void EscapeGoesBackToTheMenuExceptWhileLoading()
	{
		// No answer to the date request: the loading panel goes, so Back can leave.
		Game.WebApiDown(() =>
		{
			PlayAsGuest(0);
			Game.Run(0.5f);
			Assert.Equal(1, Application.loadedLevel);
			Assert.False(Game.Shown("LoadingPanel"));
			// The panel is turned back on by hand so the test can check that Escape is ignored
			// while it is up: the level stays 1.
			MainMenuScript.instance.loadingPanel.SetActive(true);
			Game.Do("key Escape", "wait 0.5");
			Assert.Equal(1, Application.loadedLevel);
		});
		PlayAsGuest(0);
		Game.Until(() => Game.Shown("FirstTimePanel"), "the first-time panel");
		// With the API answering again, Escape from the first-time panel goes back to the menu,
		// level 0.
		Game.Do("key Escape");
		Game.Level(0);
	}

	[Fact]
	public void WebServiceManagerHandsEachOfTwoCallsInOneFrameItsOwnAnswer()
	{
		Game.Start();
		WebServiceManager service = Singleton<WebServiceManager>.Instance;
		// The singleton's game object carries the name API_DATA, the same name the menu tests
		// count.
		Assert.Equal("API_DATA", service.name);
		WWW time = null, feedback = null;
		WWWForm form = new WWWForm();
		form.AddField("FacebookID", "1002");
		form.AddField("Name", "Ravi");
		form.AddField("Feedback", "Two calls at once");
		// Both calls are made before either answer arrives. Each callback must get its own WWW:
		// the time answer holds today's date and the feedback answer its confirmation text.
		service.CallService("user/CurrentTime", www => time = www);
		service.CallService("feedback/add", form, www => feedback = www);
		Game.Until(() => time != null && feedback != null, "both answers");
		Assert.Contains(DateTime.Now.ToString("yyyy-MM-dd"), time.text);
		Assert.Contains("Feedback Added!", feedback.text);
		// The posted feedback text must also have been written to the file at Game.ServerData.
		Assert.Contains("Two calls at once", File.ReadAllText(Game.ServerData));
	}
}
