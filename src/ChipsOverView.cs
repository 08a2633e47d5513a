/*
 * Buy-chips prompt that opens the scene manager's in-app panel, then hides itself.
 */
using UnityEngine;

public class ChipsOverView : MonoBehaviour {
	void Start () {
	
	}

	void Update () {
	
	}

	public void OnBuyChips(){
		FBSceneInfoManager.getInstance().panelInApp.gameObject.SetActive(true);
		OnClose();
	}

	public void OnClose(){
		gameObject.SetActive(false);
	}
}
