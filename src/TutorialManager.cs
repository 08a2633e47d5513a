/*
 * Runs a scripted two-seat card tutorial between the player and a robot, using TextMesh labels and
 * sprite cards. Taking the seat starts a countdown, collects a 1000 boot from each side and deals
 * one high card each. The higher rank takes the first turn, with suit breaking ties. A middle card
 * is then dealt, and each turn deals a card to the side holding it. The first card matching the
 * middle card's rank wins for that side. The robot bets after a random delay; the player bets or
 * packs through the bet panel, or times out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour {
    public GameObject seatObject;
    public GameObject playerObject;
    public Transform arrow;
    public TextMesh messageText;
    public TextMesh potAmountText;

    public GameObject robotObject;

    public TextMesh robotAmountText;
    public TextMesh playerAmountText;

    public List<Sprite> cards;
    public List<Sprite> heart;
    public List<Sprite> flower;
    public List<Sprite> diamond;
    public List<Sprite> spade;

    public TextMesh playerStatusMessage;
    public TextMesh robotStatusMessage;

    public Transform playerCardParent;
    public Transform robotCardParent;

    private int countDownTimer;

    public GameObject cardPrefab;
    /// <summary>
    /// Each dealt card is stored as the suit digit followed by the rank, e.g. suit 2 and rank 11
    /// give "211". Because the suit is always one digit, entries stay unique. The list blocks
    /// repeats, and CompareCard reads its first two entries.
    /// </summary>
    public List<string> GeneratedNumbers;
    /// <summary>
    /// Set by the suit switch to one of the four suit lists. Each list is indexed by rank 0 to 12.
    /// </summary>
    private List<Sprite> currentList;

    public List<GameObject> currentCards;

    public GameObject panelBet;
    public GameObject winnerAnimation;
    public GameObject panelGameComplete;

    /// <summary>
    /// Rank of the middle card; any later dealt card with this rank ends the game.
    /// </summary>
    private int middleCardNumber;

    /// <summary>
    /// 0 means the robot and 1 the player. SetStatusMessage and MoveBetAmountToPot use the same
    /// numbering.
    /// </summary>
    public int currentTurn;
    private int currentbetAmount;
    public UILabel betAmount;

    public GameObject increseButton;
    public GameObject decreseButton;

    public GameObject panelTimer;
    public UITexture timerImage;
    /// <summary>
    /// Set when a matching card is dealt, so MoveCard starts no further timer or turn.
    /// </summary>
    private bool isGameOver;
    private bool isSeated;

	void Start () {
        GeneratedNumbers = new List<string>();
        currentbetAmount = 1000;
        // The bet starts at 1000 with decrease dimmed and increase usable.
        ActiveDeactiveButton(decreseButton,increseButton);
	}

    public void OnBack() {
        if (FB.IsLoggedIn) {
            Application.LoadLevel((int)GameLevel.Home);
        }
        else {
            Application.LoadLevel((int)GameLevel.Login);
        }
    }

    /// <summary>
    /// Fills the timer image over about ten seconds, because i grows by a tenth of deltaTime each
    /// frame, and turns it red past three quarters. If the timer completes, the player's status
    /// reads TimeOut and the robot wins. The coroutine is started by name, so OnChal and OnPack can
    /// stop it with the string form of StopCoroutine.
    /// </summary>
    IEnumerator StartTimer() {
        timerImage.color = Color.green;
        float i = 0;
        while (i < 1) {
            i += Time.deltaTime / 10;
            timerImage.fillAmount = Mathf.Lerp(0, 1, i);
            if (i > 0.75f) {
                timerImage.color = Color.red;
            }
            yield return 0;
        }
        StartCoroutine(SetStatusMessage(1, "TimeOut"));
        PlayWinnerAnimation(robotObject.transform.position);
    }

    /// <summary>
    /// Places the current bet for whichever side holds the turn and passes the turn to the other
    /// side. The next card is dealt a second later through StartRound.
    /// </summary>
    public void OnChal() {
        StopCoroutine("StartTimer");
        timerImage.fillAmount = 0;

        // At the 8000 ceiling both bet buttons are dimmed. Below it, decrease is dimmed and
        // increase made usable, so the bet can climb one step per turn: 1000, 2000, 4000, 8000.
        if (currentbetAmount == 8000) {
            ActiveDeactiveButton(increseButton);
            ActiveDeactiveButton(decreseButton);
        }
        else {
            ActiveDeactiveButton(decreseButton,increseButton);
        }

        panelBet.SetActive(false);
        betAmount.text = currentbetAmount.ToString();
        StartCoroutine(SetStatusMessage(currentTurn, "Chaal"));
        StartCoroutine(MoveBetAmountToPot(currentTurn, 1000));

        if (currentTurn == 0)
            currentTurn = 1;
        else {
            currentTurn = 0;
        }
        // The one second delay lets the bet label and status message start before the next card is
        // dealt.
        Invoke("StartRound", 1);
    }

    public void OnIncrese() {
        // Doubling dims increase and enables decrease, so within one turn the bet only toggles
        // between two values, e.g. 1000 and 2000.
        currentbetAmount = currentbetAmount * 2;
        ActiveDeactiveButton(increseButton, decreseButton);
        betAmount.text = currentbetAmount.ToString();
    }

    public void OnDecrese() {
        currentbetAmount = currentbetAmount / 2;
        ActiveDeactiveButton(decreseButton, increseButton);
        betAmount.text = currentbetAmount.ToString();
    }

    /// <summary>
    /// Packing hands the win to the robot at once.
    /// </summary>
    public void OnPack() {
        StopCoroutine("StartTimer");
        PlayWinnerAnimation(robotObject.transform.position);
    }

    public void OnPlayAgain() {
        // Reloading the current scene resets every field, list and card.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void OnMainMenu() {
        Application.LoadLevel((int)GameLevel.Splash);
    }

    /// <summary>
    /// The optional second button is enabled at full opacity, and the first is then disabled and
    /// drawn at alpha 100 of 255. Because the first is handled last, passing the same button twice
    /// leaves it disabled.
    /// </summary>
    void ActiveDeactiveButton(GameObject buttonToDeactive, GameObject buttonToActive = null) {
        if (buttonToActive != null) {
            buttonToActive.GetComponent<UIButton>().enabled = true;
            buttonToActive.GetComponent<UITexture>().color = new Color32(255, 255, 255, 255);
        }
        buttonToDeactive.GetComponent<UIButton>().enabled = false;
        buttonToDeactive.GetComponent<UITexture>().color = new Color32(255, 255, 255, 100);
    }

    public void OnSeat() {
        if (isSeated)
            return;
        isSeated = true;
        seatObject.SetActive(false);
        playerObject.SetActive(true);
        arrow.gameObject.SetActive(false);
        // The loop runs while the value is 0 or more, so starting at 1 shows "1" and then "0",
        // taking two seconds.
        countDownTimer = 1;

        StartCoroutine(CountDownTimer());

    }

    IEnumerator CountDownTimer() {

        while (countDownTimer >= 0) {

            messageText.text = "Starting Game in : " + countDownTimer;
            countDownTimer--;
            yield return new WaitForSeconds(1);
        }

        messageText.text = "Collecting Boot Amount of 1000";
        CollectBootAmount();
    }
    

    void CollectBootAmount() {
        // The balance labels are the only stored amounts, so each is parsed, reduced by 1000 and
        // written back.
        robotAmountText.text = string.Empty + (long.Parse(robotAmountText.text) - 1000);
        playerAmountText.text = string.Empty + (long.Parse(playerAmountText.text) - 1000);
        StartCoroutine(MoveBetAmount(playerAmountText.transform.position, "1000"));
        StartCoroutine(MoveBetAmount(robotAmountText.transform.position, "1000"));

        StartCoroutine(DealHighCards());
    }

    /// <summary>
    /// Clones messageText as a floating label and eases it toward the pot. i grows by a tenth of
    /// deltaTime until it reaches 0.17, about 1.7 seconds at any frame rate. Each of the two calls
    /// sets the pot to 2000, the sum of both boots, so the order in which they finish does not
    /// matter.
    /// </summary>
    IEnumerator MoveBetAmount(Vector3 pos, string textValue) {
        GameObject amount = Instantiate(messageText.gameObject,pos,Quaternion.identity) as GameObject;
        amount.GetComponent<TextMesh>().text = textValue;
        float i = 0;
        while (i < 0.17f) {
            i += Time.deltaTime * 0.10f;
            amount.transform.position = Vector3.Lerp(amount.transform.position, potAmountText.transform.position, i);
            yield return 0;
        }
        potAmountText.text = "2000";
        Destroy(amount);
    }

    /// <summary>
    /// The 2.5 second wait lets the boot labels reach the pot first. The final 2 second wait lets
    /// both cards finish their one-second slide before they are compared. The robot's card is
    /// always generated first, which CompareCard relies on.
    /// </summary>
    IEnumerator DealHighCards() {
        yield return new WaitForSeconds(2.5f);
        GenerateCard(robotCardParent.transform.position);

        yield return new WaitForSeconds(.5f);
        GenerateCard(playerCardParent.transform.position);

        yield return new WaitForSeconds(2);
        CompareCard();
    }

    /// <summary>
    /// Shows the hidden card and eases it to its seat, taking about one second.
    /// </summary>
    IEnumerator DecidePlayerTurn(Transform cardToMove,Vector3 cardPosition) {
        cardToMove.gameObject.SetActive(true);
        float i = 0;
        while(i < 1){
            i += Time.deltaTime;
            cardToMove.position = Vector3.Lerp(cardToMove.position, cardPosition, i);
            yield return 0;
        }
    }

    void GenerateCard(Vector3 positionToMove) {
        int suit = Random.Range(0, 4);
        int rank = Random.Range(0,13);

        string _currentNumber = suit.ToString() + rank.ToString();

        // Redraws until the suit and rank pair is absent from GeneratedNumbers, so no tracked card
        // is dealt twice.
        while (GeneratedNumbers.Contains(_currentNumber)) {
            suit = Random.Range(0, 4);
            rank = Random.Range(0, 13);
            _currentNumber = suit.ToString() + rank.ToString();
        }
        GeneratedNumbers.Add(_currentNumber);

        switch (suit) {
            case 0:
                currentList = heart;
                break;
            case 1:
                currentList = flower;
                break;
            case 2:
                currentList = diamond;
                break;
            case 3:
                currentList = spade;
                break;
        }

        GameObject card = Instantiate(cardPrefab.gameObject, potAmountText.transform.position, Quaternion.identity) as GameObject;
        card.GetComponent<SpriteRenderer>().sprite = currentList[rank];
        card.SetActive(false);
        // Kept in currentCards so the two high cards can be destroyed before the rounds begin.
        currentCards.Add(card);
        StartCoroutine(DecidePlayerTurn(card.transform, positionToMove));
    }

    /// <summary>
    /// Entry 0 is the robot's card and entry 1 the player's. The higher rank wins, and on equal
    /// rank the higher suit index wins. Example: robot "27" and player "37" both have rank 7; suit
    /// 3 beats 2, so the player starts with currentTurn 1.
    /// </summary>
    void CompareCard() {
        int robotSuit = int.Parse(GeneratedNumbers[0].Substring(0, 1));
        int robotRank = int.Parse(GeneratedNumbers[0].Substring(1));
        int playerSuit = int.Parse(GeneratedNumbers[1].Substring(0, 1));
        int playerRank = int.Parse(GeneratedNumbers[1].Substring(1));

        if (robotRank == playerRank) {
            if (robotSuit > playerSuit) {
                currentTurn = 0;
                WinnerDecide("Robot");
            }
            else {
                currentTurn = 1;
                WinnerDecide("Player");
            }
        }
        else if (robotRank > playerRank) {
            currentTurn = 0;
            WinnerDecide("Robot");
        }
        else {
            currentTurn = 1;
            WinnerDecide("Player");
        }
    }

    void WinnerDecide(string name) {
        // Removes all entries except the last. With the two high cards this drops only the
        // robot's, so the player's high card stays excluded from later deals.
        GeneratedNumbers.RemoveRange(0, GeneratedNumbers.Count - 1);
        messageText.text = name + " is having high card";
        StartCoroutine(WaitForSomeTimeForStartRound());
    }

    /// <summary>
    /// Deals a visible card from the pot using the same no-repeat draw. With isMiddleCard it
    /// records the rank. Otherwise a card whose rank equals middleCardNumber ends the game for the
    /// side holding currentTurn, which is the side receiving the card. The win is decided as soon
    /// as the card is spawned, while MoveCard is still sliding it.
    /// </summary>
    void GenerateCardDynamic(Vector3 pos, bool isMiddleCard = false) {
        int suit = Random.Range(0, 4);
        int rank = Random.Range(0,13);

        string _currentNumber = suit.ToString() + rank.ToString();

        while (GeneratedNumbers.Contains(_currentNumber)) {
            suit = Random.Range(0, 4);
            rank = Random.Range(0, 13);
            _currentNumber = suit.ToString() + rank.ToString();
        }

        GeneratedNumbers.Add(_currentNumber);

        if (isMiddleCard)
            middleCardNumber = rank;

        switch (suit) {
            case 0:
                currentList = heart;
                break;
            case 1:
                currentList = flower;
                break;
            case 2:
                currentList = diamond;
                break;
            case 3:
                currentList = spade;
                break;
        }

        GameObject card = Instantiate(cardPrefab.gameObject, potAmountText.transform.position, Quaternion.identity) as GameObject;
        card.GetComponent<SpriteRenderer>().sprite = currentList[rank];
        
        StartCoroutine(MoveCard(card.transform, pos,isMiddleCard));
        if (!isMiddleCard) {
            if (rank == middleCardNumber) {
                isGameOver = true;
                if (currentTurn == 0) {
                    messageText.text = "Robot Won The Game";
                    PlayWinnerAnimation(robotObject.transform.position);
                }
                else {
                    messageText.text = "You Won The Game";
                    PlayWinnerAnimation(playerObject.transform.position);
                }
            }
        }
    }

    IEnumerator MoveCard(Transform card, Vector3 positionForMove, bool isMiddleCard) {
        // A card dealt later gets a lower z from the larger GeneratedNumbers count than earlier
        // cards.
        positionForMove.z = GeneratedNumbers.Count*-0.1f;
        float _i = 0;
        while (_i < 1) {
            // _i grows by half of deltaTime, so the slide lasts about two seconds.
            _i += Time.deltaTime * 0.5f;
            card.transform.position = Vector3.Lerp(card.transform.position, positionForMove, _i);
            yield return 0;
        }
        // After a dealt card that did not end the game, the turn timer starts. The robot answers
        // with OnChal after 2, 3 or 4 whole seconds, because integer Random.Range excludes 5. The
        // player gets the bet panel instead.
        if (!isGameOver && !isMiddleCard) {
            StartCoroutine("StartTimer");
            if (currentTurn == 0) {
                yield return new WaitForSeconds(Random.Range(2, 5));
                OnChal();
            }
            else if (currentTurn == 1) {
                panelBet.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Clears both high cards and deals the middle card to Vector3.up. A second later it starts the
    /// first round with the turn CompareCard chose.
    /// </summary>
    IEnumerator WaitForSomeTimeForStartRound() {
        yield return new WaitForSeconds(1);
        Destroy(currentCards[1]);
        Destroy(currentCards[0]);
        GenerateCardDynamic(Vector3.up,true);
        yield return new WaitForSeconds(1);
        messageText.text = string.Empty;
        StartRound();
    }

    /// <summary>
    /// Shows the timer panel and deals to the robot's seat on turn 0, otherwise to the player's
    /// seat.
    /// </summary>
    private void StartRound(){
        panelTimer.SetActive(true);
        if (currentTurn == 0){
            GenerateCardDynamic(robotCardParent.position);
        }
        else{
            GenerateCardDynamic(playerCardParent.position);
        }
    }

    /// <summary>
    /// Ends play: it clears and hides the timer, places the winner effect over the winning seat,
    /// hides the bet panel and shows the game-complete panel.
    /// </summary>
    private void PlayWinnerAnimation(Vector3 position) {
        timerImage.fillAmount = 0;
        panelTimer.SetActive(false);
        winnerAnimation.transform.position = position;
        winnerAnimation.SetActive(true);
        panelBet.SetActive(false);
        panelGameComplete.SetActive(true);
    }

    /// <summary>
    /// After one frame it shows the message. The robot's message clears after 1.5 seconds, while
    /// the player's stays until it is replaced.
    /// </summary>
    IEnumerator SetStatusMessage(int turn, string message) {
        yield return 0;
        if (turn == 0) {
            robotStatusMessage.text = message;
            yield return new WaitForSeconds(1.5f);
            robotStatusMessage.text = string.Empty;
        }
        else {
            playerStatusMessage.text = message;
        }
    }

    /// <summary>
    /// Deducts currentbetAmount from the betting side's label at once. A clone of messageText then
    /// floats from that seat toward the pot for about 1.4 seconds, since i grows by a quarter of
    /// deltaTime up to 0.35. When it arrives, the bet is added to the pot label.
    /// </summary>
    IEnumerator MoveBetAmountToPot(int id, long betAmount) {
        yield return 0;
        Vector3 pos;
        if (id == 0) {
            pos = robotObject.transform.position;
            robotAmountText.text = (int.Parse(robotAmountText.text) - currentbetAmount).ToString();
        }
        else {
            pos = playerObject.transform.position;
            playerAmountText.text = (int.Parse(playerAmountText.text) - currentbetAmount).ToString();
        }
        pos.z = -5;
        GameObject bet = Instantiate(messageText.gameObject, pos, Quaternion.identity) as GameObject;
        bet.GetComponent<TextMesh>().text = string.Empty + currentbetAmount;
        float i = 0;
        while (i < 0.35f) {
            i += Time.deltaTime * 0.25f;
            bet.transform.position = Vector3.Lerp(bet.transform.position, potAmountText.transform.position, i);
            yield return 0;

        }
        potAmountText.text = (int.Parse(potAmountText.text) + currentbetAmount).ToString();
        Destroy(bet);
    }

}
