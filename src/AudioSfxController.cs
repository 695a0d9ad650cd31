using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects on a pool of AudioSources kept on one persistent object, scaled by the SFX
/// volume setting ("VOLUME_SFX", 0-100). A Unique 2D effect restarts on the source already playing
/// that clip instead of overlapping itself; Concurrent effects may overlap.
/// </summary>
public static class AudioSfxController
{
	public enum SfxType
	{
		Unique,
		Concurrent,
	}

	private static GameObject _root;
	private static List<AudioSource> _sources = new List<AudioSource>();

	public static float GetSfxVolume()
	{
		return PlayerPrefs.GetInt("VOLUME_SFX", OptionsInitializer.DEFAULT_SFX_VOLUME) / (float)OptionsInitializer.MAX_VOLUME;
	}

	public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f, float pitch = 1f)
	{
		AudioSource source = getSource(null);
		source.transform.position = position;
		source.spatialBlend = 1f;
		play(source, clip, volume, pitch);
	}

	public static void Play2dSfx(AudioClip clip, float volume, SfxType type)
	{
		AudioSource source = getSource(type == SfxType.Unique ? clip : null);
		source.spatialBlend = 0f;
		play(source, clip, volume, 1f);
	}

	private static void play(AudioSource source, AudioClip clip, float volume, float pitch)
	{
		source.clip = clip;
		source.volume = volume * GetSfxVolume();
		source.pitch = pitch;
		source.Play();
	}

	private static AudioSource getSource(AudioClip uniqueClip)
	{
		if (_root == null)
		{
			_root = new GameObject("AudioSfxController");
			Object.DontDestroyOnLoad(_root);
			_sources.Clear();
		}
		AudioSource free = null;
		foreach (AudioSource source in _sources)
		{
			if (uniqueClip != null && source.isPlaying && source.clip == uniqueClip)
				return source;
			if (free == null && !source.isPlaying)
				free = source;
		}
		if (free == null)
		{
			GameObject go = new GameObject("Sfx");
			go.transform.SetParent(_root.transform);
			free = go.AddComponent<AudioSource>();
			_sources.Add(free);
		}
		return free;
	}
}
