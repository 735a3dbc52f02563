/*
 * Starts loading the scene named in GameFlow.SceneToTransit on Start, and updates the slider and
 * percent label each frame until loading finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
	public Slider Progress;
	public Text ProgressText;
	private AsyncOperation async;

	// Use this for initialization
	void Start ()
	{
		StartCoroutine (LoadAsynk ());
	}

	public IEnumerator LoadAsynk ()
	{
		string level = GameFlow.SceneToTransit;
		Progress.value = 0;
		ProgressText.text = "0%";
		async = SceneManager.LoadSceneAsync(level);
		while (!async.isDone) 
		{
			// Progress runs from 0 to 1. A value of 0.456 becomes 45 after scaling and truncation.
			int loadProgress =(int) (async.progress * 100.0f);
			ProgressText.text = loadProgress.ToString() + "%";
			Progress.value = async.progress;
			yield return null;
		}
	}

	/// <summary>
	/// Activation is never turned off here, so the loaded scene activates on its own.
	/// </summary>
	void TransitEnable ()
	{
		async.allowSceneActivation = true;
	}
}
