/*
 * Settings panel that keeps the shared Consts flags, the stored preferences in DataManagerScript
 * and the NGUI controls in step. Each time the panel opens, every flag is reloaded from storage
 * and copied onto its toggle. Each toggle handler then writes the new value both to the static
 * flag and to storage, so the next time the panel opens it shows the same state. The sound toggle
 * and the volume slider also drive SoundManager directly, and logging out resets login state
 * before it returns to the splash level.
 */
using UnityEngine;
using tag.network.appwarp;
public class SettingsView : MonoBehaviour {
		public UIToggle soundToggle;
		public UIToggle musicToggle;
		public UIToggle blockChatToggle;
		public UIToggle vibrateToggle;
		public UISlider volumeSlider;

		public SettingsView() {
		}

		void OnEnable () {
				volumeSlider.value = DataManagerScript.GetSoundVolume ();
				// These static flags are refreshed here, before the toggles, so that each toggle
				// copies the stored value and not an earlier one held in memory.
				Consts.isChatBlocked = DataManagerScript.getChatBlockedOrNot ();
				Consts.isSoundEnabled = DataManagerScript.getSoundEnableOrNot ();
				Consts.ismusicEnabled = DataManagerScript.getMusicEnableOrNot ();
				Consts.isVibrateEnabled =DataManagerScript.getVibrateEnableOrNot ();
				soundToggle.value =Consts.isSoundEnabled;
				musicToggle.value = Consts.ismusicEnabled;
				blockChatToggle.value = Consts.isChatBlocked;
				vibrateToggle.value = Consts.isVibrateEnabled;
		}
		public void OnClose(){
				gameObject.SetActive (false);
		}
		/// <summary>
		/// Statics set below survive the reload of the menu, while the Facebook login object is
		/// destroyed so the reloaded scene does not keep it.
		/// </summary>
		public void OnLogOut(){
				// Facebook and the network connection are closed first. The login object is
				// destroyed only after its chat flag has been cleared.
				FB.Logout();
				NetworkManager.Instance.Disconnect ();
				FacebookLoginScript.Instance.isChatObjectInitialized = false;
				DataManagerScript.setIsFaceBookLoggedIn (false);
				Destroy(FacebookLoginScript.Instance.gameObject);
				ModeselectScript.isLogOutByPlayer = true;
				GameManager.isLoginNotificationSent = false;
				FbLoginView.isFirstTime = true;
				// The GameLevel value is cast to the scene's build index.
				Application.LoadLevel ((int)GameLevel.Splash);
		}
		public void OnSoundToggleButtonClicked(){
			Consts.isSoundEnabled = soundToggle.value;
			DataManagerScript.setSoundEnableOrNot (soundToggle.value);
			// Turning sound on resumes the background track. Turning it off pauses it rather than
			// stopping it.
			if (Consts.isSoundEnabled) {
				SoundManager.Instance.PlayBackgroundSound();		
			}
			else {
				SoundManager.Instance.PauseBackgroundSound();
			}
		}
		public void OnMusicToggleButtonClicked(){
			Consts.ismusicEnabled = musicToggle.value;
			DataManagerScript.setMusicEnableOrNot (musicToggle.value);
		}
		public void OnBlockChatToggleButtonClicked(){
				Consts.isChatBlocked =blockChatToggle.value ;
				DataManagerScript.setChatBlockedOrNot (blockChatToggle.value);
		}
		public void OnVibrateToggleButtonClicked(){
				Consts.isVibrateEnabled = vibrateToggle.value ;
				DataManagerScript.setVibrateEnableOrNot (vibrateToggle.value);
		}
		/// <summary>
		/// The slider value takes effect at once and is also stored, so OnEnable restores it next
		/// time.
		/// </summary>
		public void OnVolumeChange(){
				SoundManager.Instance.SetSoundVolume (volumeSlider.value);
				DataManagerScript.SetSoundVolume (volumeSlider.value);
		}
}
