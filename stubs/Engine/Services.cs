// Stand-ins for the outside services the scripts call (not the real SDKs): WWW and WWWForm over
// HttpClient (following the http_proxy setting), an ad service that is not supported here, a plain
// Facebook sign-in that signs in the account that settings name, and Boo's string addition.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		internal readonly List<(string name, string value)> fields = new List<(string, string)>();
		internal readonly List<(string name, byte[] data)> files = new List<(string, byte[])>();
		public void AddField(string name, string value) => fields.Add((name, value ?? ""));
		public void AddField(string name, int value) => fields.Add((name, value.ToString()));
		public void AddBinaryData(string name, byte[] data) => files.Add((name, data));
		internal HttpContent Content() {
			if (files.Count == 0) return new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)));
			var m = new MultipartFormDataContent();
			foreach (var (n, v) in fields) m.Add(new StringContent(v), n);
			foreach (var (n, d) in files) m.Add(new ByteArrayContent(d), n, n);
			return m;
		}
	}

	/// <summary>A request that runs at once; isDone waits for its answer (at most 15 s), so frames stay in step.</summary>
	public class WWW {
		readonly Task<(byte[] body, string error)> task;
		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) => task = Send(url, form);
		static async Task<(byte[], string)> Send(string url, WWWForm form) {
			try {
				string proxy = Environment.GetEnvironmentVariable("http_proxy");
				var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
				using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
				HttpResponseMessage r = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content());
				byte[] body = await r.Content.ReadAsByteArrayAsync();
				return (body, r.IsSuccessStatusCode ? null : $"{(int)r.StatusCode} {r.ReasonPhrase}");
			} catch (Exception e) { return (new byte[0], e.Message); }
		}
		public bool isDone => task.Wait(TimeSpan.FromSeconds(15));
		public float progress => isDone ? 1 : 0;
		public byte[] bytes => isDone ? task.Result.body : new byte[0];
		public string text => System.Text.Encoding.UTF8.GetString(bytes);
		public string error => isDone ? task.Result.error : null;
		public Texture2D texture => Texture2D.FromPng(bytes, "") ?? new Texture2D(8, 8);
	}
}

namespace UnityEngine.Advertisements {
	/// <summary>The ad service is not supported on this platform.</summary>
	public static class Advertisement {
		public static bool isSupported => false;
		public static bool allowPrecache;
		public static void Initialize(string gameId, bool testMode) { }
	}
}

namespace Boo.Lang.Runtime {
	public static class RuntimeServices {
		public static string op_Addition(string lhs, object rhs) => lhs + rhs;
	}
}

namespace Facebook {
	public enum HttpMethod { GET }
}

namespace Facebook.MiniJSON {
	public static class Json {
		/// <summary>A JSON object as an IDictionary, arrays as lists, numbers as long or double.</summary>
		public static object Deserialize(string json) {
			try { return Convert(JsonDocument.Parse(json).RootElement); } catch (JsonException) { return null; }
		}
		static object Convert(JsonElement e) => e.ValueKind switch {
			JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value)),
			JsonValueKind.Array => e.EnumerateArray().Select(Convert).ToList(),
			JsonValueKind.String => e.GetString(),
			JsonValueKind.Number => e.TryGetInt64(out long l) ? l : e.GetDouble(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			_ => null
		};
	}
}

public class FBResult {
	public string Error, Text;
}

/// <summary>A plain Facebook sign-in: it signs in the account that FB_USER_ID and FB_USER_NAME name.</summary>
public static class FB {
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; } = "";
	static string Name => Environment.GetEnvironmentVariable("FB_USER_NAME") ?? "";
	public static void Init(Action onInit, Action<bool> onHideUnity = null) => onInit();
	public static void Login(string scope, Action<FBResult> callback) {
		string id = Environment.GetEnvironmentVariable("FB_USER_ID");
		if (string.IsNullOrEmpty(id)) { callback(new FBResult { Error = "No Facebook account is set up on this device." }); return; }
		IsLoggedIn = true;
		UserId = id;
		callback(new FBResult { Text = JsonSerializer.Serialize(new { user_id = id }) });
	}
	public static void API(string query, Facebook.HttpMethod method, Action<FBResult> callback) =>
		callback(IsLoggedIn ? new FBResult { Text = JsonSerializer.Serialize(new { id = UserId, name = Name }) } : new FBResult { Error = "Not signed in." });
	public static void Logout() { IsLoggedIn = false; UserId = ""; }
}
