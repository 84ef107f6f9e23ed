// The host's part of the Unity engine stand-in (not the engine): typed commands, one a line, that
// give the frames their mouse and keyboard input and print what the screen shows.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine {
	public static class Host {
		/// <summary>Runs a first frame, so that the screen shows, then commands until quit or the end of input.</summary>
		public static void Run(TextReader input, TextWriter output) {
			string line;
			Engine.Frame();
			while ((line = input.ReadLine()) != null && Command(line, output)) { }
		}

		static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }
		/// <summary>One frame with the pointer at x, y; after a release it leaves the screen, as a lifted finger does.</summary>
		static void Mouse(float x, float y, bool down, int button = 0) {
			Input.mousePosition = new Vector3(x, Screen.height - y, 0);
			Input.mouse[button] = down;
			Engine.Frame();
			if (!down) Input.mousePosition = new Vector3(-1, -1, 0);
		}
		/// <summary>A click: a press in one frame and a release in the next, in screen pixels with the origin top-left.</summary>
		public static void Click(float x, float y) { Mouse(x, y, true); Mouse(x, y, false); }
		static string Plain(string s) => Regex.Replace(s ?? "", "<[^>]*>", "").Trim();
		static bool Shows(Drawn d, string text) =>
			string.Equals(Plain(d.text), text, StringComparison.OrdinalIgnoreCase) || Plain(d.text).Split('\n').Any(l => string.Equals(l.Trim(), text, StringComparison.OrdinalIgnoreCase));

		/// <summary>Clicks the middle of the first control that shows the text, else where Camera.main sees the object of that name.</summary>
		public static bool Tap(string text) {
			Drawn d = GUI.screen.FirstOrDefault(c => Shows(c, text));
			if (d != null) { Click(d.rect.x + d.rect.width / 2, d.rect.y + d.rect.height / 2); return true; }
			GameObject go = GameObject.Find(text);
			Camera cam = Camera.main;
			if (go == null || cam == null) return false;
			Vector3 v = cam.WorldToViewportPoint(go.transform.position);
			Click(v.x * Screen.width, Screen.height - v.y * Screen.height);
			return true;
		}

		public static void Drag(float x1, float y1, float x2, float y2, int frames, int button = 0) {
			Mouse(x1, y1, true, button);
			for (int i = 1; i <= frames; i++) Mouse(x1 + (x2 - x1) * i / frames, y1 + (y2 - y1) * i / frames, true, button);
			Mouse(x2, y2, false, button);
		}

		public static void Key(KeyCode key, int frames) {
			Input.keys.Add(key);
			Frames(frames);
			Input.keys.Remove(key);
			Engine.Frame();
		}

		public static void Type(string text) { GUI.typed = text; Engine.Frame(); }

		/// <summary>The controls of the last screen, each object whose renderer is on with its texture, the main camera, the sounds playing and the lines drawn.</summary>
		public static string Show() {
			var w = new StringWriter();
			foreach (Drawn d in GUI.screen) w.WriteLine(d.ToString().Replace("\n", "\\n"));
			foreach (GameObject g in Engine.scene.Where(g => g.Live && g.GetComponent<Renderer>() is Renderer r && r.enabled))
				w.WriteLine($"object {g.name} {g.transform.position} {g.GetComponent<Renderer>().sharedMaterial?.mainTexture?.name}".TrimEnd());
			if (Camera.main is Camera cam) w.WriteLine($"camera {cam.transform.position}");
			foreach (AudioSource s in Engine.scene.Where(g => g.Live).SelectMany(g => g.GetComponents<AudioSource>()).Where(s => s.isPlaying))
				w.WriteLine($"sound {s.gameObject.name} {s.clip.name}");
			foreach (var m in GL.lines.GroupBy(l => l.material?.name)) w.WriteLine($"lines {m.Count()} {m.Key}");
			return w.ToString();
		}

		public static bool Command(string line, TextWriter output) {
			string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0) return true;
			float F(int i) => float.Parse(a[i], System.Globalization.CultureInfo.InvariantCulture);
			int N(int i, int d) => a.Length > i ? int.Parse(a[i]) : d;
			try {
				switch (a[0]) {
					case "click": Click(F(1), F(2)); break;
					case "tap": string t = line.Trim().Substring(4).Trim(); if (!Tap(t)) output.WriteLine($"nothing shows {t}"); break;
					case "drag": Drag(F(1), F(2), F(3), F(4), N(5, 10), a.Contains("right") ? 1 : 0); break;
					case "key": Key(Enum.Parse<KeyCode>(a[1], true), N(2, 1)); break;
					case "type": Type(line.Trim().Substring(4).TrimStart()); break;
					case "wait": Frames(N(1, 1)); break;
					case "screen": output.Write(Show()); break;
					case "quit": return false;
					default: output.WriteLine("commands: click X Y, tap TEXT, drag X1 Y1 X2 Y2 [FRAMES] [right], key NAME [FRAMES], type TEXT, wait FRAMES, screen, quit"); break;
				}
			} catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
				output.WriteLine("bad command: " + line);
			}
			return true;
		}
	}
}
