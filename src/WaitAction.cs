/// <summary>
/// Does nothing for the given time; used to delay the actions chained after it.
/// </summary>
public class WaitAction : ZAction
{
	private float _duration;
	private float _time;

	public WaitAction(float duration)
	{
		_duration = duration;
	}

	public override void Update(float dt)
	{
		_time += dt;
		if (_time >= _duration)
		{
			SetComplete();
		}
	}
}
