/*
 * A memory-game card that flips with a two-stage iTween scale animation and reports itself to its
 * MemoryGame controller. All cards are disabled while it turns, and its sprite swaps at the
 * halfway point. At the end the cards are re-enabled, and a card flipped with SendInfo joins
 * SelectedCards; the second selection triggers EvaluatePair.
 */
using UnityEngine;
using UnityEngine.UI;


public class CardScript : MonoBehaviour
{
    public CardPhase phase;
    public Sprite front;
    public Sprite back;

    public int cardID;

    public MemoryGame Controller;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClickListener);
    }

    public enum CardPhase
    {
        front,back
    }

    public void OnClickListener()
    {
        Flip(true,false);
    }

    /// <summary>
    /// The first tween squeezes x to 0 over 0.5 s. The second waits 0.5 s, calls ChangeImage while
    /// the card is edge-on, then grows it back over 0.5 s, for 1 s in all.
    /// </summary>
    public void Flip(bool SendInfo,bool EnableAtTheEnd)
    {
        Controller.DisableCards();
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0, 1, 1), "time", 0.5f, "easetype", iTween.EaseType.easeInCubic));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "delay", 0.5f, "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "onstart", "ChangeImage", "oncomplete", "OnCompleteFlip", "oncompleteparams", new bool[] { SendInfo, EnableAtTheEnd }));

    }

    void Update()
    {

    }

    public void OnCompleteFlip(bool[] boolParams)
    {
        Controller.EnableCards();
        if (boolParams[0])
        {
            Controller.SelectedCards.Add(this);
            if (Controller.SelectedCards.Count == 2)
            {
                Controller.EvaluatePair();
            }
        }
        // A player click passes false here, so the turned card stays unclickable.
        GetComponent<Button>().interactable = boolParams[1];
    }

    public void ChangeImage()
    {
        if (phase == CardPhase.front)
        {
            GetComponent<Image>().sprite = back;
            phase = CardPhase.back;
        }
        else
        {
            GetComponent<Image>().sprite = front;
            phase = CardPhase.front;
        }
    }
}
