// The scenes' root objects, built in code as the Unity scenes would hold them (one builder per scene name).
using UnityEngine;

namespace Host
{
	public static class Scenes
	{
		public static void RegisterAll()
		{
			Player.RegisterScene("StartGameScene", () => Build("StartGameScene"));
		}

		static void Build(string scene)
		{
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
		}
	}
}
