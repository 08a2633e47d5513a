/*
 * Holds game-wide static values: two mutable fields for the bet multiplier and the dealer's tip
 * total, key names used in requests and responses, server endpoints with an API key, starting and
 * referral chip amounts, and room property names. None of these are readonly or const, so any code
 * can reassign them at run time and every reader sees the change.
 */
using UnityEngine;

public class Constants : MonoBehaviour 
{
    public static int betAmountMultiplier;
    public static long currentDealerTotalTip;
	
    #region Requaired Fields or Key
	public static string FIELD_API_KEY = "ApiKey";
	public static string FIELD_FACEBOOK_ID = "FacebookID";
	public static string FIELD_TOTAL_CHIPS = "TotalChips";
    public static string FIELD_NAME = "Name";
    public static string FIELD_EMAIL = "Email";
    public static string FIELD_UNIQUE_ID = "UniqueID";
    public static string FIELD_REFERENCES = "References";
    public static string FIELD_UNIQUE_REF_ID = "UniqueRefID";
    public static string FIELD_TOTAL_HANDS_PLAYED = "TotalHandPlayed";
    public static string FIELD_TOTAL_HANDS_WON = "TotalHandWon";
    public static string FIELD_CURRENT_TIME = "CurrentTime";
    public static string FIELD_FEEDBACK = "Feedback";

    /// <summary>
    /// Key matching is case-sensitive, so general replies are checked against "success" while
    /// feedback replies use "Success" from RESPONSE_FEEDBACK_SUCCESS_KEY.
    /// </summary>
    public static string RESPONSE_SUCCESS_KEY = "success";
    public static string RESPONSE_ERROR_KEY = "error";
	public static string MESSAGE_FIRST_TIME = "FirstTime";
	public static string MESSAGE_TODAY = "Today";
	public static string MESSAGE_NOT_TODAY = "NotToday";
	public static string MESSAGE_CHIPS_UPDATED_SUCCESSFULLY = "Chips Updated Successfully";
    public static string RESPONSE_FEEDBACK_SUCCESS_KEY = "Success";
    public static string MESSAGE_FEEDBACK_ADDED = "Feedback Added!...";
	public static string JSON_RESPONSE_KEY = "response";
	public static string JSON_MESSAGE_KEY = "message";
	public static string REFERENCES = "References";
    #endregion

    #region Multiple URL
    // Real App URLs
    public static string API_KEY = "YOUR_API_KEY";
    /// <summary>
    /// Every endpoint repeats the same base path, so moving the server means editing each of these
    /// lines.
    /// </summary>
    public static string URL_LOGIN = "http://game-server.example/Unity/CutPatti/user/login";
    public static string URL_GET_CHIPS = "http://game-server.example/Unity/CutPatti/user/get_chips";
    public static string URL_SET_CHIPS = "http://game-server.example/Unity/CutPatti/user/set_chips";
    public static string URL_SET_HANDS_PLAYED = "http://game-server.example/Unity/CutPatti/user/set_hand_played";
    public static string URL_SET_HANDS_WON = "http://game-server.example/Unity/CutPatti/user/set_hand_won";
    public static string URL_GET_CURRENT_DATE = "http://game-server.example/Unity/CutPatti/user/CurrentTime";
    public static string URL_FEEDBACK = "http://game-server.example/Unity/CutPatti/feedback/add";
    #endregion

    #region Other Constans
    /// <summary>
    /// Chip grants in whole chips; the referral grant of 100000 is twice the 50000 given on first
    /// play.
    /// </summary>
    public static long INITIAL_CHIPS_ON_FIRST_TIME = 50000;
	public static long REFER_AND_EARN_CHIPS = 100000;

	// Room Properties Names...
	public static string ROOM_PROP_BOOT_AMOUNT = "BootAmount";
	/// <summary>
	/// These strings are keys in a room's property table, so every client that reads or writes the
	/// same room must use the same spelling.
	/// </summary>
	public static string ROOM_PROP_DEALER_NUM = "DealerNum";
	public static string ROOM_PROP_IS_OPEN = "IsOpen";
    public static string ROOM_PROP_CURRENT_DEALER_TOTAL_TIP = "TotalTip";
    public static string ROOM_PROP_IS_PRIVATE_TABLE = "PrivateTable";
    #endregion
}
