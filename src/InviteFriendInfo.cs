/*
 * One row of the friend list. When enabled it fetches the friend's picture through the Facebook
 * Graph API, shows it, and writes it into FacebookLoginScript's picture array at the friend's
 * index. Its checkbox adds or removes the friend in InviteFriends' invite list, and its buttons
 * accept a received game invitation, if the player has enough chips for the boot amount, or
 * decline it by sending a reject message to the sender.
 */
using UnityEngine;
using System;
using System.Collections;
using Facebook;
using Facebook.MiniJSON;
using Newtonsoft.Json;
using tag.network.appwarp;

public class InviteFriendInfo : MonoBehaviour {

    public string senderID;

    public string fbID;

    public long bootAmount;

    public string roomID;

    public UITexture profilePic;

    public UILabel playerName;

    public GameObject receivedRequestObject;

    public GameObject sendInvitationObject;

    public GameObject onlineButton;

    public UIToggle toggleButton;

    /// <summary>
    /// Cleared on disable so a Graph reply that arrives after the row is hidden does not start a
    /// picture download.
    /// </summary>
    bool isEnabled;
    string imageUrl;

    void Start()
    {

	}

    void OnEnable()
    {
        isEnabled = true;
        StartCoroutine("GetProfile");
    }
    void OnDisable()
    {
        isEnabled = false;
        StopAllCoroutines();
    }
    IEnumerator GetProfile()
    {
        // Waits 0.2 seconds before asking; disabling the row within that time cancels the request
        // through StopAllCoroutines.
        yield return new WaitForSeconds(0.2f);
        FB.API(
            fbID + "?fields=id,picture",
            Facebook.HttpMethod.GET,
            displayReceivedName
        );
    }

    void displayReceivedName(FBResult result)
    {
        // A failed request leaves the row with its current picture.
        if (result.Error != null) return;
        var dict = Json.Deserialize(result.Text) as IDictionary;

        string userId = dict["id"].ToString();
        IDictionary picture = dict["picture"] as IDictionary;
        IDictionary data = picture["data"] as IDictionary;
        imageUrl = data["url"].ToString();

        // Download profile picture
        if (isEnabled)
        {
            StartCoroutine("SetPic");
        }
    }
    IEnumerator SetPic()
    {
        WWW www = new WWW(imageUrl);
        yield return www;

        if (profilePic != null)
        {
            // Pivot (0, 1) is the top-left corner; only the sprite's texture is used afterwards.
            Sprite newSprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 1));
            profilePic.mainTexture = newSprite.texture;

            SetProfilePictureToList(newSprite.texture);
        }
    }
    public void OnCheckBox()
    {
        if (toggleButton.value)
        {
            // The Contains guard keeps each ID in the list at most once, however often the toggle
            // fires.
            if (!InviteFriends.Instance.toInviteFbFriendList.Contains(fbID)) InviteFriends.Instance.toInviteFbFriendList.Add(fbID);
        }
        else
        {
            if (InviteFriends.Instance.toInviteFbFriendList.Contains(fbID)) InviteFriends.Instance.toInviteFbFriendList.Remove(fbID);
        }
        EnableDisableSendRequestButton();
    }
    private void EnableDisableSendRequestButton()
    {
        // The send button is shown only while at least one friend is checked.
        if (InviteFriends.Instance.toInviteFbFriendList.Count > 0)
        {
            InviteFriends.Instance.sendRequestButton.SetActive(true);
        }
        else
        {
            InviteFriends.Instance.sendRequestButton.SetActive(false);
        }
    }
    public void OnAcceptFriendRequest()
    {
        // Example: with 20000 chips and a boot of 10000 the player leaves the room and loads the
        // next level; with 5000 chips the chips-over panel opens instead.
        if (Consts.getChipsValue() >= bootAmount)
        {
            Consts.invitationRoomID = roomID;
            NetworkManager.Instance.LeaveRoom();

            FBSceneInfoManager.getInstance().loadNextLevel();
        }
        else
        {
            FBSceneInfoManager.getInstance().panelChipsOver.SetActive(true);
        }
    }
    public void OnDeclineFriendRequest()
    {
        ServerChat message = new ServerChat(NetworkMessageState.FBInvitationReject, FacebookLoginScript.Instance._fbFullName);
        NetworkManager.Instance.SendInvitationRejectMessage(senderID, JsonConvert.SerializeObject(message));

        // After declining, an online friend's row goes back to offering an invitation, while an
        // offline friend's row shows neither control.
        if (InviteFriends.Instance.onlineFriendsList.Contains(fbID))
        {
            receivedRequestObject.SetActive(false);
            sendInvitationObject.SetActive(true);
        }
        else
        {
            sendInvitationObject.SetActive(false);
            receivedRequestObject.SetActive(false);
        }
    }
    private void SetProfilePictureToList(Texture fbTexture)
    {
        for (int i = 0; i < FacebookLoginScript.Instance.fbFriendsIdList.Count; i++)
        {
            // Every matching index is updated, so a repeated ID gets the picture at each of its
            // positions.
            if (fbID.Equals(FacebookLoginScript.Instance.fbFriendsIdList[i]))
            {
                FacebookLoginScript.Instance.fbFriendsProfilePicList[i] = fbTexture;
            }
        }
    }
}
