/*
 * Each leaderboard row holds a Facebook id, asks the server for that id's chip total and shows it.
 * It then reports to the lobby panel reached through FBSceneInfoManager, or to the in-game
 * LeaderboardManager when there is none. Each reply raises that board's counter, and the reply
 * that brings it to the friend count plus one triggers the sort. On enable, the row looks up its
 * profile picture by id in the login script's friend lists.
 */
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;
using System;
using System.Collections;

public class LeaderboardObj : MonoBehaviour 
{
    public string leaderboardObjFbID;
    public long totalChips;
	public UITexture leaderboardObjPic;
	public UILabel leaderboardObjName;
	public UILabel leaderboardObjChips;

	void Start () 
	{
        
	}

	void OnEnable()
	{
		Texture tx = GetProfilePicByID ();

		if (tx != null) {
			leaderboardObjPic.mainTexture =tx;
		}
		// The player's own id takes the stored profile texture instead of a friend's picture.
		if (leaderboardObjFbID == FB.UserId)
			leaderboardObjPic.mainTexture =Consts.playerProfilePicTexture;
    }

	void OnDisable()
	{

	}

    public void GetPlayerLeaderboardChips()
    {
        // Every row resets the counter. Because GetPlayerChips waits 0.1 seconds, all rows built
        // in one loop reset it before any reply is counted.
        if (FBSceneInfoManager.getInstance())
            FBSceneInfoManager.getInstance().panelLeaderBoard.leaderBoardListCounter = 0;
        else
            LeaderboardManager.instance.inGameLeaderBoardListCounter = 0;
        StartCoroutine(GetPlayerChips());
    }


	IEnumerator SetProfilePic()
	{
		// Random.Range with int arguments leaves out the maximum, so the wait is 5, 6 or 7
		// seconds.
		yield return new WaitForSeconds (UnityEngine.Random.Range(5,8));

		for (int i = 0; i < InviteFriends.Instance.fbFriendsIdList.Count; i++) {
			if (InviteFriends.Instance.fbFriendsIdList [i] == leaderboardObjFbID) {
				if (InviteFriends.Instance.fbFriendsProfilePicList [i] != null)
					leaderboardObjPic.mainTexture = InviteFriends.Instance.fbFriendsProfilePicList [i];
			}
		}
		if (leaderboardObjFbID == FB.UserId)
			leaderboardObjPic.mainTexture = Consts.playerProfilePicTexture;
	}

    private IEnumerator GetPlayerChips()
    {
		yield return new WaitForSeconds (0.1f);
        WWWForm form = new WWWForm();
        form.AddField(Constants.FIELD_API_KEY, Constants.API_KEY);
        form.AddField(Constants.FIELD_FACEBOOK_ID, leaderboardObjFbID);

		// Yielding the WWW resumes only when the request has finished, whether it succeeded or
		// failed.
		var www = new WWW(Constants.URL_GET_CHIPS, form.data);
        yield return www;
        GetChipsResponseReceived(www);
    }

    private void GetChipsResponseReceived(WWW www)
    {
		// Every reply is counted, a failed one too, so the list is sorted once all have answered.
		if (FBSceneInfoManager.getInstance())
            FBSceneInfoManager.getInstance().panelLeaderBoard.leaderBoardListCounter++;
        else
            LeaderboardManager.instance.inGameLeaderBoardListCounter++;
        // A failed or non-JSON reply gives no result and is read as an error: the row shows "0".
        var result = Json.Deserialize(www.text) as IDictionary;

        var myData = result?["data"] as List<object>;
        string responseValue = result?[Constants.JSON_RESPONSE_KEY].ToString();

        string responseMessage = result?[Constants.JSON_MESSAGE_KEY].ToString();
        if (responseValue == Constants.RESPONSE_SUCCESS_KEY)
        {
            // A success that comes with a non-empty message leaves the label and totalChips
            // unchanged.
            if (responseMessage == string.Empty && !responseValue.Equals("error"))
            {
                // The first entry of the data list carries the total: "2500" sets totalChips to
                // 2500 and the label to 2500.
                var data = myData[0] as Dictionary<string, object>;
                totalChips = long.Parse(data[Constants.FIELD_TOTAL_CHIPS].ToString());
                leaderboardObjChips.text = "" + totalChips;
            }
        }
        else
        {
            leaderboardObjChips.text = "0";
        }

		if (FBSceneInfoManager.getInstance()) {
			// With 3 friends, the fourth reply matches 3 + 1. The lobby also needs its loading
			// panel still up, so the slide-in and sort happen once per open.
			if (FBSceneInfoManager.getInstance().panelLeaderBoard.totalFriends + 1 == FBSceneInfoManager.getInstance().panelLeaderBoard.leaderBoardListCounter
                && FBSceneInfoManager.getInstance().panelLoading.activeSelf) {
				FBSceneInfoManager.getInstance().panelLeaderBoard.panelAnimation.PlayForward ();
				FBSceneInfoManager.getInstance().panelLeaderBoard.sortList ();
				FBSceneInfoManager.getInstance().panelLoading.SetActive (false);
			}
		} else {
			if (LeaderboardManager.instance.totalFriends + 1 == LeaderboardManager.instance.inGameLeaderBoardListCounter) {
				LeaderboardManager.instance.sortList();
			}
		}
    }

	private Texture GetProfilePicByID()
	{
		// A linear scan where the first matching id wins. No match returns null, and OnEnable then
		// keeps the current texture.
		for (int i = 0; i < FacebookLoginScript.Instance.fbFriendsIdList.Count; i++)
		{
			if (leaderboardObjFbID.Equals(FacebookLoginScript.Instance.fbFriendsIdList[i]))
			{
				return FacebookLoginScript.Instance.fbFriendsProfilePicList[i];
			}
		}
		return null;
	}

}
