/*
 * Tracks cells that hide items and turns the cursor glow on, off, or to an alpha that grows as the
 * mouse nears the closest one. OnInit caches the hiding cells and enables the glow; OnSetValue
 * drops found items from the cache and, on mouse entry or a find, raises OnDownsonRodEvent with a
 * new alpha.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlowCursorStrategy : IBoardStrategy
{
	public const float GLOWCURSOR_MAXDISTANCE = 4;
	public const float GLOWCURSOR_MINDISTANCE = 1;

	List<Cell> _itemsCache;

	public GlowCursorStrategy() {
		_itemsCache = new List<Cell>();
	}

	public void OnUnInit() {
	}

	public void OnInit(MatchBoard board)
	{
		//cache cells that hide items
		for (int x=0; x<board.BoardSize.x; ++x) {
			for (int y=0; y<board.BoardSize.y; ++y) {
				Cell cell = board.GetCell(x, y);
				if (cell != null) {
					if (cell.HiddenItem != GameData.ItemType.None && cell.CellType != CellType.CT_TreasureChest) {
						_itemsCache.Add(cell);
					}
				}
			}
		}

		EventData data = new EventData("OnDownsonRodEvent");
		data.Data["enable"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(data);
	}

	bool IsInRectangle(Vector3 center, float radius, Vector3 point) {
		return (point.x >= center.x-radius && point.x <= center.x+radius && point.y >= center.y-radius&&point.y <= center.y+radius);
	}

	/// <summary>
	/// Rejects points outside the bounding square first, then compares squared distances, so no
	/// square root is taken; dist receives the squared distance whenever the point passes the
	/// square test.
	/// </summary>
	bool IsPointInCircle(Vector3 center, float radius, Vector3 point, ref float dist) {
		if (IsInRectangle(center,radius,point)) {
			Vector3 dist_vec = center - point;
			dist_vec.x *= dist_vec.x;
			dist_vec.y *= dist_vec.y;
			float distance = dist_vec.x + dist_vec.y;
			float rad2 = radius*radius;
			dist = distance;
			return (distance <= rad2);
		} else {
			return false;
		}
	}

	/// <summary>
	/// IBoardStrategy methods
	/// </summary>
	public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{
	}

	public void Update(MatchBoard board, float dt) {
	}

	public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_MouseLeaveFromUI) {
			EventData data = new EventData("OnDownsonRodEvent");
			data.Data["enable"] = true;
			Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(data);		
		
		} else if (type == BoardValueType.BVT_MouseLeaveOnUI || type == BoardValueType.BVT_UnloadLevel) {
			EventData data = new EventData("OnDownsonRodEvent");
			data.Data["disable"] = true;
			Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(data);
		} else if (type == BoardValueType.BVT_HiddenItemFound) {

			foreach (Cell cell in _itemsCache) {
				if (boardPos == cell.BoardPos) {
					// The break is required, since removing from the list inside its own foreach
					// would throw on the next step.
					_itemsCache.Remove (cell);
					break;
				}
			}

		}

		if (type == BoardValueType.BVT_OnCellMouseEnter || type == BoardValueType.BVT_HiddenItemFound) {

			Cell activeCell = board.CellOnMouse;
			if (activeCell != null) {
				float dist = -1;
				float distItem = -1;
				float outputAlpha = 0;

				foreach (Cell cell in _itemsCache)
				{
					if (!cell.Visible) continue;
					// The radius is twice GLOWCURSOR_MAXDISTANCE cells, so items up to eight cells
					// away count, but only in the active area.
					if (IsPointInCircle(cell.GetScreenPosition(), 2 * GLOWCURSOR_MAXDISTANCE * MatchConsts.CELL_SIZE.x, activeCell.GetScreenPosition(), ref dist) && cell.AreaIndex == board.MatchBoardData.ActiveArea)
					{
						if (distItem < 0) distItem = dist;
						if (dist < distItem) distItem = dist;
					}
				}

				if (distItem >= 0) {
					// Converted to cells: within 4 cells the first cell counts as zero and the
					// rest scale linearly, so 2.5 cells gives 1 - 1.5 / 3 = 0.5. Beyond 4 cells
					// alpha stays at the 0.2 floor; with no item in range it is 0.
					float disToItem = Mathf.Sqrt(distItem)/MatchConsts.CELL_SIZE.x;
					
					if (disToItem <= GLOWCURSOR_MAXDISTANCE) {
						disToItem = Mathf.Max(0,disToItem-GLOWCURSOR_MINDISTANCE);
						outputAlpha = (1.0f-disToItem/(GLOWCURSOR_MAXDISTANCE - GLOWCURSOR_MINDISTANCE));
					}
					outputAlpha = Mathf.Max(0.2f,outputAlpha);
				}

				EventData data = new EventData("OnDownsonRodEvent");
				data.Data ["alpha"] = outputAlpha;
				Singleton<GameManager>.Instance.EventManager.CallOnDownsonRodEvent(data);

			}
		}

		if (type == BoardValueType.BVT_SaveLevel) {
		} else if (type == BoardValueType.BVT_RestoreLevel) {
		}
	}

	public void OnLevelComplete(MatchBoard board)
	{
	}
}
