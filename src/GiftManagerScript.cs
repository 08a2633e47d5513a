using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Puts gifts on the seated players. A gift is a grid (a page of the gift panel) and a gift in it;
/// each player holds one, and a newer gift replaces it.
/// </summary>
public class GiftManagerScript : MonoBehaviour {

	[System.Serializable]
	public class GiftGrid {
		public Sprite[] gifts;
	}

	public static GiftManagerScript instance;

	public GiftGrid[] giftGrids;
	// Carries the SpriteRenderer that shows a gift.
	public GameObject giftPrefab;
	// Where a gift sits from the middle of its player.
	public Vector3 giftOffset = new Vector3(0.8f, 0.8f, -1f);

	private Dictionary<string, GameObject> playerGifts = new Dictionary<string, GameObject>();

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// The gift a player already holds when they appear at the table.
	/// </summary>
	public void SetInitialGiftOfPlayer (string playerId, int gridId, int giftId) {
		ShowGift (GameManager.Instance.GetPlayerByPlayerID (playerId), gridId, giftId);
	}

	public void SetGiftForAllPlayers (string senderId, int gridId, int giftId, int price) {
		for (int i = 0; i < GameManager.Instance.playerList.Count; i++) {
			ShowGift (GameManager.Instance.playerList [i], gridId, giftId);
		}
	}

	public void SetGiftForPlayer (string senderId, string receiverId, int gridId, int giftId, int price) {
		ShowGift (GameManager.Instance.GetPlayerByPlayerID (receiverId), gridId, giftId);
	}

	void ShowGift (PlayerScript player, int gridId, int giftId) {
		// The receiver may have left the table before the gift arrived.
		if (player == null) {
			return;
		}

		GameObject oldGift;
		if (playerGifts.TryGetValue (player.playerId, out oldGift) && oldGift != null) {
			Destroy (oldGift);
		}

		GameObject gift = (GameObject)Instantiate (giftPrefab);
		gift.GetComponent<SpriteRenderer> ().sprite = giftGrids [gridId].gifts [giftId];
		// A child of the player, so it moves with the seat and goes when the player leaves.
		gift.transform.parent = player.transform;
		gift.transform.localPosition = giftOffset;
		playerGifts [player.playerId] = gift;
	}
}
