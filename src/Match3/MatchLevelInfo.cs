/*
 * Serializable per-level summary holding the same counts, board type, scores, level number and
 * fewest-moves values that MatchMapDataLoader gathers from a level map.
 */
using System;
using UnityEngine;

namespace Match3 {
  
    [Serializable]
    public class MatchLevelInfo
    {
        public int ResourseVeinsCount;
        public int RocksCount;
        public int GroundTilesCount;
        public bool IsGoldChest;
        public int TreasureChestsCount;
        public int CratesAndDirts;
        public BoardType LevelType;
        public ScoresData Scores;
        public int LevelNumber;
        public int FewestMoves;
    }
}
