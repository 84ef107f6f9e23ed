/*
 * Drives the title, options, My levels and debug scenes through typed commands and checks both the
 * screen text and the stored PlayerPrefs. Each test runs against a fresh data folder. On a first
 * start the language list comes before the title, so most tests begin with PickLanguage. The last
 * test calls LanguageServer.Format directly, with no scene involved.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play {
	[Fact]
	public void FirstStartPicksTheLanguageThenGoesStraightToTheTitle() {
		// On a first start, with no Language pref stored, the language list is shown and the title
		// buttons are not.
		Assert.True(Shows("English"));
		Assert.False(Shows("PLAY"));
		PickLanguage();
		Assert.Equal(1, Pref("Language"));
		foreach (string b in new[] { "PLAY", "CREATE", "ONLINE", "OPTIONS", "Made by @GameDeveloper" }) Assert.True(Shows(b), b);
		// These are the prefs stored by the first start, compared key by key in this order.
		Assert.Equal(new[] { 60, 2, 1, 60, 1, 1, 1, 2, 123 },
			new[] { "MaxJumpTimeout", "Inverted", "BirdseyeView", "Framerate", "Music", "SFX", "Autorotate", "ShowAds", "Version" }.Select(Pref));
		// Restart keeps the data folder, so the stored Language pref skips the picker and the
		// title opens directly.
		Restart();
		Assert.True(Shows("PLAY"));
		Assert.False(Shows("English"));
	}

	[Fact]
	public void OptionsCycleTheirStoredValues() {
		PickLanguage();
		// Tapping Controls flips Inverted from the default 2 to 1. Two Jump timeout taps take
		// MaxJumpTimeout from 60 to 120, shown as 2 seconds, which implies 60 frames per second.
		Do("tap OPTIONS", "wait 2", "tap Controls", "tap Jump timeout", "tap Jump timeout");
		Assert.Equal(1, Pref("Inverted"));
		Assert.Equal(120, Pref("MaxJumpTimeout"));
		Assert.True(Shows("2 seconds"));
		// Two more taps wrap the value round from 120 to 30, shown as 0.5 seconds.
		Do("tap Jump timeout", "tap Jump timeout");
		Assert.Equal(30, Pref("MaxJumpTimeout"));
		Assert.True(Shows("0.5 seconds"));
		Do("tap Screen rotation");
		Assert.Equal(2, Pref("Autorotate"));
		Assert.Equal(ScreenOrientation.Portrait, UnityEngine.Screen.orientation);
		// Screen rotation cycles through four values: one tap takes 1 to 2 (Portrait), and three
		// more return it to 1 (AutoRotation).
		Do("tap Screen rotation", "tap Screen rotation", "tap Screen rotation");
		Assert.Equal(1, Pref("Autorotate"));
		Assert.Equal(ScreenOrientation.AutoRotation, UnityEngine.Screen.orientation);
		Do("tap Birdseye view", "tap Framerate", "tap Music", "tap Sound");
		Assert.Equal(new[] { 2, 30, 2, 2 }, new[] { "BirdseyeView", "Framerate", "Music", "SFX" }.Select(Pref));
		Assert.Equal(30, Application.targetFrameRate);
		Do("tap Credits", "wait 1");
		Assert.True(Shows("Jane Developer"));
		// Language sits below the visible part of the options list, so the drag scrolls the list
		// up 500 pixels before tapping it.
		Do("tap Programming", "wait 1");
		Assert.False(Shows("Language"));
		Do("drag 400 1000 400 500", "wait 30", "tap Language", "wait 1");
		Assert.True(Shows("English"));
		Do("tap English", "tap OPTIONS", "tap BACK");
		Assert.True(Shows("PLAY"));
	}

	[Fact]
	public void MyLevelsListsDeletesAndKeepsPersonalLevels() {
		// The files are empty. Only alpha and beta should be listed as levels, and the editor.temp
		// file must be hidden.
		foreach (string f in new[] { "alpha.xml", "alpha.png", "beta.xml", "editor.temp.ak47.xml", "notes.txt" }) File.WriteAllText(Path.Combine(data, f), "");
		PickLanguage();
		Do("tap CREATE", "tap MY LEVELS", "wait 1");
		Assert.True(Shows("alpha") && Shows("beta"));
		Assert.False(Shows("editor.temp.ak47"));
		Assert.Contains("Saved ", Screen);
		// A left swipe on a row reveals its X. Which row is hit is not fixed, so the name is read
		// back from the confirmation text.
		Do("drag 600 100 300 100", "wait 20", "tap X", "wait 1");
		string name = System.Text.RegularExpressions.Regex.Match(Screen, @"Delete (\w+)\?").Groups[1].Value, other = name == "alpha" ? "beta" : "alpha";
		Assert.NotEmpty(name);
		// NO dismisses the prompt without deleting anything. YES then removes both the .xml and
		// the .png of that level.
		Do("tap NO", "wait 1", "tap X", "tap YES", "wait 1");
		Assert.False(File.Exists(Path.Combine(data, name + ".xml")) || File.Exists(Path.Combine(data, name + ".png")));
		Assert.False(Shows(name));
		Assert.True(File.Exists(Path.Combine(data, other + ".xml")));
		Do("tap BACK", "tap BACK");
		Assert.True(Shows("PLAY"));
	}

	[Fact]
	public void DebugScreenSetsPrefsAndGoesBackToTheMenu() {
		PickLanguage();
		// Scene 4 is the debug screen, which shows the data folder path.
		Restart(4);
		Assert.True(Shows(data));
		Do("tap Unlock All Balls", "tap Start Level At:", "tap Disable Block Fade");
		Assert.Equal(new[] { 420, 99, 1 }, new[] { "UnlockedBalls", "UnlockedLevel", "EnableBlockFade" }.Select(Pref));
		Do("tap Enable Block Fade");
		Assert.Equal(0, Pref("EnableBlockFade"));
		// Clearing prefs also clears Language, so going back to the menu shows the language picker
		// again.
		Do("tap Clear PlayerPrefs");
		Assert.Equal(0, Pref("UnlockedBalls"));
		Assert.Equal(0, Pref("Language"));
		Do("tap Back to Menu", "wait 2");
		Assert.True(Shows("English"));
	}

	[Fact]
	public void FormatFillsPlaceholdersByIndexAndRestoresPercentLast() {
		var lang = new GameObject().AddComponent<LanguageServer>();
		// %01 takes argument 1 and %00 takes argument 0, so the first string becomes "b of a %".
		// ;perc; turns into a percent sign.
		lang.strings = new[] { "%01 of %00 ;perc;", "Completed: %00;perc;" };
		Assert.Equal("b of a %", lang.Format(0, new[] { "a", "b" }));
		Assert.Equal("Completed: 50%", lang.Format(1, "50"));
	}
}
