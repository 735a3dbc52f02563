/*
 * Keeps a 30-day table of daily rewards in the user data and builds one slot prefab per day in a
 * 5×6 grid. Start advances the day counters from the last login date and regenerates the table
 * once it is empty or more than 30 real days have passed. It then stores the new login time,
 * creates the slots and fills in the remaining-days text before deactivating itself. OpenForm
 * records which form opened this window, and the close button reopens that form.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class DailyRewardsUIController : BaseUIController {
	
	/// <summary>
	/// This initializer reads the GameManager singleton when the component is constructed, so the
	/// settings must already exist at that point.
	/// </summary>
	private UserData _user = Singleton<GameManager>.Instance.Settings.User;
	
	private GameObject _slotsContainer;
	//settings
	private const int SLOTS_ROWS = 5;
	private const int SLOTS_COLS = 6;
	
	private const float SLOTS_DX = 126;
	private const float SLOTS_DY = 88;
	
	private const float SLOTS_START_X = -317;
	private const float SLOTS_START_Y = 170;
	
	/// <summary>
	/// NONE means the close button does not ask for another form to open.
	/// </summary>
	private UIConsts.FORM_ID _initiator = UIConsts.FORM_ID.NONE;
	#region Init
	
	private void Start(){
		
		// The day count compares calendar dates only, so crossing midnight counts as a new day. If
		// the last login was 3 days ago, realDayCount gains 3 but gameDayCount gains only 1.
		int daysDiff =  (DateTime.Now.Date - _user.lastLoginDate.Date).Days;
        if(daysDiff > 0){
			_user.realDayCount += (DateTime.Now.Date - _user.lastLoginDate.Date).Days;
			_user.gameDayCount++;
			_user.availableDRSlotToken = 1; //slot every new day, slection optional
		}
		// GenerateNewTable sets both counters back to 1, so a new 30-day cycle begins on the day
		// it runs.
		if ( _user.realDayCount > 30 || _user.DailyRewardsTable.Count == 0) GenerateNewTable();
		_user.lastLoginDate = DateTime.Now;
		_user.lastLoginDateTicks = _user.lastLoginDate.Ticks;
		CreateSlots();
		
		Transform trResetInfo = transform.Find("DailyRewardsObj/Background/txtResetInfo");
		
		Text txtResetInfo = trResetInfo.GetComponent<Text>();
		// With realDayCount at 29, daysLeft is 1 and the singular text is used; at 30 or more the
		// text is cleared.
		int daysLeft = 30 - _user.realDayCount;
		if(txtResetInfo != null ) {
		  if (daysLeft > 0) { 
			 if(daysLeft > 1)
				txtResetInfo.text = string.Format(Localer.GetText("DR_DaysLeft_plural"), daysLeft.ToString());
			  else
				txtResetInfo.text = string.Format(Localer.GetText("DR_DaysLeft_singular"), daysLeft.ToString());
		  }
		  else {
			 txtResetInfo.text = string.Empty;
		  }
		}
		
		gameObject.SetActive(false);
	}

	private List<GameData.DailyRewardType> availableRewards;
	private List<GameData.PowerUpType> availablePowerUps;
	
	/// <summary>
	/// The PowerUpType loop starts at index 1, so the first enum value is never offered as a
	/// power-up.
	/// </summary>
	void PrepareLists(){
		availableRewards = new List<GameData.DailyRewardType>();
		availablePowerUps = new List<GameData.PowerUpType>();
		
		foreach (GameData.DailyRewardType rt in Enum.GetValues(typeof(GameData.DailyRewardType))) {
            availableRewards.Add(rt);
        }
		for(int i = 1; i < Enum.GetValues(typeof(GameData.PowerUpType)).Length; i++){
			availablePowerUps.Add((GameData.PowerUpType)Enum.GetValues(typeof(GameData.PowerUpType)).GetValue(i));
		}
	}
	
	public void GenerateNewTable(){
		
		Debug.Log ("GenerateNewTable ::::::::::::::::::::: Daily rewards");
		_user.realDayCount = 1; //first slot is availabe
		_user.gameDayCount = 1;
		
		_user.DailyRewardsTable = new List<DailyReward>();
		
		for(int i = 0; i < SLOTS_ROWS; i++){
			// The lists are refilled for every row, so each row of six days draws from the full
			// set again.
			PrepareLists();
			for(int j = 0; j < SLOTS_COLS; j++){
				DailyReward dr = new DailyReward();
				dr.Collected = -1;
				dr.DayNum = i * SLOTS_COLS + j+1;
				
				int rndReward;
				int iter = 0;
				// The draw repeats, up to 15 tries, while the day has the same reward type as the
				// day seven days earlier (DayNum − 7 is that day's zero-based index). The check
				// only applies from day 7 onward.
				do{
					rndReward = GetRandomReward();
					dr.RewardType = availableRewards[rndReward];
					iter++;
				}while(dr.DayNum > 6 && (dr.RewardType == _user.DailyRewardsTable[dr.DayNum - 7].RewardType && iter < 15));
				
				// All types except power-ups are removed after use, so within one row each of them
				// appears at most once. Power-ups may repeat, but each drawn power-up type is
				// removed from its own list.
				if(availableRewards[rndReward] != GameData.DailyRewardType.DRT_PowerUp){
					availableRewards.Remove(availableRewards[rndReward]);
				}
				if(dr.RewardType == GameData.DailyRewardType.DRT_PowerUp){
					rndReward = UnityEngine.Random.Range(0, availablePowerUps.Count);
					dr.PowerUpType = availablePowerUps[rndReward];
					availablePowerUps.Remove(availablePowerUps[rndReward]);
				}
				
				dr.Amount = CountRewardAmount(dr.RewardType, dr.DayNum);
				
				_user.DailyRewardsTable.Add(dr);
			}
		}
	}
	
	private int GetRandomReward(){
		int rndReward;
		// There is a one-in-three chance of picking the power-up entry directly. Otherwise the
		// index is chosen uniformly from whatever remains.
		if(UnityEngine.Random.Range(0, 3) == 0){
			rndReward = availableRewards.IndexOf(GameData.DailyRewardType.DRT_PowerUp);
		}else{
			rndReward = UnityEngine.Random.Range(0, availableRewards.Count);			
		}
		return rndReward;
	}
	
	private int CountRewardAmount(GameData.DailyRewardType rewardType, int dayNum){
		int minVol = 0;
		int maxVol = 0;
		switch (rewardType) {
			case GameData.DailyRewardType.DRT_Gold: 			minVol = 3; maxVol = 25; break;
			case GameData.DailyRewardType.DRT_PhoenixFeather:	minVol = 1; maxVol = 3; break;
			case GameData.DailyRewardType.DRT_SlotTocken: 		minVol = 1; maxVol = 6; break;
			case GameData.DailyRewardType.DRT_GoldKey: 			minVol = 1; maxVol = 3; break;
			case GameData.DailyRewardType.DRT_PowerUp: 			minVol = 1; maxVol = 3; break;
			case GameData.DailyRewardType.DRT_Artifact: 		minVol = 1; maxVol = 1; break;
		}
		// The amount grows with the day number and is truncated. For gold on day 15, t = 0.5,
		// which gives 14. On day 30 it gives 25, and on day 1 (t ≈ 0.033) it gives 3.
		return (int)Mathf.Lerp(minVol, maxVol, ((dayNum)/(SLOTS_ROWS*SLOTS_COLS+.0f)));
	}
	
	/// <summary>
	/// Artifact entries whose Collected value is -1 or 0 get a new type and amount from
	/// availableRewards as those lists were last left. Other entries are not changed.
	/// </summary>
	private void ReplaceArtifactsInDailyRewardsTable(){
		
		for (int i = 0; i < _user.DailyRewardsTable.Count; i++){
			if(_user.DailyRewardsTable[i].RewardType == GameData.DailyRewardType.DRT_Artifact){
				if(_user.DailyRewardsTable[i].Collected == -1 || _user.DailyRewardsTable[i].Collected == 0){
					DailyReward dr = _user.DailyRewardsTable[i];
					dr.RewardType = availableRewards[GetRandomReward()];
					dr.Amount = CountRewardAmount(dr.RewardType, dr.DayNum);
					_user.DailyRewardsTable[i] = dr;
				}
			}
		}
	}

	private void CreateSlots(){
		_slotsContainer = new GameObject();
		_slotsContainer.name = "SlotsContainer";
		_slotsContainer.transform.SetParent(transform);
		// Each slot is placed relative to this container. Day 8 (row 1, column 1) sits at (126,
		// -88), so rows run downward.
		_slotsContainer.transform.localPosition = new Vector3(SLOTS_START_X, SLOTS_START_Y, 0);
		_slotsContainer.transform.localScale = Vector3.one;
		
		UnityEngine.Object slotRes = Resources.Load("Prefabs/UI/daily_rewards/DailyRewardsSlot");
		
		for(int i = 0; i<SLOTS_ROWS; i++){
			for(int j = 0; j<SLOTS_COLS; j++){
				int dayNum = i*SLOTS_COLS+(j+1);
				
				GameObject go = (GameObject) Instantiate(slotRes);
				go.name = "DailyRewardsSlot_"+dayNum;
				go.transform.SetParent(_slotsContainer.transform);
				go.transform.localPosition = new Vector3(SLOTS_DX*j, -(i*SLOTS_DY), 0);
				go.transform.localScale = Vector3.one;
				
				DailyRewardsSlot slot = go.GetComponent<DailyRewardsSlot>();
				// The table is indexed from zero while DayNum starts at 1, so the table must hold
				// all 30 entries before this runs.
				slot.dailyReward = _user.DailyRewardsTable[dayNum-1];
				slot.InitSlot();
			}
		}
	}
	
	#endregion
	
	#region Events
	public void ButtonCloseOnClick() {
		Hide();
		// Closing reopens the form that launched this window, without the arrow hint.
		if (_initiator != UIConsts.FORM_ID.NONE)
		{
			EventData e = new EventData("OnOpenFormNeededEvent");
			e.Data["form"] = _initiator;
			e.Data["arrow"] = false;
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
		}
	    
	}
	#endregion //Events
	
	#region Overrides
	public override bool OpenForm(EventData e)
	{
		if (e.Data.ContainsKey("initiator"))
		{
			_initiator = (UIConsts.FORM_ID)e.Data["initiator"];
		}
		else
		{
			// When the event names no initiator, closing returns to the slot machine form.
			_initiator = UIConsts.FORM_ID.SLOT_MACHINE;
		}
		
		return true;
	}
	#endregion
}
