/*
 * Holds game-wide settings as static members of Consts: names, counts, prices, timings, tutorial
 * trigger values and a chip-set table. It is followed by two plain data classes for sprite atlas
 * frames. Most members are public static fields rather than const, so any code can reassign them
 * at runtime and readers see the current value. The few const members are fixed at compile time
 * and copied into the code that reads them. The AtlasData constructor is the only code here that
 * runs logic.
 */
using System.Collections.Generic;

public class Consts
{
    public static string PROJECT_NAME = "Matchventures";
    /// <summary>
    /// Credits timing values are const, so changing them needs a rebuild of the code that reads
    /// them, unlike the static fields around them.
    /// </summary>
    public const float CREDITS_SCROLL_SPEED = 60.0f;
    public const float CREDITS_SWITCH_DELAY = 5f;
    public const float CREDITS_SWITCH_SPEED = 1f;

    public static int APP_VERSION = 31;

    public static string FB_APP_ID = "YOUR_FB_APP_ID";
    public static string FB_APP_NAMESPACE = "YOUR_FB_APP_NAMESPACE";

    public static int SUPER_MAP_LAYER = 9;
    public static int CAVE_MAP_LAYER = 0;

    //Как задумывалось делать префабы с инфой про пауэапы, 
    //чтобы быть в окружении, но выше уже остального окружения (опоры под замок)
    public static string SORTING_LAYER_TOPEFFECTS = "TopEffects";
    public static string SORTING_LAYER_UNDERUIEFFECTS = "UnderUIEffects";
    public static string SORTING_LAYER_UI = "UI";
    public static string SORTING_LAYER_UIEFFECTS = "UIEffects";
    public static string SORTING_LAYER_CHESTS = "Chests";
    //Лэйер для чипсов
    public static string SORTING_LAYER_CHIPS = "Chips";
    public static string SORTING_LAYER_NEWFALLINGCHIPS = "NewFallingCells";

    /// <summary>
    /// Kept const and outside the Tutor_consts region, so unlike the thresholds there it cannot be
    /// reassigned at runtime.
    /// </summary>
    public const int MOVES_TO_SHOW_TUTOR_51 = 40;

    public static int FAKE_ACCAUNTS_COUNT = 5;

    public static float SPLASH_SCREEN_AUTO_TIME = 3f;

    public static int START_GOLD_COUNT = 0;
    public static int START_POWERUP_COUNT = 1;
    public static int START_FEATHERS_COUNT = 1;
    public static int START_TICKETS_COUNT = 1;

    public static bool SWITCH_MUSIC_IN_START = false;
    public static int START_TOKENS_COUNT = 0;
    public static int ConvertResourcesRate = 200;
    public static int UNLOCK_TOKENS_COUNT = 1;
    public static int SEQUENCE_REWARD_MIN = 15;
    public static int SEQUENCE_REWARD_MAX = 25;

    /// <summary>
    /// Together with ASCII_NUMBERS this covers every printable ASCII character from '!' to '~'
    /// exactly once, and the space is in neither string. The escaped \" and \\ each count as one
    /// character.
    /// </summary>
    public static string ASCII_CHARACHTERS = ":;<=>()/*!\"#$%&'?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~"; 
    /// <summary>
    /// Holds the ten digits plus '+', '-', ',' and '.', none of which appear in ASCII_CHARACHTERS.
    /// </summary>
    public static string ASCII_NUMBERS = "+-,.0123456789";

    /// <summary>
    /// 33 values in strictly ascending order with no repeats, from 16 to 114.
    /// </summary>
    public static int[] CHAR_SIZES = { 16, 18, 19, 20, 22, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 36, 37, 38, 40, 41, 42, 45, 50, 52, 53, 55, 60, 63, 76, 79, 101, 114};

    public static int BACKGROUNDS_COUNT = 10;
    public static int MATCH_TRACKS_COUNT = 11;
    public static float DIALOGS_MUSIC_VOLUME = 0.1f;
    public static float INTRO_MUSIC_VOLUME = 0.25f;
    public static int USER_NAME_MAX_LENGTH = 9;

    #region Tutor_consts

    /// <summary>
    /// Fields are grouped by tutorial number, and the numbers are not consecutive. Not every
    /// tutorial has all three kinds of field: a level, an area and a move count.
    /// </summary>
    public static int LEVEL_TO_SHOW_TUTOR_1 = 1;

    public static int MOVES_TO_SHOW_TUTOR_2 = 5;

    public static int LEVEL_TO_SHOW_TUTOR_3 = 2;

    public static int LEVEL_TO_SHOW_TUTOR_4 = 2;
    public static int AREA_TO_SHOW_TUTOR_4 = 0;
    public static int MOVES_TO_SHOW_TUTOR_4 = 10;

    public static int LEVEL_TO_SHOW_TUTOR_5 = 3;
    public static int LEVEL_TO_SHOW_TUTOR_6 = 3;
    /// <summary>
    /// One move count is shared by tutorials 5 and 6, which both use level 3, so changing it
    /// affects both.
    /// </summary>
    public static int MOVES_TO_SHOW_TUTOR_5_AND_6 = 10;

    public static int LEVEL_TO_SHOW_TUTOR_7 = 4;
    public static int MOVES_TO_SHOW_TUTOR_7 = 10;

    public static int LEVEL_TO_SHOW_TUTOR_8 = 4;
    public static int AREA_TO_SHOW_TUTOR_8 = 0;
    /// <summary>
    /// Tutorial 8 is the only one here with a fixed cell, given as X 6 and Y 36.
    /// </summary>
    public static int TUTOR_8_CELL_X = 6;
    public static int TUTOR_8_CELL_Y = 36;

    public static int LEVEL_TO_SHOW_TUTOR_10 = 4;
    public static int AREA_TO_SHOW_TUTOR_10 = 1;
    public static int MOVES_TO_SHOW_TUTOR_10 = 5;

    public static int LEVEL_TO_SHOW_TUTOR_12 = 3;
    public static int AREA_TO_SHOW_TUTOR_12 = 1;
    public static int MOVES_TO_SHOW_TUTOR_12 = 3;

    public static int LEVEL_TO_SHOW_TUTOR_13 = 4;
    public static int AREA_TO_SHOW_TUTOR_13 = 3;
    public static int MOVES_TO_SHOW_TUTOR_13 = 10;

    public static int LEVEL_TO_SHOW_TUTOR_18 = 7;
    public static int AREA_TO_SHOW_TUTOR_18 = 3;

    public static int LEVEL_TO_SHOW_TUTOR_26 = 2;

    public static int LEVEL_TO_SHOW_TUTOR_27 = 10;
    public static int AREA_TO_SHOW_TUTOR_27 = 4;

    public static int LEVEL_TO_SHOW_TUTOR_29 = 4;
    public static int AREA_TO_SHOW_TUTOR_29 = 1;
    public static int MOVES_TO_SHOW_TUTOR_29 = 10;

    public static int LEVEL_TO_SHOW_TUTOR_39 = 5;
    public static int AREA_TO_SHOW_TUTOR_39 = 1;
    public static int MOVES_TO_SHOW_TUTOR_39 = 3;

    public static int LEVEL_TO_SHOW_TUTOR_42 = 4;
    public static int AREA_TO_SHOW_TUTOR_42 = 2;

    public static int LEVEL_TO_SHOW_TUTOR_45 = 6;
    public static int AREA_TO_SHOW_TUTOR_45 = 0;

    public static int LEVEL_TO_SHOW_TUTOR_48 = 4;
    public static int AREA_TO_SHOW_TUTOR_48 = 0;
    public static int MOVES_TO_SHOW_TUTOR_48 = 3;

    public static int LEVEL_TO_SHOW_TUTOR_49 = 7;
    public static int AREA_TO_SHOW_TUTOR_49 = 0;

    public static int LEVEL_TO_SHOW_TUTOR_52 = 5;
    public static int AREA_TO_SHOW_TUTOR_52 = 0;
    public static int MOVES_TO_SHOW_TUTOR_52 = 3;

    public static int LEVEL_TO_SHOW_TUTOR_53 = 3;

    public static int LEVEL_TO_SHOW_TUTOR_54 = 6;
    public static int AREA_TO_SHOW_TUTOR_54 = 2;

    public static int MOVES_TO_SHOW_TUTOR_58 = 2;

    #endregion

    public const float ARROW_AT_PORTAL_X = 0.6f;
    public const float ARROW_AT_PORTAL_Y = 0f;

    public const float ARROW_AT_SLOT_MACHINE_BUTTON_X = 260f;
    public const float ARROW_AT_SLOT_MACHINE_BUTTON_Y = -100f;

    public const float ARROW_AT_OBSTACLE_ITEM_PANEL_X = 45f;

    public const float ARROW_AT_BATTLE_SEQUENCE_X = 50f;
    /// <summary>
    /// -0f compares equal to 0f, so this acts as zero in any comparison or sum.
    /// </summary>
    public const float ARROW_AT_BATTLE_SEQUENCE_Y = -0f;

    //Generation consts

    public static int CHIPS_TYPES_ON_BOARD = 5;
    public static int GOLD_PER_GOLD_TILE = 10;
    public static int GOLD_PER_STAR = 50;
    public static int GOLD_NUGGETS_PER_MINIGAME = 1;
    public static int GOLD_NUGGETS_PER_CAVE = 1;
    public static int GOLD_PER_BATTLE = 200;
    public static int CHANCE_TO_PUT_BOMN_INTO_CHEST = 50;

    public static int SETS_GROUPS_AMOUNT = 6;
    public static int SETS_IN_GROUP_AMOUNT = 4;
    /// <summary>
    /// 24 rows of 8 values, and 24 equals SETS_GROUPS_AMOUNT times SETS_IN_GROUP_AMOUNT (6 × 4), so
    /// changing either count without changing the rows breaks that match. A rectangular array
    /// forces every row to the same length at compile time. The last column, set apart by spacing,
    /// is 0 in every row but one.
    /// </summary>
    public static int[,] CHIPS_SETS = 
    {
        {4,11,3,8,6,1,5,    0},
        {2,1,6,13,10,2,5,   0},
        {5,4,7,2,8,0,5,     0},
        {2,1,13,7,12,4,5,   0},
        {2,11,3,1,12,1,5,   0},
        {5,1,6,4,9,2,5,     0},
        {11,13,10,2,8,0,5,  0},
        {10,1,4,3,12,4,5,   0},
        {13,2,5,1,6,1,5,    0},
        {12,1,11,7,8,2,5,   0},
        {5,13,1,3,9,0,5,    0},
        {10,1,4,3,12,4,5,   0},

        {4,11,3,8,6,1,4,    0},
        {2,1,11,13,10,6,4,  0},
        {5,4,7,2,8,7,4,     0},
        {2,1,13,7,12,8,4,   0},
        {7,11,3,1,12,9,1,   0},
        {5,1,6,4,11,10,1,   0},
        {11,13,10,2,8,11,1, 0},
        {10,1,4,3,8,12,1,   0},
        {13,2,11,1,6,13,1,  0},
        {12,1,11,7,8,14,4,  1},
        {5,13,6,3,9,2,4,    0},
        {11,1,4,3,8,6,4,    0}
    };

    public static float MIN_WIND_DELAY = 30f;
    public static float MAX_WIND_DELAY = 50f;

    public static int RESSURECT_PRICE = 50;
    public static int RESSURECT_MOVES = 50;

    public static int REWARD_FOR_BADGE = 250;
}

/// <summary>
/// Data-only holder with no constructor, so border and pivot start as zero vectors, rect as an
/// all-zero rect and name as null until assigned.
/// </summary>
public class SpriteFrameData
{
    // Borders for (ex:) scale9grid purposes in format (x,y,z,w) with:
    // x - Space on the left that should not be 'strethced'.
    // y - Space on the bottom.
    // z - Space on the right.
    // w - Space on the top.
    public UnityEngine.Vector4 border;

    // Name of the sprite.
    public string name;

    // Pivot position of the sprite.
    public UnityEngine.Vector2 pivot;

    // Rect of the sprite (in pixels) on the sprite sheet image.
    public UnityEngine.Rect rect;
}

public class AtlasData
{
    // Texture associated with the atlas.
    public UnityEngine.Texture2D texture;

    // Associative map of frame name to frame data.
    // Use that if you wish to index things quickly in the sprite sheet.
    public System.Collections.Generic.Dictionary<string, SpriteFrameData> frames;

    public AtlasData()
    {
        texture = null;
        // Frames is empty but never null after construction, so callers can add or look up at
        // once. The default string comparer makes names case-sensitive, and Add with an existing
        // name throws.
        frames = new System.Collections.Generic.Dictionary<string, SpriteFrameData>();
    }
}
