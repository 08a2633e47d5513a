using UnityEngine;
/// <summary>
/// Every handler here has an empty body, so the buttons wired to them do nothing.
/// </summary>
public class FriendInvitation : MonoBehaviour {

	void Start () {
		
        
	}

    // Update is called once per frame
    void Update()
    {

    }

    public void OnInviteFriend()
    {

    }

    public void OnAccept()
    {

    }

    public void OnReject()
    {

    }
}
