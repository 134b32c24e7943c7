// Stand-in for the Unity engine's runtime services: input, screen, camera, application, player prefs and the
// plain rendering components (they keep their values; nothing is drawn).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {

	/// <summary>
	/// Input holds only what the host sets for one frame, and several members below keep fixed
	/// values or do less than Unity's.
	/// </summary>
	public enum KeyCode { None, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum ScreenOrientation { Portrait }
	public enum TextureFormat { RGB24 }
	public enum AnisotropicFiltering { Disable }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		static Touch[] current = new Touch[0];
		static List<KeyCode> keys = new List<KeyCode>();
		static bool mouseDown;

		public static bool multiTouchEnabled = true;
		public static Touch[] touches { get { return current; } }
		public static int touchCount { get { return current.Length; } }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

		// Set by the host for the next frame only; a touch that begins also counts as a mouse press.
		public static void SetFrameInput(Touch[] frameTouches, params KeyCode[] frameKeys) {
			current = frameTouches ?? new Touch[0];
			keys = new List<KeyCode>(frameKeys);
			mouseDown = Array.Exists(current, t => t.phase == TouchPhase.Began);
		}

		internal static void EndFrame() {
			current = new Touch[0];
			keys.Clear();
			mouseDown = false;
		}
	}

	public static class Screen {
		public static int width = 720;
		public static int height = 1280;
		public static float dpi = 320;
		public static ScreenOrientation orientation;
	}

	public static class QualitySettings {
		public static int antiAliasing;
	}

	public static class Application {
		public static int targetFrameRate;
		/// <summary>
		/// Always false here; in Unity it is true while the splash screen shows.
		/// </summary>
		public static bool isShowingSplashScreen { get { return false; } }

		/// <summary>
		/// Ignores the index and only flags a load for the host; Unity loads the scene with that
		/// build index.
		/// </summary>
		public static void LoadLevel(int index) {
			EngineHost.loadPending = true;
		}

		/// <summary>
		/// Writes no file and ignores superSize; Unity saves a PNG at that path, scaled up by
		/// superSize.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize) {
			Debug.Log("(screenshot not written: " + filename + ")");
		}
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> values = new Dictionary<string, object>();

		static string FilePath {
			get {
				string p = Environment.GetEnvironmentVariable("GAME_PREFS");
				return string.IsNullOrEmpty(p) ? "PlayerPrefs.txt" : p;
			}
		}

		static T Get<T>(string key, T defaultValue) {
			object v;
			return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }

		// One line a key: key, type letter and value, tab separated.
		public static void Save() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in values) {
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string text = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : kv.Value.ToString();
				lines.Add(kv.Key + "\t" + type + "\t" + text.Replace("\n", "\\n"));
			}
			File.WriteAllLines(FilePath, lines);
		}

		internal static void Load() {
			values.Clear();
			if (!File.Exists(FilePath)) {
				return;
			}
			foreach (string line in File.ReadAllLines(FilePath)) {
				string[] parts = line.Split('\t');
				if (parts.Length < 3) {
					continue;
				}
				string text = parts[2].Replace("\\n", "\n");
				if (parts[1] == "i") {
					values[parts[0]] = int.Parse(text, CultureInfo.InvariantCulture);
				} else if (parts[1] == "f") {
					values[parts[0]] = float.Parse(text, CultureInfo.InvariantCulture);
				} else {
					values[parts[0]] = text;
				}
			}
		}
	}

	public class Texture : Object {
		public int width, height;
		public int anisoLevel;
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
			name = "Texture2D " + width + "x" + height;
		}

		// The cameras draw nothing, so the image read back stays blank.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture {
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth) {
			this.width = width;
			this.height = height;
		}
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public Color backgroundColor = Color.black;
		public RenderTexture targetTexture;

		public static Camera main {
			get {
				foreach (GameObject go in EngineHost.Objects) {
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null) {
						return go.GetComponent<Camera>();
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Assumes an unrotated orthographic camera and adds p.z to its z; Unity uses the camera's
		/// real projection and rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float h = orthographicSize * 2;
			float w = h * Screen.width / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, c.z + p.z);
		}

		public void Render() { }
	}

	public class Renderer : Component {
		public bool enabled = true;
		/// <summary>
		/// Unity means some camera sees it; here enabled and active suffice.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class SpriteRenderer : Renderer {
		public Color color = Color.white;
	}

	public class ParticleSystem : Component {
		public void Emit(int count) { }
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Component {
		public float alpha = 1;
	}

	public class Keyframe {
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	// Evaluates straight lines between its keys.
	public class AnimationCurve {
		Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float t) {
			if (keys.Length == 0) {
				return 0;
			}
			if (t <= keys[0].time) {
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++) {
				if (t <= keys[i].time) {
					float f = (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
					return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * f;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
