/*
 * Holds shared UI settings as public static fields: colours, tween timings and easing, and enums
 * paired with parallel lookup arrays. Each enum counts up from 0, and its value is the index into
 * the matching arrays. FORM_ID indexes FORM_NAMES and CLASS_NAMES, POP_UP_ID indexes POP_UP_NAMES
 * and CLASS_POP_UP_NAMES, and SCENE_ID indexes SCENE_NAMES. None of the fields is readonly, so a
 * change made anywhere at run time is seen by every reader.
 */
using System;
using UnityEngine;

public class UIConsts
{
    /// <summary>
    /// Every member is static, so an instance carries no state of its own.
    /// </summary>
    public UIConsts()
    {
    }

    /// <summary>
    /// The three-argument Color constructor leaves alpha at 1, so this colour is fully opaque.
    /// </summary>
    public static Color MATCH_POPUP_TEXT_COLOR = new Color( 0.2f, 0.18f, 0.13f );
    /// <summary>
    /// The Vector2 cast drops z, and the implicit conversion back to Vector3 gives (1366, 768, 0).
    /// </summary>
    public static Vector3 DESIGN_RESOLUTION = (Vector2)new Vector3( 1366f, 768f );
    /// <summary>
    /// Static fields initialise in textual order, so DESIGN_RESOLUTION.y is already 768 here;
    /// moving this line above it would read 0 instead. The result lies one design-height above
    /// STOP_POSITION.
    /// </summary>
    public static Vector3 START_POSITION = new Vector3( 0.0f, DESIGN_RESOLUTION.y, 0.0f );
    public static Vector3 STOP_POSITION = new Vector3( 0.0f, 0.0f, 0.0f );

    /// <summary>
    /// In LeanTween, easeOutBack overshoots the target and then settles, while easeInBack pulls
    /// back first before moving away.
    /// </summary>
    public static LeanTweenType SHOW_EASE = LeanTweenType.easeOutBack;
    public static LeanTweenType HIDE_EASE = LeanTweenType.easeInBack;
    public static float SHOW_DELAY_TIME = 0.1f;
    public static float HIDE_DELAY_TIME = 0.0f;
    public static float SHOW_TWEEN_TIME = 0.35f;
    public static float HIDE_TWEEN_TIME = 0.35f;

    public static float SCROLL_TIME = 0.2f;
    public static LeanTweenType SCROLL_EASE = LeanTweenType.easeOutCubic;

    public static float ANTI_MULTI_CKLICK_TIMEOUT = 0.4f;
    
    public static bool ENABLED_INTERACTABLE = true;

    /// <summary>
    /// An alpha of 0.6 lets the content underneath show through the black overlay.
    /// </summary>
    public static Color FADER_COLOR = new Color( 0.0f, 0.0f, 0.0f, 0.6f );
    public static float FADER_TIME = 0.5f;
    
    /// <summary>
    /// NONE is -1 and is not a valid array index, so it must be checked before any lookup. SHOP is
    /// 0, and each later member is one higher than the one before it.
    /// </summary>
    public enum FORM_ID
    {
	    NONE = -1,
	    SHOP = 0,
	    MAIN_MENU,
	    OPTIONS_WINDOW,
	    EXIT_GAME_WINDOW,
	    MATCH3_MAIN_MENU,
	    INVENTORY,
	    STATISTIC_WINDOW,
	    PLAY_WINDOW,
	    NOMOVE_WINDOW,
	    INPUT_WINDOW,
	    NEW_USER_WINDOW,
		USER_SELECTION_WINDOW,
	    CONFIRM_WINDOW,
	    CREDITS,
	    RESHUFFLE_ANIMATION,
	    HELP,
	    SLOT_MACHINE,
	    TUTOR,
		DAILY_REWARDS,
		FINISHLEVEL_WINDOW,
		POWERUP_BUY,
		SPECIAL_PLAY_WINDOW,
		TEMP_WINDOW,
		SPLASH_WINDOW,
		RESURRECT_WINDOW,
		CHALLENGE_PLAY_WINDOW,
		CHALLENGE_STATISTIC_WINDOW,
		CAVE_STATISTIC_WINDOW,
		MORE_GAMES,
		CHALLENGE_MAIN_MENU,
		LEADERBOARD,
		OUTRO,
		SIMPLE_SLOT_MACHINE,
		SELECTFRIENDS_WINDOW,
		CONNECTFACEBOOK_WINDOW,
		MINIGAME_WINDOW,
		RESTORE_MAIN_MENU,
		TROPHIES_WINDOW,
		TEST_MINIGAMES,
		SELLING_ITEMS,
		CAVE_BATTLE_WINDOW,
		INTRO_OUTRO_WINDOW,
		SUPER_MAP_WINDOW,
		RELAXED_MODE,
		FINLEY_WINDOW,
		LOOSE_WINDOW
    };

    /// <summary>
    /// Position must match FORM_ID order. For example, INVENTORY = 5 selects "inventory" here and
    /// InventoryUIController in CLASS_NAMES. Inserting an entry in one list without the others
    /// shifts every later pairing.
    /// </summary>
    public static string[] FORM_NAMES =
    {
        "shop",
        "main_menu",
        "options_window",
        "exit_game_window",
        "match_3_main_menu",
        "inventory",
        "statistic_window",
        "play_window",
        "nomove_window",
        "input_window",
        "new_user_window",
        "user_selection_window",
        "confirm_window",
        "credits",
        "reshuffle_text_animation",
        "help",
        "slot_machine",
        "tutor",
        "daily_rewards",
		"finishlevel_window",
		"powerup_buy",
		"special_play_window",
		"temp_window",
		"splash_window",
		"resurrect_window",
		"challenge_play_window",
		"challenge_statistic_window",
		"cave_statistic_window",
		"more_games",
		"challenge_main_menu",
		"leaderboard",
		"outro",
		"simple_slot_machine",
		"select_friends_window",
		"connect_facebook_window",
		"minigame_window",
		"restore_main_menu",
		"trophies_window",
		"test_minigames_menu",
		"selling_items",
		"cave_battle_window",
		"intro_outro_window",
		"super_map_window",
		"relaxed_mode",
		"finley_window",
		"loose_window"
    };

    /// <summary>
    /// This is the controller type for each FORM_ID, in the same index order as FORM_NAMES.
    /// </summary>
    public static Type[] CLASS_NAMES =
    {
		typeof( ShopUIController ),
		typeof( MainMenuUIController ),
		typeof( OptionsWindowUIController ),
		typeof( ExitGameWindowUIController ),
		typeof( Match3MainMenuWindowUIController ),
		typeof( InventoryUIController ),
		typeof( StatisticWindowUIController ),
		typeof( PlayWindowUIController ),
		typeof( NoMoveWindowUIController ),
		typeof( InputWindowUIController ),
		typeof( NewUserWindowUIController ),
		typeof( UserSelectionWindowUIController ),
		typeof( ConfirmWindowUIController ),
		typeof( CreditsUIController ),
		typeof( ReshuffleAnimationController ),
		typeof( HelpUIController ),
		typeof( SlotMachineUIController ),
		typeof( TutorUIController ),
		typeof( DailyRewardsUIController ),
		typeof( FinishLevelWindowController ),
		typeof( PowerupBuyWindowUIController ),
		typeof( SpecialPlayWindowUIController ),
		typeof( TempWindowUIController ),
		typeof( SplashWindowUIController ),
		typeof( ResurrectWindowUIController ),
		typeof( ChallengePlayWindowController ),
		typeof( ChallengeStatisticWindowController ),
		typeof( CaveStatisticWindowUIController ),
		typeof( MoreGamesUIController ),
		typeof( ChallengeMainMenuWindowUIController ),
		typeof( LeaderboardUIController ),
		typeof( OutroUIController ),
		typeof( SimpleSlotMachineUIController ),
		typeof( SelectFriendsUIController ),
		typeof( ConnectFacebookWindowUIController ),
		typeof( MinigameWindow ),
		typeof( RestoreMainMenuWindowUIController ),
		typeof( TrophiesWindowUIController ),
		typeof( TestMinigamesMenuUIController ),
		typeof( SellingItemsUIController ),
		typeof( CaveBattleWindowUIController ),
		typeof( IntroOutroUIController ),
		typeof( SuperMapWindowUIController ),
		typeof( RelaxedModeUIController ),
		typeof( FinleyWindowUIController ),
		typeof( LooseWindowUIController )
    };

	/// <summary>
	/// OBSTACLE_POP_UP = 0 selects "obstacle_pop-up" and ObstaclePopUpUIController from the two
	/// arrays below.
	/// </summary>
	public enum POP_UP_ID
	{
		NONE = -1,
		OBSTACLE_POP_UP = 0,
		TREASURE_CHEST_POP_UP
	};
	
	public static string[] POP_UP_NAMES =
	{
		"obstacle_pop-up",
		"treasure_chest_pop-up"
	};
	
    public static Type[] CLASS_POP_UP_NAMES =
    {
		typeof( ObstaclePopUpUIController ),
		typeof( TreasureChestPopUpUIController )
    };
	
	/// <summary>
	/// Tuning values for the obstacle fly effect: duration, start delay, rise height, width and
	/// easing.
	/// </summary>
	public static float EFFECTS_FLY_OBSTACLE_TWEEN_TIME = 0.9f;
	public static float EFFECTS_FLY_OBSTACLE_DELAY_TIME = 0.0f;
	public static float EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT = 2.0f;
	public static float EFFECTS_FLY_OBSTACLE_WIDTH = 90.0f;
	public static LeanTweenType EFFECTS_FLY_OBSTACLE_EASE = LeanTweenType.easeInCubic;

	public static float EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME = 0.3f;
	public static float EFFECTS_RELOCATION_OBSTACLE_DELAY_TIME = 0.0f;
	public static LeanTweenType EFFECTS_RELOCATION_OBSTACLE_EASE = LeanTweenType.easeInCubic;
	
	/// <summary>
	/// STARTSCENE follows NONE = -1, so it gets 0 and lines up with the first entry of SCENE_NAMES.
	/// </summary>
	public enum SCENE_ID
	{
		NONE = -1,
		STARTSCENE,
		MAINMENU,
		MAP,
		MATCH3,
		MATCH3_CHALLANGE,
		DEBUG_LEVELLIST,
		MAP_EDITOR_SCENE,
		CREDITS_SCENE,
		TEMP_SCENE,
		SPLASH_SCENE,
		TEST_MINIGAMES_SCENE
	};
	
	/// <summary>
	/// These are indexed by SCENE_ID. For example, MATCH3 = 3 selects "GameBoardScene", so the
	/// order here must follow the enum.
	/// </summary>
	public static string[] SCENE_NAMES =
	{
		"StartGameScene",
		"MainMenu", 
		"MapScene", 
		"GameBoardScene", 
		"GameBoardChallengeScene",
		"LevelsListScene",
		"MapeditorScene",
		"CreditsScene",
		"TempScene",
		"SplashScene",
		"TestMinigamesScene"
	};
}
