/*
 * Runs a pouring puzzle. Clicking a flask with contents selects it, and clicking another pours as
 * much as fits. The win check after each pour requires every flask to report IsCorrect. A win
 * disables the UI and plays the flask animations, then after 2.2 seconds fills the final flask to
 * 0.57 over a time scaled by the fullest flask, and finishing that fill reports the win once. A
 * coroutine replays the background sound until OnClose stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PotionMixingBoard : MinigameBase
{
	public PotionMixingLevelData LevelData;

	public List<PotionMixingFlask> Flasks;

	public Image FinalFlaskTop;

	private PotionMixingFlask _selectedFlask;

	/// <summary>
	/// Guards OnWinMinigame so it runs once, whether the win comes from the fill tween or from a
	/// skip.
	/// </summary>
	private bool _winReported;

	public PotionMixingLevelData[] PotionMixingLevels;

	void Start()
	{
		// The string form is needed so OnClose can stop the loop with StopCoroutine by name.
		StartCoroutine("PlayBackSoundsLoop");
	}

	// Reload Board Data
	//#####################################################
	public override void ReloadFromData(int level)
	{
		LevelData = PotionMixingLevels[level];		

		if (LevelData == null)
		{			
			LevelData = PotionMixingLevels[0];
		}
		
		ReloadFromData();
		MinigameBase._completed = false;
		CheckWinCondition();
	}

	public void ReloadFromData()
	{
		FinalFlaskTop.fillAmount = 0;
		_winReported = false;
		if (LevelData != null)
		{
			_selectedFlask = null;
			// Flask views beyond LevelData.Flasks.Count keep whatever state they had.
			for (int i = 0; i < LevelData.Flasks.Count; i++)
			{
				Flasks[i].InitFlask(LevelData.Flasks[i], i);
			}
			MinigameBase._completed = false;
		}
		else
		{
			Debug.LogError("SELECT LEVEL!");
		}
	}

	
	// Logic
	//#####################################################
	private void CheckWinCondition()
	{
		bool win = true;
		for (int i = 0; i < Flasks.Count; i++)
		{
			if (Flasks[i].IsCorrect() == false)
			{
				win = false;
				break;
			}
		}

		if (win == true)
		{
			MinigameBase._completed = true;
			transform.parent.SendMessage("DisableUI");
			PlayFinalAnimation();
		}
	}

	private float _finalFlaskPouringTime;
	public float PouringSpeed = 0.2f;

	private void FillFinalFlask()
	{
		FinalFlaskTop.fillAmount = 0;

		// For example, a fullest amount of 5 with PouringSpeed 0.2 gives a one-second fill.
		LeanTween.value(FinalFlaskTop.gameObject, 0.0f, 0.57f, _finalFlaskPouringTime).setOnUpdate((float val) =>
		{
			FinalFlaskTop.fillAmount = val;
		}).setOnComplete(()=>
		{
			if (!_winReported)
			{
				_winReported = true;
				OnWinMinigame();
			}
		});
	}	

	// Minigame info
	//##################################################### 
	public override void RestartMinigame()
	{		
		// A restart reuses the current LevelData rather than picking from PotionMixingLevels
		// again.
		ReloadFromData();
		MinigameBase._completed = false;
		CheckWinCondition();
	}

	public override void SkipMinigame()
	{
		_skipped = true;
		MinigameBase._completed = true;
		PlayFinalAnimation();
		// The win is reported immediately; the delayed final fill does not report it again.
		_winReported = true;
		OnWinMinigame();
	}
	
	// Potions
	//#####################################################

	public void OnFlaskDown(PotionMixingFlask flask)
	{
		if (MinigameBase._completed) return;

		// Clicking the selected flask deselects it. With nothing selected, a flask with contents
		// becomes the source. Otherwise the click pours into the flask.
		if (flask == _selectedFlask)
		{
			_selectedFlask = null;
			flask.OnUnHighlight();
			flask.OnOver();
		}
		else if(_selectedFlask == null)
		{
			if (flask.Amount > 0)
			{
				_selectedFlask = flask;
				flask.OnUnOver();
				flask.OnHighlight();
			}
		}
		else
		{
			// A full target ignores the click and keeps the current selection.
			if(flask.Amount < flask.MaxAmount)
			{
				_selectedFlask.OnUnHighlight();
				// With the target at 2 of 5 and the source at 4, the room is 3 and 3 is poured,
				// leaving 5 and 1.
				int amountToDrop = flask.MaxAmount - flask.Amount;
				int minDrop = Mathf.Min(amountToDrop, _selectedFlask.Amount);
				flask.SetAmount(flask.Amount + minDrop);
				flask.OnOver();
				_selectedFlask.SetAmount(_selectedFlask.Amount - minDrop);
				_selectedFlask.OnUnHighlight();
				_selectedFlask = null;
				CheckWinCondition();
			}
		}
	}

	public void OnFlaskEnter(PotionMixingFlask flask)
	{
		if (MinigameBase._completed) return;

		if (flask == _selectedFlask)
		{
			return;
		}
		if (_selectedFlask != null)
		{
			if (flask.Amount < flask.MaxAmount)
			{
				flask.OnOver();
			}
		}
		else
		{
			if (flask.Amount > 0)
			{
				flask.OnOver();
			}
		}
	}

	public void OnFlaskExit(PotionMixingFlask flask)
	{
		if (MinigameBase._completed) return;

		if (flask == _selectedFlask)
		{
			return;
		}
		if(_selectedFlask != null)
		{
			if (_selectedFlask.Amount < _selectedFlask.MaxAmount)
			{
				flask.OnUnOver();
			}
		}
		else
		{
			if (flask.Amount > 0)
			{
				flask.OnUnOver();
			}
		}
	}

	public IEnumerator PlayBackSoundsLoop()
	{
		// The length is read once, and the sound restarts every time that many seconds have
		// passed.
		float time = MusicManager.GetSoundLength("potion_mixing_back");
		while (true)
		{			
			MusicManager.playSound("potion_mixing_back");
			yield return new WaitForSeconds(time);
		}			
	}

	public override void OnClose()
	{
		MusicManager.StopAllSounds();
		StopCoroutine("PlayBackSoundsLoop");
	}

	private void PlayFinalAnimation()
	{		
		_finalFlaskPouringTime = 0.0f;
		for (int i = 0; i < Flasks.Count; i++)
		{
			if (Flasks[i].Amount > _finalFlaskPouringTime)
			{
				_finalFlaskPouringTime = Flasks[i].Amount;
			}
			Flasks[i].OnUnOver();
			Flasks[i].PlayWinAnimation();
		}
		// The fullest flask's amount times PouringSpeed becomes the fill duration used by
		// FillFinalFlask.
		_finalFlaskPouringTime *= PouringSpeed;

		float winDelay = 2.2f;
		Invoke("FillFinalFlask", winDelay);
	}
}
