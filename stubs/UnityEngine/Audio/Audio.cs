// Stand-in for Unity's audio types (the engine is not here and plays no sound): AudioClip, AudioSource and AudioListener
// keep their state, and a playing source stops once its clip's length has passed, unless it loops.
using System;

namespace UnityEngine
{
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
	public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

	public sealed class AudioClip : Object
	{
		/// <summary>Seconds (settable here: Unity reads it from the sound data).</summary>
		public float length { get; set; } = 1f;
		/// <summary>Settable here (Unity: from the import settings); a streamed clip starts unloaded.</summary>
		public AudioDataLoadState loadState { get; set; } = AudioDataLoadState.Loaded;
		public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
		public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
	}

	public sealed class AudioListener : Behaviour
	{
		public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
		public static float volume { get; set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		[NonSerialized] bool _playing;
		[NonSerialized] float _time, _oneShotLeft;

		public bool isPlaying { get { return _playing || _oneShotLeft > 0f; } }

		public void Play() { if (clip == null) return; _playing = true; _time = 0f; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null && isActiveAndEnabled) _oneShotLeft = Mathf.Max(_oneShotLeft, clip.length); }
		public void Stop() { _playing = false; _time = 0f; _oneShotLeft = 0f; }

		internal override void EngineAwake() { if (playOnAwake) Play(); }

		internal override void EngineUpdate()
		{
			float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);
			_oneShotLeft -= dt;
			if (!_playing || clip == null) return;
			_time += dt;
			if (_time < clip.length) return;
			if (loop) _time = clip.length > 0f ? _time % clip.length : 0f;
			else { _playing = false; _time = 0f; }
		}
	}
}
