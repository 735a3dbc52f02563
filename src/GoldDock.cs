/*
 * Shows the player's global gold count and animates it toward new values. Start sets the number at
 * once from the user settings. Each gold resource event reads the player's global gold, spawns a
 * plus popup showing any increase, and counts the label from the displayed value to the new one.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldDock : MonoBehaviour
{
    private const float CHANGE_SPEED = 0.01f;
    private const float MAX_TIME = 5f;

    private Text _countText;
    private GameObject _heartDockPlusPopupPrefab;
    /// <summary>
    /// _count holds the target value and _currentCount holds the value currently shown, which lags
    /// behind during a tween.
    /// </summary>
    private int _count;
    private int _currentCount;
    
    private void Awake()
    {
        EventManager.OnResourceCollectedGlobalEvent += OnResourceCollectedGlobal;
        _heartDockPlusPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/HeartDockPlusPopup", typeof(GameObject)) as GameObject;
    }

    private void OnDestroy()
    {
        EventManager.OnResourceCollectedGlobalEvent -= OnResourceCollectedGlobal;
    }

    private void OnResourceCollectedGlobal(EventData e)
    {
        var type = (ResourceType)e.Data["type"];
        if (type != ResourceType.Gold)
            return;

        int resourceCount = Singleton<GameManager>.Instance.Player.GetGoldCountGlobal();
        int changedCount = resourceCount - _count;
        // A decrease or no change spawns no popup but still updates the label.
        if (changedCount > 0)
        {
            GameObject powerup = Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity);
            powerup.GetComponent<HeartDockPlusPopup>().SetAmount(changedCount);
            powerup.GetComponent<HeartDockPlusPopup>().StartAnimation();
            powerup.transform.SetParent(transform, false);
            powerup.transform.localPosition = new Vector3(-45, -10, 0);
            powerup.transform.SetAsLastSibling();
        }

        SetCount(resourceCount);
    }

    private void Start()
    {
        _countText = transform.Find("CountText").GetComponent<Text>();

        SetCountForce(Singleton<GameManager>.Instance.Settings.User.GetGoldCountGlobal());
    }

    private void SetCountForce(int count)
    {
        LeanTween.cancel(gameObject);
        _count = count;
        UpdateCount(count);
    }

    private void UpdateCount(int count)
    {
        _countText.text = count.ToString();
        _currentCount = count;
    }

    private void SetCount(int count)
    {
        _count = count;

        GameObject obj = gameObject;
        LeanTween.cancel(obj);

        // Each unit of difference takes 0.01 seconds, capped at five seconds: a change of 120
        // takes 1.2 seconds, while a change of 1000 would take 10 and is cut to 5.
        float changeTime = CHANGE_SPEED * Mathf.Abs(_count - _currentCount);
        if (changeTime > MAX_TIME)
            changeTime = MAX_TIME;
        LeanTween.value(obj, _currentCount, _count, changeTime).setOnUpdate((float val) =>
            {
                // The cast drops the fraction, so the intermediate values shown are truncated.
                UpdateCount((int) val);
            });
    }

    public void PlusButtonOnClick()
    {
        EventData eventData = new EventData("OnOpenFormNeededEvent"); 
        // Opens the shop form on its gold tab through the event manager.
        eventData.Data["tab"] = "gold";
        eventData.Data["form"] = UIConsts.FORM_ID.SHOP;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }
}
