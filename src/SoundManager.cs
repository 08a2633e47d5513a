/*
 * Holds the game's audio sources and offers a play call for each effect, stop or pause calls for
 * two of them, and one shared volume setter. Start registers the static Instance, keeps the object
 * across scene loads, keeps the app running in the background without screen sleep, and begins the
 * music. Background music is gated by Consts.isSoundEnabled, while every effect is gated by
 * Consts.ismusicEnabled.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    public AudioSource backgroundSound;
    public AudioSource chips;
    public AudioSource click;
    public AudioSource notify;
    public AudioSource countDownTimer;
    public AudioSource shuffle;
    public AudioSource[] applause;

    public static SoundManager Instance;

    void Start() {
        Instance = this;
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        DontDestroyOnLoad(gameObject);
        PlayBackgroundSound();
    }

    public void PlayBackgroundSound() {
        if (Consts.isSoundEnabled)
            backgroundSound.Play();
    }

    public void PauseBackgroundSound() {
        backgroundSound.Pause();
    }

    public void PlayChipsSound() {
        if (Consts.ismusicEnabled)
            chips.Play();
    }

    public void PlayButtonClickSound() {
        if (Consts.ismusicEnabled)
            click.Play();
    }

    public void PlayShuffleSound() {
        if (Consts.ismusicEnabled)
            shuffle.Play();
    }

    public void PlayApplauseSound() {
        // The integer overload of Random.Range excludes its upper bound, so the index covers every
        // element of applause. For example, with 3 clips it picks 0, 1 or 2.
        if (Consts.ismusicEnabled)
            applause[Random.Range(0, applause.Length)].Play();
    }

    public void PlayNotifySound() {
        if (Consts.ismusicEnabled)
            notify.Play();
    }

    public void SetSoundVolume(float soundVolume) {
        backgroundSound.volume = soundVolume;
        chips.volume = soundVolume;
        click.volume = soundVolume;
        notify.volume = soundVolume;
        shuffle.volume = soundVolume;
        for (int i = 0; i < applause.Length; i++) {
            applause[i].volume = soundVolume;
        }
    }

    public void playCountDownTimer() {
        if (Consts.ismusicEnabled)
            countDownTimer.Play();
    }

    public void stopCountDownTimer() {
        countDownTimer.Stop();
    }
}
