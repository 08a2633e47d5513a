/*
 * Shows the daily bonus amount each time the panel is enabled; closing it loads Login unless the
 * Facebook user is logged in.
 */
using UnityEngine;

public class DailyBonusPanel : MonoBehaviour 
{
    public float dailyBonusAmount;
    public UILabel message;

	void Start () 
    {
	}

    void OnEnable()
    {
        message.text = "" + dailyBonusAmount;
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
        if (!FB.IsLoggedIn)
        {
            Application.LoadLevel((int)GameLevel.Login);
        }
    }
}
