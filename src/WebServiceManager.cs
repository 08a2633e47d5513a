using UnityEngine;
using System;
using System.Collections;

public class WebServiceManager : Singleton<WebServiceManager>
{
	#region FIELDS

	private Action<WWW> thisCallback;

	public string url = string.Empty;

	#endregion

	#region METHODS

	public void CallService (string api, Action<WWW> callback)
	{
		thisCallback = callback;
		StartCoroutine (ProcessServiceCall (api, null));
	}

	public void CallService (string api, WWWForm wwwForm, Action<WWW> callback)
	{
		thisCallback = callback;
		StartCoroutine (ProcessServiceCall (api, wwwForm));
	}

	IEnumerator ProcessServiceCall (string api, WWWForm wwwForm)
	{
		WWW request;

		if (wwwForm == null)
			request = new WWW (url + api);
		else
			request = new WWW (url + api, wwwForm);

		yield return request;

		// A second CallService before this finishes overwrites the callback, so the earlier
		// request's response goes to the later callback.
		if (thisCallback != null) {
			thisCallback (request);
			// Cleared so a later call without a new callback is not answered by this one.
			thisCallback = null;
		}
	}

	#endregion
}
