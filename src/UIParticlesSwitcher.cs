/*
 * Dims or hides a particle system while a window is shown and restores it when the window hides,
 * driven by EventManager's show and hide events. Awake captures the start colour once and
 * subscribes; OnDestroy unsubscribes. Each event takes one path: deactivating the object, stopping
 * or playing, or tweening the start colour's alpha down to HidedAlphaCoeficient of its original
 * and back. Only single-colour and two-colour random modes can be tweened.
 */
using UnityEngine;
using Object = UnityEngine.Object;
public class UIParticlesSwitcher : MonoBehaviour
{
	public float ShowTime = 0.25f;
	public float HideTime = 0.25f;
	/// <summary>
	/// Fraction of the original alpha kept while dimmed; 0.5 halves it.
	/// </summary>
	public float HidedAlphaCoeficient = 0.5f;
	public bool UseStopPlay;
	public bool UseGameObjectActiveSelf;

	private Color _colorMin = Color.white;
	private Color _colorMax = Color.white;
	private Color _color = Color.white;
	private bool _mustbeShowed;
	private ParticleSystem _particleSystem;
	private ParticleSystemGradientMode _mode;
	private float _minAlpha2Colors;
	private float _maxAlpha2Colors;
	private float _minAlpha2ColorsDiff;
	private float _maxAlpha2ColorsDiff;
	
	private void Awake()
	{
		_particleSystem = gameObject.GetComponent<ParticleSystem>();
		_mode = _particleSystem.main.startColor.mode;
		_colorMin = _particleSystem.main.startColor.colorMin;
		_colorMax = _particleSystem.main.startColor.colorMax;
		_color = _particleSystem.main.startColor.color;
		EventManager.OnShowWindowEvent += OnShowWindow;
		EventManager.OnHideWindowEvent += OnHideWindow;

		if (_mode == ParticleSystemGradientMode.RandomColor)
		{
			// Dimmed alpha and its gap to full alpha are precomputed, so tween value t gives
			// dimmed + gap·t: alpha 0.8 with 0.5 gives 0.4 + 0.4·t.
			_minAlpha2Colors = _colorMin.a * HidedAlphaCoeficient;
			_maxAlpha2Colors = _colorMax.a * HidedAlphaCoeficient;

			_minAlpha2ColorsDiff = _colorMin.a - _minAlpha2Colors;
			_maxAlpha2ColorsDiff = _colorMax.a - _maxAlpha2Colors;
		}
	}

	private void OnDestroy()
	{
		EventManager.OnShowWindowEvent -= OnShowWindow;
		EventManager.OnHideWindowEvent -= OnHideWindow;
	}

	private void OnShowWindow(EventData e)
	{
		if (UseGameObjectActiveSelf)
		{
			// Clearing the flag cancels a pending reactivation from an earlier hide event, so a
			// quick hide-then-show leaves the object off.
			_mustbeShowed = false;
			gameObject.SetActive(false);
			return;
		}
		if (UseStopPlay)
		{
			_particleSystem.Stop();
			return;
		}

		LeanTween.cancel(gameObject);
	
		if (_mode == ParticleSystemGradientMode.Color)
		{
			// Starting from the current colour lets a dim that interrupts a restore continue from
			// where it stopped.
			Color fromColor = _particleSystem.main.startColor.color;
			Color toColor = _color;
			toColor.a = _color.a * HidedAlphaCoeficient;
			LeanTween.value(gameObject, fromColor, toColor, HideTime).setOnUpdate((Color val) =>
			{
				ParticleSystem.MainModule main = _particleSystem.main;
				main.startColor = new ParticleSystem.MinMaxGradient(val);
			});
		}
		else if (_mode == ParticleSystemGradientMode.RandomColor)
		{
			LeanTween.cancel(gameObject);
			// The 1 to 0 value runs both colours from full to dimmed alpha through the mapping
			// precomputed in Awake.
			LeanTween.value(gameObject, 1, 0, HideTime).setOnUpdate((float val) =>
			{
				ParticleSystem.MainModule main = _particleSystem.main;
				Color fromColor = _colorMin;
				fromColor.a = _minAlpha2Colors + _minAlpha2ColorsDiff * val;
				Color toColor = _colorMax;
				toColor.a = _maxAlpha2Colors + _maxAlpha2ColorsDiff * val;
				main.startColor = new ParticleSystem.MinMaxGradient(fromColor, toColor);
			});
		}
		else
		{
			Debug.LogError("Other modes dont suported");
		}
	}

	private void OnHideWindow(EventData e)
	{
		if (UseGameObjectActiveSelf)
		{
			_mustbeShowed = true;
			LeanTween.delayedCall(gameObject, ShowTime, () =>
			{
			  if(_mustbeShowed) gameObject.SetActive(true);
			});
			return;
		}
		if (UseStopPlay)
		{
			_particleSystem.Play();
			return;
		}

		LeanTween.cancel(gameObject);

		if (_mode == ParticleSystemGradientMode.Color)
		{
			LeanTween.cancel(gameObject);
			Color fromColor = _particleSystem.main.startColor.color;
			Color toColor = _color;
			LeanTween.value(gameObject, fromColor, toColor, ShowTime).setOnUpdate((Color val) =>
			{
				ParticleSystem.MainModule main = _particleSystem.main;
			   main.startColor = new ParticleSystem.MinMaxGradient(val);
		   });
		}
		else if (_mode == ParticleSystemGradientMode.RandomColor)
		{
			LeanTween.cancel(gameObject);
			// Runs 0 to 1, so it always starts at the dimmed alpha, wherever a cancelled dim tween
			// had stopped.
			LeanTween.value(gameObject, 0, 1, ShowTime).setOnUpdate((float val) =>
			{
				ParticleSystem.MainModule main = _particleSystem.main;
				Color fromColor = _colorMin;
				fromColor.a = _minAlpha2Colors + _minAlpha2ColorsDiff * val;
				Color toColor = _colorMax;
				toColor.a = _maxAlpha2Colors + _maxAlpha2ColorsDiff * val;
				main.startColor = new ParticleSystem.MinMaxGradient(fromColor, toColor);
			});
		}
		else
		{
			Debug.LogError("Other modes dont suported");
		}
	}
}
