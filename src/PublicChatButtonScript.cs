/*
 * Makes one row of the PDM list clickable: on press it shrinks, and after 0.1 seconds it passes
 * its own name, its list index, to the chat manager, which fills the input. The close handler
 * removes the row.
 */
using UnityEngine;

public class PublicChatButtonScript : MonoBehaviour {

	public GameObject targetObject;
	public string methodToCall;
	Vector3 originalScale;
	Vector3 pressedScale;

	void Start ()
    {
	
	}

    void OnEnable()
    {
        originalScale = transform.localScale;
        // The pressed size is the scale captured on enable minus 0.1 in x and y.
        pressedScale = transform.localScale - new Vector3(0.1f, 0.1f, 0);
    }

	void setButtons() {

	}
	
	void OnMouseOver ()
    {
		if (Input.GetMouseButtonDown(0))
        {
			transform.localScale = pressedScale;
			Invoke("ButtonClicked",0.1f);
		} else if(Input.GetMouseButtonUp(0))
        {
			transform.localScale = originalScale;
		}
	}

	void OnMouseExit() {
		transform.localScale = originalScale;
	}

	public void ButtonClicked()
    {
		ChatManagerScript.instance.clickedOnPredefinePDM(transform.name);
	}

	public void OnCloseButton()
    {
		ChatManagerScript.instance.removeClickedPDM(gameObject);		
	}
}
