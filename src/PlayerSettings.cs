using System;
using System.Collections.Generic;
using System.IO;
using Match3;
using UnityEngine;

/// <summary>
/// The player profiles and the cached level info, saved as StandaloneSavedData in save.die under
/// the application-data folder that ZStat uploads it from. User is the current profile; a
/// first start has only the "default" one.
/// </summary>
public class PlayerSettings
{
	[Serializable]
	public class DictUsers : SerializableDictionary<string, UserData> { }

	[Serializable]
	public class DictLevelsInfo : SerializableDictionary<int, MatchLevelInfo> { }

	public const string DEFAULT_USER = "default";
	const int SETTINGS_VERSION = 1;

	public UserData User;
	public DictUsers Users;
	public DictLevelsInfo LevelsInfo;
	public Vector2 UserSelectionNorm;

	private static string SaveFolder
	{
		get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create) + "/SilverTale"; }
	}

	public PlayerSettings()
	{
		StandaloneSavedData data = (StandaloneSavedData)BinarySaver.Load(SaveFolder + "/save.die");
		if (data == null || data.SettingsVersion != SETTINGS_VERSION)
		{
			Users = new DictUsers();
			LevelsInfo = new DictLevelsInfo();
			AddUser(DEFAULT_USER);
			User = Users[DEFAULT_USER];
			return;
		}
		Users = data.Users;
		LevelsInfo = data.LevelsInfo;
		UserSelectionNorm = new Vector2(data.UserSelectionNormX, data.UserSelectionNormY);
		User = Users[data.CurrentUser];
		Screen.fullScreen = User.Fullscreen;
	}

	public void Save(bool force)
	{
		StandaloneSavedData data = new StandaloneSavedData();
		data.Users = Users;
		data.LevelsInfo = LevelsInfo;
		data.CurrentUser = User.Name;
		data.UserSelectionNormX = UserSelectionNorm.x;
		data.UserSelectionNormY = UserSelectionNorm.y;
		data.SettingsVersion = SETTINGS_VERSION;
		Directory.CreateDirectory(SaveFolder);
		BinarySaver.Save(data, SaveFolder + "/save.die");
	}

	public void AddUser(string name)
	{
		UserData user = new UserData();
		user.SetDefaults();
		user.Name = name;
		Users.Add(name, user);
	}

	/// <summary>
	/// Makes the named profile current, applies its sound and cursor settings and saves.
	/// </summary>
	public void ChangeUser(string name)
	{
		User = Users[name];
		MusicManager.setMusicVolume(User.MusicVolume, 0f);
		SetCustomCursor(User.CustomCursor);
		Save(true);
	}

	/// <summary>
	/// Removing the current profile switches to another one, or to a new "default" when none is
	/// left.
	/// </summary>
	public void RemoveUser(string name)
	{
		Users.Remove(name);
		if (User.Name != name)
		{
			Save(true);
			return;
		}
		if (Users.Count == 0)
			AddUser(DEFAULT_USER);
		foreach (string other in Users.Keys)
		{
			ChangeUser(other);
			break;
		}
	}

	public void SetMusicVolume(float value)
	{
		User.MusicVolume = value;
		MusicManager.setMusicVolume(value, 0f);
	}

	public void SetSoundVolume(float value)
	{
		User.SoundVolume = value;
	}

	public void SetVoiceVolume(float value)
	{
		User.VoiceVolume = value;
	}

	public void SetAmbientVolume(float value)
	{
		User.AmbientVolume = value;
	}

	public void SetFullScreen(bool value)
	{
		User.Fullscreen = value;
		Screen.fullScreen = value;
	}

	public void SetTutorials(bool value)
	{
		User.Tutorials = value;
	}

	public void SetCustomCursor(bool value)
	{
		User.CustomCursor = value;
		Texture2D texture = value ? Resources.Load<Texture2D>("art/cursors/" + User.CustomCursorName) : null;
		Cursor.SetCursor(texture, Vector2.zero, CursorMode.Auto);
	}

	/// <summary>
	/// Every cursor chosen counts towards the TryAllCustomCursors trophy.
	/// </summary>
	public void SetCustomCursorName(string name)
	{
		User.CustomCursorName = name;
		if (!User.CustomCursorsUsed.Contains(name))
			User.CustomCursorsUsed.Add(name);
	}

	public void CheckCursorsTrophy()
	{
		User.OnTrophyEvent(ETrophyType.TryAllCustomCursors, User.CustomCursorsUsed.Count, false);
	}

	/// <summary>
	/// Reads a level's goals into LevelsInfo unless they are cached or the level does not exist.
	/// </summary>
	public void PreloadLevel(int level)
	{
		if (level > MatchConsts.LEVELS_COUNT || LevelsInfo.ContainsKey(level))
			return;
		new MatchMapDataLoader(UserData.ConvertToLevelName(level), OnLevelPreloaded, level);
	}

	void OnLevelPreloaded(MatchMapDataLoader map)
	{
		MatchLevelInfo info = new MatchLevelInfo();
		info.ResourseVeinsCount = map.ResourseVeinsCount;
		info.RocksCount = map.RocksCount;
		info.GroundTilesCount = map.GroundTilesCount;
		info.IsGoldChest = map.IsGoldChest;
		info.TreasureChestsCount = map.TreasureChestsCount;
		info.CratesAndDirts = map.CratesAndDirts;
		info.LevelType = map.LevelType;
		info.Scores = map.Scores;
		info.LevelNumber = map.LevelNumber;
		info.FewestMoves = map.FewestMoves;
		LevelsInfo[map.LevelNumber] = info;
	}

	/// <summary>
	/// The obstacle items that the board's locked obstacles still want and the player lacks, so
	/// that item placement can favour them.
	/// </summary>
	public Dictionary<GameData.ItemType, int> GetItemsNeeded()
	{
		Dictionary<GameData.ItemType, int> needed = new Dictionary<GameData.ItemType, int>();
		foreach (ObstacleUnlockingData obstacle in User.MatchBoardData.ObstaclesData.Values)
		{
			if (obstacle.Unlocked || obstacle.Required != "Item")
				continue;
			GameData.ItemType item = GameData.GetInventoryItemFromString(obstacle.Item);
			int count;
			needed.TryGetValue(item, out count);
			needed[item] = count + 1;
		}
		List<GameData.ItemType> items = new List<GameData.ItemType>(needed.Keys);
		foreach (GameData.ItemType item in items)
		{
			int lacking = needed[item] - User.GetObstcleItemsCount(item);
			if (lacking > 0)
				needed[item] = lacking;
			else
				needed.Remove(item);
		}
		return needed;
	}
}
