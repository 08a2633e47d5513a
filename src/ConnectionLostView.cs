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
		// Signed-in players return to scene index 2, others to scene 0.
		if (FB.IsLoggedIn)
		{
			Application.LoadLevel(2);
		}
		else
		{
			Application.LoadLevel(0);
		}
	}

	#endregion
}
