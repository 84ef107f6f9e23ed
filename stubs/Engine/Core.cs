// Stand-in for the Unity engine's object model (headless; not the engine): objects, components,
// transforms, messages, coroutines, scenes, time, input, player prefs and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type t) { } }

	public class Object {
		internal bool destroyed;
		string objName;
		public virtual string name { get => objName; set => objName = value; }
		internal static bool Dead(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object u ? this == u : o is null && Dead(this);
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// Gives the bare name, where Unity's ToString adds the type in parentheses after it.
		/// </summary>
		public override string ToString() => name;
		internal Object Shallow() => (Object)MemberwiseClone();
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			// Always returns the copied GameObject, even when a component is passed, where Unity
			// returns the matching component of the copy. The copy's scripts also get Awake before
			// this position and rotation are set, so Awake sees the original's pose, unlike Unity.
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = Engine.Clone(go);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}
		public static void Destroy(Object obj, float t = 0) { if (obj is not null) Engine.pendingDestroys.Add((obj, Time.time + t)); }
		public static void DontDestroyOnLoad(Object obj) { ((obj as GameObject) ?? ((Component)obj).gameObject).keep = true; }
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		internal bool keep, inScene;
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; }
		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			Attach(transform);
			inScene = true;
			Engine.scene.Add(this);
		}
		internal void Attach(Component c) { c.gameObject = this; components.Add(c); }
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) {
			Component c = (Component)Activator.CreateInstance(t);
			Attach(c);
			if (inScene && !Engine.building) Engine.Awake(c);
			return c;
		}
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => !Dead(c as Object));
		public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
		public T[] GetComponents<T>() => components.OfType<T>().Where(c => !Dead(c as Object)).ToArray();
		internal bool Live => !destroyed && inScene;
		/// <summary>
		/// Matches whole names only, so a path such as "parent/child" finds nothing, where Unity's
		/// GameObject.Find follows such paths.
		/// </summary>
		public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.Live && g.name == name);
		/// <summary>
		/// A tag no live object carries gives an empty array, where Unity throws for a tag that is
		/// not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(g => g.Live && g.tag == tag).ToArray();
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type t) => gameObject.GetComponent(t);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		/// <summary>Called on the copy made by Instantiate, after its fields were copied.</summary>
		internal virtual void OnCopied() { }
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public static void print(object message) => Debug.Log(message);
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object waitFor;
		internal float until;
		internal bool done;
	}

	public class Transform : Component, IEnumerable {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		public Transform parent {
			get => parentTransform;
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}
		internal void SetParentLocal(Transform p) { parentTransform = p; p.children.Add(this); }
		public Transform root => parent == null ? this : parent.root;
		public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parent == null ? v : parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 w) {
			Vector3 v = (parent == null ? w : parent.InverseTransformPoint(w)) - localPosition;
			v = Quaternion.Inverse(localRotation) * v;
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}
		public Vector3 position {
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 forward => rotation * Vector3.forward;
		public void Rotate(Vector3 euler) => localRotation = localRotation * Quaternion.Euler(euler);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public static class Debug {
		public static void Log(object message) => Engine.log.WriteLine(message);
	}

	public static class Time {
		public static float time;
		public static float timeScale = 1;
		/// <summary>
		/// Always 1/60, even when timeScale is 0 or 2, where Unity scales deltaTime by timeScale.
		/// Time.time itself still advances by 1/60 × timeScale each frame.
		/// </summary>
		public static float deltaTime => 1f / 60;
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen {
		/// <summary>
		/// A fixed portrait 800×1600 that code may overwrite, where Unity reports the real screen
		/// size and does not let it be set.
		/// </summary>
		public static int width = 800, height = 1600;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
	}

	public static class SystemInfo {
		/// <summary>
		/// The machine name here, not the per-device identifier Unity gives.
		/// </summary>
		public static string deviceUniqueIdentifier => Environment.MachineName;
	}

	public static class Application {
		public static int targetFrameRate;
		public static int loadedLevel => Engine.loadedLevel;
		public static void LoadLevel(int index) => Engine.pendingLoad = index;
		/// <summary>The data folder: GAME_DATA_DIR, else a folder in the user's home.</summary>
		public static string persistentDataPath {
			get {
				string p = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ballgame");
				Directory.CreateDirectory(p);
				return p;
			}
		}
	}

	/// <summary>Kept as lines of key, kind and value in prefs.txt in the data folder.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs;
		static string File => Path.Combine(Application.persistentDataPath, "prefs.txt");
		static Dictionary<string, object> All {
			get {
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (System.IO.File.Exists(File))
					foreach (string[] l in System.IO.File.ReadAllLines(File).Select(l => l.Split('\t', 3)).Where(l => l.Length == 3))
						prefs[l[0]] = l[1] == "i" ? int.Parse(l[2]) : Uri.UnescapeDataString(l[2]);
				return prefs;
			}
		}
		internal static void Reload() => prefs = null;
		static void Save() => System.IO.File.WriteAllLines(File, All.Select(p => p.Key + "\t" + (p.Value is int ? "i\t" + p.Value : "s\t" + Uri.EscapeDataString((string)p.Value))));
		public static int GetInt(string key) => All.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static string GetString(string key) => All.TryGetValue(key, out object v) && v is string s ? s : "";
		/// <summary>
		/// Each set or DeleteAll rewrites the whole prefs file at once, where Unity keeps changes
		/// in memory until Save or a normal quit.
		/// </summary>
		public static void SetInt(string key, int value) { All[key] = value; Save(); }
		public static void SetString(string key, string value) { All[key] = value ?? ""; Save(); }
		public static void DeleteAll() { All.Clear(); Save(); }
	}

	public class TextAsset : Object {
		public string text;
		public override string ToString() => text;
	}

	/// <summary>Files under Resources/ beside the program, and objects the start registers by path.</summary>
	public static class Resources {
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
		public static void Register(string path, Object obj) => registered[path] = obj;
		internal static void ClearCache() => cache.Clear();
		static Object FromFile(string file) {
			string key = file;
			if (cache.TryGetValue(key, out Object o)) return o;
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant()) {
				case ".xml": case ".txt": o = new TextAsset { text = System.IO.File.ReadAllText(file), name = name }; break;
				case ".png": o = Texture2D.FromPng(System.IO.File.ReadAllBytes(file), name); break;
				case ".wav": o = AudioClip.FromWav(System.IO.File.ReadAllBytes(file), name); break;
				default: return null;
			}
			return cache[key] = o;
		}
		static IEnumerable<string> Files(string folder) {
			string dir = Path.Combine(Root, folder);
			return Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
		}
		public static Object Load(string path) {
			if (registered.TryGetValue(path, out Object r)) return r;
			string folder = Path.GetDirectoryName(path) ?? "", name = Path.GetFileName(path);
			string file = Files(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && FromFile(f) != null);
			return file == null ? null : FromFile(file);
		}
		public static Object[] LoadAll(string folder) =>
			registered.Where(p => (Path.GetDirectoryName(p.Key) ?? "") == folder).Select(p => p.Value)
				.Concat(Files(folder).Select(FromFile).Where(o => o != null)).ToArray();
	}

	public enum KeyCode { None, Space, UpArrow, DownArrow, LeftArrow, RightArrow, T, Backspace }

	public static class Input {
		internal static bool[] mouse = new bool[3], mousePrev = new bool[3];
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysPrev = new HashSet<KeyCode>();
		/// <summary>Screen pixels, origin bottom-left.</summary>
		public static Vector3 mousePosition;
		public static int touchCount;
		public static bool GetMouseButton(int b) => mouse[b];
		public static bool GetMouseButtonDown(int b) => mouse[b] && !mousePrev[b];
		public static bool GetMouseButtonUp(int b) => !mouse[b] && mousePrev[b];
		public static bool GetKey(KeyCode k) => keys.Contains(k);
		public static bool GetKeyDown(KeyCode k) => keys.Contains(k) && !keysPrev.Contains(k);
	}
}
