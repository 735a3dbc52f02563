/*
 * Chooses and plays the computer opponent's swap in a battle. MakeMove asks the board's MatchCore
 * for the available swaps as a flat list of cell pairs, filters that list according to Skill, and
 * picks one pair at random through MakeRandomMatch. The filters favour three kinds of swap: ones
 * whose first cell holds the enemy sequence's next chip, ones listed more than once, and, for
 * Hardest, ones that DivideMatches rates as Match5 or Match4 by trying them on the board's bot
 * field. The chosen swap runs after a short delay, and a cursor event shows it. Every list here is
 * read as pairs, where indexes i and i + 1 with i even form one swap.
 */
using System;
using System.Collections.Generic;

public class BattleEnemyLogic
{
    /// <summary>
    /// Selects which branch of MakeMove runs; a value matching none of the branches leaves
    /// cellsForMatch empty, so that call makes no move.
    /// </summary>
    public BattleEnemyLogicDifficult Skill;

    /// <summary>
    /// These count calls made while Skill is Stupid or Easy and wrap to 0 on reaching 3 or 2. Only
    /// every third Stupid call or every second Easy call uses the smarter filter. The counters
    /// persist between calls and are not reset when Skill changes.
    /// </summary>
    private int _movesCount_Easy = 0;
    private int _movesCount_Stupid = 0;

    private List<int> _dXs;
    private List<int> _dYs;


    /// <summary>
    /// Reads the enemy sequence's Next chip through the GameManager singleton on every call, so the
    /// answer follows the sequence as it advances.
    /// </summary>
    private bool IsChipNextInMySequence(ChipType chip)
    {
        return Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.SequenceEnemy.Next == chip;
    }

    /// <summary>
    /// This is the same lookup for the player's sequence; only the Hardest fallback uses it.
    /// </summary>
    private bool IsChipNextInPlayerSequence(ChipType chip)
    {
        return Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.SequencePlayer.Next == chip;
    }

    /// <summary>
    /// Picks one whole pair: Count / 2 * 2 yields an even index, so ind and ind + 1 are the two
    /// cells of one swap. With 6 cells, Range(0, 3) gives 0, 1 or 2, so the index is 0, 2 or 4. The
    /// list must hold at least one pair. A swap listed twice is twice as likely to be chosen. The
    /// method appends, so callers pass an empty cellsForMatch.
    /// </summary>
    private void MakeRandomMatch(List<Cell> hitCells, List<Cell> cellsForMatch)
    {
        int ind = UnityEngine.Random.Range(0, hitCells.Count / 2) * 2;
        cellsForMatch.Add(hitCells[ind]);
        cellsForMatch.Add(hitCells[ind + 1]);
    }

    public void MakeMove(MatchBoard board)
    {
        // Once the battle is finished, no swap is scheduled and no cursor event is raised.
        if(Singleton<GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.Finished)
        {
            return;
        }

        List<Cell> hitCells = new List<Cell>();
        List<Cell> cellsForMatch = new List<Cell>();
        // Fills hitCells with the available swaps inside the active rectangle as consecutive
        // pairs; every branch below reads it two entries at a time.
        board.MatchCore.GetCanMatch(board, hitCells, board.ActiveRect, false);

        if (Skill == BattleEnemyLogicDifficult.Stupid)
        {
            _movesCount_Stupid++;
            // On the third Stupid call the enemy tries its next chip and falls back to any swap;
            // the other two calls pick any swap.
            if (_movesCount_Stupid == 3)
            {
                _movesCount_Stupid = 0;
                List<Cell> hitCellsForNextEnemyChip = new List<Cell>();
                // Only the first cell's chip is tested; the second cell is copied along with it so
                // the pair stays intact.
                for (int i = 0; i < hitCells.Count; i += 2)
                {
                    if (IsChipNextInMySequence(hitCells[i].ChipType))
                    {
                        hitCellsForNextEnemyChip.Add(hitCells[i]);
                        hitCellsForNextEnemyChip.Add(hitCells[i + 1]);
                    }
                }

                // Fewer than 2 cells means no pair matched the sequence, so the full list is used
                // instead.
                if (hitCellsForNextEnemyChip.Count < 2)
                {
                    MakeRandomMatch(hitCells, cellsForMatch);
                }
                else
                {
                    MakeRandomMatch(hitCellsForNextEnemyChip, cellsForMatch);
                }
            }
            else
            {
                MakeRandomMatch(hitCells, cellsForMatch);
            }
        }
        else if (Skill == BattleEnemyLogicDifficult.Easy)
        {
            _movesCount_Easy++;
            // On every second Easy call the order is: the enemy's next chip, then swaps from
            // Get45Matches, then any swap.
            if (_movesCount_Easy == 2)
            {
                _movesCount_Easy = 0;
                List<Cell> hitCellsForNextEnemyChip = new List<Cell>();
                for (int i = 0; i < hitCells.Count; i += 2)
                {
                    if (IsChipNextInMySequence(hitCells[i].ChipType))
                    {
                        hitCellsForNextEnemyChip.Add(hitCells[i]);
                        hitCellsForNextEnemyChip.Add(hitCells[i + 1]);
                    }
                }

                if (hitCellsForNextEnemyChip.Count < 2)
                {
                    hitCellsForNextEnemyChip.Clear();
                    // Get45Matches returns a new list, so the Clear above only empties the list
                    // being discarded.
                    hitCellsForNextEnemyChip = Get45Matches(hitCells);
                    if (hitCellsForNextEnemyChip.Count < 2)
                    {
                        MakeRandomMatch(hitCells, cellsForMatch);
                    }
                    else
                    {
                        MakeRandomMatch(hitCellsForNextEnemyChip, cellsForMatch);
                    }
                }
                else
                {
                    MakeRandomMatch(hitCellsForNextEnemyChip, cellsForMatch);
                }
            }
            else
            {
                MakeRandomMatch(hitCells, cellsForMatch);
            }
        }
        else if (Skill == BattleEnemyLogicDifficult.Medium)
        {
            // Medium ignores the sequence and prefers swaps that GetCanMatch listed more than
            // once.
            List<Cell> possibleMatchList45 = new List<Cell>();
            possibleMatchList45 = Get45Matches(hitCells);

            if (possibleMatchList45.Count < 2)
            {
                MakeRandomMatch(hitCells, cellsForMatch);
            }
            else
            {
                MakeRandomMatch(possibleMatchList45, cellsForMatch);
            }
        }
        else if (Skill == BattleEnemyLogicDifficult.Normal)
        {
            // Normal applies the sequence filter on every call and uses no counter.
            List<Cell> hitCellsForNextEnemyChip = new List<Cell>();
            for (int i = 0; i < hitCells.Count; i += 2)
            {
                if (IsChipNextInMySequence(hitCells[i].ChipType))
                {
                    hitCellsForNextEnemyChip.Add(hitCells[i]);
                    hitCellsForNextEnemyChip.Add(hitCells[i + 1]);
                }
            }

            if (hitCellsForNextEnemyChip.Count < 2)
            {
                MakeRandomMatch(hitCells, cellsForMatch);
            }
            else
            {
                MakeRandomMatch(hitCellsForNextEnemyChip, cellsForMatch);
            }
        }
        else if (Skill == BattleEnemyLogicDifficult.Strong)
        {
            // Strong follows the Easy order on every call: the enemy's next chip, then repeated
            // swaps, then any swap.
            List<Cell> hitCellsForNextEnemyChip = new List<Cell>();
            for (int i = 0; i < hitCells.Count; i += 2)
            {
                if (IsChipNextInMySequence(hitCells[i].ChipType))
                {
                    hitCellsForNextEnemyChip.Add(hitCells[i]);
                    hitCellsForNextEnemyChip.Add(hitCells[i + 1]);
                }
            }

            if (hitCellsForNextEnemyChip.Count < 2)
            {
                hitCellsForNextEnemyChip.Clear();
                hitCellsForNextEnemyChip = Get45Matches(hitCells);
                if (hitCellsForNextEnemyChip.Count < 2)
                {
                    MakeRandomMatch(hitCells, cellsForMatch);
                }
                else
                {
                    MakeRandomMatch(hitCellsForNextEnemyChip, cellsForMatch);
                }
            }
            else
            {
                MakeRandomMatch(hitCellsForNextEnemyChip, cellsForMatch);
            }
        }
        else if (Skill == BattleEnemyLogicDifficult.Hardest)
        {
            // With removeEqual, each repeated swap is kept once, so DivideMatches tries it only
            // once.
            List<Cell> possibleMatchList45 = Get45Matches(hitCells, true);
            List<Cell> matchList4 = new List<Cell>();
            List<Cell> matchList5 = new List<Cell>();
            List<Cell> matchList4sequence = new List<Cell>();
            List<Cell> matchList5sequence = new List<Cell>();

            DivideMatches(board, possibleMatchList45, matchList4, matchList5, matchList4sequence, matchList5sequence);

            // The priority is Match5 with the enemy's next chip, then Match5, then Match4 with the
            // next chip, then Match4. A list qualifies once it holds a full pair.
            if (matchList5sequence.Count >= 2)
            {
                MakeRandomMatch(matchList5sequence, cellsForMatch);
            }
            else if (matchList5.Count >= 2)
            {
                MakeRandomMatch(matchList5, cellsForMatch);
            }
            else if (matchList4sequence.Count >= 2)
            {
                MakeRandomMatch(matchList4sequence, cellsForMatch);
            }
            else if (matchList4.Count >= 2)
            {
                MakeRandomMatch(matchList4, cellsForMatch);
            }
            else
            {
                // With no rated match, the order is the enemy's next chip, then the player's next
                // chip, then any swap.
                List<Cell> hitCellsForNextEnemyChip = new List<Cell>();
                for (int i = 0; i < hitCells.Count; i += 2)
                {
                    if (IsChipNextInMySequence(hitCells[i].ChipType))
                    {
                        hitCellsForNextEnemyChip.Add(hitCells[i]);
                        hitCellsForNextEnemyChip.Add(hitCells[i + 1]);
                    }
                }

                if (hitCellsForNextEnemyChip.Count >= 2)
                {
                    MakeRandomMatch(hitCellsForNextEnemyChip, cellsForMatch);
                }
                else
                {
                    List<Cell> hitCellsForPlayerChip = new List<Cell>();
                    for (int i = 0; i < hitCells.Count; i += 2)
                    {
                        if (IsChipNextInPlayerSequence(hitCells[i].ChipType))
                        {
                            hitCellsForPlayerChip.Add(hitCells[i]);
                            hitCellsForPlayerChip.Add(hitCells[i + 1]);
                        }
                    }

                    if (hitCellsForPlayerChip.Count >= 2)
                    {
                        MakeRandomMatch(hitCellsForPlayerChip, cellsForMatch);
                    }
                    else
                    {
                        MakeRandomMatch(hitCells, cellsForMatch);
                    }
                }
            }
        }
        // Count is 2 whenever a branch ran, since MakeRandomMatch adds exactly one pair.
        if(cellsForMatch.Count == 2)
        {
            Cell cell1 = cellsForMatch[0];
            Cell cell2 = cellsForMatch[1];
            // The lambda runs the swap 0.4 seconds later, while the cursor event below is raised
            // at once, before the swap.
            LeanTween.delayedCall(0.4f, () =>
            {
                board.SwapCell(cell1, cell2);
            });

            EventData eventData = new EventData("OnShowEnemyCursorMove");
            // Both endpoints are converted from the cells' transform positions to screen space for
            // the event's listeners.
            eventData.Data["from"] = board.ConvertPositionFromLocalToScreenSpace(cell1.transform.position);
            eventData.Data["to"] = board.ConvertPositionFromLocalToScreenSpace(cell2.transform.position);
            Singleton<GameManager>.Instance.EventManager.CallOnShowEnemyCursorMove(eventData);
        }
    }

    /// <summary>
    /// Collects the swaps that appear more than once in aCell, comparing board positions in either
    /// order. For each equal pair of entries (i, j), a coin flip appends one of them. A swap listed
    /// twice yields one entry, and a swap listed three times yields three, from comparisons 0-1,
    /// 0-2 and 1-2. With removeEqual, later copies are set to null and then removed, so each swap
    /// stays once. A list of fewer than two pairs returns an empty list.
    /// </summary>
    private List<Cell> Get45Matches(List<Cell> aCell, bool removeEqual = false)
    {
        List<Cell> possibleMatchList = new List<Cell>();

        // The bound Count - 2 skips the last pair as i, because no later pair is left to compare
        // it with.
        for (int i = 0; i < aCell.Count - 2; i += 2)
        {
            for (int j = i + 2; j < aCell.Count; j += 2)
            {
                if (IsSameMatch(aCell[i], aCell[i + 1], aCell[j], aCell[j + 1]))
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        possibleMatchList.Add(aCell[i]);
                        possibleMatchList.Add(aCell[i + 1]);
                    }
                    else
                    {
                        possibleMatchList.Add(aCell[j]);
                        possibleMatchList.Add(aCell[j + 1]);
                    }
                }
            }
        }

        if (removeEqual)
        {
            for (int i = 0; i < possibleMatchList.Count - 2; i += 2)
            {
                if(possibleMatchList[i] != null)
                {
                    for (int j = i + 2; j < possibleMatchList.Count; j += 2)
                    {
                        if (possibleMatchList[j] != null)
                        {
                            if (possibleMatchList[j + 1] != null)
                            {
                                if (IsSameMatch(possibleMatchList[i], possibleMatchList[i + 1], possibleMatchList[j], possibleMatchList[j + 1]))
                                {
                                    // Setting nulls instead of removing keeps the indexes even
                                    // during the scan, so i and i + 1 still address one pair.
                                    possibleMatchList[j] = null;
                                    possibleMatchList[j + 1] = null;
                                } 
                            }
                        }
                    } 
                }
            }

            // Removing from the end keeps the earlier indexes valid while entries are deleted.
            for (int i = possibleMatchList.Count - 1; i >= 0; i--)
            {
                if (possibleMatchList[i] == null)
                {
                    possibleMatchList.RemoveAt(i);
                }
            }
        }

        return possibleMatchList;
    }

    /// <summary>
    /// Returns true when both pairs name the same two board positions in either order, so A-B and
    /// B-A count as one swap.
    /// </summary>
    private bool IsSameMatch(Cell A1, Cell A2, Cell B1, Cell B2)
    {
        if (
            (A1.BoardPos == B1.BoardPos && A2.BoardPos == B2.BoardPos) ||
            (A1.BoardPos == B2.BoardPos && A2.BoardPos == B1.BoardPos)
        )
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /* Divide matches */
    private void DivideMatches(MatchBoard board, List<Cell> possibleMatchList45, 
                               List<Cell> possibleMatchList4, List<Cell> possibleMatchList5,
                               List<Cell> possibleMatchList4sequence, List<Cell> possibleMatchList5sequence)
    {
        // CheckMatchSwap changes this field temporarily and restores it, so one field serves every
        // candidate.
        List<List<CellBotInfo>> field = board.MatchCore.GetFieldInfoForBot(board, board.ActiveRect);

        for (int i = 0; i < possibleMatchList45.Count; i += 2)
        {
            CheckMatchSwap(field, possibleMatchList45[i], possibleMatchList45[i + 1], possibleMatchList4, possibleMatchList5, possibleMatchList4sequence, possibleMatchList5sequence);
        }
    }
  
    /// <summary>
    /// Searches the field linearly for the entry with the same BoardPos. It returns that entry's
    /// list indexes, x for the outer list and y for the inner one, which is how GetMatchType and
    /// Check address the field. It returns (-1, -1) when the cell is absent.
    /// </summary>
    private BoardPos GetPosOfCellInField(List<List<CellBotInfo>> field, Cell cell)
    {
        BoardPos boardPos;

        for (int i = 0; i < field.Count; i++)
        {
            for (int j = 0; j < field[i].Count; j++)
            {
                if (field[i][j].BoardPos == cell.BoardPos)
                {
                    boardPos.x = i;
                    boardPos.y = j;
                    return boardPos;
                }
            }
        }
        boardPos.x = -1;
        boardPos.y = -1;
        return boardPos;
    }
  
    /// <summary>
    /// Exchanges only ChipType between two entries, leaving Blocked and BoardPos in place, so the
    /// field reads as if the chips had been swapped. Calling it again with the same positions
    /// restores the field. Each entry is read into a local, changed, and written back, which keeps
    /// the change even if CellBotInfo is a value type.
    /// </summary>
    private void SwapChipsTypes(List<List<CellBotInfo>> field, BoardPos posA, BoardPos posB)
    {
        ChipType tempChip = field[posA.x][posA.y].ChipType;
        CellBotInfo tempCell = field[posA.x][posA.y];
        tempCell.ChipType = field[posB.x][posB.y].ChipType;
        field[posA.x][posA.y] = tempCell;
        tempCell = field[posB.x][posB.y];
        tempCell.ChipType = tempChip;
        field[posB.x][posB.y] = tempCell;
    }
  
    /// <summary>
    /// Rates the chip sitting at start after the trial swap and files cellA and cellB into one of
    /// the four lists; Unknown adds nothing. CheckMatchSwap calls this once per end, so a swap that
    /// completes matches at both ends is added twice and is more likely to be picked.
    /// </summary>
    private void FindMatchChain(
      List<List<CellBotInfo>> field, 
      Cell cellA,
      Cell cellB,
      BoardPos start, 
      BoardPos secondCell, 
      List<Cell> possibleMatchList4, 
      List<Cell> possibleMatchList5,
      List<Cell> possibleMatchList4sequence,
      List<Cell> possibleMatchList5sequence
    )
    {
        CellBotInfo tempCell = field[start.x][start.y];
        field[start.x][start.y] = tempCell;

        // After SwapChipsTypes, this is the chip that moved into start, which is the one being
        // rated.
        ChipType staticChipType = field[start.x][start.y].ChipType;
        EMatchType matchType = GetMatchType(field, start);

        if (matchType == EMatchType.Match5)
        {
            if(IsChipNextInMySequence(staticChipType))
            {
                possibleMatchList5sequence.Add(cellA);
                possibleMatchList5sequence.Add(cellB);
            }
            else
            {
                possibleMatchList5.Add(cellA);
                possibleMatchList5.Add(cellB);
            }
        }
        else if (matchType == EMatchType.Match4)
        {
            if (IsChipNextInMySequence(staticChipType))
            {
                possibleMatchList4sequence.Add(cellA);
                possibleMatchList4sequence.Add(cellB);
            }
            else
            {
                possibleMatchList4.Add(cellA);
                possibleMatchList4.Add(cellB);
            }
        }
    }

    /// <summary>
    /// Counts equal, unblocked chips in a line through pos. It walks up to 3 steps each way along x
    /// and along y, stopping at the first mismatch, blocked entry or edge. dx and dy start at 1 for
    /// pos itself, so each can reach 7. For example, equal chips at x-1, x+1 and x+2 but not at x-2
    /// give dx = 4. A straight line of exactly 3 returns Unknown.
    /// </summary>
    private EMatchType GetMatchType(List<List<CellBotInfo>> field, BoardPos pos)
    {
        ChipType checkChip = field[pos.x][pos.y].ChipType;
        int dx = 1;
        BoardPos tempPos = pos;
        for (int i = 1; i <= 3; i++)
        {
            tempPos.x--;
            if (Check(field, tempPos, checkChip))
            {
                dx++;
            }
            else
            {
                break;
            }
        }
        // tempPos is reset so that each direction's walk starts from pos.
        tempPos = pos;
        for (int i = 1; i <= 3; i++)
        {
            tempPos.x++;
            if (Check(field, tempPos, checkChip))
            {
                dx++;
            }
            else
            {
                break;
            }
        }

        int dy = 1;
        tempPos = pos;

        for (int i = 1; i <= 3; i++)
        {
            tempPos.y--;
            if (Check(field, tempPos, checkChip))
            {
                dy++;
            }
            else
            {
                break;
            }
        }
        tempPos = pos;
        for (int i = 1; i <= 3; i++)
        {
            tempPos.y++;
            if (Check(field, tempPos, checkChip))
            {
                dy++;
            }
            else
            {
                break;
            }
        }

        // Lines of at least 3 on both axes, or any line of 5, return Match5. These tests come
        // before the Match4 tests, so such a shape is never reported as Match4.
        if (dx >= 3 && dy >= 3)
        {
            return EMatchType.Match5;
        }
        if (dx >= 5)
        {
            return EMatchType.Match5;
        }
        if (dy >= 5)
        {
            return EMatchType.Match5;
        }
        if (dx >= 4)
        {
            return EMatchType.Match4;
        }
        if (dy >= 4)
        {
            return EMatchType.Match4;
        }
        return EMatchType.Unknown;
    }
  
    /// <summary>
    /// Returns false off the grid, on a blocked entry, or on a different chip. x is tested first,
    /// so field[nextPos.x] is only read in range. y is bounded by that row's own Count.
    /// </summary>
    private bool Check(List<List<CellBotInfo>> field, BoardPos nextPos, ChipType chipType)
    {
        if (
          nextPos.x < 0 || 
          nextPos.x >= field.Count || 
          nextPos.y < 0 || 
          nextPos.y >= field[nextPos.x].Count
        )
        {
            return false;
        }
        CellBotInfo checkCell = field[nextPos.x][nextPos.y];
        bool result = false;
        if (!checkCell.Blocked)
        {
            if (checkCell.ChipType == chipType)
            {
                result = true;
            }
        }
        return result;
    }
  
    /// <summary>
    /// Simulates one swap: it locates both cells, exchanges their chip types, rates the result from
    /// each end, and then swaps back. The second SwapChipsTypes must stay after both FindMatchChain
    /// calls so the field is unchanged for the next candidate.
    /// </summary>
    private void CheckMatchSwap(List<List<CellBotInfo>> field, Cell cellA, Cell cellB,
                                List<Cell> possibleMatchList4, List<Cell> possibleMatchList5,
                                List<Cell> possibleMatchList4sequence, List<Cell> possibleMatchList5sequence)
    {
        BoardPos posA = GetPosOfCellInField(field, cellA);
        BoardPos posB = GetPosOfCellInField(field, cellB);
        SwapChipsTypes(field, posA, posB);
        FindMatchChain(field, cellA, cellB, posA, posB, possibleMatchList4, possibleMatchList5, possibleMatchList4sequence, possibleMatchList5sequence);
        FindMatchChain(field, cellB, cellA, posB, posA, possibleMatchList4, possibleMatchList5, possibleMatchList4sequence, possibleMatchList5sequence);
        SwapChipsTypes(field, posA, posB);
    }
}
