/*
 * One frame after being enabled, the lobby leaderboard builds a row for each Facebook friend, plus
 * a "You" row, under dummyParent, and each row requests its chips. LeaderboardObj counts the
 * replies in leaderBoardListCounter against totalFriends; when all are in, it plays panelAnimation
 * and calls sortList. Disabling destroys every row, so each open starts from an empty list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LeaderboardPanel : MonoBehaviour 
{
	long nameCounter = 11111;
	string[] fbFriendsNameList;
	UITexture[] allProfilePicture;

	public int leaderBoardListCounter;
	public TweenPosition panelAnimation;
	public int totalFriends;
	public GameObject facebookFriendInfoPrefab;
	public UIGrid scrollViewGrid;
	public Transform dummyParent;
	public List<LeaderboardObj> leaderBoardObjectList;

	static bool isFirstTime = true;
	void OnEnable()
	{
        StartCoroutine(WaitForSomeTime());
    }

    IEnumerator WaitForSomeTime()
    {
        
        yield return 0;
        isFirstTime = false;
        if(FacebookLoginScript.Instance)
		    displayFriendsList();
	}

	public void displayFriendsList()
	{
		for (int i = 0; i < FacebookLoginScript.Instance.fbFriendsIdList.Count; i++) {
			addFriendToFriendsPanel (FacebookLoginScript.Instance.fbFriendsIdList [i], FacebookLoginScript.Instance.fbFriendsNameList [i]);
		}
		addFriendToFriendsPanel (FB.UserId, "You" , Consts.playerProfilePicTexture);
		// LeaderboardObj compares its reply count with totalFriends + 1, the friends plus the
		// "You" row.
		totalFriends = FacebookLoginScript.Instance.fbFriendsIdList.Count;
    }

	private void addFriendToFriendsPanel(string fbId,string fbName,Texture profilePicTextureToSet = null)
	{
		GameObject newPlayer = Instantiate (facebookFriendInfoPrefab) as GameObject;
		newPlayer.GetComponent<LeaderboardObj>().leaderboardObjFbID = fbId;

	    newPlayer.GetComponent<LeaderboardObj>().GetPlayerLeaderboardChips();
		newPlayer.GetComponent<LeaderboardObj>().leaderboardObjName.text = fbName;
        newPlayer.GetComponent<LeaderboardObj>().leaderboardObjPic.mainTexture = profilePicTextureToSet;
		
		newPlayer.name = fbName;
		leaderBoardObjectList.Add (newPlayer.GetComponent<LeaderboardObj>());
		newPlayer.transform.parent = dummyParent.transform;
		newPlayer.transform.localScale = Vector3.one;
	}
	
	void OnDisable()
	{
		for (int i = 0; i < leaderBoardObjectList.Count; i++) {
			Destroy(leaderBoardObjectList[i].gameObject);
		}
		leaderBoardObjectList.Clear();
	}

    public void OnCloseButtonClicked()
    {
        // Rewinding the tween makes the next PlayForward, issued once the replies are complete,
        // slide in from the start.
        panelAnimation.ResetToBeginning();
        this.gameObject.SetActive(false);
        
    }

	public void sortList()
	{
		// Descending by chips. Unlike LeaderboardManager.sortList, there is no null check, and
		// panelLoading is hidden by LeaderboardObj instead.
		leaderBoardObjectList.Sort (delegate(LeaderboardObj x, LeaderboardObj y) {
			return y.totalChips.CompareTo(x.totalChips);
		});
		for (int i = 0; i < leaderBoardObjectList.Count; i++) {
			LeaderboardObj rank = leaderBoardObjectList [i];
			rank.transform.parent = scrollViewGrid.transform;
		}
		scrollViewGrid.repositionNow=true;
		scrollViewGrid.gameObject.SetActive (false);
		scrollViewGrid.gameObject.SetActive (true);
	}

	void removeHighestChipsHoldingPlayer()
	{
		// Compares label text, not totalChips, so each label must hold a whole number and the list
		// must not be empty. Ties keep the first row. The winner is renamed with nameCounter
		// (11111, then 11112) and dropped from the list without being destroyed.
		long topChips = long.Parse(leaderBoardObjectList [0].leaderboardObjChips.text);
		int topIndex = 0;
		for(int i = 0; i < leaderBoardObjectList.Count;i++)
		{
			if(long.Parse(leaderBoardObjectList [i].leaderboardObjChips.text) > topChips)
			{ 
				topIndex = i;
				topChips = long.Parse(leaderBoardObjectList [i].leaderboardObjChips.text);
			}
		}
		leaderBoardObjectList[topIndex].name = "" + nameCounter;
		leaderBoardObjectList.Remove(leaderBoardObjectList[topIndex]);
		nameCounter += 1;
	}
}
