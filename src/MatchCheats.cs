using UnityEngine;

/// <summary>
/// Debug keys of the board. Typing CHEAT_CODE toggles them and shows the CheatsEnabled banner;
/// while on: F1 plays a possible match, F2 wins the level, F3 opens the chest and F4 empties the
/// vein under the mouse.
/// </summary>
public static class MatchCheats
{
	public const string CHEAT_CODE = "cheats";

	public static bool IsCheatEnabled;
	public static string InputCheatcode = string.Empty;

	public static void CheckMatchCheats(MatchBoard board)
	{
		for (KeyCode key = KeyCode.A; key <= KeyCode.Z; key++)
		{
			if (Input.GetKeyDown(key))
			{
				InputCheatcode += (char)key;
			}
		}
		if (InputCheatcode.Length > CHEAT_CODE.Length)
		{
			InputCheatcode = InputCheatcode.Substring(InputCheatcode.Length - CHEAT_CODE.Length);
		}
		if (InputCheatcode == CHEAT_CODE)
		{
			InputCheatcode = string.Empty;
			IsCheatEnabled = !IsCheatEnabled;
			GameObject banner = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/CheatsEnabled"));
			banner.transform.SetParent(GameObject.Find("UICanvas").transform, false);
		}

		if (!IsCheatEnabled)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.F1))
		{
			board.MatchOnCheat();
		}
		if (Input.GetKeyDown(KeyCode.F2))
		{
			board.FinishLevel(BoardValueType.BVT_AllLevelStuffCleared);
		}
		Cell cell = board.CellOnMouse;
		if (cell != null && Input.GetKeyDown(KeyCode.F3))
		{
			board.SetBoardValue(BoardValueType.BVT_UnlockTreasureChestByCheat, 0, 0, cell.BoardPos);
		}
		if (cell != null && cell.CellType == CellType.CT_ResourceVein && Input.GetKeyDown(KeyCode.F4))
		{
			board.SetBoardValue(BoardValueType.BVT_DepleteVeinByCheat, 0, 0, cell.BoardPos);
		}
	}
}
