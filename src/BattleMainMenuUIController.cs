/*
 * Drives the battle overlay of the match-3 board. Awake subscribes three handlers to static
 * EventManager events, and OnDestroy removes them. Start runs ReInit to find the defence meters
 * and avatar and to spawn the two sequence docks, then loads the projectile prefabs and creates a
 * hidden enemy cursor. An attack event flies a projectile to the opposing meter and then raises
 * OnAtackAnimationComplete with the attacker and damage. A progress event copies the battle meters
 * into both DefenceMeters, retrying until ReInit has found them.
 */
using UnityEngine;

public class BattleMainMenuUIController : MonoBehaviour {
	private GameObject _playerSequence;
	private GameObject _enemySequence;

	private GameObject _atackPrefab;
	private GameObject _atackPrefabEnemy;

	private DefenceMeter _playerDefence;
	private DefenceMeter _enemyDefence;

	private GameObject _enemyCursor;
	private RectTransform _enemyCursorRectTransform;
	
	private GameObject _enemyAvatar;

#region base
	void Awake () {
		EventManager.OnAttackInBattle += OnAttackInBattle;
		EventManager.OnUpdateBattleProgress += OnUpdateBattleProgress;
		EventManager.OnShowEnemyCursorMove += OnShowEnemyCursorMove;
	}

	/// <summary>
	/// EventManager's events are static, so without these removals they would keep calling into
	/// this destroyed object.
	/// </summary>
	void OnDestroy () {
		EventManager.OnAttackInBattle -= OnAttackInBattle;
		EventManager.OnUpdateBattleProgress -= OnUpdateBattleProgress;
		EventManager.OnShowEnemyCursorMove -= OnShowEnemyCursorMove;
	}

	void Start() {
		ReInit();

		if (Consts.SWITCH_MUSIC_IN_START) {
			MusicManager.PlayMatch3Tracks();
		}

		_atackPrefab = Resources.Load <GameObject> ("Prefabs/Match3/Board/BattleAttack");
		_atackPrefabEnemy = Resources.Load <GameObject> ("Prefabs/Match3/Board/BattleAttackEnemy");

		GameObject enemyCursor = Resources.Load ("Prefabs/UI/match_3_main_menu/EnemyCursor") as GameObject;
		_enemyCursor = GameObject.Instantiate (enemyCursor);
		_enemyCursor.transform.SetParent (transform, false);
		_enemyCursorRectTransform = _enemyCursor.GetComponent <RectTransform> ();
		// The avatar's world position is written into the anchored position, so the cursor rests
		// over the avatar when the canvas space matches world space.
		_enemyCursorRectTransform.anchoredPosition = _enemyAvatar.transform.position;
		_enemyCursor.SetActive (false);
	}
#endregion

	/// <summary>
	/// "from" and "to" must hold boxed Vector3 values, or the casts throw InvalidCastException. The
	/// cursor jumps to "from", waits 0.3 s, glides to "to" over 0.25 s, and 0.8 s after arriving is
	/// put back on the avatar. This handler does not deactivate it again.
	/// </summary>
	private void OnShowEnemyCursorMove (EventData e) {
		_enemyCursor.SetActive (true);

		Vector3 from = (Vector3) e.Data ["from"];
		Vector3 to = (Vector3) e.Data ["to"];

		_enemyCursorRectTransform.anchoredPosition = from;

		LeanTween.value (_enemyCursor, from, to, 0.25f).setDelay (0.3f).setOnUpdate 
		(delegate (Vector3 pos) {
			_enemyCursorRectTransform.anchoredPosition = pos;
		}).setOnComplete (delegate () {
			LeanTween.delayedCall (0.8f, delegate () {
				_enemyCursor.transform.position = _enemyAvatar.transform.position;
			});
		});
	}

	private void OnAttackInBattle (EventData e) {
		MusicManager.playSound ("battle board spell cast on opponent");

		Singleton <GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.NotAllowExit ();

		Vector3 defencePos;
		GameObject projectilePrefab = null;

		// The active player picks the direction: the player's attack flies to the enemy meter with
		// the player prefab, and any other value sends the enemy prefab to the player's meter.
		if (Singleton <GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer == BattlePlayer.Player) {
			defencePos = _enemyDefence.transform.position;
			projectilePrefab = _atackPrefab;
		} else {
			defencePos = _playerDefence.transform.position;
			projectilePrefab = _atackPrefabEnemy;
		}

		// "x" and "y" must be boxed floats, because unboxing a boxed int as float throws.
		Vector3 startPos = new Vector3 ((float) e.Data ["x"], (float) e.Data ["y"], 0);

		GameObject p = Instantiate (projectilePrefab, Vector3.zero, Quaternion.identity);
		p.transform.SetParent (transform, false);

		p.transform.position = startPos;
		
		// The attacker is captured before the 1 s flight, so the completion callback reports who
		// fired even if ActiveBattlePlayer changes mid-flight.
		BattlePlayer atacker = Singleton <GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.ActiveBattlePlayer;

		LeanTween.move (p, defencePos, 1.0f).setOnComplete (delegate () {
			OnAtackAnimationComplete (atacker, (float) e.Data ["damage"]);
		});

		// The 4 s lifetime outlasts the 1 s move, so the completion callback fires before the
		// projectile is removed.
		Destroy (p, 4);
	}

	private void OnAtackAnimationComplete (BattlePlayer atacker, float damage) {
		MusicManager.playSound ("battle board bomb stuns opponent_2");

		EventData e = new EventData ("OnAtackAnimationComplete");

		e.Data ["atacker"] = atacker;
		e.Data ["damage"] = damage;

		Singleton <GameManager>.Instance.EventManager.CallOnAtackAnimationComplete (e);
	}

	/// <summary>
	/// This can run before Start has called ReInit. In that case it reschedules itself every 0.05 s
	/// until the meters exist. Only _playerDefence is checked, because ReInit assigns both meters
	/// together.
	/// </summary>
	private void OnUpdateBattleProgress (EventData e) {
		if (_playerDefence != null) {
			_playerDefence.SetFillerValue (Singleton <GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.PlayerMeter, 
				Singleton <GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.PlayerMeterFull);

			_enemyDefence.SetFillerValue (Singleton <GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.EnemyMeter, 
				Singleton <GameManager>.Instance.Player.MatchBoardData.ActiveAreaData.BattleData.EnemyMeterFull);
		} else {
			LeanTween.delayedCall (0.05f, delegate () {
				OnUpdateBattleProgress (e);
			});
		}
	}

#region Replacement of controls
	/// <summary>
	/// Transform.Find returns null for a missing child, so each named child must exist or
	/// .gameObject throws. Each call creates a fresh pair of docks from one prefab, tagging the
	/// first for the player and the second for the enemy.
	/// </summary>
	public void ReInit () {
		_playerDefence = transform.Find ("PlayerDefenceMeter").gameObject.GetComponent <DefenceMeter> ();
		_enemyDefence = transform.Find ("EnemyDefenceMeter").gameObject.GetComponent <DefenceMeter> ();

		_enemyAvatar = transform.Find ("EnemyAvatar").gameObject;

		GameObject sequencePrefab = Resources.Load ("Prefabs/UI/match_3_main_menu/BattleSequenceDock") as GameObject;

		GameObject playerPlace = transform.Find ("PlayerSequencePlace").gameObject;
		GameObject enemyPlace = transform.Find ("EnemySequencePlace").gameObject;

		_playerSequence = Instantiate (sequencePrefab, Vector3.zero, Quaternion.identity);
		_playerSequence.transform.SetParent (playerPlace.transform, false);
		_playerSequence.GetComponent <SequenceDock> ().PlayerDependency = BattlePlayer.Player;

		_enemySequence = Instantiate (sequencePrefab, Vector3.zero, Quaternion.identity);
		_enemySequence.transform.SetParent (enemyPlace.transform, false);
		_enemySequence.GetComponent <SequenceDock> ().PlayerDependency = BattlePlayer.Enemy;
	}
#endregion
}
