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
		// Plays until Stop or the clip's length passes (a looping clip until Stop); a disabled source plays nothing.
		public bool isPlaying {
			get { return _playingUntil >= 0 && clip != null && enabled && _gameObject.IsLiveActive && (loop || Time.time < _playingUntil); }
		}
		public void Play() {
			if (!enabled || !_gameObject.IsLiveActive) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			_playingUntil = Time.time + (clip == null ? 0 : clip.length);
			Record(clip, "");
		}
		public void Stop() { _playingUntil = -1; }
		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (!enabled || !_gameObject.IsLiveActive) return;
			Record(clip, " (one shot)");
		}
		void Record(AudioClip played, string how) {
			EngineHost.Sounds.Add(name + ": " + (played == null ? "(none)" : played.name) + how);
		}
		internal static void ResetState() { EngineHost.Sounds.Clear(); AudioListener.volume = 1; }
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

	/// An event on a clip: at `time` seconds into the clip, `functionName` is sent to the animated object.
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	/// A placeholder clip (no curves): its length and events only. Placeholder clips loop.
	public sealed class AnimationClip : Object
	{
		internal AnimationEvent[] _events = new AnimationEvent[0];
		public AnimationClip(string name, float length = 1) { _name = name; this.length = length; }
		public float length { get; private set; }
		public AnimationEvent[] events { get { return (AnimationEvent[])_events.Clone(); } set { _events = (AnimationEvent[])value.Clone(); } }
	}

	public sealed class Animation : Behaviour
	{
		// The clips the object holds, by state name; the states are made per object on first use.
		List<string> _clipNames = new List<string>();
		List<AnimationClip> _clips = new List<AnimationClip>();
		[NonSerialized] Dictionary<string, AnimationState> _statesByName;

		Dictionary<string, AnimationState> States {
			get {
				if (_statesByName == null) {
					_statesByName = new Dictionary<string, AnimationState>();
					for (int i = 0; i < _clips.Count; i++) _statesByName[_clipNames[i]] = new AnimationState { name = _clipNames[i], clip = _clips[i] };
				}
				return _statesByName;
			}
		}
		public void AddClip(AnimationClip clip, string newName) {
			_clipNames.Add(newName); _clips.Add(clip);
			States[newName] = new AnimationState { name = newName, clip = clip };
		}
		public AnimationState this[string name] { get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; } }
		/// The states playing now (enabled, weight above zero), by layer.
		public IEnumerable<AnimationState> PlayingStates { get { return States.Values.Where(s => s.enabled && s.weight > 0).OrderBy(s => s.layer); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		// Stops the other clips of the layer; a clip already playing is not rewound.
		public bool Play(string animation) {
			AnimationState s = this[animation];
			if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState o in States.Values) if (o != s && o.layer == s.layer) { o.enabled = false; o.weight = 0; o.time = 0; }
			s.enabled = true; s.weight = 1;
			return true;
		}
		// No fading: the clip becomes the playing one of its layer at once.
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Blend(string animation, float targetWeight, float fadeLength) {
			AnimationState s = this[animation];
			if (s == null) return;
			s.weight = targetWeight; s.enabled = targetWeight > 0;
		}
		public void SyncLayer(int layer) { }

		// Once a frame after Update: playing states advance by deltaTime times their speed and send
		// the events their clip passes to the animated object.
		internal static void Tick(float dt) {
			foreach (Animation a in Engine.LiveObjects().OfType<Animation>().ToList()) {
				if (!a.enabled) continue;
				foreach (AnimationState s in a.PlayingStates.ToList()) {
					float from = s.time, to = s.time + dt * s.speed, len = s.clip.length;
					s.time = to;
					if (len <= 0) continue;
					foreach (AnimationEvent e in s.clip._events)
						if (Math.Floor((to - e.time) / len) > Math.Floor((from - e.time) / len) && a._gameObject.IsLiveActive)
							a._gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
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
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve() { keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		// Two keys with flat tangents.
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) {
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
		// Clamped at both ends, cubic Hermite between keys (flat tangents).
		public float Evaluate(float time) {
			if (keys == null || keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 0;
			while (time > keys[i + 1].time) i++;
			Keyframe a = keys[i], b = keys[i + 1];
			float t = (time - a.time) / (b.time - a.time), t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (-2 * t3 + 3 * t2) * b.value;
		}
	}

	public static partial class EngineHost
	{
		/// Every sound played, as "object: clip", with " (one shot)" after a one shot.
		public static List<string> Sounds = new List<string>();
	}
}
