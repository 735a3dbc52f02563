/// <summary>
/// Eight board states covering play, clearing, failure, win, animations and unloading.
/// </summary>
public enum GameBoardState
{
    GBS_Normal,
    GBS_LevelTilesCleared,
    GBS_Failed,
    GBS_Win,
    GBS_PlayStartAnim,
    GBS_BlowingAllBeforeFinish,
    GBS_StartLevelAnimation,
    GBS_Unloading
}
