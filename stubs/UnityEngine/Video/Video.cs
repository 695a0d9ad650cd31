// Stand-in for Unity's UnityEngine.Video (the engine is not here and decodes nothing): a VideoPlayer keeps its state and
// counts frames at the clip's frame rate while it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
	public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

	public sealed class VideoClip : Object
	{
		/// <summary>Settable here: Unity reads these from the video file.</summary>
		public ulong frameCount { get; set; }
		public double frameRate { get; set; } = 30.0;
		public ushort audioTrackCount { get; set; } = 1;
		public double length { get { return frameRate > 0 ? frameCount / frameRate : 0; } }
	}

	public sealed class VideoPlayer : Behaviour
	{
		public VideoClip clip { get; set; }
		public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.AudioSource;
		List<float> _volumes = new List<float>();
		[NonSerialized] bool _playing;
		[NonSerialized] double _frame;

		public bool isPlaying { get { return _playing; } }
		public long frame { get { return (long)_frame; } set { _frame = value; } }
		public ulong frameCount { get { return clip != null ? clip.frameCount : 0; } }
		public ushort audioTrackCount { get { return clip != null ? clip.audioTrackCount : (ushort)0; } }

		public void Play() { if (clip != null) _playing = true; }
		public void Stop() { _playing = false; _frame = 0; }
		public float GetDirectAudioVolume(ushort trackIndex) { return trackIndex < _volumes.Count ? _volumes[trackIndex] : 1f; }
		public void SetDirectAudioVolume(ushort trackIndex, float volume)
		{
			while (_volumes.Count <= trackIndex) _volumes.Add(1f);
			_volumes[trackIndex] = volume;
		}

		// Plays on awake and does not loop, as Unity's defaults have it.
		internal override void EngineAwake() { Play(); }

		internal override void EngineUpdate()
		{
			if (!_playing || clip == null) return;
			_frame += Time.deltaTime * clip.frameRate;
			if (_frame >= clip.frameCount) Stop();
		}
	}
}
