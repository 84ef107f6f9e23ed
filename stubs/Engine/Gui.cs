// Stand-in for the Unity engine's immediate-mode GUI (headless; not the engine). Nothing is drawn: the
// controls of each Repaint pass are recorded with their screen rects, and mouse events drive buttons and
// text fields. GUILayout uses a plain layout worked out in a Layout pass before each event pass.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum EventType { MouseDown, MouseUp, Repaint, Layout, Used }

	public class Event {
		public EventType type;
		internal EventType raw;
		internal Event(EventType t) { type = raw = t; }
		public static Event current = new Event(EventType.Repaint);
		public void Use() => type = EventType.Used;
	}

	public class RectOffset {
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public class GUIStyleState { public Texture2D background; }

	public class GUIStyle {
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
		public RectOffset padding = new RectOffset();
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) {
			alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle;
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			normal = new GUIStyleState { background = other.normal.background };
		}
		public static GUIStyle none => new GUIStyle();
	}

	public class GUISkin : Object {
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
	}

	/// <summary>A control of the last Repaint pass: its kind, rect in screen pixels and text or texture name.</summary>
	public class Drawn {
		public string kind, text;
		public Rect rect;
		public override string ToString() => $"{kind} [{rect}] {text}";
	}

	public static class GUI {
		public static GUISkin skin;
		public static Color color = Color.white;
		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		class Clip { public Vector2 offset; public Rect screen; }
		static readonly List<Clip> clips = new List<Clip>();
		internal static List<Drawn> record = new List<Drawn>(), screen = new List<Drawn>();
		internal static int focus = -1, controlId, script;
		internal static string typed;
		internal static Vector2 mouse;

		internal static void BeginCall(int scriptIndex) {
			script = scriptIndex; controlId = 0;
			matrix = Matrix4x4.identity; color = Color.white; enabled = true;
			clips.Clear();
			clips.Add(new Clip { screen = new Rect(0, 0, Screen.width, Screen.height) });
			GUILayout.BeginCall();
		}

		/// <summary>One OnGUI pass per mouse event of the frame, then a Repaint pass; each after a Layout pass.</summary>
		internal static void Frame(List<MonoBehaviour> scripts) {
			var events = new List<Event>();
			// Only the left mouse button makes events, and keys make none, where Unity's OnGUI
			// also gets events for other buttons, keys and drags.
			if (Input.GetMouseButtonDown(0)) events.Add(new Event(EventType.MouseDown));
			if (Input.GetMouseButtonUp(0)) events.Add(new Event(EventType.MouseUp));
			events.Add(new Event(EventType.Repaint));
			mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			record = new List<Drawn>();
			foreach (Event e in events) {
				for (int i = 0; i < scripts.Count; i++) {
					if (!scripts[i] || !scripts[i].enabled) continue;
					Event.current = new Event(EventType.Layout);
					BeginCall(i);
					Engine.Send(scripts[i], "OnGUI");
					GUILayout.Arrange();
					Event.current = e;
					BeginCall(i);
					Engine.Send(scripts[i], "OnGUI");
				}
			}
			screen = record;
		}

		static Vector2 Origin => new Vector2(clips.Sum(c => c.offset.x), clips.Sum(c => c.offset.y));
		static Rect ClipRect => clips[clips.Count - 1].screen;
		static Rect ToScreen(Rect r) {
			Vector2 o = Origin;
			Vector3 p = matrix.MultiplyPoint(new Vector3(r.x + o.x, r.y + o.y, 0)), s = matrix.MultiplyVector(new Vector3(r.width, r.height, 0));
			return new Rect(p.x, p.y, s.x, s.y);
		}
		static Rect Intersect(Rect a, Rect b) {
			float x = Math.Max(a.x, b.x), y = Math.Max(a.y, b.y);
			return new Rect(x, y, Math.Max(0, Math.Min(a.x + a.width, b.x + b.width) - x), Math.Max(0, Math.Min(a.y + a.height, b.y + b.height) - y));
		}
		internal static void PushClip(Rect position, Vector2 scroll) {
			Rect s = Intersect(ToScreen(position), ClipRect);
			clips.Add(new Clip { offset = new Vector2(position.x - scroll.x, position.y - scroll.y), screen = s });
		}
		internal static void PopClip() { if (clips.Count > 1) clips.RemoveAt(clips.Count - 1); }

		/// <summary>Records the control in a Repaint pass unless it is drawn fully transparent; true when the current mouse event falls on it.</summary>
		static bool Control(string kind, Rect r, string text, Texture tex = null) {
			Rect s = Intersect(ToScreen(r), ClipRect);
			if (Event.current.type == EventType.Repaint && s.width > 0 && s.height > 0 && color.a > 0)
				record.Add(new Drawn { kind = kind, rect = s, text = text ?? tex?.name ?? "" });
			return (Event.current.type == EventType.MouseDown || Event.current.type == EventType.MouseUp) && s.Contains(mouse);
		}
		static bool Press(string kind, Rect r, string text, Texture tex) {
			if (!Control(kind, r, text, tex) || !enabled) return false;
			// A release anywhere on the button counts as a click, even when the press began
			// elsewhere, where Unity's button fires only if the press also started on it.
			bool up = Event.current.raw == EventType.MouseUp;
			Event.current.Use();
			return up;
		}
		public static bool Button(Rect r, string text) => Press("button", r, text, null);
		public static bool Button(Rect r, string text, GUIStyle style) => Press("button", r, text, null);
		public static bool Button(Rect r, Texture tex, GUIStyle style) => Press("button", r, null, tex);
		public static void Label(Rect r, string text) => Control("label", r, text);
		public static void Label(Rect r, string text, GUIStyle style) => Control("label", r, text);
		public static void Box(Rect r, Texture tex) => Control("box", r, null, tex);
		public static void DrawTexture(Rect r, Texture tex) => Control("texture", r, null, tex);
		public static void DrawTextureWithTexCoords(Rect r, Texture tex, Rect uv) => Control("texture", r, null, tex);
		internal static string Field(string kind, Rect r, string text, string shown) {
			int id = script * 100000 + ++controlId;
			// Typed text goes on the end with no caret, and a held Backspace removes one character
			// on every Repaint, so once per frame, where Unity edits at the caret once per key
			// event.
			if (Control(kind, r, shown) && enabled && Event.current.raw == EventType.MouseDown) { focus = id; Event.current.Use(); }
			if (focus == id && typed != null && Event.current.type != EventType.Layout) { text += typed; typed = null; }
			if (focus == id && Event.current.type == EventType.Repaint && Input.GetKey(KeyCode.Backspace) && text.Length > 0) text = text.Substring(0, text.Length - 1);
			return text;
		}
		public static string TextField(Rect r, string text) => Field("field", r, text, text);
		/// <summary>The scroll position is kept within the content, as the engine does.</summary>
		internal static Vector2 Clamp(Vector2 scroll, Rect position, float contentWidth, float contentHeight) =>
			new Vector2(Mathf.Clamp(scroll.x, 0, Math.Max(0, contentWidth - position.width)), Mathf.Clamp(scroll.y, 0, Math.Max(0, contentHeight - position.height)));
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle h, GUIStyle v) {
			scrollPosition = Clamp(scrollPosition, position, viewRect.width, viewRect.height);
			PushClip(position, scrollPosition);
			return scrollPosition;
		}
		public static void EndScrollView() => PopClip();
	}

	public class GUILayoutOption { internal string kind; internal float value; }

	public static class GUILayoutUtility {
		public static Rect GetLastRect() => GUILayout.last;
	}

	public static class GUILayout {
		class Node {
			public string kind;
			public Node parent;
			public List<Node> kids = new List<Node>();
			public Rect rect;
			public float natural, width = -1, maxWidth = -1, maxHeight = -1;
			public bool flex, vertical;
		}
		static List<Node> order = new List<Node>();
		static Node current;
		static int cursor;
		internal static Rect last;
		static bool Layout => Event.current.type == EventType.Layout;

		internal static void BeginCall() {
			if (Layout) { order = new List<Node>(); current = null; }
			cursor = 0;
			last = new Rect(0, 0, 1, 1);
		}

		static Node Add(string kind, float natural, GUILayoutOption[] options, bool group = false) {
			// Event passes take nodes in call order, and a call the Layout pass did not make gets
			// a new node with an empty rect, where Unity throws for such a mismatch.
			if (!Layout) { Node n = cursor < order.Count ? order[cursor] : new Node(); cursor++; return n; }
			Node node = new Node { kind = kind, natural = natural, parent = current, flex = kind == "space" || kind == "scroll", vertical = kind != "horizontal" };
			foreach (GUILayoutOption o in options ?? new GUILayoutOption[0]) {
				if (o.kind == "width") node.width = o.value;
				if (o.kind == "maxwidth") node.maxWidth = o.value;
				if (o.kind == "maxheight") node.maxHeight = o.value;
				if (o.kind == "expandheight" && o.value > 0) node.flex = true;
			}
			if (node.maxHeight >= 0 && !group) node.natural = Math.Min(node.natural, node.maxHeight);
			current?.kids.Add(node);
			order.Add(node);
			if (group) current = node;
			return node;
		}
		static Rect Leaf(string kind, string text, GUIStyle style, GUILayoutOption[] options, Texture tex = null) {
			style ??= GUI.skin?.label ?? new GUIStyle();
			// Height is 1.25 × max(fontSize, 16) per line plus vertical padding, so fontSize 20 on
			// two lines gives 50. Text never wraps and gets no measured width, where Unity
			// measures it with the font.
			float line = Math.Max(style.fontSize, 16) * 1.25f;
			float h = tex != null ? tex.height : string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length * line + style.padding.top + style.padding.bottom;
			Node n = Add(kind, h, options);
			return last = n.rect;
		}
		static void BeginGroup(string kind, GUILayoutOption[] options) {
			Node n = Add(kind, 0, options, true);
			if (!Layout) groupStack.Push(n);
		}
		static readonly Stack<Node> groupStack = new Stack<Node>();
		static void EndGroup() {
			if (Layout) { if (current != null) current = current.parent; return; }
			if (groupStack.Count > 0) last = groupStack.Pop().rect;
		}

		internal static void Arrange() {
			foreach (Node area in order.Where(n => n.kind == "area")) { Measure(area); Place(area, area.rect); }
		}
		static float Measure(Node n) {
			if (n.kids.Count == 0) return n.natural;
			float[] k = n.kids.Select(Measure).ToArray();
			if (n.kind == "scroll") return 0;
			if (n.vertical && n.kids.Any(c => c.flex)) n.flex = true;
			return n.natural = n.vertical ? k.Sum() : k.Max();
		}
		static void Place(Node n, Rect r) {
			if (n.width >= 0) r.width = n.width;
			if (n.maxWidth >= 0) r.width = Math.Min(r.width, n.maxWidth);
			n.rect = r;
			if (n.kind == "scroll") { Place(new Node { kids = n.kids, vertical = true }, new Rect(0, 0, r.width, n.kids.Sum(c => c.natural))); return; }
			if (n.kids.Count == 0) return;
			if (n.vertical) {
				float extra = Math.Max(0, r.height - n.kids.Sum(c => c.natural)) / Math.Max(1, n.kids.Count(c => c.flex)), y = r.y;
				foreach (Node c in n.kids) { float h = c.natural + (c.flex ? extra : 0); Place(c, new Rect(r.x, y, r.width, h)); y += h; }
			} else {
				float fixedW = n.kids.Where(c => c.width >= 0).Sum(c => c.width);
				// Children without Width split the leftover equally, so 300 px holding one
				// Width(100) child and two others gives each of those 100, where Unity sizes by
				// content.
				float share = Math.Max(0, r.width - fixedW) / Math.Max(1, n.kids.Count(c => c.width < 0)), x = r.x;
				foreach (Node c in n.kids) {
					float w = c.width >= 0 ? c.width : c.maxWidth >= 0 ? Math.Min(share, c.maxWidth) : share;
					Place(c, new Rect(x, r.y, w, r.height));
					x += c.width >= 0 ? c.width : share;
				}
			}
		}

		public static void BeginArea(Rect r) {
			if (Layout) { current = null; Node n = Add("area", 0, null, true); n.rect = new Rect(0, 0, r.width, r.height); }
			else cursor++;
			GUI.PushClip(r, Vector2.zero);
		}
		public static void EndArea() { if (Layout) current = null; GUI.PopClip(); }
		public static void BeginVertical(params GUILayoutOption[] o) => BeginGroup("vertical", o);
		public static void BeginVertical(GUIStyle s, params GUILayoutOption[] o) => BeginGroup("vertical", o);
		public static void EndVertical() => EndGroup();
		public static void BeginHorizontal(params GUILayoutOption[] o) => BeginGroup("horizontal", o);
		public static void BeginHorizontal(GUIStyle s, params GUILayoutOption[] o) => BeginGroup("horizontal", o);
		public static void EndHorizontal() => EndGroup();
		public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] o) => BeginScrollView(pos, null, null, o);
		public static Vector2 BeginScrollView(Vector2 pos, GUIStyle h, GUIStyle v, params GUILayoutOption[] o) {
			BeginGroup("scroll", o);
			if (!Layout) {
				Node n = groupStack.Peek();
				pos = GUI.Clamp(pos, n.rect, n.rect.width, n.kids.Sum(c => c.natural));
				GUI.PushClip(n.rect, pos);
			}
			return pos;
		}
		public static void EndScrollView() { if (!Layout) GUI.PopClip(); EndGroup(); }
		public static void FlexibleSpace() => Add("space", 0, null);
		public static void Label(string text, params GUILayoutOption[] o) => GUI.Label(Leaf("label", text, null, o), text);
		public static void Label(string text, GUIStyle s, params GUILayoutOption[] o) => GUI.Label(Leaf("label", text, s, o), text);
		public static void Box(string text, GUIStyle s, params GUILayoutOption[] o) => GUI.Label(Leaf("box", text, s, o), text);
		public static void Box(Texture tex, params GUILayoutOption[] o) => GUI.Box(Leaf("box", null, null, o, tex ?? new Texture2D(1, 1)), tex);
		public static bool Button(string text, params GUILayoutOption[] o) => GUI.Button(Leaf("button", text, GUI.skin?.button, o), text);
		public static bool Button(string text, GUIStyle s, params GUILayoutOption[] o) => GUI.Button(Leaf("button", text, s, o), text);
		public static string TextField(string text, params GUILayoutOption[] o) => GUI.Field("field", Leaf("field", "|", GUI.skin?.textField, o), text, text);
		public static string TextArea(string text, params GUILayoutOption[] o) => GUI.Field("field", Leaf("field", text + "|", GUI.skin?.textArea, o), text, text);
		public static string PasswordField(string text, char mask, params GUILayoutOption[] o) => GUI.Field("field", Leaf("field", "|", GUI.skin?.textField, o), text, new string(mask, text.Length));
		static GUILayoutOption Opt(string k, float v) => new GUILayoutOption { kind = k, value = v };
		public static GUILayoutOption Width(float w) => Opt("width", w);
		public static GUILayoutOption MaxWidth(float w) => Opt("maxwidth", w);
		public static GUILayoutOption MaxHeight(float h) => Opt("maxheight", h);
		/// <summary>
		/// Add never reads this option, so ExpandWidth(false) still leaves a control its full share
		/// of width, unlike Unity.
		/// </summary>
		public static GUILayoutOption ExpandWidth(bool e) => Opt("expandwidth", e ? 1 : 0);
		public static GUILayoutOption ExpandHeight(bool e) => Opt("expandheight", e ? 1 : 0);
	}
}
