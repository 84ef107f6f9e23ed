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

	public void Dispose() {
		Engine.Reset();
		Directory.Delete(data, true);
		Assert.True(Engine.errors.Count == 0, output.ToString());
	}
}
