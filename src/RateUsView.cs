/*
 * Handles a rating panel's three choices. Happy opens a store page and records that feedback was
 * taken. Unhappy hides this panel and opens a feedback panel. Close quits.
 */
using UnityEngine;

public class RateUsView : MonoBehaviour {

	void Start () {
	
	}

    public void OnHappy() {
        Application.OpenURL("market://details?id=com.example.cutpatti");
        DataManagerScript.SetIsFeedbackTaken();
    }

    public void OnUnhappy() {   
        if(MainMenuManagerScript.Instance != null)
            MainMenuManagerScript.Instance.feedbackPanel.SetActive(true);
        else if (FBSceneInfoManager.getInstance() != null)
            FBSceneInfoManager.getInstance().feedbackPanel.SetActive(true);

        gameObject.SetActive(false);
    }

    public void OnClose() {
        Application.Quit();
    }
}
