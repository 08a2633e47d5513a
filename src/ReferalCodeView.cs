/*
 * Panel for entering a referral code: each time it opens, the error text is cleared, and a
 * non-empty code is handed to ApiData, which logs in with it while the panel shows a loader.
 */
using UnityEngine;
public class ReferalCodeView : MonoBehaviour {
		public		UIInput					referalCode;
		public		UILabel					errorMessage;
		public		GameObject				submitButton;
		public		GameObject				loaderObject;

		public ReferalCodeView(){}

		// Use this for initialization
		void Start () {
		}
		
		void OnEnable () {
				errorMessage.text = string.Empty;
		}

		public void OnClose(){
				gameObject.SetActive (false);
		}
		public void OnSubmit () {
				errorMessage.text = string.Empty;
				// An empty code does nothing. Otherwise the submit button stays hidden, because
				// nothing in this class shows it again.
				if (referalCode.value != string.Empty) {
						ApiData.Instance.LoginWithReferalCode (referalCode.value);
						submitButton.SetActive (false);
						loaderObject.SetActive (true);
				}
		}

}
