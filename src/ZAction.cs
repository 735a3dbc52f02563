using System.Collections.Generic;

/// <summary>
/// One step of board work run by a ZActionWorker: Start once, Update every frame until complete,
/// then End; actions added with AddAction follow once this one has ended.
/// </summary>
public class ZAction : UnityEngine.Object
{
	public int BoardArea;

	internal bool Started;
	internal List<ZAction> NextActions = new List<ZAction>();
	private bool _complete;

	public virtual void Start()
	{
	}

	public virtual void End()
	{
	}

	public virtual void Update(float dt)
	{
	}

	public virtual void Break()
	{
		SetComplete();
	}

	public void SetComplete()
	{
		_complete = true;
	}

	public bool IsComplete()
	{
		return _complete;
	}

	public ZAction AddAction(ZAction action)
	{
		NextActions.Add(action);
		return action;
	}
}
