/*
 * Holds a public list of strings that can be set in the Inspector and has no behavior of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class InviteFriendManager : MonoBehaviour 
{
    public List<string> onlineFbFriends;

    void Start()
    {
	}
}
