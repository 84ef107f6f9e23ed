// Stand-in of the game's online server (not the real one): a plain ASP.NET Core app on a loopback port
// that the game reaches through its http_proxy setting. It keeps accounts and maps, their files
// included, in store.json in the folder that its setting "data" names (in memory only without one),
// and answers what the game's OLI.cs sends: lines split by \n, the first "true" or else the message
// that the game shows.
using System.Text;
using System.Text.Json;
using System.Xml.Linq;

QueryServer.Server.Build(args).Run();

namespace QueryServer {
	public static class Server {
		/// <summary>The data of the last server built; a test may record a donation on it.</summary>
		public static Store Data { get; private set; }

		public static WebApplication Build(string[] args) {
			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(args);
			builder.Logging.ClearProviders();
			WebApplication app = builder.Build();
			Store store = Data = new Store(builder.Configuration["data"]);
			app.MapPost("/query.php", async (HttpRequest r) => Results.Text(store.Query(await r.ReadFormAsync(), $"http://{r.Host}/maps/")));
			app.MapGet("/maps/{file}", (string file) => store.MapFile(file) is byte[] b ? Results.Bytes(b) : Results.NotFound());
			app.MapPost("/donate/check.php", async (HttpRequest r) => Results.Text(store.Donated((await r.ReadFormAsync())["id"]) ? "true" : "false"));
			return app;
		}
	}

	public class Store {
		class Account { public string password, displayname; }
		class Map { public int id, views, downloads, ups, downs; public string name, desc, author; public byte[] xml, png; }
		record Saved(Dictionary<string, Account> accounts, List<Map> maps, List<(string user, int map, int vote)> votes, int nextId);
		static readonly JsonSerializerOptions json = new() { IncludeFields = true };
		readonly Dictionary<string, Account> accounts = new();
		readonly List<Map> maps = new();
		readonly Dictionary<(string user, int map), int> votes = new();
		readonly HashSet<string> donations = new();
		readonly string file;
		int nextId = 1;

		/// <summary>Loads the store of the folder, if it has one; without a folder nothing is kept.</summary>
		public Store(string folder) {
			if (folder == null) return;
			file = Path.Combine(folder, "store.json");
			if (!File.Exists(file)) return;
			Saved saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(file), json);
			(accounts, maps, nextId) = (saved.accounts, saved.maps, saved.nextId);
			foreach (var (user, map, vote) in saved.votes) votes[(user, map)] = vote;
		}

		void Save() {
			if (file == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(new Saved(accounts, maps, votes.Select(v => (v.Key.user, v.Key.map, v.Value)).ToList(), nextId), json));
		}

		public void RecordDonation(string deviceId) { lock (this) donations.Add(deviceId); }
		public bool Donated(string deviceId) { lock (this) return donations.Contains(deviceId); }

		public byte[] MapFile(string file) {
			lock (this) {
				Map m = maps.FirstOrDefault(x => file == x.id + ".xml" || file == x.id + ".png");
				return m == null ? null : file.EndsWith(".xml") ? m.xml : m.png;
			}
		}

		static string Csv(string s) => (s ?? "").Replace(",", "&comma;").Replace("\r", "").Replace("\n", "<br>");
		string Display(string user) => accounts.TryGetValue(user, out Account a) && !string.IsNullOrEmpty(a.displayname) ? a.displayname : user;

		/// <summary>The answer to a request; one that changes the store is written to its file.</summary>
		public string Query(IFormCollection f, string mapBase) {
			lock (this) {
				string answer = Answer(f, mapBase);
				if (answer == "true") Save();
				return answer;
			}
		}

		string Answer(IFormCollection f, string mapBase) {
			string user = f["username"];
			Map map = int.TryParse(f["mapid"], out int id) ? maps.FirstOrDefault(m => m.id == id) : null;
			switch ((string)f["mode"]) {
				case "testcon": return "true\niidesuyo\n" + mapBase;
				case "newaccount":
					if (string.IsNullOrEmpty(user) || accounts.ContainsKey(user)) return "That username is taken.";
					accounts[user] = new Account { password = f["password"] };
					return "true";
				case "login":
					if (f["password"] == "FB") {
						if (!accounts.TryGetValue(user, out Account fb)) accounts[user] = fb = new Account { password = "FB" };
						if (fb.password != "FB") return "Wrong username or password.";
						fb.displayname = f["displayname"];
						return "true";
					}
					return accounts.TryGetValue(user, out Account a) && a.password != "FB" && a.password == f["password"] ? "true" : "Wrong username or password.";
				case "listmaps": return List(f["criteria"], int.TryParse(f["start"], out int s) ? s : 0, user);
				case "uploadmap":
					if (f.Files["mapdata"] == null || f.Files["mapthumb"] == null) return "The level or its thumbnail is missing.";
					Map added = new Map { id = nextId++, name = f["maptitle"], desc = f["mapdesc"], author = user, png = Read(f.Files["mapthumb"]) };
					XDocument doc = XDocument.Parse(Encoding.UTF8.GetString(Read(f.Files["mapdata"])));
					doc.Root.SetElementValue("OnlineID", added.id.ToString());
					added.xml = Encoding.UTF8.GetBytes(doc.ToString());
					maps.Add(added);
					return "true";
				case "editmap":
					if (map == null || map.author != user) return "That level is not yours.";
					(map.name, map.desc) = (f["maptitle"], f["mapdesc"]);
					return "true";
				case "deletemap":
					if (map == null) return "There is no such level.";
					maps.Remove(map);
					return "true";
				case "updatestats":
					if (map == null) return "There is no such level.";
					if (f.ContainsKey("views")) map.views++;
					if (f.ContainsKey("downloads")) map.downloads++;
					if (f.ContainsKey("ups") || f.ContainsKey("downs")) {
						if (votes.ContainsKey((user, map.id))) return "You have voted on this level already.";
						votes[(user, map.id)] = f.ContainsKey("ups") ? 1 : 2;
						if (f.ContainsKey("ups")) map.ups++; else map.downs++;
					}
					return "true";
				case "getvotes": return "true\n" + (map != null && votes.TryGetValue((user, map.id), out int v) ? v : 0);
				default: return "Unknown request.";
			}
		}

		static byte[] Read(IFormFile file) { using var m = new MemoryStream(); file.CopyTo(m); return m.ToArray(); }

		string List(string criteria, int start, string user) {
			IEnumerable<Map> found = maps.AsEnumerable().Reverse();
			criteria ??= "";
			if (criteria == "mostviewed") found = found.OrderByDescending(m => m.views);
			else if (criteria == "mostdownloads") found = found.OrderByDescending(m => m.downloads);
			else if (criteria == "mostups") found = found.OrderByDescending(m => m.ups);
			else if (criteria == "mostdowns") found = found.OrderByDescending(m => m.downs);
			else if (criteria == "mine") found = found.Where(m => m.author == user);
			else if (criteria.StartsWith("search.")) found = found.Where(m => (m.name + " " + m.desc).Contains(criteria.Substring(7), StringComparison.OrdinalIgnoreCase));
			else if (criteria.StartsWith("solo.")) found = found.Where(m => m.id.ToString() == criteria.Substring(5));
			else if (criteria != "newest") return "Unknown list.";
			List<Map> page = found.Skip(start).Take(11).ToList();
			var lines = page.Take(10).Select(m => $"map,{Csv(m.name)},{Csv(m.desc)},{Csv(m.author)},{Csv(Display(m.author))},{m.id},{m.views},{m.downloads},{m.ups},{m.downs}");
			return string.Join("\n", lines.Prepend("true").Append(page.Count > 10 ? "more" : "end"));
		}
	}
}
