// Stand-in for the engine's audio and animation (UnityEngine). No sound device and no skinning:
// sources and clips keep their state and every play is recorded for the host to show.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		float _playingUntil = -1;
		public bool isPlaying { get { return _playingUntil >= 0 && (loop || clip == null || Time.time < _playingUntil); } }
		public void Play() {
			_playingUntil = Time.time + (clip == null ? 0 : clip.length);
			EngineHost.Sounds.Add(name + ": " + (clip == null ? "(none)" : clip.name));
		}
		public void Stop() { _playingUntil = -1; }
		internal static void ResetState() { EngineHost.Sounds.Clear(); AudioListener.volume = 1; }
		public void PlayOneShot(AudioClip clip, float volumeScale) {
			EngineHost.Sounds.Add(name + ": " + (clip == null ? "(none)" : clip.name) + " (one shot)");
		}
	}

	public sealed class AudioClip : Object
	{
		public AudioClip(string name, float length) { _name = name; this.length = length; }
		public float length { get; private set; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
	}

	public sealed class AnimationClip : Object
	{
		public AnimationClip(string name) { _name = name; }
	}

	public sealed class Animation : Behaviour
	{
		internal Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		public void AddClip(AnimationClip clip, string newName) { _states[newName] = new AnimationState { name = newName, clip = clip }; }
		public AnimationState this[string name] { get { AnimationState s; return _states.TryGetValue(name, out s) ? s : null; } }
		public bool isPlaying { get { return _states.Values.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public bool Play(string animation) {
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in _states.Values) if (o.layer == s.layer) { o.enabled = false; o.weight = 0; }
			s.enabled = true; s.weight = 1; s.time = 0;
			return true;
		}
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Blend(string animation, float targetWeight, float fadeLength) {
			AnimationState s = this[animation];
			if (s == null) return;
			s.weight = targetWeight; s.enabled = targetWeight > 0;
		}
		public void SyncLayer(int layer) { }
	}

	public sealed class AnimationState
	{
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1;
		public float weight { get; set; }
		public int layer { get; set; }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve() { keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
		// Clamped at both ends, cubic Hermite between keys.
		public float Evaluate(float time) {
			if (keys == null || keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 0;
			while (time > keys[i + 1].time) i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
				+ (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}

	public static partial class EngineHost
	{
		/// Every sound played, as "object: clip".
		public static List<string> Sounds = new List<string>();
	}
}
