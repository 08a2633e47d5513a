/*
 * Dismisses a notification object: two seconds after OnUp, its tween plays in reverse, and one
 * second later the whole GameObject is destroyed.
 */
using UnityEngine;
using System.Collections;

public class FriendOnline : MonoBehaviour {

	#region Public properties

	public UILabel onlineMsg;
	public TweenPosition tweenObject;

	#endregion

	#region Private properties

	private Vector3 initialPos;
	private Vector3 targetPos;

	#endregion


	public void OnUp ()
	{
		StartCoroutine (WaitForSomeTime ());
	}

	IEnumerator WaitForSomeTime ()
	{ 
	    yield return new WaitForSeconds(2);
		tweenObject.PlayReverse ();
		yield return new WaitForSeconds(1);
		// Destroying the GameObject also ends this coroutine.
		Destroy (gameObject);
	}

}
