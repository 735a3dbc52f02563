/// <summary>
/// Acts as a central hub of static events that all share one delegate type taking an EventData
/// argument, each paired with an instance Call method that raises it. Because the events are
/// static, every EventManager instance raises the same invocation lists, and subscribers attach
/// with += on the class itself. Outside code reaches each event only through its Call wrapper,
/// since C# lets only the declaring class invoke an event. Each wrapper checks for at least one
/// subscriber, then runs every handler synchronously with the given argument, or with null when
/// none is passed. No state beyond the invocation lists is kept, so nothing enforces order between
/// related events such as show and hide pairs.
/// </summary>
public class EventManager
{
	/// <summary>
	/// Holds no state, because all events are static; any number of instances can exist and each
	/// one raises the same shared subscriber lists.
	/// </summary>
	public EventManager ()
	{
	
	}

   //=================================Settings form=================================//
	
    public static event EventController.MethodContainer OnSoundVolumeChangedEvent;//warn
	/// <summary>
	/// Raises the volume event for all current subscribers in the order they were added. With no
	/// argument each handler receives null, so handlers must accept a missing payload. Handlers run
	/// on the caller's thread before this method returns.
	/// </summary>
	public void CallOnSoundVolumeChangedEvent (EventData ob = null)
	{
		// A static event with no subscribers holds null, and invoking it directly would throw
		// NullReferenceException, so this check turns a call with no listeners into a no-op.
		if(OnSoundVolumeChangedEvent != null)
			OnSoundVolumeChangedEvent(ob);
	}
	
    //=====================JUNGLE EVENTS==================//
	
	//CollectItemWithoutCell
	public static event  EventController.MethodContainer OnCollectItemWithoutCellEvent;//warn
	/// <summary>
	/// Like every Call method here, this forwards the argument unchanged and returns nothing, so
	/// the caller gets no result back from handlers; any reply must travel through another event or
	/// shared data.
	/// </summary>
	public void CallOnCollectItemWithoutCellEvent (EventData ob = null) {
        if (OnCollectItemWithoutCellEvent != null)
			OnCollectItemWithoutCellEvent(ob);
	}
	
	//BaseController
	public static  event EventController.MethodContainer OnCaveExitEvent;//warn
	/// <summary>
	/// A handler subscribed twice runs twice. If A, A and B were added, this call runs A, A, then
	/// B. Removing A once with -= drops only the last added copy, so one A still runs.
	/// </summary>
	public void CallOnCaveExitEvent (EventData ob = null) {
		if(OnCaveExitEvent != null)
			OnCaveExitEvent(ob);
	}
	
    //=====================INSIDE INTERFACE EVENTS==================//
	
	//NotificationsController
	public static  event  EventController.MethodContainer OnUIInitializedEvent;
	/// <summary>
	/// If a handler throws, the exception propagates out of this method and the handlers after it
	/// in the list do not run, so the raising code sees a failure caused by a subscriber.
	/// </summary>
	public void CallOnUIInitializedEvent(EventData ob = null) {
        if (OnUIInitializedEvent != null)
			OnUIInitializedEvent(ob);
	}

	//MinimapController
	public static  event  EventController.MethodContainer OnChangeBoardUIEvent;
	/// <summary>
	/// Subscribers attach through the class name rather than an instance, so any code that can see
	/// EventManager can listen, and the same list runs whichever EventManager instance makes this
	/// call.
	/// </summary>
	public void CallOnChangeBoardUIEvent(EventData ob = null) {
        if (OnChangeBoardUIEvent != null)
            OnChangeBoardUIEvent(ob);
	}
	
	/// <summary>
	/// Only the add and remove accessors are reachable from outside EventManager; other classes
	/// cannot invoke or clear a field-like event, which is why each event here comes with a
	/// matching Call method.
	/// </summary>
	public static event EventController.MethodContainer OnStartFadeToCaveTransition;//warn
	public void CallOnStartFadeToCaveTransition(EventData ob = null) {
		if(OnStartFadeToCaveTransition != null)
			OnStartFadeToCaveTransition(ob);
	}

    public static event EventController.MethodContainer OnChangeCursorSystemCustom;//warn
    /// <summary>
    /// A handler added by another handler during this call does not run in the same call, because
    /// the delegate invoked is the immutable list read at the moment of invocation; it runs from
    /// the next call on.
    /// </summary>
    public void CallOnChangeCursorSystemCustom(EventData ob = null) {
        if (OnChangeCursorSystemCustom != null)
            OnChangeCursorSystemCustom(ob);
    }
	
	/// <summary>
	/// The static invocation list keeps a reference to each handler's target object, so that object
	/// stays reachable until it unsubscribes; subscribers with a shorter lifetime need a matching
	/// -=.
	/// </summary>
	public static event EventController.MethodContainer OnStartLevelAnimationFinishedEvent;//warn
	public void CallOnStartLevelAnimationFinishedEvent(EventData ob = null) {
		if(OnStartLevelAnimationFinishedEvent != null)
			OnStartLevelAnimationFinishedEvent(ob);
	}
	
	//DialogController
	public static event EventController.MethodContainer OnEventToAmadeusDialog;//warn
	/// <summary>
	/// Nothing here checks what the EventData carries; its contents are agreed between the raising
	/// code and the handlers, not enforced by this class.
	/// </summary>
	public void CallOnEventToAmadeusDialog(EventData ob = null) {
		if(OnEventToAmadeusDialog != null)
			OnEventToAmadeusDialog(ob);
	}
	
	//MainMenu
	public static event EventController.MethodContainer OnTeleportToMainMenu;//warn
	/// <summary>
	/// The Call method's name ends in Event while the event's name does not, so finding callers and
	/// subscribers needs a search for both identifiers.
	/// </summary>
	public void CallOnTeleportToMainMenuEvent(EventData ob = null) {
		if(OnTeleportToMainMenu != null)
			OnTeleportToMainMenu(ob);
	}
	
	public static event EventController.MethodContainer OnShowWindowEvent;//warn
	public void CallOnShowWindowEvent(EventData ob = null) {
		if(OnShowWindowEvent != null)
			OnShowWindowEvent(ob);
	}
	
	/// <summary>
	/// Show and hide are separate events with no shared flag. Calling hide without an earlier show,
	/// or show twice, still runs every subscriber each time, so handlers must tolerate repeated or
	/// unmatched calls.
	/// </summary>
	public static event EventController.MethodContainer OnHideWindowEvent;//warn
	public void CallOnHideWindowEvent(EventData ob = null) {
		if(OnHideWindowEvent != null)
			OnHideWindowEvent(ob);
	}
	
	public static event EventController.MethodContainer OnShowPopUpEvent;//warn
	/// <summary>
	/// Pop-up show and hide follow the same pattern as the window pair above, and the two pairs are
	/// independent; raising one pair never raises the other.
	/// </summary>
	public void CallOnShowPopUpEvent(EventData ob = null) {
		if(OnShowPopUpEvent != null)
			OnShowPopUpEvent(ob);
	}
	
	public static event EventController.MethodContainer OnHidePopUpEvent;//warn
	public void CallOnHidePopUpEvent(EventData ob = null) {
		if(OnHidePopUpEvent != null)
			OnHidePopUpEvent(ob);
	}
	
	//CollectItemController
	public static event EventController.MethodContainer OnItemCollectedShowAnimaion;//warn
	public void CallOnItemCollectedShowAnimaion (EventData ob = null) {
		if(OnItemCollectedShowAnimaion != null)
			OnItemCollectedShowAnimaion(ob);
	}
		
	public static event EventController.MethodContainer OnInvenoryItemCollectedEvent;//warn
	/// <summary>
	/// Identifiers are used exactly as spelled at every += and -= site, so renaming this event
	/// means updating every subscriber and caller together.
	/// </summary>
	public void CallOnInvenoryItemCollectedEvent (EventData ob = null) {
		if(OnInvenoryItemCollectedEvent != null)
			OnInvenoryItemCollectedEvent(ob);
	}

    public static event EventController.MethodContainer OnInstaChargeCollectedEvent;//warn
    public void CallOnInstaChargeCollectedEvent(EventData ob = null) {
        if (OnInstaChargeCollectedEvent != null)
            OnInstaChargeCollectedEvent(ob);
    }
	
	//GemMatch3Controller
	public static event EventController.MethodContainer OnMatchSwapEvent;//warn
	/// <summary>
	/// Raising is synchronous, so whatever state handlers change is already changed when this
	/// returns; code after the call can rely on it only if no handler threw.
	/// </summary>
	public void CallOnMatchSwapEvent (EventData ob = null) {
		if(OnMatchSwapEvent != null)
			OnMatchSwapEvent(ob);
	}
	
	//ScoreController
	public static event EventController.MethodContainer OnPointsCountChangedEvent;//warn
	/// <summary>
	/// Called with no argument, handlers receive null; callers that want listeners to see the new
	/// count must pass it inside an EventData.
	/// </summary>
	public void CallOnPointsCountChangedEvent (EventData ob = null) {
		if(OnPointsCountChangedEvent != null)
			OnPointsCountChangedEvent(ob);

	}

	public static event EventController.MethodContainer OnAddScorePoints;//warn
	public void CallOnAddScorePoints (EventData ob = null) {
		if(OnAddScorePoints != null)
			OnAddScorePoints(ob);
	}
	
	/// <summary>
	/// The add-points and text-updated events are raised independently. This class does not chain
	/// them, so if one should follow the other, the calling code must raise both in that order.
	/// </summary>
	public static event EventController.MethodContainer OnScoreTextUpdatedEvent;//warn
	public void CallOnScoreTextUpdatedEvent (EventData ob = null) {
		if(OnScoreTextUpdatedEvent != null)
			OnScoreTextUpdatedEvent(ob);
	}
	
	public static event EventController.MethodContainer OnShowLevelTilesClearedNotify;//warn
	public void CallOnShowLevelTilesClearedNotify (EventData ob = null) {
		if(OnShowLevelTilesClearedNotify != null)
			OnShowLevelTilesClearedNotify(ob);
	}
	
	/// <summary>
	/// Hiding the notification does not depend on it having been shown; every hide subscriber runs
	/// on each call regardless of earlier show calls.
	/// </summary>
	public static event EventController.MethodContainer OnHideLevelTilesClearedNotify;//warn
	public void CallOnHideLevelTilesClearedNotify (EventData ob = null) {
		if(OnHideLevelTilesClearedNotify != null)
			OnHideLevelTilesClearedNotify(ob);
	}
	
	public static event EventController.MethodContainer OnShowGoalAchievedPopup;//warn
	public void CallOnShowGoalAchievedPopup (EventData ob = null) {
		if(OnShowGoalAchievedPopup != null)
			OnShowGoalAchievedPopup(ob);
	}
	
	//BattleController
	public static event EventController.MethodContainer OnChangeBattlePlayer;//warn
	/// <summary>
	/// No turn or player state lives here; which side acts and when a turn changes is decided by
	/// the callers, and this only relays the signal to every subscriber.
	/// </summary>
	public void CallOnChangeBattlePlayer(EventData ob = null) {
		if(OnChangeBattlePlayer != null)
			OnChangeBattlePlayer(ob);
	}
	
	public static event EventController.MethodContainer OnEndBattleTurn;//warn
	public void CallOnEndBattleTurn(EventData ob = null) {
		if(OnEndBattleTurn != null)
			OnEndBattleTurn(ob);
	}
	
	public static event EventController.MethodContainer OnAttackInBattle;//warn
	public void CallOnAttackInBattle(EventData ob = null) {
		if(OnAttackInBattle != null)
			OnAttackInBattle(ob);
	}
	
	public static event EventController.MethodContainer OnShowEnemyCursorMove;//warn
	public void CallOnShowEnemyCursorMove(EventData ob = null) {
		if(OnShowEnemyCursorMove != null)
			OnShowEnemyCursorMove(ob);
	}
	
	public static event EventController.MethodContainer OnAtackAnimationComplete;//warn
	/// <summary>
	/// The attack and animation-complete events are not linked here. Raising the attack event
	/// neither waits for nor triggers this one, so whoever plays the animation must raise it.
	/// </summary>
	public void CallOnAtackAnimationComplete(EventData ob = null) {
		if(OnAtackAnimationComplete != null)
			OnAtackAnimationComplete(ob);
	}
	
	public static event EventController.MethodContainer OnUpdateBattleProgress;//warn
	public void CallOnUpdateBattleProgress(EventData ob = null) {
		if(OnUpdateBattleProgress != null)
			OnUpdateBattleProgress(ob);
	}
	
	//ObstaclesController(Base)
	public static event EventController.MethodContainer OnObstacleItemSaveLoadEvent;//warn
	/// <summary>
	/// The same event serves both saving and loading, so any distinction between the two must be
	/// carried in the argument and read by each handler.
	/// </summary>
	public void CallOnObstacleItemSaveLoadEvent (EventData ob = null) {
		if(OnObstacleItemSaveLoadEvent != null)
			OnObstacleItemSaveLoadEvent(ob);
	}
	
	//ObstaclesController(Gem Blockers)
	public static event EventController.MethodContainer OnGemBlockerItemCollectedEvent;//warn
	public void CallOnGemBlockerItemCollectedEvent (EventData ob = null) {
		if(OnGemBlockerItemCollectedEvent != null)
			OnGemBlockerItemCollectedEvent(ob);
	}

    public static event EventController.MethodContainer OnObstacleItemCollectedEvent;//warn
    public void CallOnObstacleItemCollectedEvent(EventData ob = null) {
        if (OnObstacleItemCollectedEvent != null)
            OnObstacleItemCollectedEvent(ob);
    }

    public static event EventController.MethodContainer OnPlayObstacleUnlockAnimEvent;//warn
    /// <summary>
    /// Playing the unlock animation is its own event, separate from collection and key use; raising
    /// either of those does not raise this.
    /// </summary>
    public void CallOnPlayObstacleUnlockAnimEvent(EventData ob = null) {
        if (OnPlayObstacleUnlockAnimEvent != null)
            OnPlayObstacleUnlockAnimEvent(ob);
    }	
	public static event EventController.MethodContainer OnGemBlockerKeyUsedEvent;//warn
	public void CallOnGemBlockerKeyUsedEvent (EventData ob = null) {
		if(OnGemBlockerKeyUsedEvent != null)
			OnGemBlockerKeyUsedEvent(ob);
	}
	
	//ObstaclesController(GemBlockerPopup)
    public static event EventController.MethodContainer OnObstacleItemUsedEvent;//warn
    public void CallOnObstacleItemUsedEvent(EventData ob = null) {
        if (OnObstacleItemUsedEvent != null)
            OnObstacleItemUsedEvent(ob);
    }

    public static event EventController.MethodContainer OnShowObstaclePopupEvent;//warn
    public void CallOnShowObstaclePopupEvent(EventData ob = null) {
        if (OnShowObstaclePopupEvent != null)
            OnShowObstaclePopupEvent(ob);
    }

    public static event EventController.MethodContainer OnHideObstaclePopupEvent;//warn
    public void CallOnHideObstaclePopupEvent(EventData ob = null) {
        if (OnHideObstaclePopupEvent != null)
            OnHideObstaclePopupEvent(ob);
    }

    public static event EventController.MethodContainer OnShowObstacleMoveButtonEvent;//warn
    public void CallOnShowObstacleMoveButtonEvent(EventData ob = null) {
        if (OnShowObstacleMoveButtonEvent != null)
            OnShowObstacleMoveButtonEvent(ob);
    }

    public static event EventController.MethodContainer OnHideObstacleMoveButtonEvent;//warn
    public void CallOnHideObstacleMoveButtonEvent(EventData ob = null) {
        if (OnHideObstacleMoveButtonEvent != null)
            OnHideObstacleMoveButtonEvent(ob);
    }

    public static event EventController.MethodContainer OnObstacleMoveButtonClickedEvent;//warn
    /// <summary>
    /// Clicks arrive through this event while button visibility goes through the show and hide
    /// events above; a click can be raised whether or not the button was shown, since no visibility
    /// state is kept.
    /// </summary>
    public void CallOnObstacleMoveButtonClickedEvent(EventData ob = null) {
        if (OnObstacleMoveButtonClickedEvent != null)
            OnObstacleMoveButtonClickedEvent(ob);
    }
	
	//ObstaclesController(Chests)
	public static event EventController.MethodContainer OnShowTreasureChestPopupEvent;//warn
	public void CallOnShowTreasureChestPopupEvent (EventData ob = null) {
		if(OnShowTreasureChestPopupEvent != null)
			OnShowTreasureChestPopupEvent(ob);
	}
	
	public static event EventController.MethodContainer OnHideTreasureChestPopupEvent;//warn
	public void CallOnHideTreasureChestPopupEvent (EventData ob = null) {
		if(OnHideTreasureChestPopupEvent != null)
			OnHideTreasureChestPopupEvent(ob);
	}
	
	public static event EventController.MethodContainer OnChestKeyUsedEvent;//warn
	/// <summary>
	/// Key use on chests and on gem blockers are distinct events; a handler must subscribe to each
	/// one it needs to observe.
	/// </summary>
	public void CallOnChestKeyUsedEvent (EventData ob = null) {
		if(OnChestKeyUsedEvent != null)
			OnChestKeyUsedEvent(ob);
	}
	
	//ResourceVeinController(all)
	public static event EventController.MethodContainer OnResourceVeinGiveResource;//warn
	public void CallOnResourceVeinGiveResource (EventData ob = null) {
		if(OnResourceVeinGiveResource != null)
			OnResourceVeinGiveResource(ob);
	}
	
	public static event EventController.MethodContainer OnResourceVeinDepleted;//warn
	/// <summary>
	/// Depletion is a separate event from giving a resource; nothing here raises it automatically
	/// when a supply runs out, so the caller decides when to raise it.
	/// </summary>
	public void CallOnResourceVeinDepleted (EventData ob = null) {
		if(OnResourceVeinDepleted != null)
			OnResourceVeinDepleted(ob);
	}

	//Statistic
	public static event EventController.MethodContainer OnStatisticSendOk;//warn
	public void CallOnStatisticSendOk (EventData ob = null) {
		if(OnStatisticSendOk != null)
			OnStatisticSendOk(ob);
	}

	public static event EventController.MethodContainer OnStatisticSendFail;//warn
	/// <summary>
	/// Success and failure are separate events; a handler that cares about either outcome must
	/// subscribe to both, and nothing here ensures exactly one of them fires per send.
	/// </summary>
	public void CallOnStatisticSendFail (EventData ob = null) {
		if(OnStatisticSendFail != null)
			OnStatisticSendFail(ob);
	}

	
	//Settings
	public static event EventController.MethodContainer OnSettingsSendOk;//warn
	public void CallOnSettingsSendOk (EventData ob = null) {
		if(OnSettingsSendOk != null)
			OnSettingsSendOk(ob);
	}
	
	public static event EventController.MethodContainer OnSettingsSendFail;//warn
	/// <summary>
	/// Mirrors the statistic pair above with its own subscriber lists; subscribing to the statistic
	/// outcomes does not deliver settings outcomes.
	/// </summary>
	public void CallOnSettingsSendFail (EventData ob = null) {
		if(OnSettingsSendFail != null)
			OnSettingsSendFail(ob);
	}
	
	public static event EventController.MethodContainer OnFreePowerUpClickedEvent;//warn
	public void CallOnFreePowerUpClickedEvent(EventData ob = null) {
		if(OnFreePowerUpClickedEvent != null)
			OnFreePowerUpClickedEvent(ob);
	}

    public static event EventController.MethodContainer OnEventFromResurrectWindowEvent;//warn
    public void CallOnEventFromResurrectWindowEvent(EventData ob = null) {
        if (OnEventFromResurrectWindowEvent != null)
            OnEventFromResurrectWindowEvent(ob);
    }

    public static event EventController.MethodContainer OnAddPowerUpFromMeterEvent;//warn
    public void CallOnAddPowerUpFromMeterEvent(EventData ob = null) {
        if (OnAddPowerUpFromMeterEvent != null)
            OnAddPowerUpFromMeterEvent(ob);
    }

    public static event EventController.MethodContainer OnPowerUpClickedEvent;//warn
    public void CallOnPowerUpClickedEvent(EventData ob = null) {
        if (OnPowerUpClickedEvent != null)
            OnPowerUpClickedEvent(ob);
    }

    public static event EventController.MethodContainer OnPowerUpSelectedEvent;//warn
    /// <summary>
    /// Click, select and use are three independent events; the order in which subscribers see them
    /// depends only on the order callers raise them.
    /// </summary>
    public void CallOnPowerUpSelectedEvent(EventData ob = null) {
        if (OnPowerUpSelectedEvent != null)
            OnPowerUpSelectedEvent(ob);
    }

    public static event EventController.MethodContainer OnPowerUpUsedEvent;//warn
    public void CallOnPowerUpUsedEvent(EventData ob = null) {
        if (OnPowerUpUsedEvent != null)
            OnPowerUpUsedEvent(ob);
    }

    public static event EventController.MethodContainer OnPowerUpDropedOnFieldEvent;//warn
    public void CallOnPowerUpDropedOnFieldEvent(EventData ob = null) {
        if (OnPowerUpDropedOnFieldEvent != null)
            OnPowerUpDropedOnFieldEvent(ob);
    }

    public static event EventController.MethodContainer OnMorningstarCounterShowEvent;//warn
    public void CallOnMorningstarCounterShowEvent(EventData ob = null) {
        if (OnMorningstarCounterShowEvent != null)
            OnMorningstarCounterShowEvent(ob);
    }

    public static event EventController.MethodContainer OnMorningstarCounterHideEvent;//warn
    public void CallOnMorningstarCounterHideEvent(EventData ob = null) {
        if (OnMorningstarCounterHideEvent != null)
            OnMorningstarCounterHideEvent(ob);
    }

    public static event EventController.MethodContainer OnMorningstarCounterUpdateEvent;//warn
    /// <summary>
    /// Show, hide and update for the counter share no state; an update raised while the counter is
    /// hidden still reaches every update subscriber.
    /// </summary>
    public void CallOnMorningstarCounterUpdateEvent(EventData ob = null) {
        if (OnMorningstarCounterUpdateEvent != null)
            OnMorningstarCounterUpdateEvent(ob);
    }

    public static event EventController.MethodContainer OnPlaySmashAnim;//warn
    public void CallOnPlaySmashAnim(EventData ob = null) {
        if (OnPlaySmashAnim != null)
            OnPlaySmashAnim(ob);
    }

    public static event EventController.MethodContainer OnUnlockGemLockersEvent;//warn
    public void CallOnUnlockGemLockersEvent(EventData ob = null) {
        if (OnUnlockGemLockersEvent != null)
            OnUnlockGemLockersEvent(ob);
    }

    public static event EventController.MethodContainer OnUsePowerupAfterItemAnimEvent;//warn
    public void CallOnUsePowerupAfterItemAnimEvent(EventData ob = null) {
        if (OnUsePowerupAfterItemAnimEvent != null)
            OnUsePowerupAfterItemAnimEvent(ob);
    }

    public static event EventController.MethodContainer OnDownsonRodEvent;//warn
    public void CallOnDownsonRodEvent(EventData ob = null) {
        if (OnDownsonRodEvent != null)
            OnDownsonRodEvent(ob);
    }
	
	public static event EventController.MethodContainer OnUpdateMatch3Cursor;//warn
	public void CallOnUpdateMatch3Cursor(EventData ob = null) {
		if(OnUpdateMatch3Cursor != null)
			OnUpdateMatch3Cursor(ob);
	}
	public static event EventController.MethodContainer OnSetMatch3Cursor;//warn
	/// <summary>
	/// Set, update and remove for the cursor are independent calls; this class does not track
	/// whether a cursor currently exists, so handlers decide what a remove without a set means.
	/// </summary>
	public void CallOnSetMatch3Cursor(EventData ob = null) {
		if(OnSetMatch3Cursor != null)
			OnSetMatch3Cursor(ob);
	}
	public static event EventController.MethodContainer OnRemoveMatch3Cursor;//warn
	public void CallOnRemoveMatch3Cursor(EventData ob = null) {
		if(OnRemoveMatch3Cursor != null)
			OnRemoveMatch3Cursor(ob);
	}

    public static event EventController.MethodContainer OnFinishLevelButtonPressed;//warn
    public void CallOnFinishLevelButtonPressed(EventData ob = null) {
        if (OnFinishLevelButtonPressed != null)
            OnFinishLevelButtonPressed(ob);
    }

    public static event EventController.MethodContainer OnQuickRestartLevelPressed;//warn
    /// <summary>
    /// As with every event here, several subscribers may react to one press; they all run in
    /// subscription order before this returns.
    /// </summary>
    public void CallOnQuickRestartLevelPressed(EventData ob = null) {
        if (OnQuickRestartLevelPressed != null)
            OnQuickRestartLevelPressed(ob);
    }

    public static event EventController.MethodContainer OnPlayFinalCaveAnimation;//warn
    public void CallOnPlayFinalCaveAnimation(EventData ob = null) {
        if (OnPlayFinalCaveAnimation != null)
            OnPlayFinalCaveAnimation(ob);
    }

    public static event EventController.MethodContainer OnShowOutOfMovesWindow;//warn
    public void CallOnShowOutOfMovesWindow(EventData ob = null) {
        if (OnShowOutOfMovesWindow != null)
            OnShowOutOfMovesWindow(ob);
    }

    public static event EventController.MethodContainer OnChangeMovesEvent;//warn
    public void CallOnChangeMovesEvent(EventData ob = null) {
        if (OnChangeMovesEvent != null)
            OnChangeMovesEvent(ob);
    }

    public static event EventController.MethodContainer OnResourceCollectedGlobalEvent;//warn
    public void CallOnResourceCollectedGlobalEvent(EventData ob = null) {
        if (OnResourceCollectedGlobalEvent != null)
            OnResourceCollectedGlobalEvent(ob);
    }

    public static event EventController.MethodContainer OnResourceCollectedInMatch3Event;//warn
    /// <summary>
    /// Global collection and match-three collection are distinct events. Raising one does not raise
    /// the other, so a handler wanting every collection must subscribe to both.
    /// </summary>
    public void CallOnResourceCollectedInMatch3Event(EventData ob = null) {
        if (OnResourceCollectedInMatch3Event != null)
            OnResourceCollectedInMatch3Event(ob);
    }

    public static event EventController.MethodContainer OnShowAddResourceEffect;//warn
    public void CallOnShowAddResourceEffect(EventData ob = null) {
        if (OnShowAddResourceEffect != null)
            OnShowAddResourceEffect(ob);
    }

    /// <summary>
	/// Jungle events
	/// </summary>

    public static event EventController.MethodContainer OnLivesCountChangedEvent;
    /// <summary>
    /// Called from ConsumableEntry
    /// </summary>
    public void CallOnLivesCountChangedEvent(EventData ob = null)
    {
        // With no subscribers, for example before any listener has registered, this call does
        // nothing and the change goes unobserved; listeners that attach later do not receive
        // earlier calls.
        if (OnLivesCountChangedEvent != null)
            OnLivesCountChangedEvent(ob);
    }

    public static event EventController.MethodContainer OnPowerUpChangedEvent;
    /// <summary>
    /// Called from ConsumableEntry
    /// </summary>
    public void CallOnPowerUpChangedEvent(EventData ob = null)
    {
        if (OnPowerUpChangedEvent != null)
            OnPowerUpChangedEvent(ob);
    }

    public static event EventController.MethodContainer OnUpgradeUnlockedEvent;
    /// <summary>
    /// Called from UpgradesController
    /// </summary>
    public void CallOnUpgradeUnlockedEvent(EventData ob = null)
    {
        if (OnUpgradeUnlockedEvent != null)
            OnUpgradeUnlockedEvent(ob);
    }

    public static event EventController.MethodContainer OnUserChangedEvent;
    /// <summary>
    /// Called from BankController
    /// </summary>
    public void CallOnUserChangedEvent(EventData ob = null)
    {
        // Subscribers that hold per-user data must subscribe before this is raised, because past
        // calls are not replayed to new handlers.
        if (OnUserChangedEvent != null)
            OnUserChangedEvent(ob);
    }

    public static event EventController.MethodContainer OnTutorialNeededEvent;
    /// <summary>
    /// Called from TutorialController
    /// </summary>
    public void CallOnTutorialNeededEvent(EventData ob = null)
    {
        if (OnTutorialNeededEvent != null)
            OnTutorialNeededEvent(ob);
    }
    public static event EventController.MethodContainer OnTutorialWindowClosedEvent;
    /// <summary>
    /// Called from FormTutorial
    /// </summary>
    public void CallOnTutorialWindowClosedEvent(EventData ob = null)
    {
        if (OnTutorialWindowClosedEvent != null)
            OnTutorialWindowClosedEvent(ob);
    }
    public static event EventController.MethodContainer OnTutorialCloseNeededEvent;
    /// <summary>
    /// Called from FormTutorial
    /// </summary>
    public void CallOnTutorialCloseNeededEvent(EventData ob = null)
    {
        // The close request and the closed notice are separate events; raising this one does not
        // raise the closed event, which the closing code must raise itself.
        if (OnTutorialCloseNeededEvent != null)
            OnTutorialCloseNeededEvent(ob);
    }
    public static event EventController.MethodContainer OnOpenFormNeededEvent;
    /// <summary>
    /// Called from FormTutorial
    /// </summary>
    public void CallOnOpenFormNeededEvent(EventData ob = null)
    {
        if (OnOpenFormNeededEvent != null)
            OnOpenFormNeededEvent(ob);
    }
    public static event EventController.MethodContainer OnIntroCompleteEvent;
    /// <summary>
    /// Called from FormTutorial
    /// </summary>
    public void CallOnIntroCompleteEvent(EventData ob = null)
    {
        if (OnIntroCompleteEvent != null)
            OnIntroCompleteEvent(ob);
    }
	public static event EventController.MethodContainer OnShowUINeededEvent;
    /// <summary>
    /// Called from CameraController
    /// </summary>
    public void CallOnShowUINeededEvent(EventData ob = null)
    {
        if(OnShowUINeededEvent != null)
            OnShowUINeededEvent(ob);
    }
    public static event EventController.MethodContainer OnNeedSaveLevelEvent;
    /// <summary>
    /// Called from LevelController
    /// </summary>
    public void CallOnNeedSaveLevelEvent(EventData ob = null)
    {
        // Raising this performs no save; it only runs the handlers subscribed at that moment, so
        // without subscribers nothing is saved.
        if (OnNeedSaveLevelEvent != null)
            OnNeedSaveLevelEvent(ob);
    }

    public static event EventController.MethodContainer OnNeedUpdateSlotMachineBubbleEvent;
    /// <summary>
    /// Called from CaveMarker
    /// </summary>
    public void CallOnNeedUpdateSlotMachineBubbleEvent(EventData ob = null)
    {
        if (OnNeedUpdateSlotMachineBubbleEvent != null)
            OnNeedUpdateSlotMachineBubbleEvent(ob);
    }

    public static event EventController.MethodContainer OnCaveMarkerPositionChangedEvent;
    /// <summary>
    /// Called from CaveMarker
    /// </summary>
    public void CallOnCaveMarkerPositionChangedEvent(EventData ob = null)
    {
        if (OnCaveMarkerPositionChangedEvent != null)
            OnCaveMarkerPositionChangedEvent(ob);
    }

    public static event EventController.MethodContainer OnScreenResolutionChangedEvent;
    /// <summary>
    /// The argument is passed through unchanged; this class reads nothing about the screen, so
    /// handlers must get any new size from the argument or elsewhere.
    /// </summary>
    public void CallOnScreenResolutionChangedEvent(EventData ob = null)
    {
        if (OnScreenResolutionChangedEvent != null)
            OnScreenResolutionChangedEvent(ob);
    }

    public static event EventController.MethodContainer OnNeedAddItemToBagEvent;
    /// <summary>
    /// Called from LocationItem
    /// </summary>
    public void CallOnNeedAddItemToBagEvent(EventData ob = null)
    {
        if (OnNeedAddItemToBagEvent != null)
            OnNeedAddItemToBagEvent(ob);
    }

	public static event EventController.MethodContainer OnNeedTutor8Event;
	public void CallOnNeedTutor8Event(EventData ob = null)
	{
		if(OnNeedTutor8Event != null)
			OnNeedTutor8Event(ob);
	}

	/// <summary>
	/// This event's name lacks the On prefix that most events here carry, so a search by that
	/// prefix misses it.
	/// </summary>
	public static event EventController.MethodContainer Tutor8HintEvent;
	public void CallTutor8HintEvent(EventData ob = null)
	{
		if(Tutor8HintEvent != null)
			Tutor8HintEvent(ob);
	}

	public static event EventController.MethodContainer OnTutor35Event;
	public void CallOnTutor35Event(EventData ob = null)
	{
		if(OnTutor35Event != null)
			OnTutor35Event(ob);
	}

	public static event EventController.MethodContainer OnOneSlotMachineClosed;
	public void CallOnOneSlotMachineClosed(EventData ob = null)
	{
		if(OnOneSlotMachineClosed != null)
			OnOneSlotMachineClosed(ob);
	}

	public static event EventController.MethodContainer OnFacebookLoginClosed;
	/// <summary>
	/// Called from FormMainMenu
	/// </summary>
	public void CallOnFacebookLoginClosed(EventData ob = null)
	{
		if(OnFacebookLoginClosed != null)
			OnFacebookLoginClosed(ob);
	}

	public static event EventController.MethodContainer OnFacebookLoginEvent;
	/// <summary>
	/// Called from FormMainMenu
	/// </summary>
	public void CallOnFacebookLoginEvent(EventData ob = null)
	{
		if(OnFacebookLoginEvent != null)
			OnFacebookLoginEvent(ob);
	}

	/// <summary>
	/// The login and window-closed events are separate; closing the window does not imply that a
	/// login event was or will be raised.
	/// </summary>
	public static event EventController.MethodContainer OnMainLoginTypeWindowClosed;
	/// <summary>
	/// Called from FormMainMenu
	/// </summary>
	public void CallOnMainLoginTypeWindowClosed(EventData ob = null)
	{
		if(OnMainLoginTypeWindowClosed != null)
			OnMainLoginTypeWindowClosed(ob);
	}

	public static event EventController.MethodContainer OnLeaderboardEvent;

	public void CallOnLeaderboardEvent(EventData ob = null)
	{
		if(OnLeaderboardEvent != null)
			OnLeaderboardEvent(ob);
	}
	/// <summary>
	/// Aftermath events
	/// </summary>

	public static event EventController.MethodContainer OnAreaUnlockedEvent;
	public void CallOnAreaUnlockedEvent(EventData ob = null)
	{
		if(OnAreaUnlockedEvent != null)
			OnAreaUnlockedEvent(ob);
	}

	public static event EventController.MethodContainer OnAreaClickedEvent;

	/// <summary>
	/// Each click raises the event once per subscription; rapid repeated calls run every handler
	/// each time, since nothing here filters duplicates.
	/// </summary>
	public void CallOnAreaClickedEvent(EventData ob = null)
	{
		if(OnAreaClickedEvent != null)
			OnAreaClickedEvent(ob);
	}

	public static event EventController.MethodContainer OnConfirmUpgradeEvent;
	public void CallOnConfirmUpgradeEvent(EventData ob = null)
	{
		if(OnConfirmUpgradeEvent != null)
			OnConfirmUpgradeEvent(ob);
	}

	public static event EventController.MethodContainer OnChangeUpgradeVariantNeededEvent;
	/// <summary>
	/// Called from FormNotification
	/// </summary>
	public void CallOnChangeUpgradeVariantNeededEvent(EventData ob = null)
	{
		if(OnChangeUpgradeVariantNeededEvent != null)
			OnChangeUpgradeVariantNeededEvent(ob);
	}

	public static event EventController.MethodContainer OnBuyUpgradeVariantEvent;
	public void CallOnBuyUpgradeVariantEvent(EventData ob = null)
	{
		if(OnBuyUpgradeVariantEvent != null)
			OnBuyUpgradeVariantEvent(ob);
	}


	public static event EventController.MethodContainer OnToggleUpgradeEvent;
	/// <summary>
	/// Nothing here holds an on or off value; a handler that needs to know the new state must read
	/// it from the argument or from its own data.
	/// </summary>
	public void CallOnToggleUpgradeEvent(EventData ob = null)
	{
		if(OnToggleUpgradeEvent != null)
			OnToggleUpgradeEvent(ob);
	}

	public static event EventController.MethodContainer OnConfirmSkipPuzzleEvent;
	public void CallOnConfirmSkipPuzzleEvent(EventData ob = null)
	{
		if(OnConfirmSkipPuzzleEvent != null)
			OnConfirmSkipPuzzleEvent(ob);
	}

	public static event EventController.MethodContainer OnCompletePuzzleEvent;
	public void CallOnCompletePuzzleEvent(EventData ob = null)
	{

		// When nobody listens, completing a puzzle through this call has no effect beyond the
		// check.
		if(OnCompletePuzzleEvent != null)
			OnCompletePuzzleEvent(ob);
	}

	public static event EventController.MethodContainer OnTrophyCompletedEvent;
	/// <summary>
	/// Called from FormTrophy
	/// </summary>
	public void CallOnTrophyCompletedEvent(EventData ob = null)
	{
		if(OnTrophyCompletedEvent != null)
			OnTrophyCompletedEvent(ob);
	}

	public static event EventController.MethodContainer OnMinimapTileChangedEvent;
	/// <summary>
	/// Called from MinimapController.ChangeTile
	/// </summary>
	public void CallOnMinimapTileChangedEvent(EventData ob = null)
	{
		if(OnMinimapTileChangedEvent != null)
			OnMinimapTileChangedEvent(ob);
	}

	public static event EventController.MethodContainer OnMinimapUpdateCellNeededEvent;
	/// <summary>
	/// Unlike the tile-changed event above, this one has no fixed caller documented; any code can
	/// raise it, and both events reach separate subscriber lists.
	/// </summary>
	public void CallOnMinimapUpdateCellNeededEvent(EventData ob = null)
	{
		if(OnMinimapUpdateCellNeededEvent != null)
			OnMinimapUpdateCellNeededEvent(ob);
	}

	public static event EventController.MethodContainer OnObstacleWasUnlockedEvent;
	/// <summary>
	/// Called from ObstacleController.UnlockObstacles
	/// </summary>
	public void CallOnObstacleWasUnlockedEvent(EventData ob = null)
	{
		if(OnObstacleWasUnlockedEvent != null)
			OnObstacleWasUnlockedEvent(ob);
	}

	public static event EventController.MethodContainer OnRestartBattleLevelConfirmClickedEvent;
	public void CallOnRestartBattleLevelConfirmClickedEvent(EventData ob = null)
	{
		if(OnRestartBattleLevelConfirmClickedEvent != null)
			OnRestartBattleLevelConfirmClickedEvent(ob);
	}

	public static event EventController.MethodContainer OnUpdateAnimationsShowing;

	public void CallOnUpdateAnimationsShowing(EventData ob = null)
	{
		if(OnUpdateAnimationsShowing != null)
			OnUpdateAnimationsShowing(ob);
	}


	public static event EventController.MethodContainer OnSkipedPuzzleMessageShowedEvent;
	/// <summary>
	/// Called from BoardWindow
	/// </summary>
	public void CallOnSkipedPuzzleMessageShowedEvent(EventData ob = null)
	{
		if(OnSkipedPuzzleMessageShowedEvent != null)
			OnSkipedPuzzleMessageShowedEvent(ob);
	}

	public static event EventController.MethodContainer OnBattleWonMessageShowedEvent;
	/// <summary>
	/// Called from BoardWindow
	/// </summary>
	public void CallOnBattleWonMessageShowedEvent(EventData ob = null)
	{
		if(OnBattleWonMessageShowedEvent != null)
			OnBattleWonMessageShowedEvent(ob);
	}

	public static event EventController.MethodContainer OnTryUnlockCaveEvent;
	public void CallOnTryUnlockCaveEvent(EventData ob = null)
	{
		if(OnTryUnlockCaveEvent != null)
			OnTryUnlockCaveEvent(ob);
	}
	public static event EventController.MethodContainer OnUISwitchNeededEvent;
	/// <summary>
	/// The switch is only signalled here; which interface to show must be carried in the argument
	/// or decided by the handlers.
	/// </summary>
	public void CallOnUISwitchNeededEvent(EventData ob = null)
	{
		if(OnUISwitchNeededEvent != null)
			OnUISwitchNeededEvent(ob);
	}
	public static event EventController.MethodContainer OnTutorSignalEvent;
	public void CallOnTutorSignalEvent(EventData ob = null)
	{
		if(OnTutorSignalEvent != null)
			OnTutorSignalEvent(ob);
	}

	public static event EventController.MethodContainer OnIntroOutroShowedEvent;

	public void CallOnIntroOutroShowedEvent(EventData ob = null)
	{
		if(OnIntroOutroShowedEvent != null)
			OnIntroOutroShowedEvent(ob);
	}

    public static event EventController.MethodContainer OnSceneLoadEvent;
    public void CallOnSceneLoadEvent(EventData ob = null) {
        if(OnSceneLoadEvent != null)
            OnSceneLoadEvent(ob);
    }

    public static event EventController.MethodContainer OnShowLoaderEvent;
    public void CallOnShowLoaderEvent(EventData ob = null) {
        if (OnShowLoaderEvent != null)
            OnShowLoaderEvent(ob);
    }

    public static event EventController.MethodContainer OnHideLoaderEvent;
    /// <summary>
    /// Loader show and hide are independent like the other pairs; if a show handler throws, later
    /// show handlers are skipped, but a later hide call still runs all hide subscribers.
    /// </summary>
    public void CallOnHideLoaderEvent(EventData ob = null) {
        if (OnHideLoaderEvent != null)
            OnHideLoaderEvent(ob);
    }
}
