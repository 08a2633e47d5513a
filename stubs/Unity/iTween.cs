// Stand-in for iTween: the move is made at once.
using UnityEngine;

public class iTween
{
	public static void MoveTo(GameObject target, Vector3 position, float time) { target.transform.position = position; }
}
