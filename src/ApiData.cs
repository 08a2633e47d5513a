using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Sends the game's server requests as coroutines and applies their JSON replies to the stored
/// chips, the hand counts and the panels. Each reply handler expects an object with response and
/// message keys and, on success, a data list whose first entry holds the fields.
/// </summary>
public class ApiData : MonoBehaviour {

	public delegate void OnGetChipsResponseReceived(float chips);
	public static event OnGetChipsResponseReceived onGetChipsResponseReceived;


	public static ApiData Instance;


	private void DispatchOnGetChipsResponseReceived(float chips){
		// An event with no subscribers is null, so raising it without this check would throw.
		if(onGetChipsResponseReceived != null){
			onGetChipsResponseReceived(chips);
		}
	}


	void Start() {
		// Instance is only set here in Start, so code that runs earlier must not use it.
		// DontDestroyOnLoad keeps this object and its running requests alive across
		// Application.LoadLevel calls.
		Instance = this;
		DontDestroyOnLoad (this.gameObject);
	}

	#region Login

	/// <summary>
	/// This function is used to send login request to server
	/// </summary>
	/// <param name="fbName">Facebook name.</param>
	/// <param name="fbEmail">Facebook email.</param>
	public void SendLoginRequest(string fbName,string fbEmail){
		// Cleared before each login request; nothing in this class sets it again.
		FacebookLoginScript.Instance.isApiDataRetrieved = false;
		StartCoroutine(LoginRequestSent(fbName,fbEmail));
	}

	/// <summary>
	/// Coroutine for Login Request
	/// </summary>
	/// <returns>The request sent.</returns>
	/// <param name="fbName">Facebook name.</param>
	/// <param name="fbEmail">Facebook email.</param>
	private IEnumerator LoginRequestSent(string fbName , string fbEmail){

		Debug.Log ("Send Login Request");
		WWWForm form = new WWWForm ();
		form.AddField (Constants.FIELD_API_KEY,Constants.API_KEY);
		form.AddField (Constants.FIELD_FACEBOOK_ID,FB.UserId);
		form.AddField (Constants.FIELD_NAME,fbName);
		form.AddField (Constants.FIELD_EMAIL,fbEmail);

		WWW www = new WWW (Constants.URL_LOGIN , form.data);
	    yield return www;
		
		LoginResponseReceived(www);
	}

	/// <summary>
	/// Logins the response received.
	/// </summary>
	/// <param name="www">Www.</param>
	private void LoginResponseReceived(WWW www){
		IDictionary result = Json.Deserialize(www.text) as IDictionary;
		if(result == null){ Debug.Log ("Error Occured  : "+www.error); return; }
		IList resultlist = result["data"] as IList;
		string response = result[Constants.JSON_RESPONSE_KEY].ToString();
		string message = result[Constants.JSON_MESSAGE_KEY].ToString();
		
		if(response == Constants.RESPONSE_SUCCESS_KEY){
			IDictionary dataDictionary = resultlist[0] as IDictionary;
			// long.Parse throws on a non-numeric field, which ends the handler before any chips or
			// counts are stored.
			long totalChips = long.Parse(dataDictionary[Constants.FIELD_TOTAL_CHIPS].ToString());
			Consts.uniqueRefID = dataDictionary[Constants.FIELD_UNIQUE_ID].ToString();
			
			long totalHandsPlayed = long.Parse(dataDictionary[Constants.FIELD_TOTAL_HANDS_PLAYED].ToString());
			long totalHandsWon = long.Parse(dataDictionary[Constants.FIELD_TOTAL_HANDS_WON].ToString());
			//set total hands played and hands won globlly
			Consts.totalHandsPlayed = totalHandsPlayed;
			Consts.totalHandsWon = totalHandsWon;


			if(message == Constants.MESSAGE_FIRST_TIME){
				//set initial chips here
				totalChips = Constants.INITIAL_CHIPS_ON_FIRST_TIME;
				// UpdateChips only starts the upload. Its reply later overwrites the stored chips
				// with the server's total, after the local value set just below.
				this.UpdateChips(totalChips);
				//initialize initial chips to Globlle and playerpref
				Consts.initializeChipsValue(totalChips);
				//show first time panel
				FBSceneInfoManager.getInstance().panelLoginForFirstTime.SetActive(true);
				FBSceneInfoManager.getInstance().enterReferalCodePanel.gameObject.SetActive(true);

			}else if(message == Constants.MESSAGE_TODAY){
				//initialize initial chips to Globlle and playerpref
				Consts.initializeChipsValue(totalChips);
			}else if(message == Constants.MESSAGE_NOT_TODAY){
				//show daily bonus panel. here show bonus of corresponding player.
				int bonusValue = getDailyBonusValue(totalChips);
				// The bonus is added before the total is uploaded, shown and stored, so every
				// later step sees the same sum.
				totalChips += bonusValue;
				this.UpdateChips(totalChips);
				FacebookLoginScript.Instance.ShowDailyBonusPanel(bonusValue);
				//initialize initial chips to Globlle and playerpref
				Consts.initializeChipsValue(totalChips);
			}

			// After the daily bonus, so the references panel adds its chips to the chips with the bonus.
			List<object> referencesList = dataDictionary[Constants.REFERENCES] as List<object>; 
			if(referencesList.Count > 0 ){
				for(int index = 0 ; index < referencesList.Count ; index++){
					Debug.Log ("Reference  : " + referencesList[index]);
				}
				FriendsReferencePanel.referencesList = referencesList;
				Consts.initializeChipsValue(totalChips);
				FBSceneInfoManager.getInstance().friendsReferencesPanel.SetActive(true);
			}

			// Reached on every successful login whatever the message, with the total after any
			// first-time chips or daily bonus.
			FacebookLoginScript.Instance.OnChipsDataReceived(totalChips);
		}
	}


	/// <summary>
	/// Gets the daily bonus value.
	/// </summary>
	/// <returns>The daily bonus value.</returns>
	/// <param name="totalChips">Total chips.</param>
	private int getDailyBonusValue(long totalChips){
		// Random.Range with ints excludes the upper bound, so the share is 10 to 14 percent. The
		// int cast applies before the division, which rounds down to whole thousands: 123,456
		// chips at 12 percent gives 14,814.72, then 14,000.
		float percentOfChips = totalChips * (UnityEngine.Random.Range (10, 15)/100.0f);
		int chipsValue = ((int)percentOfChips / 1000)*1000;

		// The bonus always stays between 10,000 and 20,000, so a player with 0 chips still gets
		// 10,000 and a large balance gets at most 20,000.
		if(chipsValue < 10000){
			chipsValue = 10000;
		}else if(chipsValue > 20000){
			chipsValue = 20000;
		}

		return chipsValue;
	}

	#endregion

	#region Update Chips

	/// <summary>
	/// Updates the chips.
	/// </summary>
	/// <param name="totalChips">Total chips.</param>
	public void UpdateChips(long totalChips){
		StartCoroutine (UpdateChipsRequestSent (totalChips));
	}

	/// <summary>
	/// Coroutine for Updating Chips Request
	/// </summary>
	/// <returns>The chips request sent.</returns>
	/// <param name="totalChips">Total chips.</param>
	private IEnumerator UpdateChipsRequestSent(long totalChips){

		WWWForm form = new WWWForm ();
		form.AddField (Constants.FIELD_API_KEY,Constants.API_KEY);
		form.AddField (Constants.FIELD_FACEBOOK_ID,FB.UserId);
		form.AddField (Constants.FIELD_TOTAL_CHIPS,totalChips.ToString());
		
		WWW www = new WWW (Constants.URL_SET_CHIPS , form.data);
	    yield return www;

		UpdateChipsResponseReceived (www);
	}

	/// <summary>
	/// Updates the chips response received.
	/// </summary>
	/// <param name="www">Www.</param>
	private void UpdateChipsResponseReceived(WWW www){
		IDictionary result = Json.Deserialize(www.text) as IDictionary;
		if(result == null){ Debug.Log ("Error Occured  : "+www.error); return; }
		IList resultlist = result["data"] as IList;
		string response = result[Constants.JSON_RESPONSE_KEY].ToString();
		string message = result[Constants.JSON_MESSAGE_KEY].ToString();
		
		// Only a success reply with exactly the updated message replaces the local chips. Any
		// other reply leaves them as they were.
		if(response == Constants.RESPONSE_SUCCESS_KEY && message == Constants.MESSAGE_CHIPS_UPDATED_SUCCESSFULLY){
			IDictionary dataDictionary = resultlist[0] as IDictionary;
			long totalChips = long.Parse(dataDictionary[Constants.FIELD_TOTAL_CHIPS].ToString());
			Consts.initializeChipsValue(totalChips);
		}
	}
	#endregion



	#region Get Chips

	/// <summary>
	/// Gets the chips.
	/// </summary>
	/// <param name="fbID">Fb I.</param>
	public void GetChips(string fbID){
		StartCoroutine (GetChipsRequestSent(fbID));
	}

	/// <summary>
	/// Coroutine for Get Chips Request
	/// </summary>
	/// <returns>The chips request sent.</returns>
	/// <param name="fbID">Fb I.</param>
	private IEnumerator GetChipsRequestSent(string fbID){
		WWWForm form = new WWWForm ();
		form.AddField (Constants.FIELD_API_KEY,Constants.API_KEY);
		form.AddField (Constants.FIELD_FACEBOOK_ID,fbID);
		
		WWW www = new WWW (Constants.URL_GET_CHIPS , form.data);
	    yield return www;

		GetChipsResponseReceived (www);
	}

	/// <summary>
	/// Gets the chips response received.
	/// </summary>
	/// <param name="www">Www.</param>
	private void GetChipsResponseReceived(WWW www){
		IDictionary result = Json.Deserialize(www.text) as IDictionary;
		if(result == null){ Debug.Log ("Error Occured  : "+www.error); return; }
		IList resultlist = result["data"] as IList;
		string response = result[Constants.JSON_RESPONSE_KEY].ToString();
		string message = result[Constants.JSON_MESSAGE_KEY].ToString();
		
		// Success here requires an empty message. The total is parsed as float because the event
		// passes a float.
		if(response == Constants.RESPONSE_SUCCESS_KEY && message == string.Empty){
			IDictionary dataDictionary = resultlist[0] as IDictionary;
			float totalChips = float.Parse(dataDictionary[Constants.FIELD_TOTAL_CHIPS].ToString());
			//send chips to whom requested
			DispatchOnGetChipsResponseReceived(totalChips);
		}
	}
	#endregion


	#region Referal Code for first time

	/// <summary>
	/// Logins with referal code.
	/// </summary>
	/// <param name="referCode">Refer code.</param>
	public void LoginWithReferalCode(string referCode){
		StartCoroutine (SendLoginWithReferalCodeRequest (referCode));
	}

	/// <summary>
	/// Coroutine for Login With Referal Code Request
	/// </summary>
	/// <returns>The login with referal code request.</returns>
	/// <param name="referCode">Refer code.</param>
	private IEnumerator SendLoginWithReferalCodeRequest(string referCode){
		WWWForm form = new WWWForm ();
		form.AddField (Constants.FIELD_API_KEY,Constants.API_KEY);
		form.AddField (Constants.FIELD_FACEBOOK_ID,FB.UserId);
		form.AddField (Constants.FIELD_NAME,FacebookLoginScript.Instance._fbFullName);
		form.AddField (Constants.FIELD_EMAIL,FacebookLoginScript.Instance._fbEmail);
		form.AddField (Constants.FIELD_UNIQUE_REF_ID,referCode);
		// Same URL as the plain login; this request differs only by the added referral field.
		WWW www = new WWW (Constants.URL_LOGIN , form.data);
	    yield return www;
		
		OnLoginWithReferCodeResponseReceived(www);
	}

	/// <summary>
	/// Raises the login with refer code response received event.
	/// </summary>
	/// <param name="www">Www.</param>
	private void OnLoginWithReferCodeResponseReceived(WWW www){
		IDictionary result = Json.Deserialize(www.text) as IDictionary;
		if(result == null){ Debug.Log ("Error Occured  : "+www.error); return; }
		string response = result[Constants.JSON_RESPONSE_KEY].ToString();
		string message = result[Constants.JSON_MESSAGE_KEY].ToString();

		// On error the server's message is shown and the submit button and loader are reset so the
		// player can try again. Any other response leaves the panel unchanged.
		if(response == Constants.RESPONSE_SUCCESS_KEY){
			FBSceneInfoManager.getInstance().enterReferalCodePanel.gameObject.SetActive(false);
		}else if(response == Constants. RESPONSE_ERROR_KEY){
			FBSceneInfoManager.getInstance().enterReferalCodePanel.errorMessage.text = message;
			FBSceneInfoManager.getInstance().enterReferalCodePanel.submitButton.SetActive(true);
			FBSceneInfoManager.getInstance().enterReferalCodePanel.loaderObject.SetActive(false);
		}
	}
	#endregion

	#region SetHandsPlayed

	/// <summary>
	/// Sets the hand as played.
	/// </summary>
	public void SetHandAsPlayed(){
		StartCoroutine (SendHandsPlayedRequest());
	}


	/// <summary>
	/// Coroutine for Hands Played Request
	/// </summary>
	/// <returns>The hands played request.</returns>
	private IEnumerator SendHandsPlayedRequest(){
		WWWForm form = new WWWForm ();
		form.AddField (Constants.FIELD_API_KEY,Constants.API_KEY);
		form.AddField (Constants.FIELD_FACEBOOK_ID,FB.UserId);
		form.AddField (Constants.FIELD_TOTAL_HANDS_PLAYED,"1");
		
		WWW www = new WWW (Constants.URL_SET_HANDS_PLAYED , form.data);
		yield return www;
		// The local count rises once the request finishes, whatever the server replied.
		Consts.totalHandsPlayed++;
		HandsPlayedResponseReceived (www);
	}

	/// <summary>
	/// Raises the hands played response received event.
	/// </summary>
	/// <param name="www">Www.</param>
	private void HandsPlayedResponseReceived(WWW www){
	}

	#endregion

	#region SetHandsWon

	/// <summary>
	/// Sets the hand as won.
	/// </summary>
	public void SetHandAsWon(){
		StartCoroutine (SendHandsWonRequest());
	}
	
	/// <summary>
	/// Coroutine for Hands Won Request
	/// </summary>
	/// <returns>The hands won request.</returns>
	private IEnumerator SendHandsWonRequest(){
		WWWForm form = new WWWForm ();
		form.AddField (Constants.FIELD_API_KEY,Constants.API_KEY);
		form.AddField (Constants.FIELD_FACEBOOK_ID,FB.UserId);
		form.AddField (Constants.FIELD_TOTAL_HANDS_WON,"1");
		
		WWW www = new WWW (Constants.URL_SET_HANDS_WON , form.data);
		yield return www;
		// As with hands played, the local count rises after every finished request.
		Consts.totalHandsWon++;
		HandsWonResponseReceived (www);
	}
	
	/// <summary>
	/// Raises the hands won response received event.
	/// </summary>
	/// <param name="www">Www.</param>
	private void HandsWonResponseReceived(WWW www){
	}
	#endregion

	#region Current date
	/// <summary>
	/// Gets the current date.
	/// </summary>
	public void GetCurrentDate(){
		StartCoroutine (GetCurrentDateRequestSent());
	}


	/// <summary>
	/// Coroutine for Get Current Date
	/// </summary>
	/// <returns>The current date request sent.</returns>
	private IEnumerator GetCurrentDateRequestSent(){
		WWWForm form = new WWWForm ();
		form.AddField (Constants.FIELD_API_KEY,Constants.API_KEY);
		
		WWW www = new WWW (Constants.URL_GET_CURRENT_DATE , form.data);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			OnGetCurrentDateResponseReceived (www);
		}else{
			Debug.Log ("Error Occured  : "+www.error);
			// Off, so Back can leave the scene.
			MainMenuScript.instance.loadingPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Raises the get current date response received event.
	/// </summary>
	/// <param name="www">Www.</param>
	private void OnGetCurrentDateResponseReceived(WWW www){
		IDictionary result = Json.Deserialize(www.text) as IDictionary;
		// The loading panel is turned off on this failure path too, as in the request error
		// branch.
		if(result == null){
			Debug.Log ("Error Occured  : "+www.error);
			MainMenuScript.instance.loadingPanel.SetActive(false);
			return;
		}
		IList resultlist = result["data"] as IList;
		string response = result[Constants.JSON_RESPONSE_KEY].ToString();
		
		if(response == Constants.RESPONSE_SUCCESS_KEY){
			IDictionary dataDictionary = resultlist[0] as IDictionary;
			//extract date
			string dateString = dataDictionary[Constants.FIELD_CURRENT_TIME].ToString();
			// Split() with no arguments splits on whitespace, so the first part is the date before
			// the time. It must hold three '-' separated numbers or the parse below throws.
			string[] timeAndDateArray = dateString.Split();
			string[] dateArray = timeAndDateArray[0].Split(new char[]{'-'});
			// The whole date as yyyyMMdd, so the same day of a later month is a new day.
			int day = int.Parse(dateArray[0] + dateArray[1] + dateArray[2]);

			//start the game
			MainMenuScript.instance.loadingPanel.SetActive(false);


			// A stored date of 0 counts as no earlier login: today is saved and the first-time
			// chips are written.
			if(DataManagerScript.getLastLoginDate() == 0){
				//set up date and set first time panel
				DataManagerScript.setLastLoginDate(day);
				MainMenuScript.instance.panelForfirstTime.gameObject.SetActive(true);
				DataManagerScript.setChips(Constants.INITIAL_CHIPS_ON_FIRST_TIME.ToString());
			}else{
				if(day == DataManagerScript.getLastLoginDate()){
					//load main scene
					Application.LoadLevel (3);
				}else{
					//load daily bonus reward
					DataManagerScript.setLastLoginDate(day);
					// The bonus is based on the stored chips before it is added. The sum reads the
					// same stored value again.
					int bonus = getDailyBonusValue(long.Parse(DataManagerScript.getChips()));
					MainMenuScript.instance.dailyBonusPanel.dailyBonusAmount = bonus;
					long totalChips = long.Parse(DataManagerScript.getChips()) + bonus;
					DataManagerScript.setChips(totalChips.ToString());
					MainMenuScript.instance.dailyBonusPanel.gameObject.SetActive(true);
				}
			}
		}
	}
	#endregion

	public void SendFeedback (string feedback){
		StartCoroutine (SendFeedbackToServer (feedback));
	}

	private IEnumerator SendFeedbackToServer (string feedback){
		WWWForm form = new WWWForm ();
		form.AddField (Constants.FIELD_FACEBOOK_ID,FB.UserId);
		form.AddField (Constants.FIELD_NAME,DataManagerScript.getCurrentPlayerName());
		form.AddField (Constants.FIELD_FEEDBACK ,feedback);

		WWW www = new WWW (Constants.URL_FEEDBACK , form.data );
		yield return www;

		OnFeedbackResponseReceived (www);
	}

	private void OnFeedbackResponseReceived  (WWW www ){
		IDictionary result = Json.Deserialize(www.text) as IDictionary;
		if(result == null){ Debug.Log ("Error Occured  : "+www.error); return; }
		string response = result[Constants.JSON_RESPONSE_KEY].ToString();

		if(response == Constants.RESPONSE_FEEDBACK_SUCCESS_KEY){
			FeedbackPanelView.Instance.messageLabel.SetActive(true);
			FeedbackPanelView.Instance.loading.SetActive(false);
			DataManagerScript.SetIsFeedbackTaken();
			// Invoke finds the method by name, so renaming OnSuccessPosted stops the quit. The
			// success message stays visible for two seconds before the app closes.
			Invoke("OnSuccessPosted",2.0f);
		}
	}

	private void OnSuccessPosted (){
		Application.Quit ();
	}
}
