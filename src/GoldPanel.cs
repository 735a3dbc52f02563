/*
 * Shows the player's global gold count in the child label named CountText and animates changes to
 * it. Awake subscribes to resource-collected and user-changed events and loads the plus popup
 * prefab, and Start finds the label and snaps it to the current gold. A gold collection spawns a
 * popup for any gain and tweens the number toward the new total. A user change cancels any tween
 * and snaps the label instead. The plus button asks the event manager to open the shop form on its
 * gold tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldPanel : MonoBehaviour
{
    const float CHANGE_SPEED = 0.01f;
    const float MAX_TIME = 5f;

    Text _countText;
    /// <summary>
    /// _count is the target total, while _currentCount is the value last written to the label,
    /// which lags behind it during a tween.
    /// </summary>
    int _count;
    int _currentCount;
    private GameObject _heartDockPlusPopupPrefab;

    private void Awake()
    {
        EventManager.OnResourceCollectedGlobalEvent += OnResourceCollectedGlobal;
        EventManager.OnUserChangedEvent += OnUserChanged;
        _heartDockPlusPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/HeartDockPlusPopup", typeof(GameObject)) as GameObject;
    }

    void OnDestroy()
    {
        EventManager.OnResourceCollectedGlobalEvent -= OnResourceCollectedGlobal;
        EventManager.OnUserChangedEvent -= OnUserChanged;
    }

    private void OnUserChanged(EventData e)
    {
        SetCountForce(Singleton<GameManager>.Instance.Player.GetGoldCountGlobal());
    }

    private void OnResourceCollectedGlobal(EventData e)
    {
        ResourceType type = (ResourceType)e.Data["type"];

        if (type != ResourceType.Gold)
            return;

        int newCount = Singleton<GameManager>.Instance.Player.GetGoldCountGlobal();

        // Plus some gold
        int added = newCount - _count;
        if (added > 0)
        {
            GameObject element = GameObject.Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity);
            element.GetComponent<HeartDockPlusPopup>().SetAmount(added);
            element.GetComponent<HeartDockPlusPopup>().StartAnimation();
            element.transform.SetParent(transform, false);
            element.transform.localPosition = new Vector3(0f, -45f, 0f);
            element.transform.SetAsLastSibling();
        }

        SetCount(newCount);
    }

    // Use this for initialization
    void Start ()
    {
        _countText = transform.Find("CountText").GetComponent<Text>();
        SetCountForce(Singleton<GameManager>.Instance.Player.GetGoldCountGlobal());
    }

    void SetCountForce(int count)
    {
        // The tween is cancelled first so that its next update cannot overwrite the snapped value.
        LeanTween.cancel(gameObject);
        _count = count;
        UpdateCount(count);
    }

    void UpdateCount(int count)
    {
        _countText.text = count.ToString();
        _currentCount = count;
    }

    void SetCount(int count)
    {
        _count = count;

        GameObject go = gameObject;
        LeanTween.cancel(go);

        // The duration grows with the gap and is capped by MAX_TIME; for example, going from 100
        // to 350 takes 2.5 s, and a gap of 1000 is cut from 10 s to 5 s.
        float time = CHANGE_SPEED * Mathf.Abs(_count - _currentCount);

        if (time > MAX_TIME)
            time = MAX_TIME;

        // Each update truncates the tweened float to an int before writing it, so the label only
        // ever shows whole numbers.
        LeanTween.value(go, _currentCount, _count, time).setOnUpdate(
            (float val) =>
            {
                UpdateCount((int)val);
            }
            );
    }

    public void PlusButtonOnClick()
    {
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["tab"] = "gold";
        eventData.Data["form"] = UIConsts.FORM_ID.SHOP;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }
}
