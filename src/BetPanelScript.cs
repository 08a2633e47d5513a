/*
 * Places the bet panel near the bottom of the screen and runs its plus and minus controls, which
 * double or halve GameManager's current bet. The two colliders work as a pair: pressing one turns
 * it off and turns the other on, so the bet can only go one step above its starting value. A
 * half-transparent sprite marks whichever control is off.
 */
using UnityEngine;

public class BetPanelScript : MonoBehaviour {
	
	public BoxCollider2D plusSignBoxCollider;
	public BoxCollider2D minusSignBoxCollider;
	
	public static BetPanelScript instance;
	
	
	// Use this for initialization
	void Start () {
		instance = this;
		setProperPosition ();
	}
	
	/// <summary>
	/// Each time the panel is shown it returns to the base state with minus off. Plus is also
	/// turned off when GameManager says the bet can't be raised.
	/// </summary>
	void OnEnable () {
		minusSignBoxCollider.enabled = false;
		plusSignBoxCollider.enabled = true;
		setAlpha(minusSignBoxCollider.gameObject, 0.5f);
		setAlpha(plusSignBoxCollider.gameObject, 1.0f);
		
		if (!GameManager.Instance.canIncreaseBet)
		{
			plusSignBoxCollider.enabled = false;
			setAlpha(plusSignBoxCollider.gameObject, 0.5f);
		}
	}
	
	/// <summary>
	/// For example, a current bet of 100 becomes 200, and plus then stays off until minus halves it
	/// back to 100.
	/// </summary>
	public void playerClickedOnPlueBet () {
		GameManager.Instance.SetBetTextAmount (GameManager.Instance.currentBetAmount*2);
		plusSignBoxCollider.enabled = false;
		setAlpha(plusSignBoxCollider.gameObject, 0.5f);
		minusSignBoxCollider.enabled = true;
		setAlpha(minusSignBoxCollider.gameObject, 1.0f);
	}
	
	
	public void playerClickedOnMinusBet () {
		GameManager.Instance.SetBetTextAmount (GameManager.Instance.currentBetAmount/2);
		
		plusSignBoxCollider.enabled = true;
		setAlpha(plusSignBoxCollider.gameObject, 1.0f);
		minusSignBoxCollider.enabled = false;
		setAlpha(minusSignBoxCollider.gameObject, 0.5f);
	}
	
	void setAlpha (GameObject spriteObject, float alphaValue)
	{
		Color spriteColor = spriteObject.GetComponent<SpriteRenderer> ().color;
		spriteColor.a = alphaValue;
		spriteObject.GetComponent<SpriteRenderer> ().color = spriteColor;
	}
	
	/// <summary>
	/// Records whether the object was active and activates it to read the collider height. It then
	/// sets the panel's y to half that height plus 0.5 world units above the bottom edge of the
	/// main camera's view, and restores the inactive state afterward.
	/// </summary>
	void setProperPosition () {
		bool isEnabled;
		if (gameObject.activeSelf) {
			isEnabled = true;
		} else {
			isEnabled = false;
		}
		
		gameObject.SetActive (true);
		float heightOfBetBackground = plusSignBoxCollider.GetComponent<BoxCollider2D> ().size.y;
		heightOfBetBackground /= 2;
		
		Vector3 leftBottomPointOfCamera = Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, 0)) + new Vector3 (0, heightOfBetBackground, 0);
		transform.position = new Vector3 (transform.position.x, leftBottomPointOfCamera.y + 0.5f, transform.position.z);
		
		if (!isEnabled) {
			gameObject.SetActive (false);
		}
	}
}
