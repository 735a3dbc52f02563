using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ui Wrapper for Minigames
/// </summary>
public class MinigameWindow : BaseUIController
{
    public GameObject ButtonClose { get; set; }
    public GameObject ButtonInfo { get; set; }
    public GameObject ButtonRestart { get; set; }
    public PopupTrigger InfoTrigger { get; set; }
    public PopupTrigger CloseTrigger { get; set; }
    public PopupTrigger RestartTrigger { get; set; }

    private GameObject _minigameObj = null;
    private MinigameBase _minigame = null;

    private EMinigameType MinigameType = EMinigameType.None;
    private int _level;
    private int _obstacleId;

    protected override void Awake()
    {
        base.Awake();

        Transform minigameButtons = transform.Find("MinigameButtons");

        ButtonClose = minigameButtons.Find("CloseBack").Find("ButtonClose").gameObject;
        ButtonInfo = minigameButtons.Find("InfoBack").Find("ButtonInfo").gameObject;
        ButtonRestart = minigameButtons.Find("RestartBack").Find("ButtonRestart").gameObject;

        InfoTrigger = ButtonInfo.GetComponent<PopupTrigger>();
        CloseTrigger = ButtonClose.GetComponent<PopupTrigger>();
        RestartTrigger = ButtonRestart.GetComponent<PopupTrigger>();

        EventManager.OnConfirmSkipPuzzleEvent += OnConfirmSkipPuzzle;
        EventManager.OnSkipedPuzzleMessageShowedEvent += OnSkipedPuzzleMessageShowed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.OnConfirmSkipPuzzleEvent -= OnConfirmSkipPuzzle;
        EventManager.OnSkipedPuzzleMessageShowedEvent -= OnSkipedPuzzleMessageShowed;
    }

    public override bool OpenForm(EventData e)
    {

        if (e.Data.ContainsKey("obstacleId"))
        {
            // _obstacleId keeps its previous value when the key is absent, and that value is sent
            // when the puzzle completes.
            _obstacleId = (int)e.Data["obstacleId"];
        }

        EMinigameType gameType = (EMinigameType)e.Data["type"];
        int level = 0;

		if (e.Data.ContainsKey ("level")) {
				level = (int)e.Data ["level"];
		} 
		else
		{
			string typeId = gameType.ToString();
        	int levelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        	string levelNumberId = levelNumber.ToString();

			bool notYet = true;
			Dictionary<string, bool> usedLevels = new Dictionary<string, bool>();
			// Entries have the form "Type_level_globalLevel". A replay on the same game level
			// reuses the stored puzzle level; otherwise the levels already completed for this type
			// are skipped.
			foreach (string minigame in Singleton<GameManager>.Instance.Player.MinigamesCompleted)
        	{
				string[] words = minigame.Split('_');
				if (words.Length != 3) 
				{
					continue;
				}

								if (words[0] == typeId) 
				{
					string wordLevelNumberId = words[2];
					if (wordLevelNumberId == levelNumberId) 
					{
						notYet = false;
						level = int.Parse(words[1]);
						break;
					}

					if (!usedLevels.ContainsKey(words[1]))
					{
						usedLevels.Add(words[1], true);
					}
				}
			}

			if (notYet) 
			{
				string typeString = gameType.ToString() + "_";
				// Picks the lowest free level 0–9; if all ten are used, level stays 0.
				for (int i = 0; i < 10; ++i)
				{
					string iString = i.ToString();
					if (!usedLevels.ContainsKey(iString))
					{
						string levelCompleteString = typeString + iString + "_" + levelNumberId;
						if (!Singleton<GameManager>.Instance.Player.MinigamesCompleted.Contains(levelCompleteString))
						{
							level = i;
							break;
						}
					}
				}
			}
		}

        CreateMinigame(gameType, level);

        return true;
    }

    public void CreateMinigame(EMinigameType mgType, int level)
    {
        // Out-of-range levels are replaced with a random level from 0 to 9; Random.Range excludes
        // 10.
        if (level > 9 || level < 0)
            level = UnityEngine.Random.Range(0, 10);
        _level = level;


        // An existing instance of the same type is reused and only reloaded.
        if (_minigameObj != null && MinigameType != mgType)
        {
            _minigame = null;
            Destroy(_minigameObj);
        }

        MinigameType = mgType;
        if (_minigameObj == null)
        {
            GameObject prefab = Singleton<GameManager>.Instance.PrefabsCache.Minigames[(int)MinigameType];
            _minigameObj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            _minigameObj.transform.SetParent(transform, false);
            _minigameObj.transform.SetAsLastSibling();
            _minigameObj.transform.localPosition = Vector3.zero;
            _minigameObj.transform.localScale = Vector3.one;
        }

        _minigame = _minigameObj.GetComponent<MinigameBase>();
        _minigame.ReloadFromData(_level);

        //меняем позицию контейнета кнопок чтобы они оказались валидны для всех файлов
        Transform panelContainer = ButtonClose.transform.parent.parent;
        // Each minigame prefab supplies its own position for the buttons panel.
        panelContainer.localPosition = _minigame.ButtonsPos;
        panelContainer.SetAsLastSibling();

        ButtonClose.GetComponent<Button>().interactable = true;
        ButtonInfo.GetComponent<Button>().interactable = true;
        ButtonRestart.GetComponent<Button>().interactable = true;

        InfoTrigger.enabled = true;
        InfoTrigger.SetText(Localer.GetText("PuzzleInfo_" + MinigameType.ToString()));
        CloseTrigger.enabled = true;
        RestartTrigger.enabled = true;
    }


    public void ButtonCloseOnClick()
    {
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        eventData.Data["type"] = "confirm_skip_puzzle";
        // The parameter is the gold reward times the nugget cost, as a string.
        eventData.Data["parameter"] = (Consts.GOLD_NUGGETS_PER_MINIGAME * Singleton<GameManager>.Instance.GameData.XMLItemsData.ItemsData[GameData.ItemType.gold_nugget].Cost).ToString();
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    public void ButtonRestartOnClick()
    {
        if (_minigame != null)
        {
            _minigame.RestartMinigame();
        }
    }

    public void ButtonInfoOnClick()
    {
    }

    public void OnWinMinigame(UnityEngine.Object minigame)
    {
        bool skipped = ((MinigameBase)minigame)._skipped;

        string completeMinigameString = MinigameType.ToString() + "_" + _level.ToString() + "_" + Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString();
		int minigames_completed = 0;
		// Skipped or repeated completions are not recorded and do not count toward trophies.
		if (!skipped && !Singleton<GameManager>.Instance.Player.MinigamesCompleted.Contains(completeMinigameString))
        {
            Singleton<GameManager>.Instance.Player.MinigamesCompleted.Add(completeMinigameString);
			minigames_completed = Singleton<GameManager>.Instance.Player.MinigamesCompleted.Count;
			
			if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.FinishXPuzzle0].Completed)
            {
                Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.FinishXPuzzle0, minigames_completed, false);
            }
            if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.FinishXPuzzle1].Completed)
            {
                Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.FinishXPuzzle1, minigames_completed, false);
            }
            if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.FinishXPuzzle2].Completed)
            {
                Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.FinishXPuzzle2, minigames_completed, false);
            }
        }

        DisableUI();
        // A skipped puzzle gives no gold and shows a message; CompleteAndHide then runs from
        // OnSkipedPuzzleMessageShowed.
        if (_minigame._skipped)
        {
            Invoke("CompleteSkipped", 0.5f);
        }
        else
        {
            GameObject prefab = Resources.Load("Prefabs/UI/minigame_window/MinigamesCompleteAnimation", typeof(GameObject)) as GameObject;
            GameObject anim = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            anim.transform.SetParent(transform, false);
            anim.transform.SetAsLastSibling();
            anim.transform.localPosition = new Vector3(0, 100, 0);
            Destroy(anim, 2.5f);
            // Runs 0.1 s after the animation is destroyed at 2.5 s.
            Invoke("CompleteAndHide", 2.6f);

            Singleton<GameManager>.Instance.Player.AddItem(GameData.ItemType.gold_nugget, Consts.GOLD_NUGGETS_PER_MINIGAME);
            EventData eventData = new EventData("OnCollectItemWithoutCellEvent");
            Vector3 cachePosition = anim.transform.position;
            // The gold appears 100 units below the animation; "ConvertPos" false means this
            // position is already in world space.
            cachePosition.y -= 100;
            eventData.Data["Position"] = cachePosition;
            eventData.Data["Item"] = GameData.ItemType.gold_nugget;
            eventData.Data["Count"] = Consts.GOLD_NUGGETS_PER_MINIGAME;
            eventData.Data["ConvertPos"] = false;
            Singleton<GameManager>.Instance.EventManager.CallOnCollectItemWithoutCellEvent(eventData);
        }
    }

    private void CompleteAndHide()
    {
        Hide();
        EventData eventData = new EventData("OnCompletePuzzleEvent");
        eventData.Data["obstacleId"] = _obstacleId;
        Singleton<GameManager>.Instance.EventManager.CallOnCompletePuzzleEvent(eventData);
    }

    private void CompleteSkipped()
    {
        EventData eventData = new EventData("OnOpenFormNeededEvent");
        eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        eventData.Data["type"] = "skipped_puzzle";
        eventData.Data["parameter"] = (Consts.GOLD_NUGGETS_PER_MINIGAME * Singleton<GameManager>.Instance.GameData.XMLItemsData.ItemsData[GameData.ItemType.gold_nugget].Cost).ToString();
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }

    void DisableUI()
    {
        ButtonClose.GetComponent<Button>().interactable = false;
        ButtonInfo.GetComponent<Button>().interactable = false;
        ButtonRestart.GetComponent<Button>().interactable = false;

        InfoTrigger.HidePopup();
        InfoTrigger.enabled = false;
        CloseTrigger.HidePopup();
        CloseTrigger.enabled = false;
        RestartTrigger.HidePopup();
        RestartTrigger.enabled = false;
    }

    private void OnConfirmSkipPuzzle(EventData e)
    {
        DisableUI();
        _minigame.SkipMinigame();
    }

    private void OnSkipedPuzzleMessageShowed(EventData e)
    {
        CompleteAndHide();
    }
}
