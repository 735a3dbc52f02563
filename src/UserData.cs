/*
 * Holds one player's saved progress and settings, and the rules for changing them. SetDefaults
 * builds a fresh profile from the game data loaded on Singleton<GameManager>. After that, the
 * methods edit it in place. Level flow runs through GetNextLevelToPlay, OnWinLevel and
 * ClearSavedLevel, which share SavedLevel, SavedLevelData, LevelsStates and ExtraLevels. Gold,
 * level and playtime changes send progress into OnTrophyEvent, which clamps it to each trophy's
 * target and keeps the "all other trophies" count current. Several methods read and write
 * Singleton<GameManager>.Instance.Player instead of this, so they act on whichever profile is the
 * current player.
 */
using System;
using System.Collections.Generic;
using static GameData;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class UserData
{
    /// <summary>
    /// Each nested class is a closed, non-generic subclass, so every key/value pairing used by the
    /// profile has its own named serializable type.
    /// </summary>
    [Serializable]
    public class DictPowerUpCounter : SerializableDictionary<PowerUpType, int> { }

    [Serializable]
    public class DictPowerUpsState : SerializableDictionary<PowerUpType, int> { }

    [Serializable]
    public class DictPowerUpsUpgradeLevel : SerializableDictionary<PowerUpType, int> { }

    [Serializable]
    public class DictInventoryItems : SerializableDictionary<ItemType, int> { }

    [Serializable]
    public class DictObstacleItems : SerializableDictionary<ItemType, int> { }

    [Serializable]
    public class DictResources : SerializableDictionary<ResourceType, float> { }

    [Serializable]
    public class DictChipUpgrades : SerializableDictionary<int, int> { }

    [Serializable]
    public class DictUpgrades : SerializableDictionary<string, int> { }

    [Serializable]
    public class LevelsProgress : SerializableDictionary<int, LevelProgress> { }

    [Serializable]
    public class DictTrophiesItems : SerializableDictionary<ETrophyType, TrophyCompleteData> { }

    /// <summary>
    /// Marked NonSerialized, so it is left out when the profile is serialized, like the match data
    /// and JustAfterWinLevel.
    /// </summary>
    [NonSerialized]
    public double currentLevelScore;
    [NonSerialized]
    MatchLevelData _matchBoardData;
    /// <summary>
    /// AddGoldInMatch3 and AddGoldWithoutMessageInMatch3 write into this object's
    /// CollectedResources, so it must be set before either is called.
    /// </summary>
    public MatchLevelData MatchBoardData { get { return _matchBoardData; } set { _matchBoardData = value; } }

    public string Name;
    public int AvatarId;
    public int RockArtefactsCounter;
    public int RestoreLevelNumberAfterLevelList;
    public int CurrentLevelNumber;
    public int CurrentLevelNumberGlobal;
    /// <summary>
    /// Used as a queue by GetNextLevelToPlay, which takes entries from the front and refills and
    /// shuffles the list once it is empty.
    /// </summary>
    public List<int> ExtraLevels;
    public int AdShowLevelCounter;
    public int LevelsCompleted;
    public bool RelaxedMode;
    public DictPowerUpCounter PowerUpCounter;
    public int ChestsToPuttingInstaBomb;
    
    public DictPowerUpsState PowerUpsState;
    public DictPowerUpsUpgradeLevel PowerUpsUpgradeLevel;
    public float MapLastPosX;
    public float MapLastPosY;
    public List<string> CurrentQuests;
    public List<string> NewQuests;
    public DictInventoryItems InventoryItems;
    public DictObstacleItems ObstacleItems;
    public List<GameData.ItemType> GemBlockerItems;
    public int Feathers;
    public int SlotTokens;
    public int TradeTickets;
    public float Shields;
    public int BluePotionsMeter;
    
    public DictResources _Resources;
    
    public DictChipUpgrades ChipUpgrades;
    public bool LastLevelWinTrigger;
    public DictTrophiesItems TrophiesItems;
    public LevelsProgress LevelsStates;
    public string CustomCursorName;
    public bool CustomCursor;
    public bool Fullscreen;
    public bool AspectRatio;
    public bool AutoDialogs;
    public bool Tutorials;
    public float MusicVolume;
    public float SoundVolume;
    public float VoiceVolume;
    public float AmbientVolume;
    public bool SkipMinigames;
    public string LastMatch3Track;
    public bool DontShowExitGameWindow;
    public bool ShowReminderOnExit;
    public List<string> TutorialsShowed;
    public int BadgesStage;
    public int gameDayCount;
    public int realDayCount;
    /// <summary>
    /// SetDefaults sets lastLoginDateTicks to this date's Ticks, so the two store the same moment.
    /// </summary>
    public DateTime lastLoginDate;
    public long lastLoginDateTicks;
    public List<DailyReward> DailyRewardsTable;
    public int availableDRSlotToken;
    public int DR_ReminderCounter;
    public bool Extractor;
    public bool DowsingRod;
    public int Lantern;
    public int screenWidth;
    public int screenHeight;
    /// <summary>
    /// Holds -1 when no level is saved, both after SetDefaults and after ClearSavedLevel.
    /// </summary>
    public int SavedLevel;
    public SavedLevelData SavedLevelData;

    public int LastLevelShowedAdForPowerup;

    public DictUpgrades Upgrades;
    public int UnchainedUpgrades;
    public List<string> MinigamesCompleted;
    public List<string> CustomCursorsUsed;
    public float TimePlayed;
    public bool ShowAnimations;

    public int Tutor_50_level;
    public EIntroOutroState IntroOutroState;
    [NonSerialized]
    public bool JustAfterWinLevel;

    public bool FlippedLevel;
    public bool FirstItemWasFounded;
    public int LastFinleyZero;
    public int LastFinleyNotZero;

    /// <summary>
    /// Level numbers start at 1, so the default -1 makes this false, and a saved level only counts
    /// when it matches the current one.
    /// </summary>
    public bool IsCurrentLevelSaved()
	{
        return this.SavedLevel > 0 && this.SavedLevel == this.CurrentLevelNumber;
	}

    public string GetCurrentLevelName()
	{
		return ConvertToLevelName(CurrentLevelNumber);
	}

    /// <summary>
    /// D2 pads to at least two digits: 5 gives "MV_R05", and 123 gives "MV_R123".
    /// </summary>
    public static string ConvertToLevelName(int level)
    {
        return string.Format("MV_R{0}", level.ToString("D2"));
    }

	/// <summary>
	/// Uses Add rather than the indexer, so the id is expected not to be in LevelsStates yet;
	/// SetDefaults calls it on a freshly made collection.
	/// </summary>
	public void OpenLevel(int id)
	{
		LevelProgress newState = new LevelProgress();
		newState.Opened = true;
        newState.Id = id;
		LevelsStates.Add(id, newState);
	}

    /// <summary>
    /// Builds a new profile from scratch. The trophy table and upgrade list are read from
    /// GameManager's GameData, so that data must already be loaded.
    /// </summary>
    public void SetDefaults()
    {
        LevelsStates = new LevelsProgress();
        OpenLevel(1);
		// Every level from 1 to LEVELS_COUNT starts opened and not completed.
		for (int i = 2; i <= MatchConsts.LEVELS_COUNT; i++)
		{
			LevelProgress newProgress = new LevelProgress();
            newProgress.Id = i;
			newProgress.Opened = true;
			LevelsStates.Add(i, newProgress);
		}

		AdShowLevelCounter = 0;
		LastLevelShowedAdForPowerup = 0;
		RockArtefactsCounter = 0;
		SavedLevel = -1;
		RestoreLevelNumberAfterLevelList = 0;
		CurrentLevelNumber = 1;
		CurrentLevelNumberGlobal = 1;
		ExtraLevels = new List<int>();
		LevelsCompleted = 0;
		RelaxedMode = false;
		_Resources = new DictResources();
		_Resources.Add(ResourceType.Gold, Consts.START_GOLD_COUNT);
		ChipUpgrades = new DictChipUpgrades();
		AvatarId = 1;
		DowsingRod = false;
		Extractor = false;
		Lantern = 0;
		ShowAnimations = true;
        // One chip upgrade entry per index from 0 to MaxChipsCount - 1, each starting at level 0.
        for (int i = 0; i < MatchConsts.MaxChipsCount; i++)
        {
            ChipUpgrades.Add(i, 0);
        }

        CurrentQuests = new List<string>();
        NewQuests = new List<string>();

        ObstacleItems = new DictObstacleItems();
        GemBlockerItems = new List<GameData.ItemType>();
        // The inventory dictionaries must exist before ResetInventory, which clears InventoryItems
        // and then fills it.
        InventoryItems = new DictInventoryItems();
		PowerUpCounter = new DictPowerUpCounter();
		PowerUpsState = new DictPowerUpsState();
        PowerUpsUpgradeLevel = new DictPowerUpsUpgradeLevel();
        ResetInventory();

        ChestsToPuttingInstaBomb = 1;

        Feathers = Consts.START_FEATHERS_COUNT;
        SlotTokens = Consts.START_TOKENS_COUNT;
        TradeTickets = Consts.START_TICKETS_COUNT;
        Shields = 0;
        BluePotionsMeter = 0;
        gameDayCount = 1;
        realDayCount = 1;

        lastLoginDate = DateTime.Now;
        lastLoginDateTicks = this.lastLoginDate.Ticks;
        DailyRewardsTable = new List<DailyReward>();
        DR_ReminderCounter = 0;

        screenWidth = (int)UIConsts.DESIGN_RESOLUTION.x;
        screenHeight = (int)UIConsts.DESIGN_RESOLUTION.y;
        Fullscreen = true;

        TrophiesItems = new DictTrophiesItems();
        // Each trophy defined in the game data gets a progress entry at 0. OnTrophyEvent indexes
        // TrophiesItems by trophy type, so every type it is called with needs an entry here.
        foreach (var kv in Singleton<GameManager>.Instance.GameData.XMLtrophiesData)
        {
            TrophyCompleteData tCD = new TrophyCompleteData();
            tCD.Param = 0;
            tCD.Completed = false;
            TrophiesItems.Add(kv.Key, tCD);
        }
		CustomCursorName = "custom_cursor_0";
		CustomCursor = false;
		AutoDialogs = true;
		Tutorials = true;
		MusicVolume = 0.5f;
		SoundVolume = 0.5f;
		VoiceVolume = 0.6f;
		AmbientVolume = 0.3f;
		SkipMinigames = false;
		LastMatch3Track = string.Empty;
		DontShowExitGameWindow = false;

		// The indexer is used here, so each PowerUpType value gets an entry whether or not one
		// existed.
		foreach (PowerUpType o in Enum.GetValues(typeof(PowerUpType)))
		{
			PowerUpCounter[o] = Consts.START_POWERUP_COUNT;
			PowerUpsState[o] = 0;
			PowerUpsUpgradeLevel[o] = 0;
		}

		TutorialsShowed = new List<string>();

		BadgesStage = 0;

		UnchainedUpgrades = 4;

		Upgrades = new DictUpgrades();

		// Each upgrade name from the game data starts at 0, which IsAllUpgraded treats as not yet
		// bought.
		for (int i = 0; i < Singleton<GameManager>.Instance.GameData.UpgradesList.Count; i++)
			Upgrades.Add(Singleton<GameManager>.Instance.GameData.UpgradesList[i], 0);
		
		MinigamesCompleted = new List<string>();
		CustomCursorsUsed = new List<string>();
		TimePlayed = 0;

		Tutor_50_level = -1;
		JustAfterWinLevel = false;
		IntroOutroState = EIntroOutroState.IntroNeeded;

		FlippedLevel = false;
        FirstItemWasFounded = false;
		LastFinleyZero = -1;
		LastFinleyNotZero = -1;
    }

    /// <summary>
    /// Adds up stars only for completed levels, in the current player's LevelsStates. Stars left on
    /// a level that is not completed are ignored.
    /// </summary>
    public int GetStarsCount()
    {
        int count = 0;
        foreach (var levelData in Singleton<GameManager>.Instance.Player.LevelsStates)
        {
            if (levelData.Value.Completed)
                count += levelData.Value.Stars;
        }
        return count;
    }

    /// <summary>
    /// Counts completed levels that also have a badge. A badge on a level that is not completed is
    /// not counted.
    /// </summary>
    public int GetBadgesCount()
    {
        int count = 0;
        foreach (var levelData in Singleton<GameManager>.Instance.Player.LevelsStates)
        {
            if (levelData.Value.Completed && levelData.Value.Badge)
                count++;
        }
        return count;
    }

    public bool IsTutorialShowed(string id)
    {
        return TutorialsShowed.Contains(id);
    }

    /// <summary>
    /// Id "31" is never recorded, so IsTutorialShowed("31") stays false. Other ids are added at
    /// most once.
    /// </summary>
    public void SetTutorialShowed(string id)
    {
		if(id == "31")
			return;

        if (!IsTutorialShowed(id))
            TutorialsShowed.Add(id);
    }

    /// <summary>
    /// Call this with an id that is already in LevelsStates; the updates after the replay check
    /// index it directly.
    /// </summary>
    public void OnWinLevel(int id, int starsCount, bool badge, int points)
    {
        // ReplayALevel progresses only when the level was already completed before this win, so
        // this check must run before Completed is set below.
        if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.ReplayALevel].Completed)
        {
            if (Singleton<GameManager>.Instance.Player.LevelsStates.ContainsKey(id) &&
                Singleton<GameManager>.Instance.Player.LevelsStates[id].Completed == true)
                Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.ReplayALevel, 1, false);
        }

        // Read before the level is marked completed; reading it after would always give false.
        bool wasFirstPassage = !Singleton<GameManager>.Instance.Player.LevelsStates[id].Completed;

        // Stars and Badge are overwritten with this run's result, even when they are lower than an
        // earlier run's.
        Singleton<GameManager>.Instance.Player.LevelsStates[id].Completed = true;
        Singleton<GameManager>.Instance.Player.LevelsStates[id].Stars = starsCount;
        Singleton<GameManager>.Instance.Player.LevelsStates[id].Badge = badge;

        // Only a first completion counts toward the CompleteXLevels trophies. The events for tiers
        // 1 and 0 fire only while every tier checked before them in this chain is still
        // incomplete.
        if (wasFirstPassage && !Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.CompleteXLevels2].Completed)
        {
            Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.CompleteXLevels2, 1, true);
            if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.CompleteXLevels1].Completed)
            {
                Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.CompleteXLevels1, 1, true);
                if (!Singleton<GameManager>.Instance.Player.TrophiesItems[ETrophyType.CompleteXLevels0].Completed)
                {
                    Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.CompleteXLevels0, 1, true);
                }
            }
        }

        // The won level's save is dropped, and the level after it is preloaded; for example, a win
        // on level 7 preloads level 8.
        ClearSavedLevel();
        Singleton<GameManager>.Instance.Settings.PreloadLevel(id + 1);
    }

    /// <summary>
    /// Picks the level to play next. A saved level with data wins first. Otherwise SavedLevelData
    /// is cleared, and the result comes from level order, or from the shuffled ExtraLevels queue
    /// once FlippedLevel is set.
    /// </summary>
    public int GetNextLevelToPlay()
    {
        if (Singleton<GameManager>.Instance.Player.SavedLevel >= 0 && Singleton<GameManager>.Instance.Player.SavedLevelData != null)
        {
            return Singleton<GameManager>.Instance.Player.SavedLevel;
        }
        else
        {
            Singleton<GameManager>.Instance.Player.SavedLevelData = null;

            // FlippedLevel turns on the first time the last level (LEVELS_COUNT) is completed, and
            // nothing here turns it back off.
            if (!Singleton<GameManager>.Instance.Player.FlippedLevel && LevelsStates.ContainsKey(MatchConsts.LEVELS_COUNT) && LevelsStates[MatchConsts.LEVELS_COUNT].Completed)
                Singleton<GameManager>.Instance.Player.FlippedLevel = true;

            if (Singleton<GameManager>.Instance.Player.FlippedLevel)
            {
                // In flipped mode the global counter goes up by one on every call, instead of
                // being set to a level id.
                Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal++;
                foreach (var lKV in LevelsStates)
                {
                    if (!lKV.Value.Completed)
                        return lKV.Value.Id;
                }

                // Refills the queue with levels 8 through LEVELS_COUNT and then shuffles it. Each
                // position swaps with a random index; Random.Range with int bounds excludes the
                // upper bound, so the index stays inside the list.
                if(ExtraLevels.Count == 0)
                {
                    for (int i = 8; i <= MatchConsts.LEVELS_COUNT; i++)
                        ExtraLevels.Add(i);
                    //перемешиваем
                    for (int i = 0; i < ExtraLevels.Count; i++)
                    {
                        int tmp = ExtraLevels[i];
                        int index2 = UnityEngine.Random.Range(0, ExtraLevels.Count);
                        ExtraLevels[i] = ExtraLevels[index2];
                        ExtraLevels[index2] = tmp;
                    }
                }

                // The chosen level is taken off the queue, and its Completed, MaxPoints, Stars and
                // Badge are reset so it plays as new. Its LevelsStates entry must already exist.
                int nextLvl = ExtraLevels[0];
                ExtraLevels.RemoveAt(0);
                LevelsStates[nextLvl].Completed = false;
				LevelsStates[nextLvl].MaxPoints = 0;
				LevelsStates[nextLvl].Stars = 0;
				LevelsStates[nextLvl].Badge = false;
                return nextLvl;
            }
            else
            {
                // Before the flip, this returns the first level found that is not completed. If
                // the last level is reached completed, it returns that level. If a completed level
                // has no entry for the next id, an opened entry is created for it and that id is
                // returned.
                foreach (var lKV in LevelsStates)
                {
                    if (!lKV.Value.Completed)
                    {
                        Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal = lKV.Value.Id;
                        return lKV.Value.Id;
                    }

                    int cid = lKV.Value.Id;
                    if (cid == MatchConsts.LEVELS_COUNT)
                    {
                        Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal = lKV.Value.Id;
                        return lKV.Value.Id;
                    }

                    int nextId = cid + 1;
                    if (!LevelsStates.ContainsKey(nextId))
                    {
                        LevelProgress newProgress = new LevelProgress();
                        newProgress.Id = nextId;
                        newProgress.Stars = 0;
                        newProgress.Completed = false;
                        newProgress.Opened = true;

                        LevelsStates.Add(newProgress.Id, newProgress);
                        Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal = nextId;
                        return nextId;
                    }
                }
            }
            // Reached only when the loop returns nothing, for example when LevelsStates is empty.
            Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal = 1;
            return 1;
        }
    }

    /// <summary>
    /// Resources are stored as floats, and the cast drops the fraction, so 12.9 gold reads as 12.
    /// </summary>
    public int GetResourceCountGlobal(ResourceType rt)
    {
        return (int)_Resources[rt];
    }

    public int GetGoldCountGlobal()
    {
        return (int)_Resources[ResourceType.Gold];
    }

    /// <summary>
    /// Adds to the bank, sends the global resource event (with "force" only when asked), and then
    /// updates two trophies. EarnXGoldCumulatively grows by amount, and HaveXGoldInTheBank is set
    /// to the new balance.
    /// </summary>
    public void AddGoldGlobal(int amount, bool force = false)
    {
        _Resources[ResourceType.Gold] += amount;
        EventData evData = new EventData("OnResourceCollectedGlobalEvent");
        evData.Data["type"] = ResourceType.Gold;
        if (force) evData.Data["force"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedGlobalEvent(evData);
        Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.EarnXGoldCumulatively, amount);
        Singleton<GameManager>.Instance.Player.OnTrophyEvent(ETrophyType.HaveXGoldInTheBank, (int)_Resources[ResourceType.Gold], false);
    }

    /// <summary>
    /// Changes only the balance: no event and no trophy progress.
    /// </summary>
    public void AddGoldGlobalSilent(int amount)
    {
        _Resources[ResourceType.Gold] += amount;
    }

    /// <summary>
    /// Changes only this match's collected gold, not the bank. The event's "amount" is the match's
    /// running total, not the amount just added.
    /// </summary>
    public void AddGoldInMatch3(int amount, bool force = false)
    {
        Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Gold] += amount;

        EventData evData = new EventData("OnResourceCollectedInMatch3Event");
        evData.Data["type"] = ResourceType.Gold;
        evData.Data["amount"] = (int)Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Gold];
        if (force) evData.Data["force"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedInMatch3Event(evData);
    }

    public void AddGoldWithoutMessageGlobal(int amount)
    {
        _Resources[ResourceType.Gold] += amount;
    }

    public void AddGoldWithoutMessageInMatch3(int amount)
    {
        Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[ResourceType.Gold] += amount;
    }

    /// <summary>
    /// Sends the same global event as AddGoldGlobal but gives no trophy progress. The amount is
    /// subtracted without checking the balance.
    /// </summary>
    public void RemoveGoldGlobal(int amount)
    {
        _Resources[ResourceType.Gold] -= amount;

        EventData evData = new EventData("OnResourceCollectedGlobalEvent");
        evData.Data["type"] = ResourceType.Gold;
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedGlobalEvent(evData);
    }

    /// <summary>
    /// Returns false if any entry has Collected 0, or has Collected -1 with DayNum up to
    /// gameDayCount. An empty table gives true.
    /// </summary>
    public bool IsAllDailyRewardsCollected()
    {
        bool res = true;
        for (int i = 0; i < DailyRewardsTable.Count; i++)
        {
            if (DailyRewardsTable[i].Collected == 0) res = false;
            if (DailyRewardsTable[i].Collected == -1 && DailyRewardsTable[i].DayNum <= gameDayCount) res = false;
        }
        return res;
    }

    /// <summary>
    /// A quest id is turned down if it is already in either list, so these two methods never put
    /// the same id in both.
    /// </summary>
    public bool AddQuest(string id)
    {
		if (CurrentQuests.Contains(id))
			return false;
		if (NewQuests.Contains(id))
			return false;
        
        CurrentQuests.Add(id);
        return true;
    }

	public bool AddNewQuest(string id)
	{
		if (CurrentQuests.Contains(id))
			return false;
		if (NewQuests.Contains(id))
			return false;

		NewQuests.Add(id);
        return true;
	}

	/// <summary>
	/// A missing entry counts as 0, so AddItem(type, 2) on an unseen type stores 2.
	/// </summary>
	public void AddItem(ItemType type, int count = 1)
	{
		int savedCount = 0;
		
		if (InventoryItems.ContainsKey(type))
			savedCount = InventoryItems[type];
		
		InventoryItems[type] = savedCount + count;
	}

	/// <summary>
	/// Returns true only while some items remain. If the count reaches 0 or below, the entry is
	/// removed and false is returned: for 3 minus 1 it returns true and keeps 2; for 1 minus 1 it
	/// removes the entry and returns false. A missing type also returns false.
	/// </summary>
	public bool RemoveItem(ItemType type, int count = 1)
	{
		if (InventoryItems.ContainsKey(type))
		{
			int savedCount = InventoryItems[type];
			savedCount -= count;
			if (savedCount <= 0)
			{
				InventoryItems.Remove(type);
				return false;
			}
			InventoryItems[type] = savedCount;
			return true;
		}
		return false;
	}

	public int GetItemsCount(ItemType type)
	{
		if (InventoryItems.ContainsKey(type))
		{
			return InventoryItems[type];
		}
		
		return 0;
	}

	public int GetObstcleItemsCount(ItemType type)
	{
		int count = 0;
		if (ObstacleItems.TryGetValue(type, out count))
		{
			return count;
		}

		return 0;
	}

	/// <summary>
	/// Obstacle counts start at 1 when first added.
	/// </summary>
	public void AddObstacleItem(ItemType item)
	{
		if (ObstacleItems.ContainsKey(item))
			ObstacleItems[item]++;
		else
			ObstacleItems.Add(item, 1);
	}

	/// <summary>
	/// Stops at 0 and keeps the key, unlike RemoveItem, which removes empty entries.
	/// </summary>
	public void RemoveObstacleItem(ItemType item)
	{
		if (ObstacleItems.ContainsKey(item))
		{
			if (ObstacleItems[item] > 0)
				ObstacleItems[item]--;
		}
	}

    public void ClearSavedLevel()
    {
        SavedLevel = -1;
        SavedLevelData = null;
    }

    public bool IsAllLevelsCompleted()
    {
        return false;
    }

    /// <summary>
    /// If commulative is true, param is added to the stored progress; otherwise it replaces it. The
    /// result is capped at the trophy's target. Example: target 10, stored 7, param 5 cumulative
    /// gives 12, capped to 10, which completes the trophy.
    /// </summary>
    public void OnTrophyEvent(ETrophyType tType, int param, bool commulative = true, bool resetSingle = true)
    {
        if (TrophiesItems[tType].Completed)
            return;

        int newParam = 0;
        if(commulative)
            newParam = TrophiesItems[tType].Param + param;
        else
            newParam = param;

        TrophyData td = Singleton<GameManager>.Instance.GameData.XMLtrophiesData[tType];
        if (newParam > td.Param) newParam = td.Param;
        TrophiesItems[tType].Param = newParam;

        // Reaching the target marks the trophy completed and sends the event. Later calls return
        // at the Completed check above.
        if (newParam == td.Param)
        {
            TrophiesItems[tType].Completed = true;
            EventData evData = new EventData("OnTrophyCompletedEvent");
            evData.Data["type"] = tType;
            Singleton<GameManager>.Instance.EventManager.CallOnTrophyCompletedEvent(evData);

            //Trophy "Get all other trophies"
            int completedCount = 0;
            // Counts after the current trophy is marked completed, so it is included.
            // GetAllOtherTrophies completes when every entry except one is completed.
            foreach (var kv in TrophiesItems)
            {
                if (kv.Value.Completed)
                    completedCount++;
            }
            TrophiesItems[ETrophyType.GetAllOtherTrophies].Param = completedCount;
            //-1 because we wont see completed trphies in 'all other trophies'
            if (completedCount == TrophiesItems.Count - 1)
            {
                TrophiesItems[ETrophyType.GetAllOtherTrophies].Completed = true;
                EventData evData2 = new EventData("OnTrophyCompletedEvent");
                evData2.Data["type"] = ETrophyType.GetAllOtherTrophies;
                Singleton<GameManager>.Instance.EventManager.CallOnTrophyCompletedEvent(evData2);
            }
        }
        else
        {
            // A single-type trophy that misses its target in one event goes back to 0, unless
            // resetSingle is false.
            if (td.IsSingle && resetSingle)
            {
                TrophiesItems[tType].Param = 0;
            }
        }
    }

    /// <summary>
    /// Time.deltaTime is the last frame's duration in seconds, so this adds one frame of playtime
    /// per call. The trophy gets whole seconds as an absolute value: 12.7 seconds is sent as 12.
    /// </summary>
    public void UpdateTimePlayed()
    {
        TimePlayed += Time.deltaTime;
        if (!TrophiesItems[ETrophyType.PlayMoreThan5hoursCumulative].Completed)
        {
            int newParam = (int)TimePlayed;
            OnTrophyEvent(ETrophyType.PlayMoreThan5hoursCumulative, newParam, false);
        }
    }

    /// <summary>
    /// Each upgrade needs a value above 0. An empty Upgrades gives true.
    /// </summary>
    public bool IsAllUpgraded()
    {
        foreach (var kv in Upgrades)
        {
            if (kv.Value <= 0)
                return false;
        }
        return true;
    }

	/// <summary>
	/// Replaces the whole inventory with a 0 entry for every ItemType from gold_nugget through
	/// RuneOfArcadia, relying on their enum values being in that range.
	/// </summary>
	public void ResetInventory()
	{
		InventoryItems.Clear();
		for (ItemType it = ItemType.gold_nugget; it <= ItemType.RuneOfArcadia; it++)
			InventoryItems[it] = 0;
	}
}
