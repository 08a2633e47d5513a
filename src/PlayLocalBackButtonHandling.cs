/*
 * Escape, the Android back key, plays a click and returns to the splash scene unless the main
 * menu's loading panel is showing.
 */
using UnityEngine;

public class PlayLocalBackButtonHandling : MonoBehaviour {

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MainMenuScript.instance.loadingPanel.activeSelf)
                return;
            SoundManager.Instance.PlayButtonClickSound();
            Application.LoadLevel((int)GameLevel.Splash);
        }
    }
}
