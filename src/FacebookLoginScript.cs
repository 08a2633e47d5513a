using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Signs the player in through Facebook, then fetches their name, e-mail, picture and friends;
/// the friends list goes on to the web API login (InviteFriends asks ApiData for it). It lives
/// across scenes: the home scene's own copy goes again when that scene is loaded a second time,
/// and the kept one fills the new lobby (SettingsView.OnLogOut destroys it).
/// </summary>
public class FacebookLoginScript : MonoBehaviour {

	public static FacebookLoginScript Instance;

	public string _fbFullName;
	public string _fbEmail;
	public string profilePicLink;
	public bool isApiDataRetrieved;
	public bool isChatObjectInitialized;

	public List<string> fbFriendsIdList = new List<string>();
	public List<string> fbFriendsNameList = new List<string>();
	public Texture[] fbFriendsProfilePicList;

	private bool isStarted;

	/// <summary>
	/// Signs in before any Start of the scene, so FbLoginView.Start finds the player signed in and
	/// connects to the multiplayer server.
	/// </summary>
	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad (gameObject);
		SignIn ();
	}

	void Start () {
		if (Instance != this) {
			return;
		}
		isStarted = true;
		StartCoroutine (GetPlayerData ());
	}

	/// <summary>
	/// The home scene loaded again: its lobby is new, so the profile, the friends and the chips
	/// (a second web API login answers Today, with the chips) are fetched for it. A copy that has
	/// not started yet also hears this; its Start does the fetching.
	/// </summary>
	void OnLevelWasLoaded (int level) {
		if (Instance == this && isStarted && level == (int)GameLevel.Home) {
			SignIn ();
			StartCoroutine (GetPlayerData ());
		}
	}

	void SignIn () {
		if (!FB.IsInitialized) {
			FB.Init (OnInitComplete);
		} else {
			OnInitComplete ();
		}
	}

	void OnInitComplete () {
		if (!FB.IsLoggedIn) {
			FB.Login ("public_profile,email,user_friends", OnLoginComplete);
		}
	}

	void OnLoginComplete (FBResult result) {
		// Read by the main menu, which goes straight to the home scene while it is set.
		DataManagerScript.setIsFaceBookLoggedIn (FB.IsLoggedIn);
	}

	/// <summary>
	/// Waits a frame, so that InviteFriends has run its Start (which sets its Instance and clears
	/// its lists) before the friends come. A failed sign-in goes back to the menu.
	/// </summary>
	IEnumerator GetPlayerData () {
		yield return null;
		if (!FB.IsLoggedIn) {
			Application.LoadLevel ((int)GameLevel.Splash);
			yield break;
		}
		FB.API ("/me?fields=id,name,email,picture", Facebook.HttpMethod.GET, OnPlayerDataReceived);
	}

	void OnPlayerDataReceived (FBResult result) {
		if (result.Error != null) {
			Debug.Log ("Facebook profile error : " + result.Error);
			return;
		}

		IDictionary dict = Json.Deserialize (result.Text) as IDictionary;
		_fbFullName = dict ["name"].ToString ();
		// Facebook leaves the e-mail out when the player has none or did not grant it.
		_fbEmail = dict.Contains ("email") ? dict ["email"].ToString () : string.Empty;
		IDictionary picture = dict ["picture"] as IDictionary;
		IDictionary data = picture ["data"] as IDictionary;
		profilePicLink = data ["url"].ToString ();
		DataManagerScript.setCurrentPlayerName (_fbFullName);

		StartCoroutine (DownloadProfilePicture ());
		InviteFriends.Instance.GetAllFriendList ();
	}

	IEnumerator DownloadProfilePicture () {
		WWW www = new WWW (profilePicLink);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			Texture2D picture = www.texture;
			Consts.playerProfilePicTexture = picture;
			// The lobby may have been left while the picture came.
			if (FBSceneInfoManager.getInstance ()) {
				FBSceneInfoManager.getInstance ().playerImage.mainTexture = picture;
			}
		}
	}

	public void ShowDailyBonusPanel (int bonusValue) {
		FBSceneInfoManager.getInstance ().dailyBonusPanel.dailyBonusAmount = bonusValue;
		FBSceneInfoManager.getInstance ().dailyBonusPanel.gameObject.SetActive (true);
	}

	public void OnChipsDataReceived (long totalChips) {
		isApiDataRetrieved = true;
		FBSceneInfoManager.getInstance ().setChipsValue (totalChips);
	}
}
