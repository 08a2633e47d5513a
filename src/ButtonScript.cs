/*
 * Turns a clicked sprite into a game action chosen by its tag. OnMouseOver catches a left-button
 * press and schedules ButtonClicked 0.1 seconds later, which branches on the tag: seat colliders
 * put the local player in a seat through GameManager, bet tags go to BetPanelScript, pack and
 * chaal go to GameManager, and the other tags load scenes. The scale recorded when the object is
 * enabled is put back on release or when the pointer leaves.
 */
using UnityEngine;


public class ButtonScript : MonoBehaviour {

	private Vector3 originalScale;
	/// <summary>
	/// Every ButtonScript writes itself here in Start, so it holds whichever one started last.
	/// </summary>
	public static ButtonScript Instance;


	// Use this for initialization
	void Start () {
		Instance = this;
	}

	void OnEnable () {
		originalScale = transform.localScale;	
	}
	
	void setButtons () {
		
	}
	
	/// <summary>
	/// OnMouseOver fires on each frame the pointer is over the collider, and GetMouseButtonDown is
	/// true only on the frame of the press, so each press schedules one click.
	/// </summary>
	void OnMouseOver () {
		if (Input.GetMouseButtonDown (0))
		{ 
			Invoke ("ButtonClicked", 0.1f);
		}
		else if (Input.GetMouseButtonUp (0))
		{	
			transform.localScale = originalScale;	
		}
	}
	
	void OnMouseExit () {
		transform.localScale = originalScale;	
	}
	
	void ButtonClicked () {
		
		// Tags PlayerPlaceCollider1 to 5 map to seat indexes 0 to 4. With a Facebook login the
		// seat gets the Facebook id, name and picture link with avatar -1. Otherwise it gets the
		// network manager's player id, the locally stored name and avatar index, and an empty
		// picture link.
		if(gameObject.transform.CompareTag("PlayerPlaceCollider1")) {
			SetPlayerProperty (FB.IsLoggedIn ? FB.UserId : Singleton<tag.network.appwarp.NetworkManager>.Instance.playerId, FB.IsLoggedIn ? FacebookLoginScript.Instance._fbFullName : DataManagerScript.getCurrentPlayerName(), 0, FB.IsLoggedIn ? -1 : DataManagerScript.getCurrentPlayerIndex (), FB.IsLoggedIn ? FacebookLoginScript.Instance.profilePicLink : string.Empty);
		} else if(gameObject.transform.CompareTag("PlayerPlaceCollider2")) {
			SetPlayerProperty (FB.IsLoggedIn ? FB.UserId : Singleton<tag.network.appwarp.NetworkManager>.Instance.playerId, FB.IsLoggedIn ? FacebookLoginScript.Instance._fbFullName : DataManagerScript.getCurrentPlayerName(), 1, FB.IsLoggedIn ? -1 : DataManagerScript.getCurrentPlayerIndex (), FB.IsLoggedIn ? FacebookLoginScript.Instance.profilePicLink : string.Empty);
		} else if(gameObject.transform.CompareTag("PlayerPlaceCollider3")) {
			SetPlayerProperty (FB.IsLoggedIn ? FB.UserId : Singleton<tag.network.appwarp.NetworkManager>.Instance.playerId, FB.IsLoggedIn ? FacebookLoginScript.Instance._fbFullName : DataManagerScript.getCurrentPlayerName(), 2, FB.IsLoggedIn ? -1 : DataManagerScript.getCurrentPlayerIndex (), FB.IsLoggedIn ? FacebookLoginScript.Instance.profilePicLink : string.Empty);
		} else if(gameObject.transform.CompareTag("PlayerPlaceCollider4")) {
			SetPlayerProperty (FB.IsLoggedIn ? FB.UserId : Singleton<tag.network.appwarp.NetworkManager>.Instance.playerId, FB.IsLoggedIn ? FacebookLoginScript.Instance._fbFullName : DataManagerScript.getCurrentPlayerName(), 3, FB.IsLoggedIn ? -1 : DataManagerScript.getCurrentPlayerIndex (), FB.IsLoggedIn ? FacebookLoginScript.Instance.profilePicLink : string.Empty);
		} else if(gameObject.transform.CompareTag("PlayerPlaceCollider5")) {
			SetPlayerProperty (FB.IsLoggedIn ? FB.UserId : Singleton<tag.network.appwarp.NetworkManager>.Instance.playerId, FB.IsLoggedIn ? FacebookLoginScript.Instance._fbFullName : DataManagerScript.getCurrentPlayerName(), 4, FB.IsLoggedIn ? -1 : DataManagerScript.getCurrentPlayerIndex (), FB.IsLoggedIn ? FacebookLoginScript.Instance.profilePicLink : string.Empty);
		} else if(gameObject.transform.CompareTag("PackButton")) {
			GameManager.Instance.OnPackButton ();
		}else if(gameObject.transform.CompareTag("ChalButton")) {
			// The chaal button hides itself, and activateButton is scheduled to show it again 0.5
			// seconds later. The bet panel is hidden before GameManager handles the move.
			gameObject.SetActive (false);
			Invoke ("activateButton" , 0.5f);
			GameManager.Instance.betPanel.SetActive (false);
			GameManager.Instance.OnChaalButton ();
		}else if(gameObject.transform.CompareTag("IncreaseBet")) {
			BetPanelScript.instance.playerClickedOnPlueBet ();
		}else if(gameObject.transform.CompareTag("DecreaseBet")) {
			BetPanelScript.instance.playerClickedOnMinusBet ();
		}else if(gameObject.transform.CompareTag("ClickToPlay")) {
			MainMenuScript.instance.storeCurrentPlayerIndexToDataManager();
			Application.LoadLevel (3);
		}else if(gameObject.transform.CompareTag("PlayNow")) {
			FBSceneInfoManager.getInstance().loadNextLevel ();
		}else if(gameObject.transform.CompareTag("PlayPrivate")) {
			FBSceneInfoManager.getInstance().loadNextLevel ();
		}else if(gameObject.transform.CompareTag("TryAgain")) {
			Application.LoadLevel((int)GameLevel.Splash);
		}
	}

	void activateButton () {
		gameObject.SetActive (true);
	}

	/// <summary>
	/// Adds the global hand counters, which ApiData fills from the login response, to the seat data
	/// passed to GameManager.
	/// </summary>
	private void SetPlayerProperty (string playerId, string playerName, int seatIndex , int avatarNum, string fbProfilePicLink){
		GameManager.Instance.SetPlayerCustomProperty (playerId, playerName, seatIndex, avatarNum, fbProfilePicLink , Consts.totalHandsPlayed , Consts.totalHandsWon);
	}
}
