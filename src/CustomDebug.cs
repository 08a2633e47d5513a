using UnityEngine;

/// <summary>
/// Debug output of the network code, on the console.
/// </summary>
public class CustomDebug
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}
}
