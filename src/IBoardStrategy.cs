/// <summary>
/// Hooks a board strategy implements against a MatchBoard: set up and release, per-frame update,
/// react to matches and value changes, and finish a level. Only OnUnInit receives no board.
/// </summary>
public interface IBoardStrategy
{
    void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, System.Collections.Generic.List<Cell> aCell);

    void Update(MatchBoard board, float dt);

    void OnInit(MatchBoard board);

    void OnUnInit();

    void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos);

    void OnLevelComplete(MatchBoard board);
}
