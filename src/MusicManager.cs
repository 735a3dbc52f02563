using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sounds (Resources "Sounds/name") and the music tracks (Resources "Music/name") on
/// AudioSources of one persistent object, at the current user's volumes.
/// </summary>
public static class MusicManager
{
	private static GameObject _holder;
	private static AudioSource _music;
	private static List<AudioSource> _sounds = new List<AudioSource>();

	private static UserData User { get { return Singleton<GameManager>.Instance.Settings.User; } }

	private static AudioSource Music
	{
		get
		{
			if (_holder == null)
			{
				_holder = new GameObject("MusicManager");
				Object.DontDestroyOnLoad(_holder);
				_music = _holder.AddComponent<AudioSource>();
				_music.loop = true;
				_sounds.Clear();
			}
			return _music;
		}
	}

	public static AudioClip getSoundClip(string name)
	{
		return Resources.Load<AudioClip>("Sounds/" + name);
	}

	public static AudioClip GetSound(string name)
	{
		return getSoundClip(name);
	}

	public static float GetSoundLength(string name)
	{
		return getSoundClip(name).length;
	}

	public static void playSound(string name)
	{
		AudioSource source = null;
		foreach (AudioSource s in _sounds)
		{
			if (!s.isPlaying)
			{
				source = s;
				break;
			}
		}
		if (source == null)
		{
			source = Music.gameObject.AddComponent<AudioSource>();
			_sounds.Add(source);
		}
		source.clip = getSoundClip(name);
		source.volume = User.SoundVolume;
		source.Play();
	}

	/// <summary>
	/// Does nothing while the same sound is still playing.
	/// </summary>
	public static void playSingleSound(string name)
	{
		AudioClip clip = getSoundClip(name);
		foreach (AudioSource s in _sounds)
		{
			if (s.isPlaying && s.clip == clip)
				return;
		}
		playSound(name);
	}

	public static void StopAllSounds()
	{
		foreach (AudioSource s in _sounds)
			s.Stop();
	}

	/// <summary>
	/// Starts a looped track, fading in to the music volume over fadeTime; the track already
	/// playing is left as it is.
	/// </summary>
	public static void PlayTrack(string name, float fadeTime)
	{
		AudioClip clip = Resources.Load<AudioClip>("Music/" + name);
		if (Music.isPlaying && _music.clip == clip)
			return;
		_music.clip = clip;
		_music.volume = 0f;
		_music.Play();
		setMusicVolume(User.MusicVolume, fadeTime);
	}

	public static void PlayMapTrack()
	{
		PlayTrack("Track_0", 2f);
	}

	/// <summary>
	/// Plays one of the MATCH_TRACKS_COUNT level tracks, never the one played last time.
	/// </summary>
	public static void PlayMatch3Tracks()
	{
		string track;
		do
		{
			track = "Track_" + Random.Range(1, Consts.MATCH_TRACKS_COUNT + 1);
		} while (track == User.LastMatch3Track);
		User.LastMatch3Track = track;
		PlayTrack(track, 2f);
	}

	/// <summary>
	/// Moves the music volume to volume over time seconds (at once for 0).
	/// </summary>
	public static void setMusicVolume(float volume, float time)
	{
		LeanTween.cancel(Music.gameObject);
		if (time <= 0f)
		{
			_music.volume = volume;
			return;
		}
		LeanTween.value(_holder, _music.volume, volume, time).setOnUpdate((float v) => { _music.volume = v; });
	}
}
