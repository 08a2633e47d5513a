/*
 * Shows a chips-won message that hides itself five seconds after each enable or when OnBack is
 * called; if the pause panel's leave-room button was pressed, hiding it also loads Home for a
 * Facebook-logged-in user, otherwise Splash.
 */
using UnityEngine;
using System.Collections;

public class ChipsWonView : MonoBehaviour 
{
    public UILabel messageToShow;

	void Start () 
    {
	}
    void OnEnable()
    {
        StopCoroutine("ClosePanel");
        StartCoroutine(ClosePanel(5f));   
    }
    IEnumerator ClosePanel(float time)
    {
        yield return new WaitForSeconds(time);
        OnBack();
    }
    public void OnBack()
    {
        gameObject.SetActive(false);
        if (UIManager.Instance.pausePanel.isLeaveRoomButtonClicked)
        {
            if (FB.IsLoggedIn)
            {
                Application.LoadLevel((int)GameLevel.Home);
            }
            else
            {
                Application.LoadLevel((int)GameLevel.Splash);
            }
        }
    }
}
