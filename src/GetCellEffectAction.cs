/*
 * Shows a throwaway copy of a removed chip that fades out while growing to 1.4 times its size over
 * 0.3 s. The copy is made in the constructor from the cell's chip type at that moment, so it stays
 * visible after the real chip is cleared.
 */
using UnityEngine;

/// <summary>
/// Effect action of geting chips in cell (0)
/// </summary>
public class GetCellEffectAction : ZAction
{
	private float _time;
	private float _endTime;
	
	private Cell _cell;
	private GameObject _fakeChip;
	
	public GetCellEffectAction (MatchBoard board, Cell cell)
	{
		BoardArea = cell.AreaIndex;
		
		_time = 0;
		_endTime = 0.3f;
		
		_cell = cell;
		_fakeChip = MatchAnimFabrik.InstantiateChipObject(_cell.ChipType, _cell.gameObject);
	}
	
	public override void Start ()
	{
		LeanTween.alpha(_fakeChip, 0f, _endTime);
		
		_fakeChip.transform.localScale = new Vector3(1f, 1f, 1f);
		LeanTween.scale(_fakeChip, new Vector3(1.4f, 1.4f, 1f), _endTime);
	}
	
	public override void End ()
	{
		if (_fakeChip != null)
		{	
			LeanTween.cancel(_fakeChip);
			GameObject.Destroy(_fakeChip);
			_fakeChip = null;
		}
	}
	
	public override void Update (float dt)
	{
		_time += dt;
		// Completing at 1.01 times the duration lets the tweens reach their end before End cancels
		// them and destroys the copy.
		float norma1 = _time / (_endTime*1.01f); 
		if (norma1 >= 1)
		{
			norma1 = 1;
			SetComplete ();
		}
	}
}
