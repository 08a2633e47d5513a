/*
 * Runs the table dealer: the dealer sprite, a timed speech bubble, tips and paid dealer changes. A
 * tip is chosen in a panel that doubles or halves the amount within the local player's chips, then
 * sent as a Tip chat message together with a room property update. A dealer change checks the
 * price for the chosen index, deducts it, updates the room property and broadcasts a ChangeDealer
 * message. Incoming tips and changes arrive through DisplayTipGiving and ChangeDealerSprite, which
 * animate and announce them. Bubbles are shown one at a time, and a new one waits while another is
 * still on screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using tag.network.appwarp;

public class DealerManagerScript : MonoBehaviour {
	
	public static DealerManagerScript instance;
	public Sprite[] dealerSpriteList;
	public string[] dealerName;
	public int tipToDealer = 0;
	
	public GameObject dealerSelectDialogBox, dealerInfoDialogBox, dealerTipPanel, increaseButton, decreaseButton, dealerChatBoxPrefeb;
	public GameObject delaerMessageParent, dealerSpriteDialogBox, dealerSpriteGamePlay, maskPanel, changeDealerPanel;
	public UILabel TipAmountLbl, totalTipAmount;
	public GameObject tipPrefeb, delaerObject, tipButton;
	
	int tipAmount = 10;
	/// <summary>
	/// Price of each dealer, indexed by the number in the dealer button's name; index 2 costs 750.
	/// </summary>
	int [] dealerChipsValue = {500, 600, 750, 900, 1200, 1500, 2000};
	
	public List<Sprite> delaerSpriteList;
	public int currentDealerIndex = 0;
	
	void Start () {
		instance = this;
	}
	
	public void ShowWelcomeMessage(string playerName) {

	}
	
	[RPC]
	public void ShowWelcomePlayerMessage(string playerName) {
		StartCoroutine (displayMessgeDealer("Welcome " + playerName));
	}
	
	public void setDealer(int index) {
		currentDealerIndex = index;
		delaerObject.GetComponent<SpriteRenderer> ().sprite = delaerSpriteList[index];
	}
	
	public void showDealerInfoDialogBox() {
		if (GameManager.Instance.localPlayerRef != null) {
			maskPanel.SetActive (true);
			dealerInfoDialogBox.SetActive (true);
			fillDataDealerInfoBox ();
			
			// Each opening starts the tip again at 10 and with the tip panel closed.
			tipAmount = 10;
			hideTipPanel();
			
			// With fewer than 10 chips the minimum tip is unaffordable, so the tip button is
			// greyed out and its collider disabled.
			if (GameManager.Instance.localPlayerRef.GetComponent<PlayerScript>().getChipsValue () < 10) {
				disableButton (tipButton);
			} else {
				enableButton (tipButton);
			}
		}
	}
	public void hideDealerInfoDialogBox()
	{
		maskPanel.SetActive (false);
		dealerInfoDialogBox.SetActive (false);
		dealerTipPanel.SetActive (false);
	}
	public void fillDataDealerInfoBox() {
		SetProfilePicture ();
	}
	
	private void SetProfilePicture()
	{
		dealerSpriteDialogBox.GetComponent<UITexture>().mainTexture = dealerSpriteGamePlay.GetComponent<SpriteRenderer>().sprite.texture;
	}
	
	/// <summary>
	/// The first press opens the panel at the minimum tip; a press while the panel is open sends
	/// the current amount.
	/// </summary>
	public void showTipPanel() {
		if (!dealerTipPanel.activeSelf) {
			dealerTipPanel.SetActive(true);
			if (GameManager.Instance.localPlayerRef.GetComponent<PlayerScript>().getChipsValue () >= 10) {
				tipAmount = 10;
				TipAmountLbl.GetComponent<UILabel>().text = string.Empty + tipAmount;
				// Increase only while the next tip, 20, is within the chips.
				if (GameManager.Instance.localPlayerRef.GetComponent<PlayerScript>().getChipsValue () >= tipAmount*2) {
					enableButton(increaseButton);
				} else {
					disableButton(increaseButton);
				}
			} else {
				disableButton (increaseButton);
			}
			disableButton (decreaseButton);
		} else {
			tipDealer();
		}
	}
	
	public void hideTipPanel() {
		dealerTipPanel.SetActive(false);
	}
	
	public void incrementTipAmount() {
		// Doubles the tip: 10, 20, 40, and so on. With 50 chips, 20 keeps increase enabled (40 is
		// within 50), and 40 disables it because 80 is more than 50.
		tipAmount = tipAmount * 2;
		TipAmountLbl.GetComponent<UILabel>().text = string.Empty + tipAmount;
		if (GameManager.Instance.localPlayerRef.GetComponent<PlayerScript>().getChipsValue () < tipAmount*2) {
			disableButton (increaseButton);
		}
		enableButton (decreaseButton);
	}
	
	public void decrementTipAmount() {
		// Halves the tip back down; reaching 10 greys out decrease, and increase comes back once
		// double the tip fits in the chips.
		tipAmount = tipAmount / 2;
		TipAmountLbl.GetComponent<UILabel>().text = string.Empty + tipAmount;
		if (tipAmount == 10) {
			disableButton(decreaseButton);
		}
		if (tipAmount*2 <= GameManager.Instance.localPlayerRef.GetComponent<PlayerScript>().getChipsValue ()) {
			enableButton (increaseButton);
		}
	}
	
	/// <summary>
	/// Turning off the collider stops clicks, and the grey tint shows the button as inactive.
	/// </summary>
	public void disableButton(GameObject buttonToDisable) {
		buttonToDisable.GetComponent<BoxCollider>().enabled = false;
		buttonToDisable.GetComponent<UISprite> ().color = Color.gray;
	}
	
	public void enableButton(GameObject buttonToEnable) {
		buttonToEnable.GetComponent<BoxCollider>().enabled = true;
		buttonToEnable.GetComponent<UISprite> ().color = Color.white;
	}
	
	/// <summary>
	/// The tip goes out both as a chat-channel message and as a room property update with the same
	/// amount.
	/// </summary>
	public void TipToDealer(long amount)
	{
		CutPattiTip tip = new CutPattiTip ();
		tip.playerID = NetworkManager.Instance.playerId;
		tip.tipAmount = amount;
		ServerChat sChat = new ServerChat (NetworkMessageState.Tip, JsonConvert.SerializeObject (tip));
		NetworkManager.Instance.SendPublicChat (JsonConvert.SerializeObject (sChat));
		NetworkManager.Instance.UpdateRoomPropertyForDealerTip (amount);
	}
	
	public void tipDealer() {
		dealerInfoDialogBox.SetActive(false);
		dealerTipPanel.SetActive(false);
		maskPanel.SetActive (false);
		TipToDealer(tipAmount);
	}
	
	[RPC]
	void displayGivingTip(int id, int tipValu) {
	}

	IEnumerator displayMessgeDealer(string dealerMessage) {
		
		yield return new WaitForSeconds (1);
		// A child under the parent means a bubble is still showing, so this call waits and starts
		// a fresh attempt.
		if (delaerMessageParent.transform.childCount != 0) {
			// The integer overload excludes the upper bound, so the wait is 1 or 2 seconds.
			yield return new WaitForSeconds (Random.Range(1, 3));
			StartCoroutine (displayMessgeDealer (dealerMessage));
		}else {
			GameObject objectMessage = (GameObject)Instantiate (dealerChatBoxPrefeb);
			objectMessage.SetActive(true);
			objectMessage.transform.parent = delaerMessageParent.transform;

			objectMessage.transform.name = "DealerMessage";
			objectMessage.transform.localPosition = dealerChatBoxPrefeb.transform.localPosition;
			objectMessage.transform.localScale = new Vector3 (1, 1, 1);
			objectMessage.GetComponentInChildren<UILabel>().text = dealerMessage;
			// Each bubble removes itself after 2 seconds, which frees the parent for the next
			// queued message.
			Destroy (objectMessage, 2f);
		}
	}

	public void showChangeDealerPanel() {
		hideDealerInfoDialogBox ();
		maskPanel.SetActive (true);
		changeDealerPanel.SetActive (true);
	}
	
	public void setDealerFromRoomPropety(){
	}
	
	/// <summary>
	/// The button's name is parsed as the dealer index; picking the current dealer returns before
	/// any chips are deducted.
	/// </summary>
	public void checkChipsToChangeDealer(GameObject dealerButton) {
		int dealerIndex = int.Parse (dealerButton.transform.name);
		if (GameManager.Instance.localPlayerRef.GetComponent<PlayerScript>().getChipsValue () >= dealerChipsValue [dealerIndex]) {
			if (dealerIndex == currentDealerIndex) {
				return;
			}
			GameManager.Instance.localPlayerRef.GetComponent<PlayerScript>().deductChipsValue (dealerChipsValue [dealerIndex]);
			hideChangeDealerPane ();
			NetworkManager.Instance.UpdateRoomPropertyForDealer (dealerIndex);
			
			CutPattiChangeDealer changeDealer = new CutPattiChangeDealer();
			changeDealer.dealerAmount = dealerChipsValue[dealerIndex];
			ServerChat sChat = new ServerChat (NetworkMessageState.ChangeDealer, JsonConvert.SerializeObject (changeDealer));
			NetworkManager.Instance.SendPublicChat (JsonConvert.SerializeObject (sChat));
		}
	}
	
	public void hideChangeDealerPane() {
		changeDealerPanel.SetActive (false);
		maskPanel.SetActive (false);
	}
	
	[RPC]
	public void changeDealer(string fbName) {

		StartCoroutine (displayMessgeDealer (fbName + " has requested to change the dealer"));
		setDealerFromRoomPropety ();
	}

	public void ChangeDealerSprite (string playerName, int delaerNum) {
		// Comparing sprite names skips the message and the swap when this dealer is already shown.
		if (delaerObject.GetComponent<SpriteRenderer> ().sprite.name != delaerSpriteList[delaerNum].name) {
			StartCoroutine (displayMessgeDealer (playerName + " has requested to change the dealer"));
			setDealer (delaerNum);
		}
	}

	public void DisplayTipGiving (string playerId, long tipAmount) {
		SoundManager.Instance.PlayChipsSound ();
		// Each client deducts the tip from the tipping player's chips when the tip is displayed.
		GameManager.Instance.GetPlayerByPlayerID (playerId).deductChipsValue (tipAmount);
		GameObject tipAmountObject = (GameObject)Instantiate (tipPrefeb);
		tipAmountObject.GetComponent<TextMesh>().text = string.Empty + tipAmount;
		PlayerScript player = GameManager.Instance.GetPlayerByPlayerID (playerId);
		tipAmountObject.transform.position = player.transform.position;
		Vector3 toPos = dealerSpriteGamePlay.transform.position;
		// The z of -5 sets the flying label's depth relative to the table sprites.
		toPos.z = -5.0f;
		iTween.MoveTo(tipAmountObject, toPos, 1.5f);
		// Split() with no arguments splits on whitespace, so only the first word of the name is
		// used.
		string userName = player.playerName.Split()[0];
		
		StartCoroutine (displayMessgeDealer("Thanks for the tip, " + userName + " !"));
		// Destroyed just after the 1.5 second move ends, so the label reaches the dealer first.
		Destroy(tipAmountObject, 1.6f);
	}

	public void SetTotalTip (long tip) {
		Constants.currentDealerTotalTip = tip;
		totalTipAmount.GetComponent<UILabel> ().text = "Total Tip : " + Constants.currentDealerTotalTip;
	}
}
