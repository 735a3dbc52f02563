using UnityEngine;

/// <summary>
/// One reel of the slot machine: spins a few turns and stops on winPosition (0..4), then tells the
/// SlotMachineController above it through OnStopSpin.
/// </summary>
public class SlotController : MonoBehaviour
{
	public int winPosition;
	public bool isTween;
	public float IconHeight = 100f;
	public int IconsCount = 5;
	public float SpinTime = 1.5f;

	public void StartTween()
	{
		isTween = true;
		LeanTween.cancel(gameObject);
		float turns = IconHeight * IconsCount * 3;
		LeanTween.value(gameObject, 0f, turns + winPosition * IconHeight, SpinTime).setOnUpdate((float v) =>
		{
			var p = transform.localPosition;
			transform.localPosition = new Vector3(p.x, -(v % (IconHeight * IconsCount)), p.z);
		}).setOnComplete(() =>
		{
			isTween = false;
			GetComponentInParent<SlotMachineController>().OnStopSpin();
		});
	}

	public void Blink()
	{
		LeanTween.alpha(gameObject, 0.3f, 0.2f).setLoopPingPong().setLoopCount(6);
	}
}
