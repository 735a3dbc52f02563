using System;

/// <summary>
/// Calls the callback once the delay has passed, then completes.
/// </summary>
public class ExecuteAction : ZAction
{
	private Action _callback;
	private float _delay;
	private float _time;

	public ExecuteAction(Action callback, float delay = 0f)
	{
		_callback = callback;
		_delay = delay;
	}

	public override void Update(float dt)
	{
		_time += dt;
		if (_time >= _delay)
		{
			_callback();
			SetComplete();
		}
	}
}
