using UnityEngine;

/// <summary>
/// Base for a script that has one live copy. Instance finds it on first use and again after it
/// was destroyed; nothing is set up in Awake, so a subclass may declare its own.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			// A destroyed copy compares equal to null, so a scene's new copy is found instead.
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
			}
			return instance;
		}
	}
}
