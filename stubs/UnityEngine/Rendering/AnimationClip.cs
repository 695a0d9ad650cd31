// Stand-in for Unity's AnimationClip, AnimationEvent and the legacy Animation component (the engine is not here): a
// clip is data (name, length, looping, events); nothing is sampled, but events reach the GameObject as Unity sends them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public string stringParameter = "";
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;

		/// <summary>Calls the function on the GameObject's scripts with the parameter its signature takes.</summary>
		internal void SendTo(GameObject go)
		{
			foreach (object v in new object[] { stringParameter, floatParameter, intParameter, this, objectReferenceParameter })
				if (go.GetComponents<MonoBehaviour>().Any(mb => Messages.Find(mb.GetType(), functionName, v)?.GetParameters().Length == 1))
				{
					go.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
					return;
				}
			go.SendMessage(functionName, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class AnimationClip : Object
	{
		List<AnimationEvent> _events = new List<AnimationEvent>();

		/// <summary>Seconds (settable here: Unity reads it from the clip's keys).</summary>
		public float length { get; set; } = 1f;
		/// <summary>Settable here: Unity reads it from the clip's settings.</summary>
		public bool isLooping { get; set; }
		public AnimationEvent[] events { get { return _events.ToArray(); } set { _events = value.OrderBy(e => e.time).ToList(); } }
		public void AddEvent(AnimationEvent evt) { _events.Add(evt); _events = _events.OrderBy(e => e.time).ToList(); }

		/// <summary>The events a playback from time <paramref name="from"/> (excluded) to <paramref name="to"/> passes.</summary>
		internal IEnumerable<AnimationEvent> EventsBetween(float from, float to)
		{
			float len = length > 0f ? length : 1f;
			for (int k = isLooping ? Math.Max(0, (int)Math.Floor(from / len)) : 0; k * len <= to && (k == 0 || isLooping); k++)
				foreach (AnimationEvent e in _events)
					if (k * len + e.time > from && k * len + e.time <= to) yield return e;
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		[NonSerialized] bool _playing;
		[NonSerialized] float _time;

		public bool isPlaying { get { return _playing; } }
		public bool Play() { if (clip == null) return false; _playing = true; _time = -1e-5f; return true; }
		public void Stop() { _playing = false; }

		internal override void EngineAwake() { if (playAutomatically) Play(); }

		internal override void EngineUpdate()
		{
			if (!_playing || clip == null) return;
			float from = _time;
			_time += Time.deltaTime;
			foreach (AnimationEvent e in clip.EventsBetween(from, _time).ToList())
				if (_playing && this) e.SendTo(gameObject);
			if (!clip.isLooping && _time >= clip.length) _playing = false;
		}
	}
}
