// Stand-in for the engine's player program: it builds MainScene, runs frames at 60 a second and turns typed
// commands (from standard input or the file named as the first argument) into the game's input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

static class Program {
	/// <summary>
	/// Frames are stepped back to back with this fixed delta, so game time runs ahead of the clock,
	/// unlike a real player.
	/// </summary>
	const float FrameTime = 1f / 60f;
	static readonly Assembly game = typeof(MainScene).Assembly;

	static int Main(string[] args) {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		EngineHost.Start(MainScene.Build);
		string line;
		while ((line = input.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			Console.WriteLine("> " + line);
			try {
				Run(line);
			} catch (Exception e) {
				Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
			}
		}
		// The application quits: the engine writes PlayerPrefs then.
		PlayerPrefs.Save();
		return 0;
	}

	static void Run(string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words[0]) {
			case "wait":
				Frames(Seconds(float.Parse(words[1])));
				break;
			case "click":
				Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
				break;
			case "type":
				TypeText(words[1], line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim());
				break;
			case "key":
				Input.SetFrameInput(null, (KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				EngineHost.Frame(FrameTime);
				break;
			case "tap":
				Vector2 at = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
				Touch(at, TouchPhase.Began);
				Touch(at, TouchPhase.Ended);
				break;
			case "drag":
				Drag(new Vector2(float.Parse(words[1]), float.Parse(words[2])), new Vector2(float.Parse(words[3]), float.Parse(words[4])), float.Parse(words[5]));
				break;
			case "screen":
				PrintScreen();
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
	}

	static int Seconds(float s) {
		return Math.Max(1, (int)Math.Round(s * 60));
	}

	static void Frames(int count) {
		for (int i = 0; i < count; i++) {
			EngineHost.Frame(FrameTime);
		}
	}

	static void Touch(Vector2 position, TouchPhase phase) {
		Input.SetFrameInput(new UnityEngine.Touch[] { new UnityEngine.Touch { fingerId = 0, position = position, phase = phase } });
		EngineHost.Frame(FrameTime);
	}

	static void Drag(Vector2 from, Vector2 to, float seconds) {
		int frames = Seconds(seconds);
		Touch(from, TouchPhase.Began);
		for (int i = 1; i < frames; i++) {
			Touch(Vector2.Lerp(from, to, (float)i / frames), TouchPhase.Moved);
		}
		Touch(to, TouchPhase.Ended);
	}

	static System.Type FindType(string name) {
		System.Type t = game.GetType(name) ?? typeof(EngineHost).Assembly.GetTypes().FirstOrDefault(x => x.Name == name);
		if (t == null) {
			throw new Exception("no type " + name);
		}
		return t;
	}

	static Component Active(System.Type type) {
		foreach (GameObject go in EngineHost.Objects) {
			Component c = go.GetComponent(type);
			if (c != null && go.activeInHierarchy) {
				return c;
			}
		}
		return null;
	}

	// What a button, toggle or slider does: calls the method on the active component of that type, or the static one.
	static void Click(string target, string value) {
		int dot = target.LastIndexOf('.');
		System.Type type = FindType(target.Substring(0, dot));
		MethodInfo method = type.GetMethod(target.Substring(dot + 1), BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
		if (method == null) {
			throw new Exception("no method " + target);
		}
		object instance = null;
		if (!method.IsStatic) {
			instance = Active(type);
			if (instance == null) {
				throw new Exception("no active " + type.Name);
			}
		}
		ParameterInfo[] parameters = method.GetParameters();
		object[] arguments = new object[parameters.Length];
		for (int i = 0; i < parameters.Length; i++) {
			arguments[i] = value != null && i == 0 ? Convert.ChangeType(value, parameters[i].ParameterType, CultureInfo.InvariantCulture) : parameters[i].DefaultValue;
		}
		method.Invoke(instance, arguments);
	}

	static void TypeText(string target, string text) {
		int dot = target.LastIndexOf('.');
		System.Type type = FindType(target.Substring(0, dot));
		FieldInfo field = type.GetField(target.Substring(dot + 1));
		Component owner = Active(type);
		if (field == null || owner == null) {
			throw new Exception("nothing to type into: " + target);
		}
		((InputField)field.GetValue(owner)).text = text;
	}

	static void PrintScreen() {
		StringBuilder sb = new StringBuilder("== screen ==\n");
		List<GameObject> objects = EngineHost.Objects.Where(go => go.activeInHierarchy).ToList();
		foreach (GameObject go in objects) {
			Text text = go.GetComponent<Text>();
			if (text != null && text.enabled && text.text.Length > 0) {
				sb.Append("text ").Append(go.name).Append(": ").Append(text.text.Replace("\n", " / ")).Append('\n');
			}
			RawImage image = go.GetComponent<RawImage>();
			if (image != null && image.texture != null) {
				sb.Append("image ").Append(go.name).Append(": ").Append(image.texture.width).Append('x').Append(image.texture.height).Append('\n');
			}
		}
		foreach (GameObject go in EngineHost.Objects) {
			Animator animator = go.GetComponent<Animator>();
			if (animator != null && go.activeInHierarchy && (animator.TrueBools().Any() || animator.lastTrigger != null)) {
				sb.Append("animator ").Append(go.name).Append(": ").Append(string.Join(", ", animator.TrueBools()));
				sb.Append(animator.lastTrigger != null ? " | trigger " + animator.lastTrigger : "").Append('\n');
			}
		}
		sb.Append("objects: obstacles ").Append(Count<Obstacle>(objects) - Count<Bomb>(objects));
		sb.Append(", bombs ").Append(Count<Bomb>(objects)).Append(", pickups ").Append(Count<Pickup>(objects));
		sb.Append(", bosses ").Append(Count<Boss>(objects)).Append('\n');
		foreach (GameObject go in EngineHost.Objects) {
			GameManager manager = go.GetComponent<GameManager>();
			if (manager != null && manager.mixer != null) {
				sb.Append("mixer: ").Append(string.Join(", ", manager.mixer.values.OrderBy(kv => kv.Key).Select(kv => kv.Key + " " + kv.Value.ToString("0.##")))).Append('\n');
			}
		}
		sb.Append("sounds: ").Append(string.Join(", ", EngineHost.Sounds)).Append('\n');
		EngineHost.Sounds.Clear();
		sb.Append("== end ==");
		Console.WriteLine(sb.ToString());
	}

	static int Count<T>(List<GameObject> objects) where T : class {
		return objects.Count(go => go.GetComponent<T>() != null);
	}
}
