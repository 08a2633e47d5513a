/*
 * Keeps the static isEnabled in step with this panel's active state, so other code can tell
 * whether it is open. Closing also hides the in-game mask when an in-game UI manager exists.
 */
using UnityEngine;

public class InAppView : MonoBehaviour 
{
	public static bool isEnabled;
	public UILabel item1Price;
	public UILabel item2Price;
	public UILabel item3Price;
	public UILabel item4Price;
	public UILabel item5Price;
	public UILabel item6Price;

	void Start () 
	{
		
	}

	void OnEnable()
	{
		isEnabled = true;
	}

	void OnDisable()
	{
		isEnabled = false;
	}

	public void OnBack()
	{
		if(InGameUIManagerScript.instance)
			InGameUIManagerScript.instance.maskPanel.SetActive(false);
		this.gameObject.SetActive (false);
	}

	public void On2_5Lakhs()
	{
	   
	}

	public void On6Lakhs()
	{
		
	}

	public void On12_5Lakhs()
	{
		
	}

	public void On30Lakhs()
	{
		
	}

	public void On1_5Crore()
	{
		
	}

	public void On5Crore()
	{
		
	}


}
