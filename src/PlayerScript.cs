using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using tag.network.appwarp;

/// <summary>
/// A seated player on the table: name, chips, status, the cards of this hand, the picture and the
/// chat bubble. The chips are the number on coins; the local player's are also kept for the next
/// game, on the web API with Facebook and in the stored chips for a guest.
/// </summary>
public class PlayerScript : MonoBehaviour {

	public string playerId;
	public int positionIndex;
	public int localSeatIndex;
	public string playerName;
	public int avatarNum;
	public string fbProfilePicLink;

	public TextMesh idDisplayer;
	public TextMesh coins;
	public TextMesh statusMessage;
	public TextMesh chatMessage;
	public GameObject turnFrame;

	// Guest avatars, by the index picked in the guest scene.
	public Sprite[] avatarList;
	public GameObject cardPrefab;
	public Transform cardPosition;
	// Each card lies this far on from the one before, in front of it.
	public Vector3 cardGap = new Vector3(0.3f, 0, -0.1f);

	private List<GameObject> cards = new List<GameObject>();

	void OnMouseOver () {
		// A tap on a player opens the box to chat with them privately; not while a panel is open.
		if (Input.GetMouseButtonDown (0) && !InGameUIManagerScript.instance.maskPanel.activeSelf) {
			InGameUIManagerScript.instance.showPrivateChatPanel (playerId);
		}
	}

	/// <summary>
	/// The avatar shows at once, so the renderer always has a sprite (the chat box copies its
	/// texture); a Facebook player's picture replaces it once downloaded.
	/// </summary>
	public void getProfilePicture () {
		if (avatarNum >= 0 && avatarNum < avatarList.Length) {
			GetComponent<SpriteRenderer> ().sprite = avatarList [avatarNum];
		} else {
			GetComponent<SpriteRenderer> ().sprite = avatarList [0];
		}

		if (!string.IsNullOrEmpty (fbProfilePicLink)) {
			StartCoroutine (DownloadProfilePicture ());
		}
	}

	IEnumerator DownloadProfilePicture () {
		WWW www = new WWW (fbProfilePicLink);
		yield return www;
		if (string.IsNullOrEmpty (www.error)) {
			Texture2D picture = www.texture;
			GetComponent<SpriteRenderer> ().sprite = Sprite.Create (picture, new Rect (0, 0, picture.width, picture.height), new Vector2 (0.5f, 0.5f));
		}
	}

	public void setPositionOfLocalPlayer (Vector3 position) {
		position.z = 0;
		transform.position = position;
		checkForCardPositions ();
	}

	/// <summary>
	/// Cards lie on the side of the player that faces the middle of the table, so they move over
	/// when the seats are turned.
	/// </summary>
	public void checkForCardPositions () {
		Vector3 side = cardPosition.localPosition;
		if (transform.position.x > 0) {
			side.x = -Mathf.Abs (side.x);
		} else {
			side.x = Mathf.Abs (side.x);
		}
		cardPosition.localPosition = side;

		for (int i = 0; i < cards.Count; i++) {
			cards [i].transform.position = GetCardPosition (i);
		}
	}

	Vector3 GetCardPosition (int index) {
		return cardPosition.position + cardGap * index;
	}

	/// <summary>
	/// Card numbers run in four blocks of 13, read as GameManager.GenerateDealerCard reads them:
	/// 27 is type 2, sequence 1, and 39 or more is type 3. The card flies from the dealer.
	/// </summary>
	public void GenerateCard (int cardNum) {
		int typeID;
		if (cardNum < 13) {
			typeID = 0;
		} else if (cardNum < 26) {
			typeID = 1;
		} else if (cardNum < 39) {
			typeID = 2;
		} else {
			typeID = 3;
		}
		int sequence = cardNum - typeID * 13;

		GameObject card = (GameObject)Instantiate (cardPrefab, GameManager.Instance.cardOriginPosition, Quaternion.identity);
		card.GetComponent<SpriteRenderer> ().sprite = GameManager.Instance.GetSpriteAccordingToIndex (typeID, sequence);
		// A child of the player, so it moves with the seat and goes when the player leaves.
		card.transform.parent = transform;
		cards.Add (card);
		iTween.MoveTo (card, GetCardPosition (cards.Count - 1), 0.5f);
		SoundManager.Instance.PlayShuffleSound ();
	}

	public void RemoveAllCards () {
		for (int i = 0; i < cards.Count; i++) {
			Destroy (cards [i]);
		}
		cards.Clear ();
	}

	/// <summary>
	/// Only shows the bet going to the pot; the chips are set by SetTotalChips.
	/// </summary>
	public void MoveAmountToPot (long betAmount, long potAmount) {
		StartCoroutine (MoveChipsToPot (betAmount));
		StartCoroutine (ShowPotAmount (potAmount));
	}

	/// <summary>
	/// The boot leaves this player's chips; GameManager shows the pot once all have paid.
	/// </summary>
	public void CollectBootAmount (long bootAmount) {
		deductChipsValue (bootAmount);
		StartCoroutine (MoveChipsToPot (bootAmount));
	}

	IEnumerator MoveChipsToPot (long amount) {
		GameObject chips = (GameObject)Instantiate (GameManager.Instance.playerWinningAmount.gameObject);
		chips.GetComponent<TextMesh> ().text = string.Empty + amount;
		// A z of -5 draws the chips in front of the table while they travel.
		Vector3 fromPos = transform.position; fromPos.z = -5;
		chips.transform.position = fromPos;
		Vector3 toPos = GameManager.Instance.potValue.transform.position; toPos.z = -5;
		iTween.MoveTo (chips, toPos, 1);
		yield return new WaitForSeconds (1.0f);
		Destroy (chips);
	}

	IEnumerator ShowPotAmount (long potAmount) {
		yield return new WaitForSeconds (1.0f);
		GameManager.Instance.DisplayPotAmount (potAmount);
	}

	public void SetTotalChips (long totalChips) {
		coins.text = string.Empty + totalChips;

		// Kept where Consts.getChipsValue reads them: with Facebook on the web API, else stored.
		if (playerId == NetworkManager.Instance.playerId) {
			if (FB.IsLoggedIn) {
				Consts.setChipsValue (totalChips);
			} else {
				DataManagerScript.setChips (totalChips.ToString ());
			}
		}
	}

	public long getChipsValue () {
		return long.Parse (coins.text);
	}

	public void deductChipsValue (long amount) {
		SetTotalChips (getChipsValue () - amount);
	}

	/// <summary>
	/// A boot taken from fewer chips than it asks leaves a negative count, shown and kept as 0.
	/// </summary>
	public void CheckForMinusChips () {
		if (getChipsValue () < 0) {
			SetTotalChips (0);
		}
	}

	public void SetStatusMessage (string message) {
		statusMessage.text = message;
	}

	/// <summary>
	/// Shows the message over the player for a few seconds; a newer one replaces it.
	/// </summary>
	public void receiveMessage (string name, string message, bool isPrivate) {
		if (isPrivate) {
			chatMessage.text = "(Private) " + message;
		} else {
			chatMessage.text = message;
		}
		StopCoroutine ("HideChatMessage");
		StartCoroutine ("HideChatMessage");
	}

	IEnumerator HideChatMessage () {
		yield return new WaitForSeconds (4.0f);
		chatMessage.text = string.Empty;
	}
}
