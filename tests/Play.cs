using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start of the game in a fresh data folder, driven by the start's typed commands.</summary>
public abstract class Play : IDisposable {
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter output = new StringWriter();

	protected Play() {
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
		Engine.log = output;
		Restart();
	}

	/// <summary>Starts the program again, as the README's start command does, keeping the data folder.</summary>
	protected void Restart(int scene = 0) {
		Engine.Reset();
		Game.Scenes.Register();
		Engine.LoadScene(scene);
		Do("wait 2");
	}

	protected void Do(params string[] commands) {
		foreach (string c in commands) Host.Command(c, output);
	}

	protected string Screen => Host.Show();

	protected bool Shows(string text) => Screen.Split('\n').Any(l => l.EndsWith("] " + text) || l.Contains("] " + text + "\\n") || l.Contains("\\n" + text));

	protected static int Pref(string key) => PlayerPrefs.GetInt(key);

	/// <summary>Picks English at the first start, as a new player does.</summary>
	protected void PickLanguage() => Do("tap English", "wait 2");

	public virtual void Dispose() {
		Engine.Reset();
		Directory.Delete(data, true);
		Assert.True(Engine.errors.Count == 0, output.ToString());
	}
}

/// <summary>Playing levels: small levels written into the data folder and played as personal levels.</summary>
public abstract class Level : Play {
	protected BallControl Ball => GameObject.Find("Player").GetComponent<BallControl>();
	protected IngameMenuScript Menu => GameObject.Find("Main Camera").GetComponent<IngameMenuScript>();
	protected WorldController World => GameObject.Find("World").GetComponent<WorldController>();
	protected RetainerScript Retainer => GameObject.Find("Retainer").GetComponent<RetainerScript>();

	/// <summary>Presses Up once and waits for the step to finish, as many times as asked.</summary>
	protected void Up(int times = 1) { for (int i = 0; i < times; i++) Do("key UpArrow", "wait 30"); }

	protected static (int, int, int, int)[] Floor(int from, int to, int y = 0) =>
		Enumerable.Range(from, to - from + 1).Select(x => (x, y, 0, 0)).ToArray();

	protected void Write(string name, int timeout, params (int x, int y, int z, int type)[] blocks) =>
		File.WriteAllText(Path.Combine(data, name + ".xml"), "<World><Background>Stars</Background><Theme>White</Theme><Timeout>" + timeout + "</Timeout><Blocks>" +
			string.Concat(blocks.Select(b => $"<Block><Position><x>{b.x}</x><y>{b.y}</y><z>{b.z}</z></Position><Type>{b.type}</Type></Block>")) + "</Blocks></World>");

	/// <summary>Opens a level of the data folder from My levels, and waits for the camera's fly-in.</summary>
	protected void PlayPersonal(string name) {
		if (Pref("Language") == 0) PickLanguage();
		Do("tap CREATE", "tap MY LEVELS", "wait 1", "tap " + name, "wait 150");
	}

	protected string CameraLine => Screen.Split('\n').Single(l => l.StartsWith("camera "));

	protected void Check(float x, float y, float z) => Assert.True(Ball.position == new Vector3(x, y, z), Ball.position.ToString());
}
