/*
 * Shows a confirmation panel that slides in with a position tween each time it is enabled. Yes
 * either quits the application or hides this panel and opens the rate-us panel of whichever scene
 * manager is present. No plays the slide backwards and deactivates the panel half a second later.
 */
using UnityEngine;
using System.Collections;

public class PopUpView : MonoBehaviour {

    public TweenPosition panelAnimation;
    /// <summary>
    /// Set by No so that the deactivation after the reverse slide leaves the tween where it ended
    /// instead of rewinding it; OnEnable clears it again.
    /// </summary>
    public bool isPlaying;

	void Start () {
	
	}

    void OnEnable() {
        panelAnimation.PlayForward();
        isPlaying = false;
    }

    void OnDisable() {
        if (!isPlaying) {
            panelAnimation.ResetToBeginning();
        } 
    }

    public void OnYes() {        
        // Any one of these conditions quits at once: no network, feedback already recorded, or no
        // stored player name.
        if (Application.internetReachability == NetworkReachability.NotReachable || DataManagerScript.GetIsFeedbackTaken() || DataManagerScript.getCurrentPlayerName().Equals(string.Empty)) {
            Application.Quit();
        }
        else {
            if(FBSceneInfoManager.getInstance() != null)
                FBSceneInfoManager.getInstance().rateUsPanel.SetActive(true);
            else if(MainMenuManagerScript.Instance != null)
                MainMenuManagerScript.Instance.rateUsPanel.SetActive(true);
            
            gameObject.SetActive(false);
        }
    }

    public void OnNo() {
        isPlaying = true;
        panelAnimation.PlayReverse();
        StartCoroutine(WaitForSomeTime());
    }

    IEnumerator WaitForSomeTime() {
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }

}
