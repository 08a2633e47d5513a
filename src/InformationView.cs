/*
 * Each time the table info popup opens, it shows the room's boot amount and a maximum bet derived
 * from it. It also shows the number of players and the name of the player with the most chips won.
 */
using UnityEngine;
using System.Collections.Generic;
using tag.network.appwarp;

public class InformationView : MonoBehaviour 
{
	public UILabel betAmount;
	public UILabel maxBetAmount;
	public UILabel noOfActivePlayers;
	public UILabel TopGainer;
	
	Dictionary<int, long> playerChips;
	List<int> indexList;
	int playerCount;

	// Use this for initialization
	void Start () 
	{
        playerChips = new Dictionary<int, long>();
	    indexList = new List<int>();
	}
	
	void OnEnable()
	{
		betAmount.text = NetworkManager.Instance.currentRoomProperty [Constants.ROOM_PROP_BOOT_AMOUNT].ToString ();
        // Parses the label it just set, so a boot amount that is not a whole int throws here.
        maxBetAmount.text = GetMaxBetAmount(int.Parse(betAmount.text)).ToString();
        playerCount = GameManager.Instance.playerList.Count;
        noOfActivePlayers.text = playerCount.ToString();
		TopGainer.text = retriveDataForPlayerChips ();
	}

	public void OnClose()
	{
		InGameUIManagerScript.instance.maskPanel.SetActive(false);
		this.gameObject.SetActive (false);
	}

	public int GetMaxBetAmount(int betAmount)
	{

		// Three doublings make the maximum eight times the boot: 100 gives 800.
		for (int p = 0; p < 3; p++)
			betAmount = betAmount * 2;
		return betAmount;
	}

	public string retriveDataForPlayerChips()
	{
      
        string firstPlayerName = string.Empty;
        long topPoints = 0;
		for (int i = 0; i < PlayerManager.Instance.allPlayersList.Count; i++)
		{
			// The strict comparison keeps the first player on a tie, and if nobody has won more
			// than 0 the name stays empty.
			if(PlayerManager.Instance.allPlayersList[i].chipsWon > topPoints)
			{
				firstPlayerName = PlayerManager.Instance.allPlayersList[i].playerName;
				topPoints = PlayerManager.Instance.allPlayersList[i].chipsWon;
			}
		}

		return firstPlayerName;
	}

    public void addToPlayerChipsList(int id, long chips)
    {
        // Dictionary.Add throws on a repeated id. Once the count reaches the player total read at
        // enable, getHighestWonPlayer runs.
        indexList.Add(id);
        playerChips.Add(id, chips);
        if (playerChips.Count == playerCount)
        {
            getHighestWonPlayer();
        }
    }

    public void getHighestWonPlayer()
    {
        

       
    }
}
