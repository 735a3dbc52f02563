// Stand-in of UnityEngine.AudioSource (Unity engine): holds its values, plays no sound; see README.md.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		float m_Volume = 1f, m_PanStereo;
		bool m_Playing;
		float m_StartedAt;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float panStereo { get { return m_PanStereo; } set { m_PanStereo = Mathf.Clamp(value, -1f, 1f); } }
		public bool loop;
		// As in Unity: playing from Play() until Stop(), or until the clip's length has passed when not looping.
		public bool isPlaying
		{
			get { return m_Playing && m_Clip != null && (loop || Time.unscaledTime - m_StartedAt < m_Clip.length); }
		}
		public void Play() { m_Playing = m_Clip != null; m_StartedAt = Time.unscaledTime; }
		public void Stop() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
