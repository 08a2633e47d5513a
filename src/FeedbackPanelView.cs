/*
 * Each time the feedback form opens, it clears the text and shows the current player's name. A
 * non-empty entry is sent through ApiData, and the submit button is swapped for a loading
 * indicator so it can't be pressed again.
 */
using UnityEngine;

public class FeedbackPanelView : MonoBehaviour 
{
	public UILabel playerName;
	public UIInput feedbackText;
	public GameObject submitButton;
	public GameObject loading;
	public GameObject messageLabel;

	public static FeedbackPanelView Instance;

	void Start () 
	{
	
	}

	void OnEnable()
	{
		Instance = this;
		feedbackText.value = string.Empty;
		playerName.text = DataManagerScript.getCurrentPlayerName ();
	}

	void OnDisable()
	{

	}
	public void OnSubmit()
	{
		if (feedbackText.value == string.Empty)
			return;

		ApiData.Instance.SendFeedback (feedbackText.value);
		submitButton.SetActive (false);
		loading.SetActive (true);

	}

	public void OnBack()
	{
		this.gameObject.SetActive (false);
	}

}
