// Stand-in of UnityEngine.ParticleSystem (Unity engine): holds its values and play state, emits nothing; see README.md.
namespace UnityEngine
{
	public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

	public sealed class ParticleSystem : Component
	{
		bool m_Playing, m_Paused;
		bool m_Loop = true;
		float m_SimulationSpeed = 1f;
		MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

		public struct MinMaxGradient
		{
			ParticleSystemGradientMode m_Mode;
			Color m_ColorMin, m_ColorMax;

			public MinMaxGradient(Color color) { m_Mode = ParticleSystemGradientMode.Color; m_ColorMin = Color.black; m_ColorMax = color; }
			public MinMaxGradient(Color min, Color max) { m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; m_ColorMax = max; }
			public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
			public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
			public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
			public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		// A view of its system, as in Unity: setting a value through a copy changes the system.
		public struct MainModule
		{
			readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public float simulationSpeed { get { return m_System.m_SimulationSpeed; } set { m_System.m_SimulationSpeed = value; } }
			public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
		}

		public MainModule main { get { return new MainModule(this); } }
		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) { p.m_Playing = true; p.m_Paused = false; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) { p.m_Playing = false; p.m_Paused = false; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (var p in Systems(withChildren)) if (p.m_Playing) p.m_Paused = true; }
		/// <summary>
		/// Clear has an empty body, since no particles exist here; Unity's Clear removes every live
		/// particle of the system and, by default, of its children.
		/// </summary>
		public void Clear() { }
		public void Clear(bool withChildren) { }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
