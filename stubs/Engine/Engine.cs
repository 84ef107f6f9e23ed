// The headless frame loop of the Unity engine stand-in (not the engine): scenes built by registered
// builders, messages found on scripts by name, coroutines, pending destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static bool building;
		internal static int loadedLevel = -1, frame;
		internal static int? pendingLoad;
		public static TextWriter log = Console.Out;
		/// <summary>Exceptions thrown by scripts, which the engine logs and lives through.</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		/// <summary>Forgets every object, scene builder and state, as a fresh start of the program.</summary>
		public static void Reset() {
			foreach (GameObject g in scene.ToList()) DestroyNow(g);
			scene.Clear(); pendingDestroys.Clear(); coroutines.Clear(); builders.Clear(); errors.Clear();
			Resources.registered.Clear(); Resources.ClearCache(); PlayerPrefs.Reload(); Physics.Reset();
			loadedLevel = -1; pendingLoad = null; frame = 0; building = false;
			Time.time = 0; Time.timeScale = 1;
			Screen.width = 800; Screen.height = 1600; Screen.orientation = ScreenOrientation.Portrait;
			Input.keys.Clear(); Input.keysPrev.Clear(); Input.mouse = new bool[3]; Input.mousePrev = new bool[3];
			GUI.focus = -1; GUI.typed = null; GUI.screen.Clear(); GL.lines.Clear(); FB.Logout();
		}

		public static void RegisterScene(int index, Action builder) => builders[index] = builder;

		/// <summary>Makes a prefab: the object and its children leave the scene until instantiated.</summary>
		public static GameObject Prefab(GameObject go) {
			go.inScene = false;
			scene.Remove(go);
			foreach (Transform t in go.transform) Prefab(t.gameObject);
			return go;
		}

		/// <summary>Loads a scene at once: the first scene of a start.</summary>
		public static void LoadScene(int index) => Load(index, true);

		static void Load(int index, bool first) {
			if (!builders.TryGetValue(index, out Action build)) { Debug.Log($"Scene {index} is not built yet."); return; }
			foreach (GameObject g in scene.ToList()) if (!g.transform.root.gameObject.keep) DestroyNow(g);
			loadedLevel = index;
			int from = scene.Count;
			building = true;
			try { build(); } finally { building = false; }
			foreach (GameObject g in scene.Skip(from).ToList()) foreach (Component c in g.components.ToList()) Awake(c);
			if (!first) foreach (MonoBehaviour b in Behaviours()) Send(b, "OnLevelWasLoaded", index);
			FlushDestroys();
		}

		internal static List<MonoBehaviour> Behaviours() =>
			scene.Where(g => g.Live).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();

		internal static void Awake(Component c) {
			if (c is MonoBehaviour b && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
		}

		static MethodInfo Method(Type type, string name, int args) {
			if (methods.TryGetValue((type, name, args), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[(type, name, args)] = m;
		}

		/// <summary>Calls the named message on a script, if it has one; an IEnumerator result runs as a coroutine.</summary>
		internal static void Send(MonoBehaviour b, string message, params object[] args) {
			MethodInfo m = Method(b.GetType(), message, args.Length);
			if (m == null) return;
			try {
				if (m.Invoke(b, args) is IEnumerator routine) StartCoroutine(b, routine);
			} catch (TargetInvocationException e) { Error(e.InnerException); }
		}

		static void Error(Exception e) { errors.Add(e); log.WriteLine("Exception: " + e); }

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine c = new Coroutine { routine = routine, owner = owner };
			Step(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}

		static void Step(Coroutine c) {
			try {
				if (!c.routine.MoveNext()) { c.done = true; return; }
			} catch (Exception e) { c.done = true; Error(e); return; }
			c.waitFor = c.routine.Current;
			if (c.waitFor is WaitForSeconds w) c.until = Time.time + w.seconds;
		}

		static void RunCoroutines() {
			foreach (Coroutine c in coroutines.ToList()) {
				if (c.done) continue;
				if (!c.owner || !c.owner.gameObject.Live) { c.done = true; continue; }
				bool ready = c.waitFor switch {
					WaitForSeconds _ => Time.time >= c.until - 1e-4f,
					Coroutine k => k.done,
					WWW w => w.isDone,
					_ => true
				};
				if (ready) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		/// <summary>One frame, 1/60 s: Start, FixedUpdate, triggers, Update, coroutines, post-render, OnGUI, destroys, a scene load.</summary>
		public static void Frame() {
			frame++;
			Time.time += Time.deltaTime * Time.timeScale;
			foreach (MonoBehaviour b in Behaviours()) if (b.enabled && !b.started && !b.destroyed) { b.started = true; Send(b, "Start"); }
			foreach (MonoBehaviour b in Behaviours()) if (b.enabled && b.started && !b.destroyed) Send(b, "FixedUpdate");
			Physics.Triggers();
			foreach (MonoBehaviour b in Behaviours()) if (b.enabled && b.started && !b.destroyed) Send(b, "Update");
			RunCoroutines();
			GL.lines.Clear();
			foreach (Camera cam in scene.Where(g => g.Live).Select(g => g.GetComponent<Camera>()).Where(c => c && c.enabled).ToList())
				foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>()) if (b.enabled) Send(b, "OnPostRender");
			GUI.Frame(Behaviours().Where(b => b.started && Method(b.GetType(), "OnGUI", 0) != null).ToList());
			FlushDestroys();
			if (pendingLoad is int n) { pendingLoad = null; Load(n, false); }
			Array.Copy(Input.mouse, Input.mousePrev, 3);
			Input.keysPrev = new HashSet<KeyCode>(Input.keys);
		}

		static void FlushDestroys() {
			var due = pendingDestroys.Where(p => p.at <= Time.time + 1e-4f).ToList();
			pendingDestroys.RemoveAll(due.Contains);
			foreach (var (obj, _) in due) DestroyNow(obj);
		}

		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			o.destroyed = true;
			if (o is GameObject g) {
				foreach (Component c in g.components) c.destroyed = true;
				foreach (Transform t in g.transform) DestroyNow(t.gameObject);
				g.transform.parent?.children.Remove(g.transform);
				scene.Remove(g);
			} else if (o is Component c) c.gameObject.components.Remove(c);
		}

		/// <summary>Instantiate: copies the object, its children and components; references inside the original point at the copy's parts.</summary>
		internal static GameObject Clone(GameObject original) {
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, null, map);
			foreach (Component c in map.Values.OfType<Component>()) Remap(c, map);
			if (!building) foreach (Component c in map.Values.OfType<Component>().ToList()) if (c.gameObject.Live) Awake(c);
			return copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			if (parent != null) g.transform.SetParentLocal(parent);
			foreach (Component c in src.components.Where(c => !(c is Transform) && !c.destroyed).ToList()) {
				Component n;
				if (c.GetType().Assembly == typeof(Engine).Assembly) {
					n = (Component)c.Shallow();
					n.OnCopied();
				} else {
					n = (Component)Activator.CreateInstance(c.GetType());
					// Scripts get only their public fields not marked NonSerialized, and those
					// values are shared rather than cloned. Unity's Instantiate also copies
					// SerializeField private fields and gives the copy its own lists and
					// serializable class instances.
					foreach (FieldInfo f in Fields(c.GetType()).Where(f => f.IsPublic && !f.IsNotSerialized))
						f.SetValue(n, f.GetValue(c));
				}
				g.Attach(n);
				map[c] = n;
			}
			foreach (Transform t in src.transform) CopyTree(t.gameObject, g.transform, map);
			return g;
		}

		static IEnumerable<FieldInfo> Fields(Type type) {
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly) yield return f;
		}

		static void Remap(Component c, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in Fields(c.GetType())) {
				object v = f.GetValue(c);
				if (v is Object o && map.TryGetValue(o, out Object to)) f.SetValue(c, to);
				else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
					Array n = (Array)a.Clone();
					for (int i = 0; i < n.Length; i++)
						if (n.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) n.SetValue(m, i);
					f.SetValue(c, n);
				}
			}
		}
	}
}
