using System.Collections.Generic;

/// <summary>
/// Runs its actions side by side. An action added during an update starts on the next one.
/// </summary>
public class ZActionWorker
{
	private List<ZAction> _aAction = new List<ZAction>();

	public ZAction AddParalelAction(ZAction action)
	{
		if (action != null)
			_aAction.Add(action);
		return action;
	}

	public void AddAction(ZAction action)
	{
		AddParalelAction(action);
	}

	public List<ZAction> GetAAction()
	{
		return _aAction;
	}

	public void UpdateActions(float dt)
	{
		foreach (ZAction action in _aAction.ToArray())
		{
			if (!action.Started)
			{
				action.Started = true;
				action.Start();
			}
			if (!action.IsComplete())
			{
				action.Update(dt);
			}
			if (action.IsComplete())
			{
				_aAction.Remove(action);
				action.End();
				_aAction.AddRange(action.NextActions);
			}
		}
	}

	/// <summary>
	/// Drops every action; the started ones are ended first so their counters stay balanced.
	/// </summary>
	public void ResetActions()
	{
		ZAction[] actions = _aAction.ToArray();
		_aAction.Clear();
		foreach (ZAction action in actions)
		{
			if (action.Started)
			{
				action.End();
			}
		}
		_aAction.Clear();
	}
}
