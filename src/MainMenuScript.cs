using UnityEngine;
using System.Collections;

/// <summary>
/// The guest scene: asks the web API for the date (ApiData then shows the first-time or daily
/// bonus panel, or opens the table), and keeps the avatar and name the guest picks.
/// </summary>
public class MainMenuScript : MonoBehaviour {

	public static MainMenuScript instance;

	public GameObject loadingPanel;
	public GameObject panelForfirstTime;
	public DailyBonusPanel dailyBonusPanel;
	public UIInput playerNameInput;

	private int currentPlayerIndex;

	void Awake () {
		instance = this;
	}

	void Start () {
		currentPlayerIndex = DataManagerScript.getCurrentPlayerIndex ();
		loadingPanel.SetActive (true);
		StartCoroutine (AskForCurrentDate ());
	}

	/// <summary>
	/// ApiData sets its Instance in its own Start, which may not have run yet.
	/// </summary>
	IEnumerator AskForCurrentDate () {
		while (!ApiData.Instance) {
			yield return null;
		}
		ApiData.Instance.GetCurrentDate ();
	}

	/// <summary>
	/// An avatar button: its index is the one the table shows.
	/// </summary>
	public void OnSelectAvatar (int index) {
		currentPlayerIndex = index;
	}

	/// <summary>
	/// Keeps the picked avatar, and the typed name if there is one (else the stored one stays).
	/// </summary>
	public void storeCurrentPlayerIndexToDataManager () {
		DataManagerScript.setCurrentPlayerIndex (currentPlayerIndex);
		if (playerNameInput.value != string.Empty) {
			DataManagerScript.setCurrentPlayerName (playerNameInput.value);
		}
	}
}
