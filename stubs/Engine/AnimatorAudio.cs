// Stand-in for the Unity engine's Animator (parameters plus clips given by the scene) and audio (clips, sources,
// mixer). No sound is made: sources only keep time, and what plays is listed in EngineHost.Sounds.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	// What an animation asset did: when a parameter changes, wait, send a message, maybe move a float field of
	// a component of the given type on the same object.
	public class AnimatorClip {
		public string parameter;
		public bool? whenBool;
		public float duration;
		public string message;
		public Type target;
		public string field;
		public float from, to;
		public GameObject switchObject;
		public bool switchActive;
	}

	public class Animator : Behaviour {
		public List<AnimatorClip> clips = new List<AnimatorClip>();
		[NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] List<(AnimatorClip clip, float elapsed)> running = new List<(AnimatorClip, float)>();
		[NonSerialized] public string lastTrigger;
		static List<Animator> all = new List<Animator>();

		internal override void Register() { all.Add(this); }

		public void AddClip(string parameter, bool? whenBool, float duration, string message, Type target = null, string field = null, float from = 0, float to = 0) {
			clips.Add(new AnimatorClip { parameter = parameter, whenBool = whenBool, duration = duration, message = message, target = target, field = field, from = from, to = to });
		}

		// Animations also switched objects on and off: this one sets obj active or inactive after delay.
		public void AddSwitch(string parameter, bool? whenBool, GameObject obj, bool active, float delay = 0) {
			clips.Add(new AnimatorClip { parameter = parameter, whenBool = whenBool, duration = delay, switchObject = obj, switchActive = active });
		}

		public bool GetBool(string name) {
			bool v;
			return bools.TryGetValue(name, out v) && v;
		}

		public IEnumerable<string> TrueBools() {
			foreach (KeyValuePair<string, bool> kv in bools) {
				if (kv.Value) {
					yield return kv.Key;
				}
			}
		}

		public void SetBool(string name, bool value) {
			if (GetBool(name) == value && bools.ContainsKey(name)) {
				return;
			}
			bools[name] = value;
			Begin(name, value);
		}

		public void SetTrigger(string name) {
			lastTrigger = name;
			Begin(name, null);
		}

		/// <summary>
		/// Does nothing in this stub, whereas Unity's Animator.Play jumps to the named state.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) {
		}

		void Begin(string name, bool? value) {
			running.RemoveAll(r => r.clip.parameter == name && value != null);
			foreach (AnimatorClip c in clips) {
				if (c.parameter == name && c.whenBool == value) {
					running.Add((c, 0));
					Apply(c, 0);
				}
			}
			Advance(0);
		}

		void Apply(AnimatorClip c, float t) {
			if (c.field == null) {
				return;
			}
			Component target = gameObject.GetComponent(c.target);
			FieldInfo f = c.target.GetField(c.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			f.SetValue(target, c.from + (c.to - c.from) * Mathf.Clamp01(c.duration <= 0 ? 1 : t / c.duration));
		}

		void Advance(float dt) {
			if (running.Count == 0 || destroyed || !enabled || !gameObject.activeInHierarchy) {
				return;
			}
			var list = running.ToArray();
			foreach (var r in list) {
				float elapsed = r.elapsed + dt;
				int i = running.IndexOf(r);
				if (i < 0) {
					continue;
				}
				Apply(r.clip, elapsed);
				if (elapsed >= r.clip.duration) {
					running.RemoveAt(i);
					if (r.clip.switchObject != null) {
						r.clip.switchObject.SetActive(r.clip.switchActive);
					}
					if (r.clip.message != null) {
						gameObject.SendMessage(r.clip.message);
					}
				} else {
					running[i] = (r.clip, elapsed);
				}
			}
		}

		internal static void UpdateAll(float dt) {
			all.RemoveAll(a => a.destroyed);
			foreach (Animator a in all.ToArray()) {
				a.Advance(dt);
			}
		}
	}
}

namespace UnityEngine {

	public class AudioClip : Object {
		public float length;

		/// <summary>
		/// This stub ignores channels and stream and keeps only the name and length; in Unity they
		/// shape the clip.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public static class AudioSettings {
		public static double dspTime { get { return EngineHost.RealTime; } }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		[NonSerialized] double startTime = double.MinValue;
		[NonSerialized] bool playing;

		public bool isPlaying {
			get {
				if (!playing || clip == null) {
					return false;
				}
				return loop || EngineHost.RealTime < startTime + clip.length / Math.Max(pitch, 0.01f);
			}
		}

		public void Play() {
			PlayScheduled(EngineHost.RealTime);
		}

		public void PlayScheduled(double time) {
			if (clip == null) {
				return;
			}
			playing = true;
			startTime = time;
			string when = time > EngineHost.RealTime + 1e-6 ? " at " + time.ToString("F2") : "";
			EngineHost.Sounds.Add(clip.name + when);
		}

		public void Stop() {
			playing = false;
		}

		/// <summary>
		/// This stub only records the clip's name, ignoring position and volume; Unity plays the
		/// clip at that point.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
			if (clip != null) {
				EngineHost.Sounds.Add(clip.name);
			}
		}
	}
}

namespace UnityEngine.Audio {

	public class AudioMixer : Object {
		public Dictionary<string, float> values = new Dictionary<string, float>();

		/// <summary>
		/// This stub accepts any name and returns true; Unity returns false when no exposed
		/// parameter has that name.
		/// </summary>
		public bool SetFloat(string name, float value) {
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) {
			return values.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object {
		public AudioMixer audioMixer;
	}
}
