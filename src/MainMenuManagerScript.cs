/*
 * Runs the main menu. On start it checks connectivity and retries every five seconds while
 * offline. When online, a player already logged in with Facebook goes straight to the Home scene,
 * and anyone else sees the main panel. The Escape key opens the pop-up panel, or quits when the
 * rate-us panel is showing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using tag.network.appwarp;
using UnityEngine;

public class MainMenuManagerScript : MonoBehaviour 
{
	public GameObject waitingForNetwork;
	public GameObject panelMain;
	public GameObject panelPopUp;
	public GameObject rateUsPanel;
	public GameObject feedbackPanel;

	public static MainMenuManagerScript Instance;

	void Start () 
	{
		// Instance is set only in Start, so other scripts that read it before this runs get null.
		Instance = this;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		checkForNetwork();
		// Runs even when checkForNetwork has just called LoadLevel, because loading the scene does
		// not stop the rest of Start.
		NetworkManager.Instance.Disconnect();
	}

    private void Update()
    {
        CheckForBackButton();
    }

    private void CheckForBackButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The pop-up is known to be inactive here, so the toggle always opens it. Escape does
            // nothing while it is already open.
            if (!panelPopUp.activeSelf)
            {
				if (rateUsPanel.activeSelf)
				{
					Application.Quit ();
				}
                SoundManager.Instance.PlayButtonClickSound();
                panelPopUp.SetActive(!panelPopUp.activeSelf);
            }
        }
    }

	public void OnFacbookLogin()
	{
		Application.LoadLevel((int)GameLevel.Home);
	}

	public void OnPlayAsGuest()
	{
		Application.LoadLevel((int)GameLevel.Login);
	}

	private void checkForNetwork()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			waitingForNetwork.SetActive (false);
			if(DataManagerScript.getIsFaceBookLoggedIn())
			{
				Application.LoadLevel((int)GameLevel.Home);
			}
			else
			{
				panelMain.SetActive (true);
			}
		}
		else
		{
			panelMain.SetActive (false);
			waitingForNetwork.SetActive (true);
			StartCoroutine(tryToCheckNetwork());
		}
	}

	/// <summary>
	/// Each failed check starts exactly one new wait, so only one retry chain is running at a time.
	/// </summary>
	private IEnumerator tryToCheckNetwork()
	{
		yield return new WaitForSeconds(5f);
		checkForNetwork ();
	}



}
