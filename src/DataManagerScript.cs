/*
 * Wraps PlayerPrefs in static getters and setters, one key per setting. Flags are stored as int 0
 * or 1, chips as a string, and each PDM string under its own indexed key. Each getter supplies its
 * own default when the key is missing, so callers get a value on first run.
 */
using UnityEngine;

public class DataManagerScript : MonoBehaviour
{	
	public static string getChips()
	{
		// Chips are kept as text; Consts parses them to long.
		return PlayerPrefs.GetString("Chips", "2000");
	}
	
	public static void setChips(string value)
	{
		PlayerPrefs.SetString("Chips", value);
	}

	public static void setBetAmount(int value)
	{
		PlayerPrefs.SetInt("BetValue", value);
	}

	public static int getBetAmount()
	{
		return PlayerPrefs.GetInt("BetValue",10);
	}

	public static int getCurrentPlayerIndex()
	{
		return PlayerPrefs.GetInt("CurrentPlayer",0);
	}

	public static void setCurrentPlayerIndex(int indexValue)
	{
		PlayerPrefs.SetInt("CurrentPlayer", indexValue);
	}

	public static string getCurrentPlayerName()
	{
		return PlayerPrefs.GetString("CurrentPlayerName", string.Empty);
	}
	
	public static void setCurrentPlayerName(string name)
	{
		PlayerPrefs.SetString("CurrentPlayerName", name);
	}

	public static bool getIsFaceBookLoggedIn()
	{
		// Any stored value other than 0 reads as logged in.
		if(0 == PlayerPrefs.GetInt("IsFaceBookLoggedIn", 0))
		{
			return false;
		}
		else
		{
			return true;
		}		
	}
	
	public static void setIsFaceBookLoggedIn(bool value)
	{
		if(value)
		{
			PlayerPrefs.SetInt ("IsFaceBookLoggedIn", 1);
		}
		else
		{
			PlayerPrefs.SetInt ("IsFaceBookLoggedIn", 0);
		}
	}
	
	public static int getNumberOfMessageInPublicMessage()
	{
		// The value is the highest PDM index, not a count. The default 9 applies only when
		// hasNumberOfMessageInPublicMessage is false.
		return PlayerPrefs.GetInt("NumberOfMessageInPublicMessage", 9);
	}
	
	public static bool hasNumberOfMessageInPublicMessage()
	{
		// Lets the chat loader tell a saved list apart from the default above.
		return PlayerPrefs.HasKey("NumberOfMessageInPublicMessage");
	}
	
	public static void setNumberOfMessageInPublicMessage(int value)
	{
		PlayerPrefs.SetInt("NumberOfMessageInPublicMessage", value);
	}
	
	public static void setPDMOnIndex(int index, string value)
	{
		// One key per position: index 3 is stored under "PDM_3".
		PlayerPrefs.SetString("PDM_"+index, value);
	}
	
	public static string getPDMOnIndex(int index)
	{
		return PlayerPrefs.GetString("PDM_"+index, string.Empty);
	}

	public static string getpreviousRoomName()
	{
		return PlayerPrefs.GetString("PreviousRoom", string.Empty);
	}
	
	public static void setpreviousRoomName(string roomName)
	{
		PlayerPrefs.SetString("PreviousRoom", roomName);
	}
	
	public static bool getSoundEnableOrNot()
	{
		// Sound defaults to off, while music below defaults to on.
		return (PlayerPrefs.GetInt("CutPatti_Sound", 0) == 0) ? false : true;
	}
	
	public static void setSoundEnableOrNot(bool isEnable)
	{
		PlayerPrefs.SetInt("CutPatti_Sound", (isEnable) ? 1 : 0);
	}
	
	
	public static bool getMusicEnableOrNot()
	{
		return (PlayerPrefs.GetInt("CutPatti_Music", 1) == 0) ? false : true;
	}
	
	public static void setMusicEnableOrNot(bool isEnable)
	{
		PlayerPrefs.SetInt("CutPatti_Music", (isEnable) ? 1 : 0);
	}
	
	
	public static bool getVibrateEnableOrNot()
	{
		return (PlayerPrefs.GetInt("CutPatti_Vibrate", 0) == 0) ? false : true;
	}
	
	public static void setVibrateEnableOrNot(bool isEnable)
	{
		PlayerPrefs.SetInt("CutPatti_Vibrate", (isEnable) ? 1 : 0);
	}
	
	public static bool getChatBlockedOrNot()
	{
		return (PlayerPrefs.GetInt("CutPatti_Chat_Blocked", 0) == 0) ? false : true;
	}
	
	public static void setChatBlockedOrNot(bool isEnable)
	{
		PlayerPrefs.SetInt("CutPatti_Chat_Blocked", (isEnable) ? 1 : 0);
	}	
	
	
	
	public static int getLastLoginDate()
	{
		return PlayerPrefs.GetInt("CutPatti_LastLoginDate", 0);
	}
	
	public static void setLastLoginDate(int date)
	{
		PlayerPrefs.SetInt("CutPatti_LastLoginDate", date);
	}
	
	public static bool GetIsFeedbackTaken(){
		// Only the key's presence counts, whatever value it holds.
		return (PlayerPrefs.HasKey("Cutpatti_Feedback")) ? true : false;
	}
	public static void SetIsFeedbackTaken(){
		PlayerPrefs.SetInt("Cutpatti_Feedback", 1);
	}
	
	public static float GetSoundVolume(){
		// Volume defaults to 1.0, full volume, when never set.
		return PlayerPrefs.GetFloat("Cutpatti_Sound_Volume", 1.0f);
	}
	public static void SetSoundVolume(float soundVolume){
		PlayerPrefs.SetFloat("Cutpatti_Sound_Volume", soundVolume);
	}
}
