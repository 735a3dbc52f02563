/*
 * Holds game-wide tuning values for the match board as public static fields: grid, cell and tile
 * dimensions, sizes of placed objects, timings, score awards, sprite sheet paths, move bonuses and
 * damage values. None of the fields are const or readonly, so any code can reassign them, and
 * every later reader sees the new value.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class MatchConsts
{
    //grid
    public static int FIELD_SIZE = 200;
    public static Vector2 CELL_SIZE = new Vector2(62, 62);
    /// <summary>
    /// This is computed once, when the class is first initialized: (62,62)/2 gives (31,31).
    /// Reassigning CELL_SIZE afterwards leaves this value unchanged, and the same holds for
    /// HALF_TILE_SIZE.
    /// </summary>
    public static Vector2 HALF_CELL_SIZE = CELL_SIZE / 2;
    public static Vector2 TILE_SIZE = new Vector2(68, 68);
    public static Vector2 HALF_TILE_SIZE = TILE_SIZE / 2;
    public static Vector2 AREA_SIZE = new Vector2(15, 12);
    /// <summary>
    /// (15,12)/2 gives (7.5,6). The halves are floats even though the area counts whole units.
    /// </summary>
    public static Vector2 HALF_AREA_SIZE = AREA_SIZE / 2;
    public static Vector2 NewCellOffset = new Vector2(0, 1);
  
    
    //new objects
    public static BoardPos TreasureChestSize = new BoardPos(5, 3);
    public static BoardPos ResourceVeinSize = new BoardPos(6, 4);
    public static int ResourceVeinCapacity = 50;
    
    
    public static int MaxChipsCount = 13;
    public static float HintTime = 15;
    public static float CheckMatchTime = 3.5f;
    public static float CheckChallengeMatchTime = 1.5f;
    public static int SwapDist = 30;
    
    public static int MORNING_STAR_START_HIT = 3;

    //scores
    public static int POINTS_FOR_MOVE_BONUS = 20;
    public static int POINTS_FOR_DESTROY_COMPLETELE_ICE = 10;
    public static int POINTS_FOR_CRACK_ICE = 2;
    public static int POINTS_FOR_DESTROY_CHAIN = 5;
    public static int POINTS_FOR_BOMBAMPHORA_PER_PIECE = 5;
    public static int POINTS_FOR_POWERUP_PER_PIECE = 10;
    public static int POINTS_FOR_BLOCKER = 5;
    public static int POINTS_FOR_ITEM_IN_ROCK = 50;
    public static int POINTS_FOR_ADDITIONAL_MATCH_LENGTH = 5;
    
    //atlases
    public static string ITEMS_ATLAS = "art/items/items_atlas";
    public static string CELLS_ATLAS = "art/match3/board/cells_sheet";
    public static string CHIPS_ATLAS = "art/match3/board/chips_sheet";
    
    public static string TILED_LAYER_CHEST = "TreasureChests";

    //Horse
    public static int HORSE_HEALTHY_MOVES_BONUS = 10;
    public static int HORSE_NORMAL_MOVES_BONUS = 0;
    public static int HORSE_MALNOURISHED_MOVES_BONUS = -10;
    public static int HORSE_DYING_MOVES_BONUS = -10;

    
    //oil can
    public static int OIL_CAN_MOVES_BONUS = 10;
    
    //Damage
    public static float DAMAGE_SEQUENCE = 20;
    public static float DAMAGE_MATCH4 = 5; //percents on match 4

    //Levels
    public static int LEVELS_COUNT = 67;
    
}
