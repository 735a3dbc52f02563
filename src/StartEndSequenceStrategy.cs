/*
 * Runs the level's opening sequence: on an unsaved level it hides the chips, drops them in as
 * falling after a delay and then puts the board into play, while a saved level goes straight into
 * play. Update must drive _worker for the queued actions to run. It also fires the goal popup once
 * all level tiles are cleared and fades chips out on a quick reload.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartEndSequenceStrategy : IBoardStrategy
{
	public StartEndSequenceStrategy(bool reloaded)
	{
		_reloaded = reloaded;
	}

	public void OnUnInit()
	{
	}

	public  void OnInit(MatchBoard board)
	{
		_worker = new ZActionWorker();
		_board = board;

		// A reloaded level starts the fall at once instead of after 1.5 seconds.
		float delayStart = _reloaded ? 0 : 1.5f;

		if (!Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved()) 
		{
			SetChipsInvisible();

			// InitBoardAfterStart is chained behind the falling action with 1.0 seconds.
			_worker.AddParalelAction(new ExecuteAction(() =>
				{
					ShowChipsAsFalling();
				}, delayStart))
				.AddAction(new ExecuteAction(() =>
					{
						InitBoardAfterStart();
					}, 1.0f));
		}
		else
		{
			InitBoardAfterStart();
		}

	}

	private void InitBoardAfterStart()
	{
		// A board already in GBS_LevelTilesCleared keeps that state; any other becomes GBS_Normal.
		if (_board.BoardState != GameBoardState.GBS_LevelTilesCleared)
		{
			_board.BoardState = GameBoardState.GBS_Normal;
		}
		_board.MatchCore.SetCheckNoMoreMove(true);
		_board.RemovedChipsCount = 0;
	}

	public  void OnMatch (MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
	{

	}

	public  void Update(MatchBoard board, float dt)
	{
		_worker.UpdateActions(dt);
	}

	public  void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
	{
		if (type == BoardValueType.BVT_AllLevelTilesCleared)
		{
			EventData eventData = new EventData("OnShowGoalAchievedPopup");
			Singleton<GameManager>.Instance.EventManager.CallOnShowGoalAchievedPopup(eventData);
		}
		if (type == BoardValueType.BVT_QuickReloadLevel)
		{
			SetChipsInvisible(true);
		}

		if (type == BoardValueType.BVT_SaveLevel)
		{
		}
		else if (type == BoardValueType.BVT_RestoreLevel)
		{
		}
	}

	public void OnLevelComplete(MatchBoard board)
	{
	}

	private void ShowChipsAsFalling()
	{
		// ActiveRect is read as columns x..z and rows y-1..w, one row before its y; e.g. (0, 1, 9,
		// 10) covers columns 0 to 8 and rows 0 to 9. Only unlocked chip cells in area 0 fall in,
		// each spawned with the NewCellOffset.y offset.
		Vector4 ar = _board.ActiveRect;
		for (int i = (int)ar.x; i < ar.z; i++)
		{
			for (int j = (int)ar.y - 1; j < ar.w; j++)
			{
				float delay = 0f;
				Cell cell = _board.GetCell(i,j);
				if (cell != null && cell.IsChip() && !cell.Locked && cell.AreaIndex == 0)
				{
					_board.AddParalelAction(new WaitAction(delay))
						.AddAction(new NewCellAction(_board, cell.ChipType, cell, MatchConsts.NewCellOffset.y, true));
					delay += 0.05f;
				}
			}
		}
	}

	private void SetChipsInvisible(bool animated = false)
	{
		for (int j = 0; j < _board.BoardSize.y; j++)
		{
			for (int i = 0; i < _board.BoardSize.x; i++)
			{
				Cell cell = _board.GetCell(i,j);
				if (cell != null && cell.IsChip() && !cell.Locked)
				{
					// Animated, the whole chip object fades over 0.25 seconds; otherwise only the
					// art child's alpha is zeroed at once and the chip's effects are turned off.
					if (animated)
						LeanTween.alpha(cell.ChipGameObject, 0, .25f);
					else
					{
						SpriteRenderer rndrr = cell.ChipGameObject.transform.Find("art").GetComponent<SpriteRenderer>();
						Color col = rndrr.color;
						col.a = 0;
						rndrr.color = col;
						if (cell.ChipGameObject != null)
						{
							ChipAnimationController animation_controller = cell.ChipGameObject.GetComponent<ChipAnimationController>();
							if (animation_controller != null)
							{
								animation_controller.TurnOffEffects();
							}
						}
					}
				}
			}
		}
	}

    

	private MatchBoard _board;
	private ZActionWorker _worker;
	private bool _reloaded;
}
