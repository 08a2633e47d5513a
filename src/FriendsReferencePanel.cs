/*
 * On enable, the panel credits a fixed chip reward for each entry in the shared static
 * referencesList, sends the new total through ApiData and adds one grid row per entry. One second
 * later it stores that total in Consts and FBSceneInfoManager. On disable it empties the list and
 * destroys the rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendsReferencePanel : MonoBehaviour {
	public UIGrid grid;
	public GameObject playerPrefab;
	public UILabel chipsWonText;
	public static List<object> referencesList;

	void Start () {
	}

	void OnEnable(){
		// Example: 3 references give 3 × REFER_AND_EARN_CHIPS. referencesList must be assigned
		// before the panel is enabled, or reading Count throws.
		long counts = referencesList.Count * Constants.REFER_AND_EARN_CHIPS;
		long tChips = counts + Consts.getChipsValue ();
		chipsWonText.text = "Congratulations!!\nYou Got " + counts + " Chips";
		Debug.Log ("Get Chips  : " + Consts.getChipsValue());
		Debug.Log ("Total Chips  : " + tChips);

		ApiData.Instance.UpdateChips(tChips);
		GetPlayers ();
		StartCoroutine (SetChips (tChips));
	}

	IEnumerator SetChips(long chips){
		yield return new WaitForSeconds(1.0f);
		Consts.initializeChipsValue(chips);
		FBSceneInfoManager.getInstance().setChipsValue(chips);
	}

	void OnDisable(){
		// Clearing the shared list stops a later enable from crediting the same references again.
		referencesList.RemoveRange (0, referencesList.Count);
		foreach (Transform row in grid.transform) Destroy(row.gameObject);
	}

	private void GetPlayers(){
		for (int i = 0; i < referencesList.Count; ++i) {
			GameObject playerObj = Instantiate<GameObject> (playerPrefab);
			playerObj.transform.parent = grid.transform;
			playerObj.transform.localScale = Vector3.one;
			playerObj.GetComponent<ReferenceListObj> ().referalPlayerID = referencesList[i].ToString();
			grid.repositionNow = true;
		}
	}

	public void ClosePanel(){
		this.gameObject.SetActive (false);
	}
}
