/*
 * Clickable login choice that skips to Home for Facebook-logged-in players unless isLogOutByPlayer
 * is set, and otherwise loads a scene chosen by its tag.
 */
using UnityEngine;

public class ModeselectScript : MonoBehaviour 
{
	public static bool isLogOutByPlayer = false;

	void Start ()
	{
		if (isLogOutByPlayer) 
		{
			return;
		}

		if(DataManagerScript.getIsFaceBookLoggedIn())
		{
			Application.LoadLevel((int)GameLevel.Home);
		}
	}

	void OnMouseOver()
	{
		if (Input.GetMouseButtonDown (0))
		{
			// The click is handled 0.1 seconds later.
			Invoke("ButtonClicked",0.1f);
		}
	}

	void ButtonClicked () 
	{
		if(this.transform.CompareTag("FaceBookLogin"))
		{
			Application.LoadLevel((int)GameLevel.Home);
		}
		else if(this.transform.CompareTag("PlayAsAGuest"))
		{
			Application.LoadLevel((int)GameLevel.Login);
		}
	}
}
