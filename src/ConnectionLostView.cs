using UnityEngine;

public class ConnectionLostView : MonoBehaviour
{
	#region Unity lifecycle

	void Start ()
	{

	}

	#endregion

	#region NGUI delegates

	public void OnOkButton ()
	{
		// Signed-in players return to the home scene, others to the menu.
		if (FB.IsLoggedIn)
		{
			Application.LoadLevel((int)GameLevel.Home);
		}
		else
		{
			Application.LoadLevel((int)GameLevel.Splash);
		}
	}

	#endregion
}
