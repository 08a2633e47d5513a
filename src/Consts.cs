/*
 * Keeps game-wide static state: sound, music, vibrate and chat-block flags, game and hand
 * counters, private-table settings and the chip balance. getChipsValue reads the in-memory balance
 * when logged in to Facebook and otherwise reads the saved prefs string. initializeChipsValue only
 * sets the balance; setChipsValue also pushes it to ApiData.
 */
using UnityEngine;
using tag;
using tag.network.appwarp;
using Newtonsoft.Json;

public class Consts : MonoBehaviour
{
	public static bool isSoundEnabled = false;
	public static bool ismusicEnabled = false;
	public static bool isChatBlocked = false;
	public static bool isVibrateEnabled = false;
	private static long chipsValue = 0;
	public static long initialChips;
	public static Texture playerProfilePicTexture;

	public static int noOfGamesPlayed = 0;
	public static int NoOfGamesWon = 0;
	public static string uniqueRefID;
	public static long totalHandsPlayed;
	public static long totalHandsWon;
	public static bool isPlayPrivate = false;
	public static long privateTableBootAmount;

	public static long getChipsValue()
	{
		if (FB.IsLoggedIn)
			return chipsValue;

		// Parses the prefs string, which defaults to "2000" when nothing is saved; long.Parse
		// throws if the stored text is not a number.
		return long.Parse (DataManagerScript.getChips());
	}
	
	public static void initializeChipsValue(long receivedValue)
	{
		chipsValue = receivedValue;
	}
	
	public static void setChipsValue(long receivedValue)
	{
		chipsValue = receivedValue;
		// Unity's bool conversion is false when the ApiData object is missing or destroyed, so no
		// update is sent then.
		if (ApiData.Instance)
			ApiData.Instance.UpdateChips (chipsValue);
	}

	public static string invitationRoomID = string.Empty;

	private static void PostCallBack(FBResult fbresult)
	{
	}
}
