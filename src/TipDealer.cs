/*
 * Lets the local player choose a dealer tip that doubles or halves from a floor of 10. The
 * increase button is turned off whenever a further doubling would exceed the player's chips.
 * Buttons are switched by their collider and tinted white or gray. Confirming passes the amount to
 * DealerManagerScript and hides the panel.
 */
using UnityEngine;

public class TipDealer : MonoBehaviour {

    public GameObject increaseButton;
    public GameObject decreaseButton;
    public long tipAmount;
    public long maxTipAmount;

    public UILabel tipAmountLbl;

    void OnEnable() {
        // Each opening resets to the minimum tip, so decrease starts disabled, and increase is
        // enabled only while the next tip is within the chips.
        tipAmount = 10;
        tipAmountLbl.text = string.Empty + tipAmount;
        DisableButton(decreaseButton);
        if (GameManager.Instance.localPlayerRef.GetComponent<PlayerScript>().getChipsValue() < tipAmount * 2) {
            DisableButton(increaseButton);
        } else {
            EnableButton(increaseButton);
        }
    }

    public void OnIncreseTip() {
        tipAmount = tipAmount * 2;
        tipAmountLbl.text = string.Empty + tipAmount;
        // Example: a player with 35 chips goes from 10 to 20, and then 35 < 40 disables increase.
        if (GameManager.Instance.localPlayerRef.GetComponent<PlayerScript>().getChipsValue() < tipAmount * 2) {
            DisableButton(increaseButton);
        }
        EnableButton(decreaseButton);
    }

    public void OnDecreseTip() {
        tipAmount = tipAmount / 2;
        tipAmountLbl.text = string.Empty + tipAmount;
        // 10 is the floor, so halving back to it disables decrease again.
        if (tipAmount <= 10) {
            DisableButton(decreaseButton);
        }
        // Example: halving 40 to 20 re-enables increase only if the player holds at least 40
        // chips.
        if (tipAmount * 2 <= GameManager.Instance.localPlayerRef.GetComponent<PlayerScript>().getChipsValue()) {
            EnableButton(increaseButton);
        }
    }

    private void EnableButton(GameObject buttonToEnable) {
        buttonToEnable.GetComponent<BoxCollider>().enabled = true;
        buttonToEnable.GetComponent<UISprite>().color = Color.white;
    }

    private void DisableButton(GameObject buttonToDisable) {
        buttonToDisable.GetComponent<BoxCollider>().enabled = false;
        buttonToDisable.GetComponent<UISprite>().color = Color.gray;
    }

    public void TipToDealer() {
        DealerManagerScript.instance.TipToDealer(tipAmount);
        gameObject.SetActive(false);
    }
}
