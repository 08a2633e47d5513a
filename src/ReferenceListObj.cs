/*
 * Fills one list entry with a Facebook user's name and profile picture, looked up by the id in
 * referalPlayerID. Enabling the entry starts a short delayed Graph API request. Its callback sets
 * the name and, if the entry is still enabled, downloads the picture into the texture. Disabling
 * stops the running coroutines and clears the flag that the callback checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReferenceListObj : MonoBehaviour {

    public string referalPlayerID;
    public UILabel referalPlayerName;
    public UITexture referalPlayerImage;
    private bool isEnabled;

	void Start () {
	
	}

    void OnEnable() {
        isEnabled = true;
        StartCoroutine("GetProfile");
    }

    void OnDisable() {
        isEnabled = false;
        StopAllCoroutines();
    }

    IEnumerator GetProfile() {
        yield return new WaitForSeconds(0.2f);
        if (FB.IsLoggedIn) {
            FB.API(referalPlayerID + "?fields=id,picture,name", Facebook.HttpMethod.GET, displayReceivedImage, null);
        }
    }

    private void displayReceivedImage(FBResult result) {
        var jsonResult = (Facebook.MiniJSON.Json.Deserialize(result.Text) as System.Collections.IDictionary);
        string receivedID = jsonResult["id"].ToString();
        string receivedName = jsonResult["name"].ToString();
        var pictureInfo = jsonResult["picture"] as System.Collections.IDictionary;
        var dataInfo = pictureInfo["data"] as System.Collections.IDictionary;
        string profileUrl = dataInfo["url"].ToString();
        referalPlayerName.text = receivedName;
        // The request's callback can arrive after the object has been disabled, when Unity cannot
        // start a coroutine on it, so the download depends on the flag.
        if (isEnabled) {
            StartCoroutine("SetProfilePic", profileUrl);
        }
    }

    IEnumerator SetProfilePic(string imageURL) {
        WWW www = new WWW(imageURL);
        yield return www;
        referalPlayerImage.mainTexture = www.texture;
    }
}
