using UnityEngine;

/// <summary>
/// A shock-wave distortion drawn by the camera around a screen point; Get gives the camera's one.
/// </summary>
public class WaveExploPostProcessing : MonoBehaviour
{
	public float Duration = 0.5f;
	public Vector3 Center { get; private set; }
	public float Strength { get; private set; }

	public static WaveExploPostProcessing Get(Camera camera)
	{
		var wave = camera.GetComponent<WaveExploPostProcessing>();
		return wave != null ? wave : camera.gameObject.AddComponent<WaveExploPostProcessing>();
	}

	public void StartIt(Vector3 screenPos, float strength)
	{
		Center = screenPos;
		Strength = strength;
		CancelInvoke("StopIt");
		Invoke("StopIt", Duration);
	}

	void StopIt()
	{
		Strength = 0f;
	}
}
