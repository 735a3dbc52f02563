/*
 * Drives one flask on a potion-mixing board. It keeps an integer Amount, draws it by resizing a
 * filler image between per-level heights, and passes pointer down, enter and exit events to its
 * PotionMixingBoard, which decides what they mean. InitFlask sets the target and starting level
 * instantly, and later SetAmount calls animate from the level currently drawn to the new one.
 * Highlight and over images fade with durations scaled by the alpha still to change. The win
 * animation lights the highlight, waits, then pours the flask back to zero.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PotionMixingFlask : MonoBehaviour
{
    public GameObject Obj;
    public Image Filler;
    public GameObject Particles;
    public Image OverImg;
    public Image HighlightImg;
    public int Amount = 0;
    public int NeededAmount;

    public Transform NeededAmountMark;

    public int Id;
    public int MaxAmount;
    public List<float> FillerheightForEachLevel;

    /// <summary>
    /// The level currently drawn, which is fractional while a pour runs. Each new pour starts from
    /// this value, not from Amount.
    /// </summary>
    private float _tempAmount;

    EventTrigger _eventTrigger;
    public PotionMixingBoard Board;

    private const float UN_HIGHLIGHT_TIME = 0.2f;
    private const float HIGHLIGHT_TIME = 0.2f;
    private const float OVER_TIME = 0.2f;
    private const float UN_OVER_TIME = 0.2f;
    public const float WIN_ANIMATION_TIME = 1.6f;
    public const float WIN_HIGHLIGHT_TIME = 0.6f;

    void Start()
    {
        InitTriggers();
    }

    public void InitTriggers()
    {
        // Adds a new EventTrigger on each call, so the three entries go onto a fresh component.
        // GetComponent is used only if AddComponent returned nothing.
        _eventTrigger = gameObject.AddComponent<EventTrigger>();
        if (!_eventTrigger) _eventTrigger = transform.GetComponent<EventTrigger>();
        if (_eventTrigger.triggers == null)
            _eventTrigger.triggers = new List<EventTrigger.Entry>();
        AddEventTrigger(delegate(BaseEventData eventData) { OnDownSelector(eventData); }, EventTriggerType.PointerDown);
        AddEventTrigger(delegate(BaseEventData eventData) { OnEnterSelector(eventData); }, EventTriggerType.PointerEnter);
        AddEventTrigger(delegate(BaseEventData eventData) { OnExitSelector(eventData); }, EventTriggerType.PointerExit);
    }

    public void InitFlask(PotionMixingFlaskData fData, int id)
    {
        Id = id;
        NeededAmount = fData.NeededAmount;
        SetAmountForce(fData.AmountAtStart);

        OnUnHighlight();
        OnUnOver();
    }

    private void SetAmountForce(int amount)
    {
        // Amounts above capacity are logged and ignored, leaving Amount, the drawn level and the
        // mark unchanged. There is no lower-bound check.
        if (amount > MaxAmount)
        {
            Debug.LogError("Flask has capacity " + MaxAmount + ", but you trying to put here " + amount);
            return;
        }

        Amount = amount;

        SetFlaskLevel(Amount);

        // The target mark sits at the filler height for NeededAmount and is placed only here, so a
        // later change to NeededAmount does not move it.
        Vector3 markPos = NeededAmountMark.transform.localPosition;
        markPos.y = Filler.transform.localPosition.y + FillerheightForEachLevel[NeededAmount];
        NeededAmountMark.localPosition = markPos;
    }

    public void SetAmount(int amount)
    {
        // Amount changes at once, so IsCorrect reports the new value before the pour animation
        // ends.
        Amount = amount;

        float valDif = Mathf.Abs(Amount - _tempAmount);
        // Duration grows with distance: going from a drawn level of 1 to 3 with PouringSpeed 0.5
        // takes 2 × 0.5 = 1 second. No capacity check is made here.
        float time = valDif * Board.PouringSpeed;
        MusicManager.playSound("potion_mixing_pouring");
        LeanTween.cancel(Obj);
        LeanTween.value(Obj, _tempAmount, Amount, time)
            .setOnUpdate((val) =>
            {
                SetFlaskLevel(val);
            });
    }

    private void SetFlaskLevel(float amount)
    {
        _tempAmount = amount;

        float newHeight = 0f;

        // Truncation picks the lower level, and the height is interpolated linearly toward the
        // next level. With heights 0, 40, 100 and an amount of 1.5, the height is 40 + (100 − 40)
        // × 0.5 = 70.
        int firstLvl = (int)_tempAmount;

        // At exactly MaxAmount there is no next level, so the last height is used directly instead
        // of reading past the list.
        if (firstLvl == MaxAmount)
        {
            newHeight = FillerheightForEachLevel[MaxAmount];
        }
        else
        {
            int secondLvl = firstLvl + 1;

            float firstHeight = FillerheightForEachLevel[firstLvl];
            float secondHeight = FillerheightForEachLevel[secondLvl];

            newHeight = firstHeight + (secondHeight - firstHeight) * (_tempAmount - firstLvl);
        }

        Filler.rectTransform.sizeDelta = new Vector2(Filler.rectTransform.sizeDelta.x, newHeight);

        if (amount == 0)
        {
            Particles.SetActive(false);
        }
        else
        {
            if (!Particles.activeSelf)
                Particles.gameObject.SetActive(true);

            Vector3 p = Particles.transform.localPosition;
            p.y = Filler.transform.localPosition.y + newHeight;
            Particles.transform.localPosition = p;
        }
    }

    public void OnHighlight()
    {
        GameObject g = HighlightImg.gameObject;

        LeanTween.cancel(g);

        // Scaled by the remaining alpha: from alpha 0.5 the fade takes 0.2 × 0.5 = 0.1 seconds,
        // and from full alpha it takes no time. Starting from the current color also moves RGB to
        // white.
        float time = HIGHLIGHT_TIME * (1 - HighlightImg.color.a);

        LeanTween.value(g, HighlightImg.color, new Color(1, 1, 1, 1), time)
            .setOnUpdate((val) =>
            {
                HighlightImg.color = val;
            });
    }

    public void OnUnHighlight()
    {
        GameObject g = HighlightImg.gameObject;

        float time = UN_HIGHLIGHT_TIME * HighlightImg.color.a;

        LeanTween.cancel(g);
        LeanTween.value(g, HighlightImg.color, new Color(1, 1, 1, 0), time)
            .setOnUpdate((val) =>
            {
                HighlightImg.color = val;
            });
    }

    public void OnOver()
    {
        GameObject g = OverImg.gameObject;

        LeanTween.cancel(g);

        float time = OVER_TIME * (1 - OverImg.color.a);

        LeanTween.value(g, OverImg.color, new Color(1, 1, 1, 1), time)
            .setOnUpdate((val) =>
            {
                OverImg.color = val;
            });
    }

    public void OnUnOver()
    {
        GameObject g = OverImg.gameObject;

        LeanTween.cancel(g);

        float time = UN_OVER_TIME * OverImg.color.a;

        LeanTween.value(g, OverImg.color, new Color(1, 1, 1, 0), time)
            .setOnUpdate((val) =>
            {
                OverImg.color = val;
            });
    }

    public void PlayWinAnimation()
    {
        GameObject g = HighlightImg.gameObject;

        LeanTween.cancel(g);

        // Uses the fixed WIN_HIGHLIGHT_TIME whatever the current alpha, then waits
        // WIN_ANIMATION_TIME before pouring out, about 2.2 seconds in all.
        LeanTween.value(g, HighlightImg.color, new Color(1, 1, 1, 1), WIN_HIGHLIGHT_TIME)
            .setOnUpdate((val) => { 
                HighlightImg.color = val; 
            })
            .setOnComplete(() => { 
                // Invoke finds PourOut by its name string, so renaming that method stops the
                // pour-out without a compile error.
                Invoke("PourOut", WIN_ANIMATION_TIME);
        });
    }

    private void PourOut()
    {
        OnUnHighlight();
        SetAmount(0);
    }

    void OnDownSelector(BaseEventData beventData)
    {
        Board.OnFlaskDown(this);
    }

    void OnEnterSelector(BaseEventData beventData)
    {
        Board.OnFlaskEnter(this);
    }

    void OnExitSelector(BaseEventData beventData)
    {
        Board.OnFlaskExit(this);
    }

    void AddEventTrigger(UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        trigger.AddListener((eventData) => action(eventData) );
        EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
        _eventTrigger.triggers.Add(entry);
    }

    /// <summary>
    /// Compares the committed Amount, not the drawn level, so this can be true while a pour is
    /// still animating.
    /// </summary>
    public bool IsCorrect()
    {
        return Amount == NeededAmount;
    }
}
