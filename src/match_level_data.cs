/*
 * Per-level match-3 state. BadgeStatistic tracks total against cleared objectives and decides the
 * badge. ScoresData derives the three star thresholds from a target score. MatchLevelData gathers
 * areas, obstacles, chests, veins, resources, move counts and match counters. Its reference fields
 * stay null until InitData runs, and Initialized records that it has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BadgeStatistic
{
   public int                       TrasureChestsTotal = 0;
   public int                       TrasureChestsOpened = 0;
   public int                       ResourceVeinsTotal = 0;
   public int                       ResourceVeinsDepleted = 0;
   public int                       ClearedCrates = 0;
   public int                       TotalCrates = 0;
   public int                       ClearedLevelTiles = 0;
   public int                       TotalLevelTiles = 0;
   public int                       TotalItems = 0;
   public int                       CollectedItems = 0;
   public int                       ItemsInStonesTotal = 0;
   public int                       ItemsInStonesCollected = 0;
   public int                       TotalChains = 0;
   public int                       ClearedChains = 0;
   public int                       TotalIronBars = 0;
   public int                       ClearedIronBars = 0;
   public bool                      Badge = false;
   public bool                      AllCleared = false;
   public bool                      TriggeredBadge = false;
   public bool                      Finished = false;
   public bool                      TriggeredLevelTilesCleared = false;
   public ECaveState                CaveState;

   public void InitData()
   {
      Badge = false;
      ClearedLevelTiles = 0;
      TotalLevelTiles = 0;
      ClearedCrates = 0;
      TotalCrates = 0;
      TrasureChestsTotal = 0;
      TrasureChestsOpened = 0;
      TotalItems = 0;
      CollectedItems = 0;
      ItemsInStonesCollected = 0;
      ItemsInStonesTotal = 0;
      ResourceVeinsTotal = 0;
      ResourceVeinsDepleted = 0;
      TotalChains = 0;
      ClearedChains = 0; 
      TotalIronBars = 0;
      ClearedIronBars = 0;
      TriggeredBadge = false;
      TriggeredLevelTilesCleared = false;
      AllCleared = false;
      // CaveState resets to Completed rather than to its default value.
      CaveState = ECaveState.Completed;
      Finished = false;
   }

   public bool ContainsLevelTile()
   {
      // True while any level tile is still uncleared.
      return ClearedLevelTiles < TotalLevelTiles;
   }

   public void CheckBadge(MatchBoard matchBoard, bool global = false)
   {
      // A category with a zero total counts as cleared, since 0 >= 0. Chains, iron bars, items and
      // veins play no part in the badge here.
      bool levelTiles = ClearedLevelTiles >= TotalLevelTiles;
      bool chests = TrasureChestsOpened >= TrasureChestsTotal;
      bool stones = ItemsInStonesCollected >= ItemsInStonesTotal;
      bool crates = ClearedCrates >= TotalCrates;

      Badge = levelTiles && chests && stones && crates;
      bool oldAllCleared = AllCleared;  
      // The badge also needs the board to report everything cleared, so Badge ends up equal to
      // AllCleared.
      AllCleared = Badge && matchBoard.IsClearedAll(global);
      Badge = AllCleared;
      // TriggeredBadge is raised when AllCleared changes in either direction. It is also raised on
      // a global check that finds all cleared while the board's statistic is not yet finished.
      // Only InitData lowers it again.
      if (AllCleared != oldAllCleared || (global == true && AllCleared == true && matchBoard.MatchBoardData.BadgeStatistic.Finished == false))
      {
         TriggeredBadge = true;
      }
    }
};

[System.Serializable]
public class ScoresData
{
    public int Stars;
    public int StarPoints;
    public int []StarPointsNeeded = new int[3];


    public ScoresData(int scores)
    {
        StarPoints = 0;
        // Non-positive targets fall back to 2000.
        if (scores <= 0)
        {
            scores = 2000;
        }

        float setpoint = scores * 0.65f;
        setpoint /= 10;
        // The cast applies before the multiply, so each threshold is rounded down to a multiple of
        // 10. For 1234: 802.1 becomes 800, and 987.2 becomes 980. The third star needs the full
        // 1234.
        StarPointsNeeded[0] = (int)setpoint*10;

        setpoint = scores * 0.8f;
        setpoint /= 10;
        StarPointsNeeded[1] = (int)setpoint*10;

        StarPointsNeeded[2] = scores;
        Stars = 0;
    }
}



[System.Serializable]
public class MatchLevelData
{
    /// <summary>
    /// Concrete subclasses of the generic dictionary are used because Unity's serializer cannot
    /// handle generic types directly.
    /// </summary>
    [Serializable]
    public class DictAreaData : SerializableDictionary<int, FieldAreaData>{}

    [Serializable]
    public class DictObstaclesData : SerializableDictionary<int, ObstacleUnlockingData>{}

    [Serializable]
    public class DictCollectedResources : SerializableDictionary<ResourceType, float>{}

    public bool                                FlyingItemToInventory;
    public bool RestoreLevelFromSavedState;

   public DictAreaData                        AreaData;
   public DictObstaclesData                   ObstaclesData;

   public List<TreasureChest>                 TreasureChestsData;
   public List<ResourceVein>                  ResourceVeinsData;

   public DictCollectedResources              CollectedResources;
   public List<GameData.PowerUpType>          UsedPowerupsHistory;

   public bool                                IsPowerupWorks;
   public bool                                IsGemsWorks;
   public bool                                IsChestWorks;

   public ScoresData                          Scores;

    public int ExtraMoveCount;
    public int MoveCount;
    public int MovesUsedCave;
    public int MovesUsedBattle;
    public int MovesUsed;
    public int PrevArea;
    public int ActiveArea;
    public FieldAreaData ActiveAreaData
    {
        get
        {
            // Returns null once ActiveArea reaches the area count. With three areas, ActiveArea 3
            // gives null.
            if (ActiveArea < AreaData.Count)
            {
                return AreaData[ActiveArea];
            }
            return null;
        }
    }

    public int GoldTreasureChestKeysAvailable;
    public int SilverTreasureChestKeysAvailable;

   public BadgeStatistic                     BadgeStatistic;

   public int                                Match3;
   public int                                Match4;
   public int                                Match5;
   public int                                Match6;
   public int                                Match7;

   public int                                FewestMoves;

   public bool                               CaveWasVisited;
   public bool                               BattleWasVisited;

   /// <summary>
   /// Not serialized, so this flag is not kept in saved state.
   /// </summary>
   [NonSerialized]
   public bool                               AddedLastLevelTilesHint;
   public bool                               Initialized;

   public SequenceData                       SequenceData;

   /// <summary>
   /// Only marks the data as uninitialised; the collections are created by InitData.
   /// </summary>
   public MatchLevelData()
   {
      Initialized = false;
   }

   public void InitData(int scores)
   {
      FlyingItemToInventory = false;
      BadgeStatistic = new BadgeStatistic();
      BadgeStatistic.InitData();
      // Star thresholds are rebuilt from the given target on every InitData call.
      Scores = new ScoresData(scores);
      CollectedResources = new DictCollectedResources();
      // Gold is seeded at zero so it is present before anything is collected.
      CollectedResources.Add(ResourceType.Gold, 0);
      AreaData = new DictAreaData();
      ObstaclesData = new DictObstaclesData();
      TreasureChestsData = new List<TreasureChest>();
      ResourceVeinsData = new List<ResourceVein>();

      // The move budget starts at 1000.
      MoveCount = 1000;
      MovesUsedCave = 0;
      MovesUsedBattle = 0;
      MovesUsed = 0;
      ActiveArea = 0;
      GoldTreasureChestKeysAvailable = 0;
      SilverTreasureChestKeysAvailable = 0;

      Match3 = 0;
      Match4 = 0;
      Match5 = 0;
      Match6 = 0;
      Match7 = 0;

      ExtraMoveCount = 0;
      FewestMoves = 0;
      UsedPowerupsHistory = new List<GameData.PowerUpType>();
      IsPowerupWorks = false;
      IsGemsWorks = false;
      IsChestWorks = false;
      RestoreLevelFromSavedState = false;
      AddedLastLevelTilesHint = false;
      BattleWasVisited = false;
      CaveWasVisited = false;

      // Set last, once every field has been reset.
      Initialized = true;
   }

   public void CheckBadge(MatchBoard matchBoard, bool global)
   {
      // Delegates to the statistic; global is passed on unchanged.
      BadgeStatistic.CheckBadge(matchBoard, global);
   }

};
