/*
 * Runs the in-game chat. It sends public and private messages as JSON through the network
 * manager's chat channel and drops incoming ones from blocked senders or when chat is blocked
 * globally. It also fills a player info box and keeps an editable list of PDM strings as rows in a
 * scroll grid. Each row is named by its index in pdmList, and a click uses that name to find the
 * row's text, so adding, loading and removing rows all keep names and indices in step. Start sets
 * the static instance, reloads the saved list and primes the experience slider; each list change
 * is written back to player prefs.
 */
using UnityEngine;
using System.Collections;
using tag.network.appwarp;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ChatManagerScript : MonoBehaviour {
	public int currentClickedPlayerId;
	string NameString = string.Empty;
	/// <summary>
	/// Player targeted by the private chat, the info box and the block and unblock buttons.
	/// </summary>
	public string currentPlayerID;
	public static ChatManagerScript instance;

	public UILabel txtPlayerName, txtChipsWon, txtHandsWon, txtTotalChips, txtHandsWonAllTimes, txtExpLevel;
	public GameObject chatPDMPrefeb, scrollViewParent, PlayerInfoScreenPlayerSprite;
	/// <summary>
	/// pdmList holds unique strings; an entry's position is the name of its row under
	/// scrollViewParent.
	/// </summary>
	public List<string> pdmList, stringsToAddInChatWindow;
	public UIInput newPDMLabelToAdd, labelInput;
	/// <summary>
	/// Integer ids checked by receivePublicChatMessage; the block buttons and PublicChatReceived
	/// use the string list below instead.
	/// </summary>
	public List<int> blockedId;
    public List<string> blockedIdList;
	public UIInput messageText;
	public InformationView informationViewRef;
	public UISlider expLevelSlider;
	public UITextList chatView;

	void Start() {
		instance = this;
		blockedId = new List<int>();
		addPDMTOListIfRequire();
		// Traced for 51: one 50-hand step gives level 2, and the slider animates to 1/50 = 0.02.
		// The returned level is not used here.
		calculateExpLevel(51);
	}

	/// <summary>
	/// Truncates a fraction of the screen size to pixels, e.g. 0.25 of a 1920-wide screen gives
	/// 480.
	/// </summary>
	int ValueByWidth( float proportion ){	return (int)(Screen.width * proportion); }
	int ValueByHeight( float proportion ){ return (int)(Screen.height * proportion); }

	void OnGUI()
	{
	}

	public void sendPrivateChatMessage() {
		// An empty input sends nothing and leaves the field as it is.
		if (!messageText.value.Equals(string.Empty)) {
			CutPattiChatMessageTemplate cutpattiChatMessage = new CutPattiChatMessageTemplate ();
			cutpattiChatMessage.chatMessage = messageText.value;
			cutpattiChatMessage.senderID = (NetworkManager.Instance.playerId);
			// A real receiver id, rather than "None", marks the message as private for
			// PublicChatReceived.
			cutpattiChatMessage.receiverID = currentPlayerID;
			
			// The template is serialized into the ServerChat payload, and then the whole
			// ServerChat is serialized again for sending.
			ServerChat sChat = new ServerChat (NetworkMessageState.Chat, JsonConvert.SerializeObject (cutpattiChatMessage));
			NetworkManager.Instance.SendPublicChat (JsonConvert.SerializeObject (sChat));
			messageText.value = string.Empty;
		}
	}

	public void displayDataOnPrivateChatBox()
	{
		// These placeholders stay on screen if no client matches currentPlayerID.
		txtChipsWon.text = "Retriving...";
		txtHandsWon.text = "Retriving...";
		txtTotalChips.text = "Retriving...";

		Client client = PlayerManager.Instance.GetAssociatedClient (currentPlayerID);
		if (client != null) {
			txtPlayerName.text = client.playerName;
			txtTotalChips.text = string.Empty + client.totalChips;
			txtChipsWon.text = string.Empty + client.chipsWon;
			txtHandsWon.text = string.Empty + client.numOfGamesWon + "/" + client.numOfGamesPlayed;
			txtHandsWonAllTimes.text = string.Empty + client.totalHandsWon + " / " + client.totalHandsPlayed;
			// The level is computed from hands won, and the call also restarts the slider
			// animation for this player.
			txtExpLevel.text = string.Empty + calculateExpLevel(client.totalHandsWon);
			PlayerInfoScreenPlayerSprite.GetComponent<UITexture>().mainTexture = GameManager.Instance.GetPlayerByPlayerID(client.playerID).GetComponent<SpriteRenderer>().sprite.texture;
		}
	}

	public void sendPublicChatMessage(string messageToSend)
    {
		CutPattiChatMessageTemplate cutpattiChatMessage = new CutPattiChatMessageTemplate ();
		cutpattiChatMessage.chatMessage = messageToSend;
		cutpattiChatMessage.senderID = (NetworkManager.Instance.playerId);
		// "None" is the value PublicChatReceived treats as a public message.
		cutpattiChatMessage.receiverID = "None";
		
		ServerChat sChat = new ServerChat (NetworkMessageState.Chat, JsonConvert.SerializeObject (cutpattiChatMessage));
		NetworkManager.Instance.SendPublicChat (JsonConvert.SerializeObject (sChat));
		InGameUIManagerScript.instance.hidePublicChatPanel();
		NameString = string.Empty;
	}

	[RPC]
	void receivePublicChatMessage(string messageToPass,int playerId)
    {
		if (blockedId.Contains(playerId) || Consts.isChatBlocked)
			return;
	}

    /// <summary>
    /// Counts 50-hand steps above the first 50 to get the level, and animates the slider to the
    /// leftover fraction. Examples: 0 gives level 1 and slider 0; 50 gives level 1 and slider 1.0;
    /// 120 gives level 3 (120 to 70 to 20) and slider 0.4.
    /// </summary>
    int calculateExpLevel(long handsPlayed) 
    {
        int currentExp = 1;
        int totalHandLevelled = 0;
        while (handsPlayed > 50) 
        {
            currentExp ++;
            handsPlayed -= 50;
            totalHandLevelled += 50;
        }
        float valueToCanculateXp = handsPlayed / 50f;
        expLevelSlider.value = 0;
        StartCoroutine(SliderAnimation(valueToCanculateXp));
        return currentExp;
    }

    /// <summary>
    /// Runs for about one second of frame time, then sets the exact target so that no rounding is
    /// left over.
    /// </summary>
    IEnumerator SliderAnimation(float sliderValue)
    {
        float elapsed = 0;
        while (elapsed < 1) {
            elapsed += Time.deltaTime;
            // Lerp starts from the slider's current value each frame and t grows toward 1, so the
            // slider moves quickly at first and then settles.
            expLevelSlider.value = Mathf.Lerp(expLevelSlider.value, sliderValue, elapsed);
            yield return 0;
        }
        expLevelSlider.value = sliderValue;
    }

#region CLASS_METHOD

	public void showInputBoxForingNewPDM() {
		
	}

	public void hideInputBoxForingNewPDM() {
		
	}
	
	/// <summary>
	/// buttonName is a row's transform name, which holds its pdmList index; int.Parse throws if the
	/// name is not a number.
	/// </summary>
	public void clickedOnPredefinePDM(string buttonName) {
		int i = int.Parse (buttonName);
		labelInput.value = pdmList[i];
	}
	
	/// <summary>
	/// The input is cleared even when the text is rejected as a duplicate.
	/// </summary>
	public void addNewPdm() {
		if (newPDMLabelToAdd.value != string.Empty) {
			string stringToAdd = newPDMLabelToAdd.value;
			newPDMLabelToAdd.value = string.Empty;
			if (pdmList.Contains (stringToAdd) ||  stringToAdd.Length<= 0) {
				return;
			}
			pdmList.Add (stringToAdd);
			GameObject PDMObject = (GameObject)Instantiate (chatPDMPrefeb);
			PDMObject.GetComponent<UILabel>().text = stringToAdd;
			PDMObject.transform.parent = scrollViewParent.transform;
			// The new row's name equals its index, because the string was just appended.
			PDMObject.transform.name = string.Empty + (pdmList.Count - 1);
			PDMObject.transform.localScale = new Vector3(1f,1f,1f);

			// Repositions at once, while the loaders below only set the grid's repositionNow flag
			// so that layout runs once on its next update.
			scrollViewParent.GetComponent<UIGrid>().Reposition();
			refreshAllPlayerPrefsForList();
		}
	}

	public void addPDMTOListIfRequire() {
		int numberOFPreValue = DataManagerScript.getNumberOfMessageInPublicMessage();
		// A list kept by an earlier run replaces the scene's messages, so removals are kept too.
		if (DataManagerScript.hasNumberOfMessageInPublicMessage()) {
			foreach (Transform row in scrollViewParent.transform) Destroy(row.gameObject);
			pdmList.Clear();
		}
		// The stored count is the highest index, so the loop is inclusive: a stored 9 loads PDM_0
		// to PDM_9, and a stored -1 loads nothing.
		if ((pdmList.Count-1)<numberOFPreValue) {
			for (int i = pdmList.Count;i <= numberOFPreValue;i++) {
				addNewPdmFromStored(DataManagerScript.getPDMOnIndex(i),i);
			}
		}
	}

	/// <summary>
	/// i comes from the stored key index and becomes the row's name; a string already in the list
	/// is skipped without making a row.
	/// </summary>
	public void addNewPdmFromStored(string stringToAdd, int i) {
		if (pdmList.Contains (stringToAdd)) {
			return;
		}
		pdmList.Add (stringToAdd);
		GameObject PDMObject = (GameObject)Instantiate (chatPDMPrefeb);
		PDMObject.transform.name = string.Empty + i;
		PDMObject.GetComponent<UILabel>().text = stringToAdd;
		PDMObject.transform.parent = scrollViewParent.transform;
		PDMObject.transform.localScale = new Vector3(1f,1f,1f);
		scrollViewParent.GetComponent<UIGrid>().repositionNow = true;
	}
	
	/// <summary>
	/// The row is found by its label text, which works because pdmList holds no duplicates.
	/// </summary>
	public void removeClickedPDM(GameObject clickedGameObject) {

		string lableName = clickedGameObject.GetComponent<UILabel>().text;		
		if (!pdmList.Contains (lableName)) {
			return;
		}
		pdmList.Remove (lableName);
		
		// Destroy only takes effect after the current frame, so the row is detached first;
		// otherwise the rename loop below would still visit it and IndexOf would name it "-1".
		clickedGameObject.transform.parent = null;
		clickedGameObject.SetActive (false);
		Destroy (clickedGameObject);
		// The rows after it move up one index, and clickedOnPredefinePDM reads the index from the name.
		foreach (Transform row in scrollViewParent.transform) row.name = string.Empty + pdmList.IndexOf(row.GetComponent<UILabel>().text);
		scrollViewParent.GetComponent<UIGrid>().repositionNow = true;
		refreshAllPlayerPrefsForList ();
	}

	IEnumerator waitforobjectDeletion() {
		yield return new WaitForSeconds(2);
		scrollViewParent.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Rewrites PDM_0 to PDM_(Count-1) and stores the highest index. Keys above it from a longer
	/// earlier list stay in prefs, but the loader stops at the stored index and never reads them.
	/// </summary>
	void refreshAllPlayerPrefsForList() {
		for(int i = 0 ; i < pdmList.Count ; i++) {
			DataManagerScript.setPDMOnIndex(i, pdmList[i]);
		}
		DataManagerScript.setNumberOfMessageInPublicMessage (pdmList.Count - 1);
	}
	
	/// <summary>
	/// The player cannot block themselves, and a blocked id is never added twice; the two buttons
	/// are swapped only when the list changes.
	/// </summary>
	public void blockUser() {
        if ((NetworkManager.Instance.playerId != currentPlayerID) && !blockedIdList.Contains(currentPlayerID))
        {
        	blockedIdList.Add (currentPlayerID);
        
        	InGameUIManagerScript.instance.blockButton.SetActive(false);
        	InGameUIManagerScript.instance.unblockButton.SetActive(true);
        }
	}

    public void unBlockUser()
    {
        if ((NetworkManager.Instance.playerId != currentPlayerID) && blockedIdList.Contains(currentPlayerID))
        {
            blockedIdList.Remove(currentPlayerID);
        
            InGameUIManagerScript.instance.blockButton.SetActive(true);
            InGameUIManagerScript.instance.unblockButton.SetActive(false);
        }
    }

	[RPC]
	public void responceForChipsWon (int photonId, string chipsWon)
    {
		// long.Parse throws if chipsWon is not a whole number.
		informationViewRef.addToPlayerChipsList (photonId, long.Parse(chipsWon));
    }
	
	/// <summary>
	/// Messages from blocked senders, or any message while chat is blocked globally, are dropped
	/// before a player is looked up.
	/// </summary>
	public void PublicChatReceived (string senderId, string chatMessage,string receiverID)
    {
        if (blockedIdList.Contains(senderId) || Consts.isChatBlocked)
            return;

        PlayerScript playerToDisplayChat = GameManager.Instance.GetPlayerByPlayerID(senderId);
	
		if (receiverID == "None")
			playerToDisplayChat.receiveMessage (playerToDisplayChat.playerName, chatMessage, false);
		else {
			// A private message is shown only on the receiver's and the sender's own clients,
			// flagged as private.
			if (receiverID == NetworkManager.Instance.playerId || senderId == NetworkManager.Instance.playerId) 
				playerToDisplayChat.receiveMessage (playerToDisplayChat.playerName, chatMessage, true);
		}
	}

#endregion

}
