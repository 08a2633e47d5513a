/*
 * The arrows move the SpringPanel target 900 units per page across four pages, from x 0 to -2700.
 * The arrow that would point past an end is hidden.
 */
using UnityEngine;

public class InstructionView : MonoBehaviour 
{
	public GameObject rightButton;
	public GameObject leftButton;
	public SpringPanel gridScroll;

	int minValue;
	int maxValue;
	int scrollValue;
	
	// Use this for initialization
	void Start () 
	{
		minValue = 0;
		maxValue = -900 * 3;
		scrollValue = 900;
		DisableArrow ();
	}

    void FixedUpdate()
    {
        // Checked every physics step with ranges: above -500 counts as the first page and below
        // -2200 as the last. Each end branch hides one arrow and leaves the other as it was.
        if (gridScroll.target.x > -500)
        {
            leftButton.SetActive(false);
        }
        else if (gridScroll.target.x < -2200)
        {
            rightButton.SetActive(false);
        }
        else
        {
            rightButton.SetActive(true);
            leftButton.SetActive(true);
        }
    }

	public void OnClose()
	{
		InGameUIManagerScript.instance.maskPanel.SetActive(false);
		this.gameObject.SetActive (false);
	}

	public void OnRight()
	{
		gridScroll.target.x -= scrollValue;
		// Enabling the SpringPanel starts it moving toward the new target.
		gridScroll.enabled = true;
		DisableArrow ();
	}

	public void OnLeft()
	{
		gridScroll.target.x += scrollValue;
		gridScroll.enabled = true;
		DisableArrow ();
	}

	void DisableArrow()
	{
		if (gridScroll.target.x == minValue)
			leftButton.SetActive (false);
		else if (gridScroll.target.x == maxValue)
			rightButton.SetActive (false);
		else {
			rightButton.SetActive (true);
			leftButton.SetActive (true);
		}
	}
}
