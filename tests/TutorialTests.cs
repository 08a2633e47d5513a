/*
 * Drives the tutorial scene through a scripted game harness. Each test opens the tutorial from the
 * login scene and seeds Unity's random generator before sitting, so the deal is fixed. It then
 * issues button calls and advances game time, asserting on texts, shown panels and the sprites of
 * the active cards. The Message and PlayersTurn helpers poll until a condition holds, and the
 * quoted label names what was being awaited.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Scene 4: the practice hand against the robot. Each hand is dealt from a seed, so its cards are
/// known (the robot's high card is dealt first, then the player's, the middle card, then one card a turn).
/// </summary>
public class TutorialTests
{
	static TutorialManager Tutorial => Game.Live<TutorialManager>();

	/// <summary>
	/// Goes through level 2, where the tutorial entry is tapped, on to level 4, the practice scene.
	/// </summary>
	static void OpenTutorial()
	{
		Game.Start(facebookUser: "1004");
		Game.Level(2);
		Game.Do("call FbLoginView.OnTutorial");
		Game.Level(4);
	}

	/// <summary>
	/// Seeding just before the seat tap makes the deal repeat for a given seed; any other Random
	/// call placed in between would change the cards.
	/// </summary>
	static void Sit(int seed)
	{
		UnityEngine.Random.InitState(seed);
		Game.Do("call TutorialManager.OnSeat");
	}

	/// <summary>
	/// Waits for an exact match, so a message that only starts with the text does not count.
	/// </summary>
	static void Message(string text) => Game.Until(() => Tutorial.messageText.text == text, "\"" + text + "\"");

	static void PlayersTurn() => Game.Until(() => Game.Shown("BetPanel"), "the player's turn");

	/// <summary>
	/// Reads the UIButton's enabled flag rather than whether the GameObject is active, so a visible
	/// but disabled button counts as off.
	/// </summary>
	static bool Enabled(GameObject button) => button.GetComponent<UIButton>().enabled;

	/// <summary>
	/// Lists the active card clones in scene order, so each expected string depends on both which
	/// cards are dealt and the order they are dealt in.
	/// </summary>
	static string Cards() => string.Join(" ", Engine.SceneObjects().Where(o => o.name == "Card(Clone)" && o.activeInHierarchy).Select(o => o.GetComponent<SpriteRenderer>().sprite.name));

	[Fact]
	public void APracticeHandAgainstTheRobot()
	{
		OpenTutorial();
		Sit(70);
		Game.Do("call TutorialManager.OnSeat"); // a second tap on the seat starts nothing more
		Assert.StartsWith("Starting Game in : ", Tutorial.messageText.text);
		Message("Collecting Boot Amount of 1000");
		Game.Run(2);
		// Each side pays the boot of 1000: 100000 - 1000 = 99000, and the pot holds 1000 + 1000 =
		// 2000.
		Assert.Equal("99000", Tutorial.playerAmountText.text);
		Assert.Equal("99000", Tutorial.robotAmountText.text);
		Assert.Equal("2000", Tutorial.potAmountText.text);

		Message("Player is having high card");
		Assert.Equal("Club4 Diamond6", Cards());
		PlayersTurn();
		Assert.Equal("Spade9 Club7", Cards());
		// The turn opens with the bet at 1000, its lower bound here, so only increase works; one
		// increase doubles it to 2000 and flips which button is enabled.
		Assert.True(Enabled(Tutorial.increseButton) && !Enabled(Tutorial.decreseButton));
		Game.Do("call TutorialManager.OnIncrese");
		Assert.Equal("2000", Tutorial.betAmount.text);
		Assert.True(!Enabled(Tutorial.increseButton) && Enabled(Tutorial.decreseButton));
		Game.Do("call TutorialManager.OnDecrese");
		Assert.Equal("1000", Tutorial.betAmount.text);
		Game.Do("call TutorialManager.OnIncrese", "call TutorialManager.OnChal", "wait 1");
		Assert.False(Game.Shown("BetPanel"));
		Assert.Equal("Chaal", Tutorial.playerStatusMessage.text);
		// A chaal at 2000 gives 99000 - 2000 = 97000 for the player and 2000 + 2000 = 4000 for the
		// pot.
		Assert.Equal("97000", Tutorial.playerAmountText.text);
		Assert.Equal("4000", Tutorial.potAmountText.text);

		// The robot deals itself Diamond1 and calls 2000; the player's Heart9 matches the middle card.
		Game.Until(() => Tutorial.robotStatusMessage.text == "Chaal", "the robot's chaal");
		Message("You Won The Game");
		Assert.Equal("Spade9 Club7 Diamond1 Heart9", Cards());
		Game.Run(1);
		// The robot's call of 2000 gives 99000 - 2000 = 97000 for the robot and 4000 + 2000 = 6000
		// for the pot.
		Assert.Equal("97000", Tutorial.robotAmountText.text);
		Assert.Equal("6000", Tutorial.potAmountText.text);
		Assert.True(Game.Shown("GameCompletePanel") && Game.Shown("WinnerHighlight"));
		Assert.Equal(Tutorial.playerObject.transform.position, Tutorial.winnerAnimation.transform.position);

		Game.Do("call TutorialManager.OnPlayAgain");
		Game.Run(0.5f);
		Assert.True(Game.Shown("TutorialSeat") && !Game.Shown("GameCompletePanel"));
		Assert.Equal("100000", Tutorial.robotAmountText.text);
		Game.Do("call TutorialManager.OnBack");
		Game.Level(2);
		Game.Do("call FbLoginView.OnTutorial");
		// Only output logged after this mark is searched, so an earlier scene load cannot satisfy
		// the check.
		int mark = Game.Output.Length;
		Game.Do("call TutorialManager.OnMainMenu");
		Assert.Contains("[scene 0 loaded]", Game.Output.Substring(mark));
	}

	[Fact]
	public void TheHigherRankThenTheHigherSuitHasTheHighCardAndGoesFirst()
	{
		OpenTutorial();
		// Seed 84 gives two 6s, where the robot's Diamond6 beats Club6. Seed 160 gives two 9s,
		// where the player's Diamond9 beats Club9.
		foreach (var (seed, cards, first) in new[] { (24, "Club11 Diamond8", "Robot"), (84, "Diamond6 Club6", "Robot"), (160, "Club9 Diamond9", "Player") })
		{
			Sit(seed);
			Message(first + " is having high card");
			Assert.Equal(cards, Cards());
			Game.Do("call TutorialManager.OnPlayAgain");
		}
	}

	[Fact]
	public void ACardOfTheMiddleCardsRankWinsForWhoeverItIsDealtTo()
	{
		OpenTutorial();
		Sit(160);
		PlayersTurn();
		// After the chaal the robot is dealt Heart4, which shares its rank with Club4 and wins.
		Assert.Equal("Club4 Spade3", Cards());
		Game.Do("call TutorialManager.OnChal");
		Message("Robot Won The Game");
		Assert.Equal("Club4 Spade3 Heart4", Cards());
		Assert.Equal(Tutorial.robotObject.transform.position, Tutorial.winnerAnimation.transform.position);
		Assert.True(Game.Shown("GameCompletePanel"));
		Assert.False(Game.Shown("TimerPanel"));
	}

	[Fact]
	public void TimingOutOrPackingLosesToTheRobot()
	{
		OpenTutorial();
		Sit(70);
		PlayersTurn();
		// Letting 10.2 seconds pass with no input ends the player's turn as TimeOut.
		Game.Run(10.2f);
		Assert.Equal("TimeOut", Tutorial.playerStatusMessage.text);
		Assert.True(Game.Shown("GameCompletePanel") && !Game.Shown("BetPanel"));
		Assert.Equal(Tutorial.robotObject.transform.position, Tutorial.winnerAnimation.transform.position);

		Game.Do("call TutorialManager.OnPlayAgain");
		Sit(70);
		PlayersTurn();
		Game.Do("call TutorialManager.OnPack");
		Assert.True(Game.Shown("GameCompletePanel") && !Game.Shown("BetPanel"));
		Assert.Equal(Tutorial.robotObject.transform.position, Tutorial.winnerAnimation.transform.position);
		// The turn's timer ends with the pack: no time-out follows.
		Game.Run(10.5f);
		Assert.Equal(string.Empty, Tutorial.playerStatusMessage.text);
	}
}
