using UnityEngine;

/// <summary>
/// The Facebook home scene's panels and chips, for the scripts that reach them from elsewhere
/// (the web API answers, the lobby's views). getInstance is null, or a destroyed copy that
/// compares equal to null, outside this scene.
/// </summary>
public class FBSceneInfoManager : MonoBehaviour {

	public GameObject friendsReferencesPanel;
	public GameObject panelLoginForFirstTime;
	public ReferalCodeView enterReferalCodePanel;
	public DailyBonusPanel dailyBonusPanel;
	public UILabel totalChips;
	public GameObject panelChipsOver;
	public GameObject panelInApp;
	public GameObject panelSettings;
	public LeaderboardPanel panelLeaderBoard;
	public GameObject panelLoading;
	public GameObject rateUsPanel;
	public GameObject feedbackPanel;
	public UITexture playerImage;

	private static FBSceneInfoManager instance;

	public static FBSceneInfoManager getInstance () {
		return instance;
	}

	void Awake () {
		instance = this;
		// A table is chosen afresh in the lobby: the last private table or invitation is not kept.
		Consts.isPlayPrivate = false;
		Consts.invitationRoomID = string.Empty;
	}

	/// <summary>
	/// Opens the table, once the web API has given the chips the table is chosen by.
	/// </summary>
	public void loadNextLevel () {
		if (FacebookLoginScript.Instance.isApiDataRetrieved) {
			Application.LoadLevel (3);
		}
	}

	public void setChipsValue (long chips) {
		totalChips.text = string.Empty + chips;
	}
}
