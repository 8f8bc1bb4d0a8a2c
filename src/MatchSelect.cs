/*
 * Drives the pick-a-card moment at match start: three of the player's team members are shown as
 * cards, the player has under five seconds to tap one, and the choice is sent to the server as
 * "selectMatchTM". Setup fills the cards and starts CardsAnim, which resets the timer; Update then
 * counts the timer down and calls Close once it runs out. OnCardClick and Close share canClick and
 * selectedCard, and all motion is done with DOTween.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MatchSelect : MonoBehaviour
{
    public GameData gameData;
    public TMCardsUi[] cards;

    public float cardsPos = 350f;
    private float animTime = .4f;

    public Image timerFill;
    public Transform timer;
    public TextMeshProUGUI timerText;

    public RectTransform chanceTitle;
    public TextMeshProUGUI chanceText;

    /// <summary>
    /// True only while the cards rest in place, from the end of CardsAnim's move until a click or
    /// Close.
    /// </summary>
    bool canClick = false;
    int selectedCard;

    /// <summary>
    /// Seconds left on the pick timer, counting down from 4.8.
    /// </summary>
    float spendedTime;

    /// <summary>
    /// Lets Close run once per round when the timer passes zero.
    /// </summary>
    bool newState;
    public void Setup(int[] tmIndexes)
    {
        // Exactly three cards are filled, so tmIndexes needs at least three entries, each a valid
        // index into the team's member list.
        SetUpCards(0, tmIndexes[0]);
        SetUpCards(1, tmIndexes[1]);
        SetUpCards(2, tmIndexes[2]);
        StartCoroutine(CardsAnim());
    }

    void SetUpCards(int cardIndex, int teamIndex)
    {
        // Maps a card slot to a team member: the index gives a member id, and the id looks up the
        // loaded member data.
        string tmID = gameData.myProfile.team.members[teamIndex];
        TeamMemberM tmM = gameData.myProfile.team.membersData[tmID];
        cards[cardIndex].Setup(tmM);
    }

    void Update()
    {
        spendedTime -= Time.deltaTime;
        if (spendedTime < 0)
        {
            if (newState)
            {
                newState = false;
                Close();
            }
        }
        else
        {
            // The bar is scaled against five seconds: at 4.8 it is 0.96 full and the text reads
            // "4", because the cast truncates.
            timerFill.fillAmount = spendedTime / 5f;
            timerText.text = ((int)spendedTime).ToString();
        }
    }

    /// <summary>
    /// Every card is reset below the centre, scaled out and turned at random, then flown to x =
    /// -cardsPos, 0, cardsPos and turned upright over 0.7 s. Clicks stay blocked until the 0.4 s
    /// move ends.
    /// </summary>
    IEnumerator CardsAnim()
    {
        canClick = false;
        timer.DOScale(1, 0.5f);

        newState = true;
        spendedTime = 4.8f;

        cards[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -250);
        cards[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -250);
        cards[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -250);

        cards[0].animContainer.transform.localScale = Vector3.zero;
        cards[1].animContainer.transform.localScale = Vector3.zero;
        cards[2].animContainer.transform.localScale = Vector3.zero;

        cards[0].transform.localRotation = Quaternion.Euler(0, Random.Range(0,360), 0);
        cards[1].transform.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
        cards[2].transform.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);

        cards[0].transform.localScale = Vector3.one;
        cards[1].transform.localScale = Vector3.one;
        cards[2].transform.localScale = Vector3.one;

        cards[0].GetComponent<RectTransform>().DOAnchorPos(new Vector2(-cardsPos,0), animTime);
        cards[1].GetComponent<RectTransform>().DOAnchorPos(new Vector2(0,0), animTime);
        cards[2].GetComponent<RectTransform>().DOAnchorPos(new Vector2(cardsPos,0), animTime);

        cards[0].transform.DOLocalRotate(Vector3.zero, animTime+0.3f);
        cards[1].transform.DOLocalRotate(Vector3.zero, animTime + 0.3f);
        cards[2].transform.DOLocalRotate(Vector3.zero, animTime + 0.3f);


        yield return new WaitForSeconds(animTime);
        canClick = true;

        cards[0].animContainer.transform.DOScale(Vector3.one, 0.1f);
        cards[1].animContainer.transform.DOScale(Vector3.one, 0.1f);
        cards[2].animContainer.transform.DOScale(Vector3.one, 0.1f);
    }
    public void OnCardClick(int cardIndex)
    {
        if (!canClick)
        {
            return;
        }
        // Unity's integer Range excludes the top value, so the shown bonus is 33 to 64; it is only
        // displayed and is not sent.
        int chance = Random.Range(33,65);
        chanceText.text = "+ " +chance.ToString() + " %";
        timer.DOScale(0, 0.5f);
        chanceTitle.DOAnchorPos(new Vector2(0, 450), 0.5f);
        chanceTitle.DOScale(1, 0.5f);
        canClick = false;
        selectedCard = cardIndex;
        // Every other card shrinks and drops to y = -700, while the chosen card grows to 1.2 near
        // the centre.
        for (int i = 0; i < cards.Length; i++)
        {
            if (i != cardIndex)
            {
                cards[i].transform.DOScale(0, 0.5f);
                cards[i].GetComponent<RectTransform>().DOAnchorPos(new Vector2(0,-700), 1.5f);
            }
        }
        cards[cardIndex].transform.DOScale(1.2f, 0.5f);
        cards[cardIndex].GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 25), 0.5f);

        // Sends the card slot (0 to 2), not the team index that was given to Setup.
        MatchManager.Instance.SocketReference.Emit("selectMatchTM", new JSONObject(JsonUtility.ToJson(new SelectMatchTmM() { tmIndex = cardIndex })));
    }

    public void Close()
    {
        timer.DOScale(0, 0.5f);
        chanceTitle.DOScale(0, 0.5f);
        chanceTitle.DOAnchorPos(new Vector2(0, 330), 0.5f);
        canClick = false;
        for (int i = 0; i < cards.Length; i++)
        {
            Sequence sequence = DOTween.Sequence();
            // The chosen card pulses to 1.3 before shrinking; with no click in this round,
            // selectedCard keeps its earlier value, which is 0 at first.
            if(i == selectedCard)
            {
                sequence.Append(cards[i].transform.DOScale(1.3f, 0.2f));
            }
            sequence.Append(cards[i].transform.DOScale(0, 0.5f));
            Sequence sequence2 = DOTween.Sequence();
            // Each card is pulled to the centre in 0.2 s, then dropped below the screen over 1.5
            // s.
            sequence2.Append(cards[i].GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.2f));
            sequence2.Append(cards[i].GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -700), 1.5f));
        }
    }
}

/// <summary>
/// Payload of "selectMatchTM", serialised with JsonUtility.
/// </summary>
[System.Serializable]
public class SelectMatchTmM
{
    public int tmIndex;
}
