/*
 * Runs a five-slot chip sequence UI: each matched chip lights the next slot, and lighting all five
 * gives a reward or starts a battle attack. Start polls TryInit until the board data is ready,
 * then builds chip icon templates and the slots, and then restores or generates a sequence. Board
 * change events rebind the Player and Enemy docks through TryBindData, which waits for Init to
 * finish. Swap events go through OnMatchEvent into OnMatch, which advances Data.Activated, copies
 * it into the battle data, and after completion schedules InitSequence to deal a new sequence. The
 * Common dock serves normal boards with rewards and trophies, while the Player and Enemy docks
 * keep their sequence in the active area's battle data and only act on their own turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SequenceDock : MonoBehaviour
{
    /// <summary>
    /// Vertical step between slots in local units, so the five slots sit at y = 0, -58, -116, -174
    /// and -232.
    /// </summary>
    private const float SLOTS_DX = 58.0f;
    private const int SEQUENCE_LENGTH = 5;

    public Transform SlotsPlace;
    public GameObject SequenceSlotPrefab;

    public Text SequenceCompleteText;

    public List<AudioClip> MatchSounds;

    /// <summary>
    /// Inactive icon templates, one per chip type, stored at index type value minus one;
    /// InitSequence and RestoreSequence clone icons from here.
    /// </summary>
    protected List<GameObject> _chipsSprites;

    /// <summary>
    /// Slots[i] shows Data.Sequence[i]; Init adds them bottom first, so Slots[0] is the lowest slot
    /// and Slots[4] the top one.
    /// </summary>
    public List<GameObject> Slots { get; set; }
    public SequenceData Data { get; set; }

    private long _movesCounter;
    private long _movesCounter_11;
	
	public BattlePlayer PlayerDependency;
    public BattleData ABattleData;
	
    /// <summary>
    /// Area whose chip set supplies battle sequence chips; set by the board UI event before
    /// binding.
    /// </summary>
    private int _battleAreaIndex;

    /// <summary>
    /// Set only at the end of Init; TryBindData waits on it, so binding never touches Slots or
    /// _chipsSprites before they exist.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// True while the non-battle completion effect plays; OnMatch ignores all matches until
    /// InitSequence clears it.
    /// </summary>
    private bool _lockedForResetting;

    /// <summary>
    /// Each subscription here has a matching removal in OnDestroy, so a new handler needs both;
    /// PlayerDependency is read here, so it must already be set on the component.
    /// </summary>
    private void Awake()
    {
        _initialized = false;
        EventManager.OnMatchSwapEvent += OnMatchEvent;
        EventManager.OnChangeBoardUIEvent += OnChangeBoardUIEvent;
        EventManager.OnUpdateBattleProgress += OnUpdateBattleProgress;
        EventManager.OnTutorSignalEvent += OnTutorSignal;

        if(PlayerDependency == BattlePlayer.Player)
        {
            EventManager.OnTutorialWindowClosedEvent += OnTutorialWindowClosed;
        }
    }

    private void OnDestroy()
    {
        EventManager.OnMatchSwapEvent -= OnMatchEvent;
        EventManager.OnChangeBoardUIEvent -= OnChangeBoardUIEvent;
        EventManager.OnUpdateBattleProgress -= OnUpdateBattleProgress;
        EventManager.OnTutorSignalEvent -= OnTutorSignal;

        if(PlayerDependency == BattlePlayer.Player)
        {
            EventManager.OnTutorialWindowClosedEvent -= OnTutorialWindowClosed;
        }
    }

    /// <summary>
    /// A restart clears progress only on Player and Enemy docks; the Common dock ignores it.
    /// </summary>
    private void OnUpdateBattleProgress(EventData e)
    {
        if (e.Data.ContainsKey("isrestart"))
        {
            if(PlayerDependency == BattlePlayer.Player || PlayerDependency == BattlePlayer.Enemy)
            {
                ResetSequence();
            }
        }
    }

    /// <summary>
    /// Only the Player and Enemy docks react; a battle board shows and rebinds the dock, and any
    /// other board drops Data so that Update and OnMatch do nothing.
    /// </summary>
    private void OnChangeBoardUIEvent(EventData e)
    {
        if (PlayerDependency != BattlePlayer.Common && e.Data.ContainsKey("UpdateBoardUI"))
		{
			BoardType boardType = (BoardType) e.Data["BoardType"];
			
			if(boardType == BoardType.Battle)
			{
                _battleAreaIndex = (int) e.Data["areaIndex"];
                
                gameObject.SetActive(true);
                
                TryBindData();
			}
			else
			{
				Data = null;
			}
		}
    }

    private ArrowScript _arrowAtBattleSequence;

    /// <summary>
    /// Only the Player dock shows this; the arrow is created once, reused on later calls, and then
    /// the tutorial window is opened.
    /// </summary>
    void ShowTutor_38()
    {
        if (PlayerDependency == BattlePlayer.Player)
        {
            if (_arrowAtBattleSequence == null)
            {
                _arrowAtBattleSequence = Tutor.CreateArrow(true, transform);
                _arrowAtBattleSequence.name = "arrow_at_battle_sequence";
                _arrowAtBattleSequence.SetFromRightToLeft();
                _arrowAtBattleSequence.transform.localPosition = new Vector3(Consts.ARROW_AT_BATTLE_SEQUENCE_X, Consts.ARROW_AT_BATTLE_SEQUENCE_Y, -0.1f);
            }

            _arrowAtBattleSequence.ShowArrow();

            GameManager.Instance.ShowTutorial("38");
        }
    }

    /// <summary>
    /// Hides the arrow, delays destruction by 0.6 s so the hide can play, and clears the field so
    /// the next ShowTutor_38 builds a fresh arrow.
    /// </summary>
    private void OnTutorialWindowClosed(EventData e)
    {
        if (_arrowAtBattleSequence != null)
        {
            _arrowAtBattleSequence.HideArrow();
            Destroy(_arrowAtBattleSequence.gameObject, 0.6f);
            _arrowAtBattleSequence = null;
        }
    }

    /// <summary>
    /// Retries every 0.1 s until Init has run; Invoke finds the method by its string name, so
    /// renaming TryBindData silently stops the retry.
    /// </summary>
    private void TryBindData()
    {
        if (_initialized)
        {
            BindData();
        }
        else
        {
            Invoke("TryBindData", 0.1f);
        }
    }

    /// <summary>
    /// Binds Data to this side's stored sequence, creating one and writing it back if none exists.
    /// When the battle data's activated count is 0 or more, it copies that count and makes Data
    /// share the battle list. It then restores a stored non-empty sequence or deals a new one
    /// without animation.
    /// </summary>
    private void BindData()
    {
        if(PlayerDependency == BattlePlayer.Player)
        {
            Data = GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.SequencePlayer;
            
            if(Data == null)
            {
                GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.SequencePlayer = new SequenceData();
                Data = GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.SequencePlayer;
            }
            
            ABattleData = GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BattleData;
            if (ABattleData.ActivatedPlayer >= 0)
            {
                Data.Activated = ABattleData.ActivatedPlayer;
                Data.Sequence = ABattleData.SeqPlayer;
            }
        }
        else if(PlayerDependency == BattlePlayer.Enemy)
        {
            Data = GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.SequenceEnemy;
            
            if(Data == null)
            {
                GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.SequenceEnemy = new SequenceData();
                Data = GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.SequenceEnemy;
            }
			
            ABattleData = GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BattleData;
            if (ABattleData.ActivatedEnemy >= 0)
            {
                Data.Activated = ABattleData.ActivatedEnemy;
                Data.Sequence = ABattleData.SeqEnemy;
            }
        }
        else if(PlayerDependency == BattlePlayer.Common)
        {
            // The Common dock gets fresh data only when there is no saved level data; otherwise
            // Data keeps its current value.
            SavedLevelData savedLevelData = GameManager.Instance.Player.SavedLevelData;
            if(savedLevelData == null)
            {
                Data = new SequenceData();
            }
        }
        
        SequenceCompleteText.GetComponent<CanvasGroup>().alpha = 0.0f;

        // The side is checked first, so ABattleData is never read for the Common dock, where it
        // can be null.
        if(PlayerDependency == BattlePlayer.Player && ABattleData.SeqPlayer.Count > 0)
        {
            RestoreSequence();
        }
        else if (PlayerDependency == BattlePlayer.Enemy && ABattleData.SeqEnemy.Count > 0)
        {
            RestoreSequence();
        }
        else
        {
            InitSequence(false);
        }
    }
    
    /// <summary>
    /// Uses the board's shared sequence; if it is null or empty, a new one is stored on the board
    /// and dealt, otherwise the stored chips and lit slots are redrawn.
    /// </summary>
    private void RestoreNormalSequence()
    {
        SequenceCompleteText.GetComponent<CanvasGroup>().alpha = 0.0f;
        
        Data = GameManager.Instance.Player.MatchBoardData.SequenceData;
        
        if(Data == null || Data.Sequence.Count == 0)
        {
            Data = new SequenceData();
            GameManager.Instance.Player.MatchBoardData.SequenceData = Data;
            
            InitSequence(false); 
        }
        else
        {
            RestoreSequence();
        }
    }

    private void Start()
    {
        TryInit();
    }

    /// <summary>
    /// Polls every 0.1 s by method name until the board data exists and reports itself initialized.
    /// </summary>
    private void TryInit()
    {
        if (GameManager.Instance.Player.MatchBoardData != null && GameManager.Instance.Player.MatchBoardData.Initialized)
        {
            Init();
        }
        else
        {
            Invoke("TryInit", 0.1f);
        }
    }

    private void Init()
    {
        _lockedForResetting = false;
        
        _chipsSprites = new List<GameObject>();
        // Chip type values run from 1 to MaxChipsCount, so type t lands at index t - 1.
        for (int i = 1; i <= MatchConsts.MaxChipsCount; i++)
        {
            GameObject obj = MatchAnimFabrik.InstantiateChipUIObject((ChipType)i);
            obj.transform.SetParent(gameObject.transform, false);
            obj.SetActive(false);
            _chipsSprites.Add(obj);
        }

        _movesCounter = 0;
        _movesCounter_11 = 0;

        Slots = new List<GameObject>();
        // Counts down so the first slot added is named "4" at y = -232 and the last is named "0"
        // at y = 0.
        for (int i = SEQUENCE_LENGTH - 1; i >= 0; i--)
        {
            GameObject slot = Instantiate(SequenceSlotPrefab, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
            slot.transform.SetParent(SlotsPlace, false);
            slot.transform.localPosition = new Vector3(0.0f, -i * SLOTS_DX, 0.0f);
            slot.gameObject.name = i.ToString();

            Slots.Add(slot);
        }

        // Sets the localized completion text before any sequence is shown.
        ReInit();

        if(PlayerDependency == BattlePlayer.Common)
        {
            RestoreNormalSequence();
            
            // The countdown is armed only while the trophy is incomplete; otherwise it stays -1
            // and OnMatch never counts.
            if (!GameManager.Instance.Player.TrophiesItems[ETrophyType.CompleteXSequencesInOneLevel].Completed)
                _completeXSequencesInOneLevelCounter = GameManager.Instance.GameData.XMLtrophiesData[ETrophyType.CompleteXSequencesInOneLevel].Param;
        }

        _initialized = true;
    }
    
    /// <summary>
    /// -1 means not counting, a positive value is the number of completions still needed, and 0
    /// means the trophy event has already been sent.
    /// </summary>
    private int _completeXSequencesInOneLevelCounter = -1; 

    /// <summary>
    /// Deals five random chips into Data.Sequence and the slots, resets progress to zero, and
    /// unlocks matching; it does nothing when Data is null.
    /// </summary>
    protected void InitSequence(bool animated = true)
    {
        if(Data == null)
        {
            return;
        }
        
        // In battle Data.Sequence can already be the battle list, so clearing both before
        // re-aliasing leaves one empty shared list that the battle data also sees.
        Data.Sequence.Clear();
        
        if(ABattleData != null)
        {
            if(PlayerDependency == BattlePlayer.Player)
            {
                ABattleData.SeqPlayer.Clear();
                Data.Sequence = ABattleData.SeqPlayer;
            }
            else
            {
                ABattleData.SeqEnemy.Clear();    
                Data.Sequence = ABattleData.SeqEnemy;
            }
        }

        float delay = 0f;
        // The pool can hold the same type more than once, which raises that type's odds in the
        // pick below.
        List<int> _availableChipsSet = new List<int>();
        
        if (GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BoardType != BoardType.Battle)
        {
            int areaIndex = GameManager.Instance.Player.MatchBoardData.ActiveAreaData.Index;
            for (int i = 0; i < Consts.CHIPS_TYPES_ON_BOARD; ++i)
            {
                _availableChipsSet.Add(Consts.CHIPS_SETS[GameManager.Instance.Player.MatchBoardData.AreaData[areaIndex].ChipsSet, i]);
            }
            for (int i = 0; i < GameManager.Instance.Player.MatchBoardData.AreaData.Count; ++i)
            {
                FieldAreaData areaData = GameManager.Instance.Player.MatchBoardData.AreaData[i];
                // Adds the chip sets of other Normal areas whose obstacle entry exists and is
                // unlocked.
                if (areaData.Index != areaIndex && areaData.BoardType == BoardType.Normal)
                {
                    int ai = areaData.Index;
                    if (GameManager.Instance.Player.MatchBoardData.ObstaclesData.ContainsKey(ai) &&
                        GameManager.Instance.Player.MatchBoardData.ObstaclesData[ai].Unlocked)
                    {
                        for (int j = 0; j < Consts.CHIPS_TYPES_ON_BOARD; ++j)
                        {
                            int chipTypeId = Consts.CHIPS_SETS[areaData.ChipsSet, j];
                            _availableChipsSet.Add(chipTypeId);
                        }
                    }
                }
            }
        }

        for (int i = 0; i < SEQUENCE_LENGTH; i++)
        {
            ChipType rndChipType = ChipType.None;
            if(GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
            {
                // Integer Random.Range excludes its max, so this picks uniformly from the battle
                // area's CHIPS_TYPES_ON_BOARD entries.
                rndChipType = (ChipType)Consts.CHIPS_SETS[GameManager.Instance.Player.MatchBoardData.AreaData[_battleAreaIndex].ChipsSet, UnityEngine.Random.Range( 0, Consts.CHIPS_TYPES_ON_BOARD)];
            }
            else
            {
                if (_availableChipsSet.Count == 0)
                {
                    // With an empty pool, any type from 1 to MaxChipsCount inclusive can be
                    // picked.
                    rndChipType = (ChipType)UnityEngine.Random.Range(1, MatchConsts.MaxChipsCount + 1);
                }
                else
                {
                    rndChipType = (ChipType)_availableChipsSet[UnityEngine.Random.Range(0, _availableChipsSet.Count)];
                }
            }

            Data.Sequence.Add(rndChipType);

            // Destroy is deferred to the end of the frame, so the old icon is detached first;
            // otherwise Find("Icon") could still return it.
            Transform oldIcon = Slots[i].transform.Find("Icon");
            if (oldIcon != null)
            {
                oldIcon.SetParent(null);
                Destroy(oldIcon.gameObject);
            }
            
            // Type value minus one picks the template, so type 3 clones _chipsSprites[2].
            GameObject item = Instantiate(_chipsSprites[((int)rndChipType) - 1]);
            item.name = "Icon";
            item.transform.SetParent(Slots[i].transform, false);
            item.transform.localPosition = new Vector3(6.0f, 0.0f, 0.0f);
            item.transform.localScale = new Vector3(0.65f, 0.65f, 1.0f);
            item.SetActive(true);
            item.transform.SetAsLastSibling();

            GameObject back = Slots[i].transform.Find("BackGlow").gameObject;
            Image backImage = back.GetComponent<Image>();
            // When animated, glows fade out over 0.2 s; otherwise they are cleared at once.
            if (animated)
            {
                ChangeGlow(back, backImage, 0, 0.2f);
            }
            else
            {
                backImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }

            Vector3 endPosition = Slots[i].transform.localPosition;

            // Start delays step by 0.1 s, giving 0, 0.1, 0.2, 0.3 and 0.4 s across the five slots.
            LeanTween.moveLocal(Slots[i], endPosition, 0.2f).setDelay(delay);
            delay += 0.1f;
        }
        
        Data.Activated = 0;
        
        // Keeps the battle data's activated count equal to Data.Activated so a later BindData
        // restores the same state.
        if(ABattleData != null)
        {
            if(PlayerDependency == BattlePlayer.Player)
            {
                ABattleData.ActivatedPlayer = Data.Activated;
            }
            else
            {
                ABattleData.ActivatedEnemy = Data.Activated;
            }
        }
        
        _lockedForResetting = false;
        
        if (Data.Sequence.Count > SEQUENCE_LENGTH)
            Debug.LogError("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! " + Data.Sequence.Count);
    }
    
    /// <summary>
    /// Redraws stored chips and glows without changing data; it needs Data.Sequence to hold at
    /// least Slots.Count chips.
    /// </summary>
    protected void RestoreSequence()
    {
        for (int i = 0; i < Slots.Count; i++)
        {         
            ChipType chipType = Data.Sequence[i];
            Transform oldIcon = Slots[i].transform.Find("Icon");
            
            if (oldIcon != null)
            {
                oldIcon.SetParent(null);
                Destroy(oldIcon.gameObject);
            }
            
            GameObject item = Instantiate(_chipsSprites[((int)chipType) - 1]);
            item.name = "Icon";
            item.transform.SetParent(Slots[i].transform, false);
            item.transform.localPosition = new Vector3(6.0f, 0.0f, 0.0f);
            item.transform.localScale = new Vector3(0.65f, 0.65f, 1.0f);
            item.SetActive(true);
            item.transform.SetAsLastSibling();
            
            GameObject back = Slots[i].transform.Find("BackGlow").gameObject;
            Image backImage = back.GetComponent<Image>();
            // A slot is lit when its index is below Activated; with Activated 2, Slots[0] and
            // Slots[1] glow.
            if(Data.Activated > i)
            {
                backImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
            else
            {
                backImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
        }
    }
    

    private void Update()
    {
        // Pressing S feeds the expected chip as both types, so each press counts as a match.
        if (Data != null && UnityEngine.Input.GetKeyDown(KeyCode.S))
            OnMatch(Data.Next, Data.Next);
    }

    /// <summary>
    /// Advances progress when either swapped chip is the one Data reports as next. It ignores input
    /// while locked, while Data is null, and in battle when it is not this dock's turn.
    /// </summary>
    void OnMatch(ChipType chipTypeA, ChipType chipTypeB)
    {
        if(_lockedForResetting)
        {
            return;
        }
        
        if(GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
        {
            // Every match on a battle board blocks leaving the battle, even one the Common dock
            // then ignores.
            GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.NotAllowExit();
            
            if(PlayerDependency == BattlePlayer.Common)
            {
                return;
            }
        }
        
        if((GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle && GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer != PlayerDependency) || Data == null)
        {
            return;
        }
        
        // After completion Activated equals Sequence.Count, so matches are ignored until
        // InitSequence deals a new sequence.
        if (Data.Activated < Data.Sequence.Count)
        {
            if (Data.Next == chipTypeA || Data.Next == chipTypeB) // match
            {
                // The glow uses the index before the increment, so the first match lights
                // Slots[0].
                AddGlowToSlot(Data.Activated);

                Data.Activated++;
				
				if(ABattleData != null)
				{
					if(PlayerDependency == BattlePlayer.Player)
					{
						ABattleData.ActivatedPlayer = Data.Activated;
					}
					else
					{
						ABattleData.ActivatedEnemy = Data.Activated;
					}
				}
                   

                if (Data.Activated == SEQUENCE_LENGTH)	// Complete
                {
                   // In battle the attack fires at once and a new sequence comes 1.5 s later; this
                   // path does not set _lockedForResetting.
                   if(GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BoardType == BoardType.Battle)
                   {
                        MakeAttack();
					
                        LeanTween.delayedCall(1.5f, () =>
                        {
                            InitSequence();
                        });
                   }
                   else
                   {
                        MusicManager.playSound("sequence_complete");
                        
                        GiveReward();
                        MatchHelperTools.FadeInCanvasGroup(SequenceCompleteText.GetComponent<CanvasGroup>(), 0.25f);
                        
                        GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/SequenceCompleteEffect"));
                        g.transform.parent = transform;
                        g.transform.localPosition = new Vector3(0, 0, -1);
                        g.transform.SetAsLastSibling();
                        g.transform.localScale = new Vector3(1, 1, 1);
    
                        Destroy(g, 4f);
                        Invoke("HideText", 1.8f);
                        
                        // Locks matching; InitSequence clears the lock at 1.5 s, and the
                        // completion text fades out at 1.8 s.
                        _lockedForResetting = true;
                        
                        LeanTween.delayedCall(1.5f, () =>
                        {
                            InitSequence();
                        });
                   }
                   
                    if (GameManager.Instance.Player.MatchBoardData.ActiveAreaData.BoardType != BoardType.Battle)
                    {
                        GameManager.Instance.Player.OnTrophyEvent(ETrophyType.CompleteXsequencesOverall, 1, true, false);

                        // With a trophy Param of 3, the third completion brings the counter to 0
                        // and sends the event; at 0 it is never decremented again.
                        if (_completeXSequencesInOneLevelCounter > 0)
                        {
                            _completeXSequencesInOneLevelCounter--;
                            if (_completeXSequencesInOneLevelCounter == 0)
                                GameManager.Instance.Player.OnTrophyEvent(ETrophyType.CompleteXSequencesInOneLevel, SEQUENCE_LENGTH, false);
                        }
                    }
                }
            }
            else  // mistake - Reset
            {
                // A wrong chip resets only the Common dock and only if some progress exists;
                // battle docks keep their progress.
                if(Data.Activated >= 1)
                {
                    if(PlayerDependency == BattlePlayer.Common)
                    {
                        ResetSequence();   
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Sends an attack event with this dock's world x and y and the fixed sequence damage.
    /// </summary>
    private void MakeAttack()
    {
        EventData eDataAttackInBattle = new EventData("OnAttackInBattle");

        Vector3 seqPos = transform.position;

        eDataAttackInBattle.Data["x"] = seqPos.x;
        eDataAttackInBattle.Data["y"] = seqPos.y;

        eDataAttackInBattle.Data["damage"] = MatchConsts.DAMAGE_SEQUENCE;

        GameManager.Instance.EventManager.CallOnAttackInBattle(eDataAttackInBattle);
    }

    void HideText()
    {
        MatchHelperTools.FadeOutCanvasGroup(SequenceCompleteText.GetComponent<CanvasGroup>(), 0.25f);
    }

    /// <summary>
    /// Zeroes progress, copies it into the battle data, and fades every slot glow out over 0.2 s.
    /// </summary>
    void ResetSequence()
    {
        Data.Activated = 0;
		
		if(ABattleData != null)
		{
			if(PlayerDependency == BattlePlayer.Player)
			{
				ABattleData.ActivatedPlayer = Data.Activated;
			}
			else
			{
				ABattleData.ActivatedEnemy = Data.Activated;
			}
		}

        for (int i = 0; i < Slots.Count; i++)
        {
            GameObject back = Slots[i].transform.Find("BackGlow").gameObject;
            Image backImage = back.GetComponent<Image>();
            ChangeGlow(back, backImage, 0, 0.2f);
        }
    }

    /// <summary>
    /// Prize type 0 picks the first icon in SequenceRewardAnim, and the animation is placed 100
    /// units left of the dock.
    /// </summary>
    void GiveReward()
    {
        int prizeType = 0;
        int prizeAmount = GetResourceCountForPot();

        GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/UI/match_3_main_menu/SequenceRewardAnim"));
        g.transform.parent = transform;
        g.transform.localPosition = new Vector3(-100, 0, 0);
        g.GetComponent<SequenceRewardAnim>().ShowAnim(prizeType, prizeAmount);
    }

    void AddGlowToSlot(int iSlot)
    {
        // Sound names use the one-based slot number, so slot 0 plays "sequence_match_1".
        MusicManager.playSound("sequence_match_" + (iSlot + 1));
        GameObject back = Slots[iSlot].transform.Find("BackGlow").gameObject;
        Image backImage = back.GetComponent<Image>();
        ChangeGlow(back, backImage, 1.0f, 0.2f);
    }

    private void OnMatchEvent(EventData e)
    {
        // Both counters change on every swap event, even one OnMatch later ignores.
        _movesCounter++;
        if (GameManager.Instance.Settings.User.MatchBoardData.ActiveArea == 1)
            _movesCounter_11++;

        ChipType chipTypeA = (ChipType) e.Data["typeA"];
        ChipType chipTypeB = (ChipType) e.Data["typeB"];

        OnMatch(chipTypeA, chipTypeB);
    }

    #region Prize

    int GetResourceCountForPot()
    {
        // Integer Random.Range excludes its max, so the +1 makes SEQUENCE_REWARD_MAX a possible
        // result.
        return UnityEngine.Random.Range(Consts.SEQUENCE_REWARD_MIN, Consts.SEQUENCE_REWARD_MAX + 1);
    }

    #endregion

    #region Re-Init (localization)

    public void ReInit()
    {
        transform.Find("CompleteText").GetComponent<Text>().text = Localer.GetText("SequenceComplete");
    }

    #endregion

    #region Animations

    /// <summary>
    /// Cancels tweens running on obj, then tweens the image from its current color to white with
    /// the given alpha, so a fade that is cut off carries on from where it stopped.
    /// </summary>
    void ChangeGlow(GameObject obj, Image image, float alpha, float atime)
    {
        LeanTween.cancel(obj);
        Color curColor = image.color;
        Color destColor = new Color(1.0f, 1.0f, 1.0f, alpha);
        LeanTween.value(gameObject, curColor, destColor, atime).setOnUpdateColor(delegate (Color val) { image.color = val; });
    }
    
    #endregion

    #region tutor

    /// <summary>
    /// Ids 13 and 38 start their tutorial steps; all other ids are ignored.
    /// </summary>
    private void OnTutorSignal(EventData e)
    {
        int tutorId = (int) e.Data["id"];

        if (tutorId == 13)
        {
            Play_TUTOR_13_Animation();
        }
        else if (tutorId == 38)
        {
            ShowTutor_38();
        }
    }

    /// <summary>
    /// Lights slots one by one at 1.0, 1.3, 1.6, 1.9 and 2.2 s, then at 1.0 + 6 × 0.3 = 2.8 s fades
    /// every glow out.
    /// </summary>
    private void Play_TUTOR_13_Animation()
    {
        float firstDelay = 1.0f;
        float dtDelay = 0.3f;

        for (int i = 0; i < Slots.Count; ++i)
        {
            int _i = i;
            LeanTween.delayedCall(Slots[i].gameObject, firstDelay + _i * dtDelay, () =>
                {
                    AddGlowToSlot(_i);
                });
        }
        
        LeanTween.delayedCall(gameObject, firstDelay + 6f * dtDelay, () =>
        {
            for (int k = 0; k < Slots.Count; k++)
            {
                GameObject back = Slots[k].transform.Find("BackGlow").gameObject;
                Image backImage = back.GetComponent<Image>();
                ChangeGlow(back, backImage, 0, 0.2f);
            }
        });
    }

    #endregion
}
