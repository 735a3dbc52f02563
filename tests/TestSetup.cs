using System;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The engine's state is global: tests run one at a time, and the profile, PlayerPrefs and plug-in files go to a fresh folder.
static class TestSetup
{
	[ModuleInitializer]
	internal static void Init()
	{
		var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(dir, "data"));
	}

	/// <summary>The object that owns everything, as StartGameScene holds it, for tests that need no scene.</summary>
	internal static GameManager EnsureGameManager()
	{
		if (Singleton<GameManager>.Instance == null)
			new UnityEngine.GameObject("GameManager").AddComponent<GameManager>();
		return Singleton<GameManager>.Instance;
	}
}
