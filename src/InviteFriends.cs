/*
 * Singleton behind the invite-friends panel. Fetching the friend list from the Facebook Graph API
 * fills ID and name lists here and in FacebookLoginScript, builds one InviteFriendInfo row per
 * friend under the grid, then sends the login request. Network events keep the rows current: the
 * online-user reply marks who is online, a friend joining the lobby or connecting lights up their
 * row, and a received invitation turns a row into accept or decline. Checked rows gather IDs in
 * toInviteFbFriendList, which OnInviteFacebookFriends sends and then clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using System.Linq;
using Facebook.MiniJSON;
using tag.network.appwarp;

public class InviteFriends : MonoBehaviour 
{
    #region GameObjects

    /// <summary>
    /// Index-aligned with fbFriendsNameList: the name at index i belongs to the ID at index i,
    /// which displayFriendsList relies on when pairing them.
    /// </summary>
    public List<string> fbFriendsIdList;
    public List<string> fbFriendsNameList;
    public List<string> onlineFriendsList;

    /// <summary>
    /// Filled by the rows' checkboxes; emptied when an online-user reply arrives and after
    /// invitations are sent.
    /// </summary>
    public List<string> toInviteFbFriendList = new List<string>() { };
    public List<InviteFriendInfo> inviteFriendInfoList = new List<InviteFriendInfo>() { };

    /// <summary>
    /// After InititalizeAllLists this is the same array object as FacebookLoginScript's, so a
    /// picture written through either reference is seen by both.
    /// </summary>
    public Texture[] fbFriendsProfilePicList;
    public SpriteRenderer uiTexturePrefabRef;

    public GameObject facebookFriendInfoPrefeb;
    public UIGrid scrollViewGrid;
    public TweenPosition panelAnimation;
    public GameObject friendInvitationPrefab;

    /// <summary>
    /// Makes several invitations in a row create only one invitation button; showInviteFreinds
    /// clears it so the next invitation can create one again.
    /// </summary>
    public bool isRequestButtonEnable = false;

    public GameObject sendRequestButton;

    public GameObject friendOnlinePrefab;
    #endregion

    /// <summary>
    /// Set in Start, so it stays null until the panel's first Start has run; rows reach the panel's
    /// lists and send button through it.
    /// </summary>
    public static InviteFriends Instance;

	void Start () 
    {
        Instance = this;

        fbFriendsIdList = new List<string>() { };
        fbFriendsNameList = new List<string>() { };
        onlineFriendsList = new List<string>() { };
    }

    #region Event Registration
    /// <summary>
    /// Handlers are attached only while the panel is enabled, so a disabled panel ignores
    /// online-user, lobby-join and invitation events.
    /// </summary>
    void OnEnable()
    {
        NetworkManager.onGetOnlineUsers += OnGetOnlineUsers;
        NetworkManager.onNewUserJoinedLobby += OnNewUserJoinedLobby;
        NetworkManager.onFriendInvitationReceived += OnFriendInvitationReceived;
    }

    void OnDisable()
    {
        NetworkManager.onGetOnlineUsers -= OnGetOnlineUsers;
        NetworkManager.onNewUserJoinedLobby -= OnNewUserJoinedLobby;
        NetworkManager.onFriendInvitationReceived -= OnFriendInvitationReceived;
    }
    #endregion

    /// <summary>
    /// IDs and names are copied from FacebookLoginScript, but its picture array is shared rather
    /// than copied.
    /// </summary>
    public void InititalizeAllLists()
    {
        fbFriendsIdList.Clear();
        fbFriendsNameList.Clear();

        fbFriendsIdList.AddRange(FacebookLoginScript.Instance.fbFriendsIdList);
        fbFriendsNameList.AddRange(FacebookLoginScript.Instance.fbFriendsNameList);
        fbFriendsProfilePicList = FacebookLoginScript.Instance.fbFriendsProfilePicList;
    }
    #region Multiplayer
    /// <summary>
    /// Rebuilds online state from scratch: pending invites and the online list are both cleared, so
    /// a friend missing from this reply loses their online mark.
    /// </summary>
    void OnGetOnlineUsers(com.shephertz.app42.gaming.multiplayer.client.events.AllUsersEvent allUsers)
    {
        if (InGameUIManagerScript.instance)
        {
            InGameUIManagerScript.instance.isFacebookFriendRequestActivated = true;
            InGameUIManagerScript.instance.maskPanel.SetActive(true);
        }

        toInviteFbFriendList.Clear();
        onlineFriendsList.Clear();

        InititalizeAllLists();

        if (Application.loadedLevel == (int)GameLevel.Login)
        {
            panelAnimation.PlayForward();
            sendRequestButton.SetActive(false);
        }

        string[] userNameList = allUsers.getUserNames();
        List<string> userNameSelectedList = new List<string>(userNameList);
        // Example: friends A, B and C with online users [B, X] gives onlineFriendsList = [B]; the
        // loop below then marks the rows of A and C offline.
        for (int i = 0; i < fbFriendsIdList.Count; i++)
        {
            if (userNameSelectedList.Contains(fbFriendsIdList[i]))
            {
                onlineFriendsList.Add(fbFriendsIdList[i]);
            }
        }

        for (int i = 0; i < inviteFriendInfoList.Count; i++)
        {
            if (onlineFriendsList.Contains(inviteFriendInfoList[i].fbID))
            {
                // A row already showing a received invitation keeps it; only rows without one get
                // the send-invitation control.
                if (!inviteFriendInfoList[i].receivedRequestObject.activeSelf)
                {
                    inviteFriendInfoList[i].sendInvitationObject.SetActive(true);
                    // Row names act as state tags across these methods: "0" for a row set by an
                    // invitation or connect message, "1" for online, "2" for offline.
                    inviteFriendInfoList[i].name = "1";
                }
                inviteFriendInfoList[i].onlineButton.SetActive(true);
            }
            else
            {
                inviteFriendInfoList[i].sendInvitationObject.SetActive(false);
                inviteFriendInfoList[i].onlineButton.SetActive(false);
                inviteFriendInfoList[i].name = "2"; 
            }
        }

        // Asks the grid to lay out the rows again now that their shown parts have changed.
        scrollViewGrid.repositionNow = true;

        // In Home the reply is used only to tell online friends the player has connected, and only
        // while GameManager.isLoginNotificationSent is false; in other scenes it opens the panel.
        if (Application.loadedLevel == (int)GameLevel.Home)
        {
            if (!GameManager.isLoginNotificationSent)
            {
                SendNotificationToFriends();
            }
        }
        else
        {
            showInviteFreinds();
        }
    }
    void OnNewUserJoinedLobby(string playerID)
    {
        // Only Facebook friends matter here; other players joining the lobby are ignored.
        if (Instance.fbFriendsIdList.Contains(playerID))
        {
            InviteFriendInfo inviteFriendInfoRef = GetFBFriendInfoByPlayerID(playerID);
            if (inviteFriendInfoRef != null)
            {
                inviteFriendInfoRef.sendInvitationObject.SetActive(true);
                inviteFriendInfoRef.onlineButton.SetActive(true);
                inviteFriendInfoRef.name = "1";
            }
            scrollViewGrid.repositionNow = true;
        }
    }
    void OnFriendInvitationReceived(string senderID, FriendInvitationTemplete invite)
    {
        // An invitation is dropped when it is null or comes from someone with no row in the list.
        if (invite == null)
        {
            return;
        }

        InviteFriendInfo inviteFriendInfoRef = GetFBFriendInfoByPlayerID(senderID);
        if (inviteFriendInfoRef == null)
        {
            return;
        }

        SoundManager.Instance.PlayNotifySound();

        if (isRequestButtonEnable == false)
        {
            Instantiate(friendInvitationPrefab);
            isRequestButtonEnable = true;
        }

        // Room and boot amount are stored on the row so that accepting later can check the
        // player's chips and join that room.
        inviteFriendInfoRef.bootAmount = invite.bootAmount;
        inviteFriendInfoRef.roomID = invite.roomID;
        inviteFriendInfoRef.senderID = senderID;
        inviteFriendInfoRef.receivedRequestObject.SetActive(true);
        inviteFriendInfoRef.sendInvitationObject.SetActive(false);
        inviteFriendInfoRef.onlineButton.SetActive(true);
        inviteFriendInfoRef.name = "0";

        scrollViewGrid.repositionNow = true;
    }
    /// <summary>
    /// Sends one connect message for each friend found online by the last online-user reply, then
    /// sets the flag that stops a repeat.
    /// </summary>
    void SendNotificationToFriends()
    {
        for (int i = 0; i < onlineFriendsList.Count; i++)
        {
            NetworkManager.Instance.SendConnectMessageToFriends(onlineFriendsList[i]);
        }

        GameManager.isLoginNotificationSent = true;
    }
    #endregion

    /// <summary>
    /// Linear search by Facebook ID; returns the first row whose fbID matches, or null when none
    /// does.
    /// </summary>
    public InviteFriendInfo GetFBFriendInfoByPlayerID(string playerID)
    {
        for (int i = 0; i < inviteFriendInfoList.Count; i++)
        {
            if (inviteFriendInfoList[i].fbID.Equals(playerID))
            {
                return inviteFriendInfoList[i];
            }
        }
        return null;
    }
    #region Content Creation
    public void GetAllFriendList()
    {
        // Asks for at most 100 friends in one request; the reply is handled by APICallback.
        FB.API("/me?fields=friends.limit(100)", Facebook.HttpMethod.GET, APICallback);
    }
    private void APICallback(FBResult result)
    {
        if (result.Error != null)
        {
            // Asked again 5 seconds later, not at once, so a lasting failure does not flood Facebook.
            Invoke("GetAllFriendList", 5);
            return;
        }

        var dict = Json.Deserialize(result.Text) as IDictionary;

        var friends = (Dictionary<string, object>)dict["friends"];

        List<object> dataMain = (List<object>)friends["data"];

        // Arrays sized to the friend count; displayFriendsList then points this class at
        // FacebookLoginScript's array, which the rows fill as pictures download.
        fbFriendsProfilePicList = new Texture[dataMain.Count];
        FacebookLoginScript.Instance.fbFriendsProfilePicList = new Texture[dataMain.Count];

        FacebookLoginScript.Instance.fbFriendsIdList.Clear();
        FacebookLoginScript.Instance.fbFriendsNameList.Clear();

        for (int i = 0; i < dataMain.Count; i++)
        {
            Dictionary<string, object> dataUnit = (Dictionary<string, object>)dataMain[i];
            
            fbFriendsIdList.Add(dataUnit["id"].ToString());
            fbFriendsNameList.Add(dataUnit["name"].ToString());

            FacebookLoginScript.Instance.fbFriendsIdList.Add(dataUnit["id"].ToString());
            FacebookLoginScript.Instance.fbFriendsNameList.Add(dataUnit["name"].ToString());
        }

        // Runs only after the lists are filled, since it builds one row per collected friend.
        displayFriendsList();

        //Call Login
        if (ApiData.Instance)
        {
            Debug.Log("Friend List Received");
            ApiData.Instance.SendLoginRequest(FacebookLoginScript.Instance._fbFullName, FacebookLoginScript.Instance._fbEmail);
        }
    }
    public void displayFriendsList()
    {
        // Refreshes the lists from FacebookLoginScript first, so rows follow its ID and name
        // order.
        InititalizeAllLists();

        for (int i = 0; i < fbFriendsIdList.Count; i++)
        {
            addFriendToFriendsPanel(fbFriendsIdList[i], fbFriendsNameList[i]);
        }
    }
    void addFriendToFriendsPanel(string fbId, string fbName)
    {
        GameObject playerInfo = Instantiate(facebookFriendInfoPrefeb) as GameObject;
        playerInfo.GetComponent<InviteFriendInfo>().playerName.text = fbName;
        playerInfo.GetComponent<InviteFriendInfo>().fbID = fbId;
        // Reparenting keeps world scale, so the local scale is reset to 1 afterwards to keep the
        // row at its prefab size inside the grid.
        playerInfo.transform.parent = scrollViewGrid.transform;
        // New rows start tagged offline until an online-user reply updates them.
        playerInfo.transform.name = "2";
        playerInfo.transform.localScale = new Vector3(1f, 1f, 1f);
        scrollViewGrid.Reposition();

        // Registering the row lets GetFBFriendInfoByPlayerID and the network handlers find it.
        inviteFriendInfoList.Add(playerInfo.GetComponent<InviteFriendInfo>());
    }
    #endregion

    public void showInviteFreinds()
    {
        // Clearing this lets the next received invitation create the invitation button again.
        isRequestButtonEnable = false;
        panelAnimation.PlayForward();
        sendRequestButton.SetActive(false);
        if (InGameUIManagerScript.instance)
        {
            InGameUIManagerScript.instance.isFacebookFriendRequestActivated = true;
            InGameUIManagerScript.instance.maskPanel.SetActive(true);
        }
    }
    /// <summary>
    /// Shows the mask at once; outside Home the panel itself opens when OnGetOnlineUsers handles
    /// the reply.
    /// </summary>
    public void GetOnlineUsers()
    {
        if (InGameUIManagerScript.instance)
        {
            InGameUIManagerScript.instance.maskPanel.SetActive(true);
            InGameUIManagerScript.instance.isFacebookFriendRequestActivated = true;
        }
        NetworkManager.Instance.GetOnlinePlayers();
    }
    public void OnHideInviteFriends()
    {
        if (InGameUIManagerScript.instance)
        {
            InGameUIManagerScript.instance.maskPanel.SetActive(false);
            InGameUIManagerScript.instance.isFacebookFriendRequestActivated = false;
        }
        panelAnimation.PlayReverse();
        for (int i = 0; i < inviteFriendInfoList.Count; i++)
        {
            inviteFriendInfoList[i].toggleButton.value = false;
        }
    }

    public void OnInviteFacebookFriends()
    {
        if (InGameUIManagerScript.instance)
        {
            InGameUIManagerScript.instance.maskPanel.SetActive(false);
            InGameUIManagerScript.instance.isFacebookFriendRequestActivated = false;
        }
        panelAnimation.PlayReverse();

        // Sends one invitation per checked friend, then unchecks every row and empties the list so
        // the next round starts with none.
        for (int i = 0; i < toInviteFbFriendList.Count; i++)
        {
            Debug.Log("To Invite  : " + GetFBFriendInfoByPlayerID(toInviteFbFriendList[i]).playerName.text);
            NetworkManager.Instance.SendInvititationToFriend(toInviteFbFriendList[i]);
        }

        for (int i = 0; i < inviteFriendInfoList.Count; i++)
        {
            inviteFriendInfoList[i].toggleButton.value = false;
        }

        toInviteFbFriendList.Clear();
    }

    /// <summary>
    /// Only Facebook friends get an online notice; the name is read at the same index as the ID in
    /// FacebookLoginScript's lists.
    /// </summary>
    public void ConnectNotification(string playerID)
    {
        if (FacebookLoginScript.Instance.fbFriendsIdList.Contains(playerID))
        {
            var friendName = FacebookLoginScript.Instance.fbFriendsNameList[FacebookLoginScript.Instance.fbFriendsIdList.IndexOf(playerID)];

            GameObject friendOnlineObject = Instantiate(friendOnlinePrefab) as GameObject;
            friendOnlineObject.GetComponent<FriendOnline>().onlineMsg.text = friendName + " is Online.";
            // Placed beside this panel under the same parent, with the scale reset because
            // reparenting keeps world scale.
            friendOnlineObject.transform.parent = this.transform.parent;
            friendOnlineObject.transform.localScale = Vector3.one;

            InviteFriendInfo inviteFriendInfoRef = GetFBFriendInfoByPlayerID(playerID);
            if (inviteFriendInfoRef != null)
            {
                inviteFriendInfoRef.sendInvitationObject.SetActive(true);
                inviteFriendInfoRef.receivedRequestObject.SetActive(false);
                inviteFriendInfoRef.onlineButton.SetActive(true);
                inviteFriendInfoRef.name = "0";
            }
            scrollViewGrid.repositionNow = true;
        }
    }
}
