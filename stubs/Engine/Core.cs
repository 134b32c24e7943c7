// Stand-in for the Unity engine's object model: objects, components, lifecycle messages, coroutines, prefabs and the
// player loop, run by EngineHost for the console Player. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class Header : Attribute { public Header(string header) { } }

	public class Object {
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) {
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone;
			EngineHost.suspend++;
			try {
				clone = source.CloneHierarchy(null, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map) {
					if (pair.Key is Component) {
						Cloner.CopyFields((Component)pair.Key, (Component)pair.Value, map);
					}
				}
			} finally {
				EngineHost.suspend--;
			}
			clone.RefreshHierarchy();
			return (T)map[original];
		}

		public static void Destroy(Object obj) {
			if (!IsNull(obj)) {
				EngineHost.toDestroy.Add(obj);
			}
		}

		/// <summary>
		/// Marks the root of whatever object is given, so passing a child keeps its whole hierarchy
		/// in this stub; Unity applies DontDestroyOnLoad only to root objects and warns otherwise.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool isActive = true;
		internal bool isAsset;
		internal bool keep;
		public Transform transform;
		public int layer;
		/// <summary>
		/// Any string can be assigned in this stub, while Unity throws when the tag is not defined
		/// in the project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] types) {
			this.name = name;
			bool rect = Array.IndexOf(types, typeof(RectTransform)) >= 0;
			transform = rect ? new RectTransform() : new Transform();
			Attach(transform);
			EngineHost.objects.Add(this);
			foreach (Type t in types) {
				if (t != typeof(RectTransform)) {
					AddComponent(t);
				}
			}
		}

		public bool activeSelf { get { return isActive; } }

		public bool activeInHierarchy {
			get {
				if (!isActive || destroyed) {
					return false;
				}
				Transform p = transform.parent;
				return p == null ? !isAsset : p.gameObject.activeInHierarchy;
			}
		}

		internal bool InScene { get { return !transform.root.gameObject.isAsset; } }

		public void SetActive(bool value) {
			if (isActive == value) {
				return;
			}
			isActive = value;
			RefreshHierarchy();
		}

		internal void RefreshHierarchy() {
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour) {
					((MonoBehaviour)c).Refresh();
				}
			}
			foreach (Transform child in transform.children.ToArray()) {
				child.gameObject.RefreshHierarchy();
			}
		}

		void Attach(Component c) {
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type t) {
			Component c = (Component)Activator.CreateInstance(t, true);
			Attach(c);
			c.Register();
			if (c is MonoBehaviour) {
				((MonoBehaviour)c).Refresh();
			}
			return c;
		}

		public T GetComponent<T>() where T : class {
			foreach (Component c in components) {
				if (c is T && !c.destroyed) {
					return c as T;
				}
			}
			return null;
		}

		public Component GetComponent(Type t) {
			foreach (Component c in components) {
				if (t.IsInstanceOfType(c) && !c.destroyed) {
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// A method that no script has is silently skipped here, whereas Unity's default
		/// RequireReceiver option logs an error when nothing receives the message.
		/// </summary>
		public void SendMessage(string methodName, object arg = null) {
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour && !c.destroyed) {
					Messages.Call(c, methodName, arg);
				}
			}
		}

		internal GameObject CloneHierarchy(Transform parent, Dictionary<Object, Object> map) {
			GameObject clone = new GameObject(name, transform is RectTransform ? new Type[] { typeof(RectTransform) } : new Type[0]);
			clone.isActive = isActive;
			clone.layer = layer;
			clone.tag = tag;
			map[this] = clone;
			map[transform] = clone.transform;
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localRotation = transform.localRotation;
			clone.transform.localScale = transform.localScale;
			if (parent != null) {
				clone.transform.SetParentLocal(parent);
			}
			foreach (Component c in components) {
				if (c is Transform) {
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				clone.Attach(copy);
				copy.Register();
				map[c] = copy;
			}
			foreach (Transform child in transform.children) {
				child.gameObject.CloneHierarchy(clone.transform, map);
			}
			return clone;
		}

		internal void DestroyNow() {
			foreach (Transform child in transform.children.ToArray()) {
				child.gameObject.DestroyNow();
			}
			foreach (Component c in components.ToArray()) {
				c.DestroyNow();
			}
			destroyed = true;
			if (transform.parent != null) {
				transform.parent.children.Remove(transform);
			}
			EngineHost.objects.Remove(this);
		}
	}

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }

		internal virtual void Register() { }

		internal virtual void DestroyNow() {
			destroyed = true;
			go.components.Remove(this);
		}
	}

	public class Behaviour : Component {
		bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled != value) {
					isEnabled = value;
					if (this is MonoBehaviour) {
						((MonoBehaviour)this).Refresh();
					}
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, onEnabledState;
		internal Action update, fixedUpdate, lateUpdate;

		internal override void Register() {
			update = Messages.Bind(this, "Update");
			fixedUpdate = Messages.Bind(this, "FixedUpdate");
			lateUpdate = Messages.Bind(this, "LateUpdate");
			EngineHost.scripts.Add(this);
		}

		// Brings Awake, OnEnable and OnDisable up to date with the object's state.
		internal void Refresh() {
			if (destroyed || EngineHost.suspend > 0) {
				return;
			}
			bool active = go.activeInHierarchy;
			if (active && !awoken) {
				awoken = true;
				Messages.Call(this, "Awake", null);
			}
			bool should = awoken && enabled && go.activeInHierarchy && !destroyed;
			if (should != onEnabledState) {
				onEnabledState = should;
				Messages.Call(this, should ? "OnEnable" : "OnDisable", null);
			}
			if (!go.activeInHierarchy) {
				StopAllCoroutines();
			}
		}

		internal override void DestroyNow() {
			if (onEnabledState) {
				onEnabledState = false;
				Messages.Call(this, "OnDisable", null);
			}
			StopAllCoroutines();
			if (awoken) {
				Messages.Call(this, "OnDestroy", null);
			}
			base.DestroyNow();
		}

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!go.activeInHierarchy) {
				Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			EngineHost.coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine co in EngineHost.coroutines) {
				if (co.owner == this && co.root == routine) {
					co.done = true;
				}
			}
		}

		public void StopAllCoroutines() {
			foreach (Coroutine co in EngineHost.coroutines) {
				if (co.owner == this) {
					co.done = true;
				}
			}
		}
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction {
		public abstract bool keepWaiting { get; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal bool done;
		Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		float resumeTime;
		int readyFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			root = routine;
			stack.Push(routine);
		}

		// Runs the routine until its next yield and records what it waits for.
		internal void Step() {
			while (!done) {
				IEnumerator top = stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					done = true;
					return;
				}
				if (!more) {
					stack.Pop();
					if (stack.Count == 0) {
						done = true;
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) {
					stack.Push((IEnumerator)y);
					continue;
				}
				waitingOn = y;
				readyFrame = EngineHost.frame + 1;
				if (y is WaitForSeconds) {
					resumeTime = Time.time + ((WaitForSeconds)y).seconds;
				}
				return;
			}
		}

		internal bool WaitsForFixed { get { return waitingOn is WaitForFixedUpdate; } }

		internal bool ReadyInUpdate() {
			if (waitingOn is WaitForFixedUpdate) {
				return false;
			}
			if (waitingOn is WaitForSeconds) {
				return Time.time >= resumeTime;
			}
			if (waitingOn is CustomYieldInstruction) {
				return !((CustomYieldInstruction)waitingOn).keepWaiting;
			}
			if (waitingOn is Coroutine) {
				return ((Coroutine)waitingOn).done;
			}
			return EngineHost.frame >= readyFrame;
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
			// Keeps only a turn about z built from the x and y parts and drops z, whereas Unity
			// turns the up axis onto the whole vector.
			set { rotation = Quaternion.Euler(0, 0, (float)Math.Atan2(-value.x, value.y) * Mathf.Rad2Deg); }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }

		public void Rotate(float x, float y, float z) {
			localRotation = localRotation * Quaternion.Euler(x, y, z);
		}

		// Keeps the world position, rotation and scale, as assigning parent does in the engine.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				SetParentLocal(value);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				gameObject.RefreshHierarchy();
			}
		}

		internal void SetParentLocal(Transform p) {
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = p;
			if (p != null) {
				p.children.Add(this);
			}
		}

		/// <summary>
		/// Looks only at direct children with the exact name; Unity's Find also follows paths such
		/// as "a/b" into deeper children.
		/// </summary>
		public Transform Find(string n) {
			foreach (Transform c in children) {
				if (c.name == n) {
					return c;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Adds nothing to Transform in this stub, with no rect, anchors, pivot or size, unlike Unity's
	/// RectTransform.
	/// </summary>
	public class RectTransform : Transform { }

	public static class Time {
		public static float deltaTime;
		public static float time;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogException(Exception e) {
			Console.WriteLine("Exception: " + e);
		}
	}

	// Finds message methods by name through the class chain, private ones too, most derived first.
	static class Messages {
		static Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name) {
			MethodInfo m;
			if (cache.TryGetValue((type, name), out m)) {
				return m;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (mi.Name == name && mi.GetParameters().Length <= 1) {
						m = mi;
						break;
					}
				}
				if (m != null) {
					break;
				}
			}
			cache[(type, name)] = m;
			return m;
		}

		internal static Action Bind(Component c, string name) {
			MethodInfo m = Find(c.GetType(), name);
			if (m == null || m.GetParameters().Length != 0 || m.ReturnType != typeof(void)) {
				return null;
			}
			return (Action)Delegate.CreateDelegate(typeof(Action), c, m);
		}

		internal static void Call(Component c, string name, object arg) {
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) {
				return;
			}
			try {
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}

		internal static void Run(Action a) {
			try {
				a();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}
	}

	// Copies a prefab's serialized fields to its clone, pointing references into the clone.
	static class Cloner {
		static object Map(object v, Dictionary<Object, Object> map) {
			if (v is Object) {
				Object mapped;
				return map.TryGetValue((Object)v, out mapped) ? mapped : v;
			}
			if (v is Array) {
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) {
					a.SetValue(Map(a.GetValue(i), map), i);
				}
				return a;
			}
			if (v is IList && v.GetType().IsGenericType) {
				IList list = (IList)Activator.CreateInstance(v.GetType());
				foreach (object o in (IList)v) {
					list.Add(Map(o, map));
				}
				return list;
			}
			return v;
		}

		internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			bool script = from is MonoBehaviour;
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool serialized = script ? (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) : !f.IsNotSerialized;
					if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) {
						f.SetValue(to, Map(f.GetValue(from), map));
					}
				}
			}
			if (from is Behaviour) {
				((Behaviour)to).enabled = ((Behaviour)from).enabled;
			}
		}
	}

	// What the Player (the host program) uses to run the engine: start the scene, run frames, feed input.
	public static class EngineHost {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static int suspend;
		internal static int frame;
		internal static bool loadPending;
		static Action buildScene;
		static double frameClock, fixedClock;

		public static List<string> Sounds = new List<string>();
		public static double RealTime;

		public static IEnumerable<GameObject> Objects {
			get {
				foreach (GameObject go in objects.ToArray()) {
					if (!go.destroyed && go.InScene) {
						yield return go;
					}
				}
			}
		}

		// A prefab asset: never awake and outside the scene; Instantiate makes live copies of it.
		public static GameObject Asset(string name) {
			GameObject go = new GameObject(name);
			go.isAsset = true;
			return go;
		}

		public static void Start(Action build) {
			buildScene = build;
			PlayerPrefs.Load();
			LoadScene();
		}

		static void LoadScene() {
			int first = objects.Count;
			suspend++;
			try {
				buildScene();
			} finally {
				suspend--;
			}
			foreach (GameObject go in objects.GetRange(first, objects.Count - first)) {
				if (go.transform.parent == null && go.InScene) {
					go.RefreshHierarchy();
				}
			}
		}

		internal static IEnumerable<MonoBehaviour> Running() {
			foreach (MonoBehaviour mb in scripts.ToArray()) {
				if (!mb.destroyed && mb.onEnabledState) {
					yield return mb;
				}
			}
		}

		public static void Frame(float unscaledDelta) {
			frame++;
			RealTime += unscaledDelta;
			float scaled = unscaledDelta * Time.timeScale;

			foreach (MonoBehaviour mb in Running()) {
				if (!mb.started) {
					mb.started = true;
					// A Start declared as IEnumerator only builds its enumerator here and its body
					// never runs, whereas Unity runs such a Start as a coroutine.
					Messages.Call(mb, "Start", null);
				}
			}

			frameClock += scaled;
			Time.deltaTime = Time.fixedDeltaTime;
			// Runs as many fixed steps as the scaled time owes, with no cap; Unity limits a
			// frame's catch-up through Time.maximumDeltaTime.
			while (fixedClock + Time.fixedDeltaTime <= frameClock + 1e-6) {
				fixedClock += Time.fixedDeltaTime;
				Time.time = (float)fixedClock;
				foreach (MonoBehaviour mb in Running()) {
					if (mb.fixedUpdate != null && mb.onEnabledState) {
						Messages.Run(mb.fixedUpdate);
					}
				}
				Physics2D.Step(Time.fixedDeltaTime);
				Resume(true);
			}
			Time.time = (float)frameClock;
			Time.deltaTime = scaled;

			foreach (MonoBehaviour mb in Running()) {
				if (mb.update != null && mb.onEnabledState) {
					Messages.Run(mb.update);
				}
			}
			Resume(false);
			Animator.UpdateAll(scaled);
			foreach (MonoBehaviour mb in Running()) {
				if (mb.lateUpdate != null && mb.onEnabledState) {
					Messages.Run(mb.lateUpdate);
				}
			}

			Input.EndFrame();
			DestroyPending();
			scripts.RemoveAll(s => s.destroyed);
			if (loadPending) {
				loadPending = false;
				foreach (GameObject go in Objects) {
					if (go.transform.parent == null && !go.keep) {
						Object.Destroy(go);
					}
				}
				DestroyPending();
				LoadScene();
			}
		}

		static void Resume(bool fixedPhase) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) {
					co.done = true;
					continue;
				}
				if (fixedPhase ? co.WaitsForFixed : co.ReadyInUpdate()) {
					co.Step();
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void DestroyPending() {
			while (toDestroy.Count > 0) {
				Object[] list = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in list) {
					if (o == null) {
						continue;
					}
					if (o is GameObject) {
						((GameObject)o).DestroyNow();
					} else {
						((Component)o).DestroyNow();
					}
				}
			}
		}
	}
}
