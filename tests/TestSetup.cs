using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new run of the program: the engine's objects, timers and input reset, the game's static
/// events and current window cleared, random numbers from one seed, and the profiles, PlayerPrefs and plug-in files
/// in a fresh folder (XDG_CONFIG_HOME and UNITY_PERSISTENT_DATA_PATH), deleted afterwards. Tests run one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());

	protected GameTest()
	{
		UnityEngine.Player.Reset();
		foreach (FieldInfo field in typeof(EventManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			if (typeof(Delegate).IsAssignableFrom(field.FieldType))
				field.SetValue(null, null);
		GameFlow.CurrentActiveWindowId = UIConsts.FORM_ID.NONE;
		GameFlow.CurrentActiveWindow = null;
		GameFlow.SceneToTransit = null;
		FallCellAction.FallCount = 0;
		UnityEngine.Random.InitState(1);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Dir, "data"));
	}

	public virtual void Dispose()
	{
		if (Directory.Exists(Dir))
			Directory.Delete(Dir, true);
	}

	protected static GameManager Manager { get { return Singleton<GameManager>.Instance; } }

	protected static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 1 / 30f) UnityEngine.Player.Frame(1 / 30f);
	}

	/// <summary>The program's start: its first scene, which holds the GameManager.</summary>
	protected static void Boot()
	{
		Host.Scenes.RegisterAll();
		SceneManager.LoadScene(0);
		Run(1f);
	}

	/// <summary>A new current profile that has seen the intro and plays without tutorials.</summary>
	protected static UserData NewProfile(string name)
	{
		Manager.Settings = new PlayerSettings();
		Manager.Settings.AddUser(name);
		Manager.Settings.ChangeUser(name);
		Manager.Player.Tutorials = false;
		Manager.Player.IntroOutroState = EIntroOutroState.IntroShowed;
		return Manager.Player;
	}

	/// <summary>The object that owns everything, as the start scene holds it, for tests that need no scene.</summary>
	protected static GameManager EnsureGameManager()
	{
		if (Manager == null)
			new GameObject("GameManager").AddComponent<GameManager>();
		return Manager;
	}
}
