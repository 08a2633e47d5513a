/*
 * The three pause-menu buttons tween in on enable and tween out before the panel hides. Standing
 * up leaves the room and, after the tween time, shows the chips won or lost. Leaving does the same
 * when the player is seated and sets isLeaveRoomButtonClicked; otherwise it loads a scene
 * directly.
 */
using UnityEngine;
using tag.network.appwarp;

public class PausePanelView : MonoBehaviour 
{
	public TweenPosition closeButton;
	public TweenPosition standUpButton;
	public TweenPosition leaveButton;
	public bool isLeaveRoomButtonClicked;
	public static PausePanelView Instance;


	void Awake()
	{
		Instance = this;
	}

	void OnEnable()
	{
		// With no local player seated there is nothing to stand up from, so that button is hidden.
		if (GameManager.Instance.localPlayerRef == null) {
				standUpButton.gameObject.SetActive(false);
		}
		else
			standUpButton.gameObject.SetActive(true);

		closeButton.PlayForward ();
		standUpButton.PlayForward ();
		leaveButton.PlayForward ();
		isLeaveRoomButtonClicked = false;
	}

    public void OnCloseButtonClicked()
    {

		InGameUIManagerScript.instance.maskPanel.SetActive (false);

		PlayReverseAnimation ();
    }

	public void OnStandUpButtonClicked()
	{
		NetworkManager.Instance.LeaveRoom ();
		if (this.gameObject.activeSelf)
			PlayReverseAnimation ();
		// Delayed by the tween time so the result appears after the buttons have slid out.
		Invoke ("onStandUpActions",closeButton.duration);
	}

	void onStandUpActions()
	{
		ShowWonLoseChipsPanel ();
	}

    public void OnLeaveRoomButtonClicked()
    {
		
		if (GameManager.Instance.localPlayerRef != null) {
			OnStandUpButtonClicked();
			// Set before onStandUpActions runs, since that method runs later through Invoke.
			isLeaveRoomButtonClicked = true;
		}else
		{
			// The home scene after a social login, the menu otherwise.
			if(FB.IsLoggedIn)
				Application.LoadLevel((int)GameLevel.Home);
			else
				Application.LoadLevel((int)GameLevel.Splash);
		}
	}

	public void testDebug()
	{
		Debug.LogWarning("*******test debug");
	}

	void onLeaveRoomActions()
	{
		if(GameManager.Instance.localPlayerRef == null)
		{
			if(FB.IsLoggedIn)
				Application.LoadLevel((int)GameLevel.Home);
			else
				Application.LoadLevel((int)GameLevel.Splash);
			return;
		}
		isLeaveRoomButtonClicked = true;
		ShowWonLoseChipsPanel ();
	}

	void ShowWonLoseChipsPanel()
	{
		if(DataManagerScript.getIsFaceBookLoggedIn())
			UIManager.Instance.ShowWinOrLoseChips (Consts.getChipsValue () - Consts.initialChips);
		else
			UIManager.Instance.ShowWinOrLoseChips (long.Parse (DataManagerScript.getChips ()) - Consts.initialChips);
	}

	void PlayReverseAnimation()
	{
		closeButton.PlayReverse ();
		standUpButton.PlayReverse ();
		leaveButton.PlayReverse ();
		// All three tweens are timed by the close button's duration alone, and the panel stays
		// active until it ends.
		Invoke ("ClosePausePanel", closeButton.duration);
	}

	void ClosePausePanel()
	{
		this.gameObject.SetActive (false);
		InGameUIManagerScript.instance.maskPanel.SetActive(false);
	}

	public void LeaveTable()
	{
		PlayReverseAnimation ();
	}
}
