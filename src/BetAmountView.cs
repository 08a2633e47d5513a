/*
 * Maps a slider position onto a fixed ladder of boot amounts and shows that amount and eight times
 * it as the max bet. It dims the create button, and refuses to start a private table, unless the
 * displayed chip total covers that max.
 */
using UnityEngine;

public class BetAmountView : MonoBehaviour {
	//UI
	public UISlider amountSlider;
	public UILabel betAmountValue;
	public UILabel maxBetAmountValue;
	public UILabel potLimitValue;

	public UISprite createTableButton;

	private int[] totalBetAmounts = {20, 50, 100, 500, 750, 1000, 5000, 10000, 20000, 50000};

	void Start () {
		
	}

	public void OnClose(){
		gameObject.SetActive(false);
	}

	public void OnChangeAmount(){		
		// Slider 0.35 gives ceil(3.5) = 4, which is decremented to index 3 (500); slider 0 gives 0
		// and stays at index 0.
		int amountIndex = int.Parse(Mathf.Ceil(amountSlider.value * totalBetAmounts.Length).ToString());

		if (amountIndex > 0){
			amountIndex--;
		}

		betAmountValue.text = totalBetAmounts[amountIndex].ToString();

		maxBetAmountValue.text = GetMax(totalBetAmounts[amountIndex]).ToString();
		
		if (long.Parse(FBSceneInfoManager.getInstance().totalChips.text) >= long.Parse(maxBetAmountValue.text)){
			createTableButton.alpha = 1f;
		}else {
			createTableButton.alpha = 0.5f;
		}
	}

	public void OnCreateTable(){
		// Dimming the button does not block clicks, so the chip check is repeated here.
		if (long.Parse(FBSceneInfoManager.getInstance().totalChips.text) >= long.Parse(maxBetAmountValue.text)){
			Consts.isPlayPrivate = true;
			Consts.privateTableBootAmount = long.Parse(betAmountValue.text);
			FBSceneInfoManager.getInstance().loadNextLevel();
		}
	}

	/// <summary>
	/// Three doublings, so 100 becomes 800.
	/// </summary>
	private int GetMax(int _val){
		for (int i = 0; i < 3; i++)
		{
			_val = _val * 2;
		}

		return _val;
	}
}
