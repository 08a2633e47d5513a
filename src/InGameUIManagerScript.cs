using UnityEngine;

/// <summary>
/// The table's panels that the player opens. maskPanel shows while one of them is open: the views
/// hide it again when they close, and swipes and taps on players wait until it is gone.
/// </summary>
public class InGameUIManagerScript : MonoBehaviour {

	public static InGameUIManagerScript instance;

	public GameObject maskPanel;
	public GameObject publicChatPanel;
	public GameObject privateChatPanel;
	public GameObject blockButton;
	public GameObject unblockButton;
	public ConnectionLostView connectionLostPanel;
	public bool isFacebookFriendRequestActivated;

	void Awake () {
		instance = this;
	}

	// PausePanelView, InformationView and InstructionView close themselves and the mask.
	public void showPausePanel () {
		maskPanel.SetActive (true);
		UIManager.Instance.pausePanel.gameObject.SetActive (true);
	}

	public void showInformationPanel () {
		maskPanel.SetActive (true);
		UIManager.Instance.informationPanel.gameObject.SetActive (true);
	}

	public void showInstructionPanel () {
		maskPanel.SetActive (true);
		UIManager.Instance.instructionPanel.gameObject.SetActive (true);
	}

	public void showPublicChatPanel () {
		maskPanel.SetActive (true);
		publicChatPanel.SetActive (true);
	}

	public void hidePublicChatPanel () {
		maskPanel.SetActive (false);
		publicChatPanel.SetActive (false);
	}

	/// <summary>
	/// The box to chat privately with a player, with their chips, hands and level, and the block
	/// or unblock button as that player stands.
	/// </summary>
	public void showPrivateChatPanel (string playerId) {
		ChatManagerScript.instance.currentPlayerID = playerId;
		bool isBlocked = ChatManagerScript.instance.blockedIdList.Contains (playerId);
		blockButton.SetActive (!isBlocked);
		unblockButton.SetActive (isBlocked);

		maskPanel.SetActive (true);
		privateChatPanel.SetActive (true);
		ChatManagerScript.instance.displayDataOnPrivateChatBox ();
	}

	public void hidePrivateChatPanel () {
		maskPanel.SetActive (false);
		privateChatPanel.SetActive (false);
	}
}
