/*
 * Persistent invitation button that survives scene loads, animates in and blinks its highlight on
 * a one-second cycle until pressed. Pressing it either loads Home when the current scene index is
 * 4, or stops the blinking, plays the button out and opens the invite-friends panel; in both cases
 * the button then destroys itself.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using tag.network.appwarp;
using System.Collections.Generic;

public class InvitationReceived : MonoBehaviour
{
    public List<string> inviterList;

    public TweenScale buttonAnimation;

    public GameObject blinkObject;

    public bool isReceivedInvitationShowing;

    void Start()
    {
        DontDestroyOnLoad(gameObject);

        buttonAnimation.PlayForward();

        StartCoroutine("playBlinkAnimation");
    }
    public void showReceivedInvitations()
    {
        if (Application.loadedLevel == 4)
        {
            Application.LoadLevel((int)GameLevel.Home); 
        }
        else
        {
            StopCoroutine("playBlinkAnimation");

            buttonAnimation.PlayReverse();

            isReceivedInvitationShowing = true;

            if (InviteFriends.Instance != null)
            {
                InviteFriends.Instance.showInviteFreinds();
            }
        }
        Destroy(gameObject);
    }
    IEnumerator playBlinkAnimation()
    {
        yield return new WaitForSeconds(1f);

        blinkObject.SetActive(false);

        yield return new WaitForSeconds(1f);

        blinkObject.SetActive(true);

        // Restarting by name keeps the loop stoppable through StopCoroutine with that same name.
        StartCoroutine("playBlinkAnimation");
    }
}
