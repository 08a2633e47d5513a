/*
 * Runs the in-game leaderboard, which slides in and out from an arrow button. Opening builds a
 * LeaderboardObj row for each Facebook friend, plus a "You" row, under dummyParent. Each row
 * fetches its chip total and raises inGameLeaderBoardListCounter, and the last reply makes
 * LeaderboardObj call sortList, which moves the rows into the grid in descending order and hides
 * the loader. Closing destroys the rows once the slide-out ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardManager : MonoBehaviour 
{
	/// <summary>
	/// Set on enable and cleared on disable, so it is null whenever the panel is inactive.
	/// </summary>
	public static LeaderboardManager instance;

	long nameCounter = 11111;
	public int inGameLeaderBoardListCounter;
	string[] fbFriendsNameList;
	UITexture[] allProfilePicture;

	public int leaderBoardListCounter;
	public int totalFriends;
	public GameObject facebookFriendInfoPrefab;
	public UIGrid scrollViewGrid;
	public List<LeaderboardObj> leaderboardObjectList;

	public bool isLeaderboardActivated;
	public TweenPosition panelAnimation;
	public TweenRotation leaderboardArrow;
	public GameObject loadingObject;
	public GameObject backCollider;
	public Transform dummyParent;

	void OnEnable()
	{
		instance = this;

        if (InviteFriends.Instance)
		    displayFriendsList ();
	}

	void OnDisable()
	{
		instance = null;
		for (int i = 0; i < leaderboardObjectList.Count; i++) {
			Destroy(leaderboardObjectList[i].gameObject);
		}
		leaderboardObjectList.Clear();
	}

	public void OnClickOnArrow()
	{
		if (isLeaderboardActivated) {
			panelAnimation.PlayReverse ();
			InGameUIManagerScript.instance.maskPanel.SetActive(false);
			backCollider.SetActive(false);
			leaderboardArrow.PlayReverse ();
			// Rows are removed after the tween's duration so they stay visible while the panel
			// slides away.
			Invoke("RemoveAllObjects",panelAnimation.duration);
		} else {
			// A close's removal still pending would take the rows built now.
			CancelInvoke("RemoveAllObjects");
			displayFriendsList ();
            backCollider.SetActive(true);
		    if(InviteFriends.Instance)
			    displayFriendsList ();
			panelAnimation.PlayForward ();
			InGameUIManagerScript.instance.maskPanel.SetActive(true);
			leaderboardArrow.PlayForward ();
		}
		isLeaderboardActivated = !isLeaderboardActivated;
	}

	public void displayFriendsList()
	{
        // Clears earlier rows first, so a rebuild leaves no duplicates in leaderboardObjectList.
        RemoveAllObjects();
		loadingObject.SetActive (true);
		for(int i=0;i<FacebookLoginScript.Instance.fbFriendsIdList.Count;i++)
		{
			addFriendToFriendsPanel (FacebookLoginScript.Instance.fbFriendsIdList [i], FacebookLoginScript.Instance.fbFriendsNameList [i]);
		}
		addFriendToFriendsPanel (FB.UserId, "You", Consts.playerProfilePicTexture);
		// Set after the rows but before any reply can arrive, because each row waits 0.1 seconds
		// before it sends its request. LeaderboardObj waits for totalFriends + 1 replies, counting
		// the "You" row.
		totalFriends = FacebookLoginScript.Instance.fbFriendsIdList.Count;
	}

	private void addFriendToFriendsPanel(string fbId,string fbName,Texture profilePic = null)
	{
		GameObject newPlayer = Instantiate (facebookFriendInfoPrefab) as GameObject;
		var leaderboardObj = newPlayer.GetComponent<LeaderboardObj>();
		leaderboardObj.leaderboardObjFbID = fbId;
        leaderboardObj.leaderboardObjName.text = fbName;
			
		leaderboardObj.GetPlayerLeaderboardChips();
			
		newPlayer.name = fbName;
		leaderboardObj.leaderboardObjPic.mainTexture = profilePic; 
		leaderboardObjectList.Add (leaderboardObj);
		newPlayer.transform.parent = dummyParent;
		newPlayer.transform.localScale = Vector3.one;
	}
		
	public void sortList()
	{
		leaderboardObjectList.Sort (delegate(LeaderboardObj x, LeaderboardObj y) {
			// The arguments are swapped to sort in descending order: 500, 2000 and 0 chips become
			// 2000, 500, 0. Rows with equal totals may land in any order.
			return y.totalChips.CompareTo(x.totalChips);
		});
		for (int i = 0; i < leaderboardObjectList.Count; i++) 
		{
			LeaderboardObj rank = leaderboardObjectList [i];
			if(rank != null)
				rank.transform.parent = scrollViewGrid.transform;
		}
		scrollViewGrid.repositionNow=true;
		// Toggling the grid off and on re-runs OnEnable on every row, which is where
		// LeaderboardObj applies its profile picture.
		scrollViewGrid.gameObject.SetActive (false);
		scrollViewGrid.gameObject.SetActive (true);
		loadingObject.SetActive (false);
	}

	void RemoveAllObjects()
	{
		for (int i = 0; i < leaderboardObjectList.Count; i++) {
			Destroy(leaderboardObjectList[i].gameObject);
		}
		leaderboardObjectList.Clear();
	}
}
