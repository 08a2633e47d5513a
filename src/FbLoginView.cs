/*
 * Runs the lobby buttons. On the first load after a Facebook login, it connects to the game server
 * with the Facebook user id. The other handlers open panels through FBSceneInfoManager, load
 * scenes or open the store page. The refer button starts a coroutine that writes imageToShare to a
 * PNG file and passes it to an Android send intent, with the referral code in the text.
 */
using System.Collections.Generic;
using Facebook.MiniJSON;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using tag.network.appwarp;

public class FbLoginView : MonoBehaviour
{
    public Texture2D imageToShare;
    
    /// <summary>
    /// Bound to natively linked functions; "__Internal" makes the runtime look them up inside the
    /// app binary itself.
    /// </summary>
    [DllImport ("__Internal")] 
    private static extern void sampleMethod(string iosPath, string message);
    
    [DllImport ("__Internal")]
    private static extern void sampleTextMethod(string message);

	/// <summary>
	/// Static, so it outlives scene reloads: connecting happens once per login, not each time
	/// this lobby loads; a logout sets it again.
	/// </summary>
	public static bool isFirstTime = true;
    void Start()
    {
        // The flag stops a reconnect each time this scene reloads, and a logged-out user has no id
        // to connect with.
        if (FB.IsLoggedIn && isFirstTime) {
            NetworkManager.Instance.Connect (FB.UserId);
            isFirstTime = false;
        }
    }
    public void OnTutorial()
    {
	    // Scenes load by build index, so reordering the build scene list changes what this opens.
	    Application.LoadLevel (4);
	}
    public void OnSettings()
    {
        FBSceneInfoManager.getInstance().panelSettings.SetActive(true);
        SoundManager.Instance.PlayButtonClickSound();
    }
    public void OnLeaderBoard()
    {
        // Turning the leaderboard off and then on runs its OnDisable, which destroys the old rows,
        // and then its OnEnable, which rebuilds them. The loading panel is shown between the two
        // because LeaderboardObj slides the panel in and sorts it only while that panel is active.
        FBSceneInfoManager.getInstance().panelLeaderBoard.gameObject.SetActive (false);
        FBSceneInfoManager.getInstance().panelLoading.SetActive (true);
        FBSceneInfoManager.getInstance().panelLeaderBoard.gameObject.SetActive (true);
    }
    public void OnRateUs()
    {
        Application.OpenURL("market://details?id=com.graphx.cutpatti");
    }

    public void OnBuyChips()
    {
        FBSceneInfoManager.getInstance().panelInApp.SetActive(true);
    }

    public void OnReferAndEarn()
    {
        StartCoroutine(ReferToFriends());
    }

    IEnumerator ReferToFriends()
    {
        yield return new WaitForEndOfFrame();
        byte[] bytes=imageToShare.EncodeToPNG();
        string path=Application.persistentDataPath+"/MyImage.png";
        File.WriteAllBytes(path,bytes);
        
        // AndroidJavaClass and AndroidJavaObject reach the Java runtime, so this part works only
        // in an Android player.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent"); 
        AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent"); 
        intentObject.Call<AndroidJavaObject>("setAction",intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType","image/*");
        intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_SUBJECT"),"Media Sharing ");
        intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_TITLE"),"Media Sharing ");
        intentObject.Call<AndroidJavaObject>("putExtra",intentClass.GetStatic<string>("EXTRA_TEXT"),"Install CutPatti and use this code on Sign Up.." + Consts.uniqueRefID);
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"); 
        AndroidJavaClass fileClass = new AndroidJavaClass("java.io.File");
        AndroidJavaObject fileObject = new AndroidJavaObject ("java.io.File",path);
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("fromFile",fileObject);
        
        // The image is attached only if the write left a file; otherwise the share carries text
        // alone.
        bool fileExist = fileObject.Call<bool> ("exists"); 
        if (fileExist) { 
               intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string> ("EXTRA_STREAM"),uriObject); 
           }
           
          
           AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");  
           AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity"); 
           currentActivity.Call("startActivity", intentObject);
    }

}
