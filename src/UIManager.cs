/*
 * Registers itself as the static Instance and shows the leaderboard panel only when the user is
 * logged in to Facebook. Every frame it checks mouse presses and releases for horizontal swipes
 * that open or close the leaderboard through LeaderboardManager. ShowWinOrLoseChips fills and
 * shows the chips panel with the last session's result.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {

    public PausePanelView pausePanel;
    public InAppView inAppPanel;
    public ChipsWonView panelChipsWon;
    public InstructionView instructionPanel;
    public InformationView informationPanel;
    public GameObject leaderboardPanel;
    public TipDealer panelTipDealer;
    public Transform winnerHighlightAnimation;
    public static UIManager Instance;

    void Start() {
        Instance = this;
        if (FB.IsLoggedIn) {
            leaderboardPanel.SetActive(true);
        }
        else {
            leaderboardPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Screen positions in pixels taken at press and release; only their x difference is used.
    /// </summary>
    Vector3 touchStartPosition;
    Vector3 touchEndPosition;
    void Update() {
        CheckForInput();
    }

    void CheckForInput() {
        if (Input.GetMouseButtonDown(0)) {
            touchStartPosition = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0)) {
            touchEndPosition = Input.mousePosition;
            CheckForSwipe();
        }
    }

    void CheckForSwipe() {
        // A left swipe over 150 pixels opens the leaderboard, unless the mask panel shows another
        // panel; a right swipe closes it (the open leaderboard shows the mask itself).
        if (!InGameUIManagerScript.instance.maskPanel.activeSelf) {
            // Example: pressing at x 600 and releasing at x 400 gives 200, a left swipe. Releasing
            // at x 800 instead gives -200, a right swipe.
            if (touchStartPosition.x - touchEndPosition.x > 150 && FB.IsLoggedIn && !LeaderboardManager.instance.isLeaderboardActivated) {
                LeaderboardManager.instance.OnClickOnArrow();
            }
        }
        if (touchStartPosition.x - touchEndPosition.x < -150 && FB.IsLoggedIn && LeaderboardManager.instance.isLeaderboardActivated) {
            LeaderboardManager.instance.OnClickOnArrow();
        }
    }

    public void ShowWinOrLoseChips(float chips) {
        // Zero counts as a win. Mathf.Abs drops the sign, so a result of -500 reads as a loss of
        // 500.
        if (chips >= 0) {
            panelChipsWon.messageToShow.text = "You Won\n" + Mathf.Abs(chips) + " Chips\nIn Your Last Session";
        }
        else {
            panelChipsWon.messageToShow.text = "You Lost\n" + Mathf.Abs(chips) + " Chips\nIn Your Last Session";
        }
        panelChipsWon.gameObject.SetActive(true);
    }

}
