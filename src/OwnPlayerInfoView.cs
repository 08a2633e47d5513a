/*
 * Each time the profile popup opens, it copies in the lobby's player picture, the full Facebook
 * name and the totals of hands played and won.
 */
using UnityEngine;

public class OwnPlayerInfoView : MonoBehaviour 
{
	public UITexture playerProfilePicture;
	public UILabel totalHandsWon;
	public UILabel totalHandsPlayed;
	public UILabel playerName;

	void OnEnable()
	{
		playerProfilePicture.mainTexture = FBSceneInfoManager.getInstance ().playerImage.mainTexture;
		playerName.text = FacebookLoginScript.Instance._fbFullName;
		totalHandsPlayed.text = "" + Consts.totalHandsPlayed;
		totalHandsWon.text = "" + Consts.totalHandsWon;
	}

	public void OnBack()
	{
		this.gameObject.SetActive (false);
	}
}
