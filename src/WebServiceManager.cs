/*
 * Sends HTTP requests through a singleton: each CallService starts a coroutine that builds a WWW
 * from the base url plus the api path, waits for it, then passes the finished request to the
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class WebServiceManager : Singleton<WebServiceManager>
{
	#region FIELDS

	public string url = string.Empty;

	#endregion

	#region METHODS

	public void CallService (string api, Action<WWW> callback)
	{
		StartCoroutine (ProcessServiceCall (api, null, callback));
	}

	public void CallService (string api, WWWForm wwwForm, Action<WWW> callback)
	{
		StartCoroutine (ProcessServiceCall (api, wwwForm, callback));
	}

	IEnumerator ProcessServiceCall (string api, WWWForm wwwForm, Action<WWW> callback)
	{
		WWW request;

		// A null form makes a GET request; a form makes it a POST.
		if (wwwForm == null)
			request = new WWW (url + api);
		else
			request = new WWW (url + api, wwwForm);

		yield return request;

		// The callback gets the request whether it succeeded or failed.
		if (callback != null)
			callback (request);
	}

	#endregion
}
