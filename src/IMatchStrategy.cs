/// <summary>
/// Contract for match rules on a MatchBoard: finding matched cells and cells that could match
/// inside a rect, checking and blowing special chips, picking the next chip for an area or
/// position, and deciding whether cells may be selected or swapped. It also has a per-frame update,
/// a switch for the no-more-moves check and a hint reset. Several methods fill caller-supplied Cell
/// lists.
/// </summary>
public interface IMatchStrategy
{
    bool CheckPowerUpChips(MatchBoard board, System.Collections.Generic.List<Cell> aCell);

    void GetMachedCells(MatchBoard board, System.Collections.Generic.List<Cell> aCell, bool bTestCheck = false);

    void CheckBoard(MatchBoard board, System.Collections.Generic.List<Cell> aDelCell);

    ChipType GetNextChip(MatchBoard board, int areaIndex);

    bool CanSelect(MatchBoard board, Cell cell);

    bool CanSwap(MatchBoard board, Cell cell1, Cell cell2);

    ChipType GetNextChipId(MatchBoard board, int xPos, int yPos, int areaIndex);

    void Update(MatchBoard board, float dt);

    void BlowSpecialChips(MatchBoard board, System.Collections.Generic.List<Cell> aCell);

    void GetCanMatch(MatchBoard board, System.Collections.Generic.List<Cell> aCell, UnityEngine.Vector4 rect, bool mark = false);

    void SetCheckNoMoreMove(bool value);

    void ResetHintValue();
}
