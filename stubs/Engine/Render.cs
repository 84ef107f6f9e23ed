// Stand-in for the Unity engine's renderers, cameras, audio and physics (headless; not the engine).
// Nothing is rasterised and nothing sounds: renderers and materials keep their state, a camera projects
// points, audio sources know whether they play, and colliders are boxes for raycasts and triggers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Always makes a new shader of that name; Unity's Shader.Find returns null for a name it
	/// cannot find.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }

	public class Texture : Object { public int width, height; }
	public enum TextureFormat { RGB24 }
	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		internal static Texture2D FromPng(byte[] png, string name) {
			if (png.Length < 24) return null;
			int At(int i) => png[i] << 24 | png[i + 1] << 16 | png[i + 2] << 8 | png[i + 3];
			return new Texture2D(At(16), At(20)) { name = name };
		}
		/// <summary>
		/// Does nothing, so the texture keeps blank pixels; Unity's ReadPixels copies them from the
		/// active render target.
		/// </summary>
		public void ReadPixels(Rect source, int x, int y) { }
		/// <summary>A valid PNG of this size, all pixels blank.</summary>
		public byte[] EncodeToPNG() {
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int row = 0; row < height; row++) z.Write(new byte[1 + width * 3]);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			void Chunk(string type, byte[] data) {
				byte[] head = BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(data.Length));
				byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
				uint crc = 0xFFFFFFFF;
				foreach (byte b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); }
				png.Write(head); png.Write(body);
				png.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(~crc)));
			}
			byte[] ihdr = new byte[13];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
			ihdr[8] = 8; ihdr[9] = 2;
			Chunk("IHDR", ihdr); Chunk("IDAT", raw.ToArray()); Chunk("IEND", new byte[0]);
			return png.ToArray();
		}
	}

	public class RenderTexture : Texture {
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; name = shader?.name; }
		public Material(Material m) { name = m.name; color = m.color; mainTexture = m.mainTexture; mainTextureOffset = m.mainTextureOffset; shader = m.shader; }
		public bool SetPass(int pass) { GL.material = this; return true; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material shared;
		bool own;
		public Material sharedMaterial { get => shared; set { shared = value; own = false; } }
		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material {
			// The copy keeps the shared material's name; Unity's copy gets " (Instance)" added to
			// it.
			get { if (!own && shared != null) { shared = new Material(shared); own = true; } return shared; }
			set { shared = value; own = true; }
		}
		internal override void OnCopied() => own = false;
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		internal List<int[]> submeshes = new List<int[]> { new int[0] };
		public int subMeshCount => submeshes.Count;
		public int[] GetTriangles(int submesh) => (int[])submeshes[submesh].Clone();
		public void SetTriangles(int[] triangles, int submesh) => submeshes[submesh] = (int[])triangles.Clone();
		internal Mesh Copy() => new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), normals = (Vector3[])normals.Clone(), submeshes = submeshes.Select(t => (int[])t.Clone()).ToList() };
	}

	public class MeshFilter : Component {
		Mesh shared;
		bool own;
		public Mesh sharedMesh { get => shared; set { shared = value; own = false; } }
		public Mesh mesh {
			get { if (!own && shared != null) { shared = shared.Copy(); own = true; } return shared; }
			set { shared = value; own = true; }
		}
		internal override void OnCopied() => own = false;
	}

	public class ParticleSystem : Component { }

	public class AudioClip : Object {
		public float length;
		internal static AudioClip FromWav(byte[] wav, string name) {
			int rate = BitConverter.ToInt32(wav, 28), i = 12;
			while (i + 8 <= wav.Length && System.Text.Encoding.ASCII.GetString(wav, i, 4) != "data") i += 8 + BitConverter.ToInt32(wav, i + 4);
			int size = i + 8 <= wav.Length ? BitConverter.ToInt32(wav, i + 4) : 0;
			return new AudioClip { name = name, length = rate > 0 ? size * 1f / rate : 0 };
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		float startedAt = -1;
		public bool isPlaying => startedAt >= 0 && clip != null && (loop || Time.time < startedAt + clip.length);
		public void Play() => startedAt = Time.time;
		public void Stop() => startedAt = -1;
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public RenderTexture targetTexture;
		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main => Engine.scene.Where(g => g.Live && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
		public void Render() { }
		float Tan => (float)Math.Tan(fieldOfView * Math.PI / 360);
		float Aspect => Screen.width * 1f / Screen.height;
		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(0.5f + l.x / (l.z * Tan * Aspect) / 2, 0.5f + l.y / (l.z * Tan) / 2, l.z);
		}
		/// <summary>From screen pixels, origin bottom-left.</summary>
		public Ray ScreenPointToRay(Vector3 s) {
			Vector3 d = new Vector3((s.x / Screen.width * 2 - 1) * Tan * Aspect, (s.y / Screen.height * 2 - 1) * Tan, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	/// <summary>Nothing is drawn: the lines of the frame are kept with the material of the last SetPass.</summary>
	public static class GL {
		public const int LINES = 1;
		internal static Material material;
		internal static readonly List<(Material material, Vector3 a, Vector3 b)> lines = new List<(Material, Vector3, Vector3)>();
		static readonly List<Vector3> vertices = new List<Vector3>();
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		/// <summary>
		/// The mode is ignored: End pairs the vertices into lines for any mode, where Unity draws
		/// triangles or quads for those modes.
		/// </summary>
		public static void Begin(int mode) => vertices.Clear();
		/// <summary>
		/// Ignored, so the kept lines have no colour; Unity sets the colour of the vertices that
		/// follow.
		/// </summary>
		public static void Color(UnityEngine.Color c) { }
		public static void Vertex3(float x, float y, float z) => vertices.Add(new Vector3(x, y, z));
		public static void End() { for (int i = 0; i + 1 < vertices.Count; i += 2) lines.Add((material, vertices[i], vertices[i + 1])); }
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		internal virtual Vector3 Center => Vector3.zero;
		internal virtual Vector3 Size => Vector3.one;
		/// <summary>The world-space box, as the smallest axis-aligned box round the turned collider.</summary>
		internal (Vector3 min, Vector3 max) Bounds() {
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++) {
				Vector3 c = transform.TransformPoint(Center + Vector3.Scale(Size, new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f)));
				min = new Vector3(Math.Min(min.x, c.x), Math.Min(min.y, c.y), Math.Min(min.z, c.z));
				max = new Vector3(Math.Max(max.x, c.x), Math.Max(max.y, c.y), Math.Max(max.z, c.z));
			}
			return (min, max);
		}
	}
	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		internal override Vector3 Center => center;
		internal override Vector3 Size => size;
	}
	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		internal override Vector3 Center => center;
		/// <summary>
		/// A capsule is taken as an upright box of its full width and height, where Unity's capsule
		/// has rounded ends and lies along x, y or z by its direction.
		/// </summary>
		internal override Vector3 Size => new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius);
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform => collider?.transform;
	}

	public static class Physics {
		static IEnumerable<Collider> Live => Engine.scene.Where(g => g.Live).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);
		static float[] Axes(Vector3 v) => new[] { v.x, v.y, v.z };
		/// <summary>The distance at which the ray enters the box; a ray that starts inside does not enter it.</summary>
		static bool Enter(Vector3 o, Vector3 d, (Vector3 min, Vector3 max) b, out float t) {
			float[] O = Axes(o), D = Axes(d), lo = Axes(b.min), hi = Axes(b.max);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			t = 0;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(D[i]) < 1e-9f) { if (O[i] <= lo[i] || O[i] >= hi[i]) return false; continue; }
				float t1 = (lo[i] - O[i]) / D[i], t2 = (hi[i] - O[i]) / D[i];
				near = Math.Max(near, Math.Min(t1, t2)); far = Math.Min(far, Math.Max(t1, t2));
			}
			t = near;
			return near <= far && near >= 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) {
			hit = default;
			Vector3 d = direction.normalized;
			float best = float.MaxValue;
			foreach (Collider c in Live.Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
				if (Enter(origin, d, c.Bounds(), out float t) && t <= maxDistance && t < best) {
					best = t;
					hit = new RaycastHit { collider = c, distance = t, point = origin + d * t };
				}
			return hit.collider != null;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(origin, direction, out _, maxDistance, layerMask);
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);

		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		internal static void Reset() => touching.Clear();
		/// <summary>OnTriggerEnter on both sides of each pair, one a trigger, whose boxes begin to overlap.</summary>
		internal static void Triggers() {
			// Unlike Unity, neither side needs a Rigidbody, and OnTriggerStay and OnTriggerExit
			// are never sent.
			var all = Live.Select(c => (c, b: c.Bounds())).ToList();
			var now = new HashSet<(Collider, Collider)>();
			var enter = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++) {
				if (!all[i].c.isTrigger) continue;
				for (int j = 0; j < all.Count; j++) {
					if (i == j || all[j].c.isTrigger && j < i || all[i].c.gameObject == all[j].c.gameObject) continue;
					var (a, b) = (all[i].b, all[j].b);
					const float e = 1e-3f;
					if (a.min.x + e < b.max.x && b.min.x + e < a.max.x && a.min.y + e < b.max.y && b.min.y + e < a.max.y && a.min.z + e < b.max.z && b.min.z + e < a.max.z) {
						var pair = (all[i].c, all[j].c);
						now.Add(pair);
						if (!touching.Contains(pair)) enter.Add(pair);
					}
				}
			}
			touching = now;
			foreach (var (a, b) in enter) {
				foreach (MonoBehaviour m in a.GetComponents<MonoBehaviour>()) Engine.Send(m, "OnTriggerEnter", b);
				foreach (MonoBehaviour m in b.GetComponents<MonoBehaviour>()) Engine.Send(m, "OnTriggerEnter", a);
			}
		}
	}
}
