/*
 * Runs the online scene against a QueryServer built inside the test process on a free local port,
 * with http_proxy pointing the game at it. Ask posts multipart forms straight to that server to
 * seed accounts and maps and to read server state back for the asserts. Fill, ClickOn and
 * ClickLine click controls at the rects parsed from the screen's text lines. The server's files
 * sit inside the data folder, so Dispose stops the server before the base class deletes that
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

/// <summary>The online scene against the stand-in server, started in this process and reached through http_proxy.</summary>
public class OnlineTests : Level {
	/// <summary>
	/// Replaced whenever StartServer runs again, for example to test what survives a server
	/// restart.
	/// </summary>
	WebApplication server;
	/// <summary>
	/// The server's base URL, used by the game through http_proxy and by Ask directly.
	/// </summary>
	string proxy;

	public OnlineTests() {
		StartServer();
		PickLanguage();
	}

	/// <summary>Starts the server on its folder in the data folder, as the start script does, and points http_proxy at it.</summary>
	void StartServer() {
		// Port 0 lets the system pick a free port. The server data lives under the data folder, so
		// it goes away with the test.
		server = QueryServer.Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Path.Combine(data, "server") });
		server.StartAsync().Wait();
		// The first bound URL carries the port that was actually assigned.
		proxy = server.Urls.First();
		Environment.SetEnvironmentVariable("http_proxy", proxy);
	}

	public override void Dispose() {
		server.StopAsync().Wait();
		// FB_USER_ID is cleared so a later test starts with no Facebook account set up.
		Environment.SetEnvironmentVariable("FB_USER_ID", null);
		base.Dispose();
	}

	/// <summary>
	/// Passwords are sent as SHA1sum of the plain text, the same value that SignedIn stores in the
	/// prefs.
	/// </summary>
	static string Hash(string s) => new OLI().SHA1sum(s);

	/// <summary>Sends a request to the server as the game does.</summary>
	string Ask(string mode, params (string, string)[] fields) {
		var form = new MultipartFormDataContent { { new StringContent(mode), "mode" } };
		foreach (var (n, v) in fields) form.Add(new StringContent(v), n);
		// An upload also needs a map body and a thumbnail, so every uploaded map is this one-block
		// level with a blank 320x240 PNG.
		if (mode == "uploadmap") {
			form.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes("<World><Timeout>0</Timeout><Blocks><Block><Position><x>0</x><y>0</y><z>0</z></Position><Type>0</Type></Block></Blocks></World>")), "mapdata", "mapdata");
			form.Add(new ByteArrayContent(new Texture2D(320, 240).EncodeToPNG()), "mapthumb", "mapthumb");
		}
		// UseProxy is off, so test requests go straight to the server even while http_proxy points
		// at a dead port.
		using var client = new HttpClient(new HttpClientHandler { UseProxy = false });
		return client.PostAsync(proxy + "/query.php", form).Result.Content.ReadAsStringAsync().Result;
	}

	/// <summary>Clicks the nth text field of the screen and types into it.</summary>
	void Fill(int n, string text) {
		// Lines for text fields begin with "field [", and n counts them from 0 in screen order.
		// Typing appends to the field's current text.
		ClickLine(Screen.Split('\n').Where(l => l.StartsWith("field [")).ElementAt(n));
		Do("type " + text);
	}

	/// <summary>Clicks the middle of the first control whose line on the screen contains the text.</summary>
	void ClickOn(string text) => ClickLine(Screen.Split('\n').First(l => l.Contains(text)));

	/// <summary>Clicks the middle of the rect that a line of the screen gives.</summary>
	void ClickLine(string line) {
		// For a line holding [100,200,50,20], the click lands at 125, 210.
		int[] r = line.Split('[', ']')[1].Split(',').Select(int.Parse).ToArray();
		Do($"click {r[0] + r[2] / 2} {r[1] + r[3] / 2}");
	}

	/// <summary>
	/// Matching the text between &gt; and &lt; keeps "Map 1" from matching "Map 10".
	/// </summary>
	bool Listed(string name) => Screen.Contains(">" + name + "<");

	/// <summary>
	/// Creates the account on the server and stores its credentials, so tapping ONLINE logs in
	/// without any form. The 300-frame wait covers the login.
	/// </summary>
	void SignedIn(string user) {
		Ask("newaccount", ("username", user), ("password", Hash("secret")));
		PlayerPrefs.SetString("RolanetUsername", user);
		PlayerPrefs.SetString("RolanetPassword", Hash("secret"));
		Do("tap ONLINE", "wait 300");
		Assert.True(Shows("Logged in as " + user));
	}

	[Fact]
	public void TheHandshakeFailsWithTheServerDownAndOkGoesBack() {
		// Nothing listens on port 1, so the handshake fails.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");
		Do("tap ONLINE", "wait 3");
		Assert.Contains("Something went wrong:", Screen);
		Assert.Contains("Check your connection and try again.", Screen);
		Do("tap OK", "wait 2");
		Assert.Equal(0, Application.loadedLevel);
		Environment.SetEnvironmentVariable("http_proxy", proxy);
		Do("tap ONLINE", "wait 3");
		Assert.True(Shows("Create account"));
	}

	[Fact]
	public void AccountsAreCheckedCreatedLoggedInRememberedAndLoggedOut() {
		Do("tap ONLINE", "wait 3", "tap Create account", "wait 1");
		Assert.True(Shows("Please fill in every field."));
		Do("tap OK", "wait 1");
		// The fields are username, password and repeat. "abc" against "ab" fails the match check.
		// Fill(2, "c") appends to give "abc", which matches but is under 5 characters. Appending
		// "de" to both then gives "abcde".
		Fill(0, "ann"); Fill(1, "abc"); Fill(2, "ab");
		Do("tap Create account", "wait 1");
		Assert.True(Shows("The passwords do not match."));
		Do("tap OK", "wait 1");
		Fill(2, "c");
		Do("tap Create account", "wait 1");
		Assert.True(Shows("The password must be at least 5 characters."));
		Do("tap OK", "wait 1");
		Fill(1, "de"); Fill(2, "de");
		Do("tap Create account", "wait 1");
		Assert.True(Shows("Account created!"));
		Do("wait 220");
		Assert.True(Shows("Logged in as ann"), Screen);
		Assert.True(Shows("Logged in as ann"));
		Do("tap Log out", "wait 150", "tap Log in", "wait 1", "tap Log in", "wait 1");
		Assert.True(Shows("Please fill in every field."));
		Do("tap OK", "wait 1");
		Fill(0, "ann"); Fill(1, "abcde");
		Do("tap Log in", "wait 300");
		Assert.True(Shows("Logged in as ann"));
		// After both the server and the game restart, the account survives in the server data and
		// the remembered credentials log in again.
		server.StopAsync().Wait();
		StartServer();
		Restart();
		Do("tap ONLINE", "wait 300");
		Assert.True(Shows("Logged in as ann"));
		Do("tap Log out", "wait 150", "tap Log in", "wait 1");
		Fill(0, "ann"); Fill(1, "wrong");
		Do("tap Log in", "wait 2");
		Assert.True(Shows("Wrong username or password."));
		// A failed login leaves the stored username as ann.
		Assert.Equal("", PlayerPrefs.GetString("RolanetUsername") == "ann" ? "" : "forgotten");
	}

	[Fact]
	public void TheFacebookButtonSignsInTheAccountThatSettingsName() {
		// Without FB_USER_ID the Facebook button reports that no account is set up.
		Do("tap ONLINE", "wait 3", "tap Facebook", "wait 2");
		Assert.True(Shows("No Facebook account is set up on this device."));
		Environment.SetEnvironmentVariable("FB_USER_ID", "10001");
		Environment.SetEnvironmentVariable("FB_USER_NAME", "Fay Book");
		Do("tap OK", "wait 1", "tap Facebook", "wait 300");
		Assert.True(Shows("Logged in as Fay Book"));
		// A Facebook sign-in stores the user id as the username and "FB" as the password.
		Assert.Equal(("10001", "FB"), (PlayerPrefs.GetString("RolanetUsername"), PlayerPrefs.GetString("RolanetPassword")));
		Ask("uploadmap", ("maptitle", "Fay's"), ("mapdesc", ""), ("username", "10001"));
		// A map uploaded under the id is listed with the Facebook display name.
		Assert.Contains(",10001,Fay Book,", Ask("listmaps", ("criteria", "newest"), ("start", "0"), ("username", "")));
	}

	[Fact]
	public void BrowsingListsTenAPageSearchesAndCountsViews() {
		// With ten maps a page, Newest shows Map 11 down to Map 2 on page one and Map 1 alone on
		// page two.
		for (int i = 1; i <= 11; i++) Ask("uploadmap", ("maptitle", "Map " + i), ("mapdesc", "Level, number " + i), ("username", "bob"));
		SignedIn("ann");
		Do("tap Browse levels", "tap Newest", "wait 3");
		Assert.True(Listed("Map 11") && Listed("Map 6") && !Listed("Map 2") && Screen.Contains(">Level, number 11<"));
		// Two long drags scroll to the bottom of the list, where Next appears.
		Do("drag 400 1300 400 300", "wait 60", "drag 400 1300 400 300", "wait 60");
		Assert.True(Listed("Map 2") && !Listed("Map 1") && Shows("Next"));
		Do("tap Next", "wait 3");
		Assert.True(Listed("Map 1") && !Listed("Map 2") && Shows("Previous"));
		Do("tap Map 1 bob", "wait 2");
		Assert.Contains(",bob,bob,1,1,0,0,0", Ask("listmaps", ("criteria", "solo.1"), ("start", "0"), ("username", "")));
		Do("tap Back", "wait 1", "tap Back", "tap Browse levels", "tap Most viewed", "wait 3");
		// Opening Map 1 gave it the only view, so Most viewed puts it first.
		Assert.Equal("Map 1", System.Text.RegularExpressions.Regex.Match(Screen, @">(Map \d+)<").Groups[1].Value);
		// The first tap opens the search form. The second, with an empty field, gives the prompt.
		Do("tap Back", "tap Browse levels", "tap Search", "tap Search", "wait 1");
		Assert.True(Shows("Type something to search for."));
		Do("tap OK");
		Fill(0, "map 1");
		Do("tap Search", "wait 3");
		// "map 1" finds Map 1, 10 and 11 but not Map 2, so the match ignores case and works on
		// part of the title.
		Assert.True(Listed("Map 1") && Listed("Map 10") && Listed("Map 11") && !Listed("Map 2"));
	}

	[Fact]
	public void DownloadPlayVoteOnceAndRateFromTheGame() {
		Ask("uploadmap", ("maptitle", "Hill"), ("mapdesc", "Up and over"), ("username", "bob"));
		// Maps get ids 1 and 2 in upload order, which is why deletemap 2 removes Gone.
		Ask("uploadmap", ("maptitle", "Gone"), ("mapdesc", ""), ("username", "bob"));
		SignedIn("ann");
		Do("tap Browse levels", "tap Newest", "wait 3", "tap Gone bob", "wait 2");
		// Gone is deleted after its page is already open, so Download fails, no file is written
		// and the page stays put.
		Ask("deletemap", ("mapid", "2"));
		Do("tap Download", "wait 2");
		Assert.False(File.Exists(Path.Combine(data, "'Gone' by bob.xml")));
		Assert.True(Shows("Download"));
		Do("tap Back", "wait 1", "tap Hill bob", "wait 2", "tap Download", "wait 2");
		Assert.True(File.Exists(Path.Combine(data, "'Hill' by bob.xml")));
		// An up vote followed by a down vote is checked against the server's list line and its
		// getvotes answer for ann.
		Do("tap ▲", "wait 3", "tap ▼", "wait 3");
		Assert.Contains(",bob,bob,1,1,1,1,0", Ask("listmaps", ("criteria", "solo.1"), ("start", "0"), ("username", "")));
		Assert.Equal("true\n1", Ask("getvotes", ("username", "ann"), ("mapid", "1")));
		Do("tap Play", "wait 150");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("1", World.CurrentWorld.onlineID);
		// RATE from the in-game menu opens scene 3 for this map, with the vote buttons shown.
		Do("tap MENU", "tap RATE", "wait 300");
		Assert.Equal(3, Application.loadedLevel);
		Assert.True(Listed("Hill") && Shows("▲"));
	}

	[Fact]
	public void UploadASavedLevelThenEditAndDeleteIt() {
		Write("Tower", 0, (0, 0, 0, 0));
		// Only Tower gets a thumbnail, and Sketch, which has none, must not be offered for upload.
		File.WriteAllBytes(Path.Combine(data, "Tower.png"), new Texture2D(320, 240).EncodeToPNG());
		Write("Sketch", 0, (0, 0, 0, 0));
		SignedIn("ann");
		Do("tap Upload a level", "wait 1");
		Assert.DoesNotContain("Sketch", Screen);
		ClickOn("Tower (");
		Do("wait 1", "tap Upload", "wait 1");
		Fill(0, "");
		// Backspace clears the prefilled title, so the upload is refused as incomplete.
		Do("key Backspace 10", "tap Upload", "wait 1");
		Assert.True(Shows("Please fill in every field."));
		Do("tap OK", "wait 1");
		Fill(0, "Tower of ann");
		Fill(1, "Tall, and hard");
		Do("tap Upload", "wait 300");
		Assert.True(Shows("Logged in as ann"));
		// The comma in the description comes back as &comma; so it cannot split the
		// comma-separated list line.
		Assert.EndsWith("\nmap,Tower of ann,Tall&comma; and hard,ann,ann,1,0,0,0,0\nend", Ask("listmaps", ("criteria", "mine"), ("start", "0"), ("username", "ann")));
		Do("tap Edit my levels", "tap My uploaded levels", "wait 3", "tap Edit", "wait 1");
		Fill(0, "");
		// Three backspaces remove "ann" from "Tower of ann", and typing II gives "Tower of II".
		Do("key Backspace 3", "type II", "tap Save changes", "wait 300");
		Assert.True(Listed("Tower of II"));
		Do("tap Delete", "wait 1");
		Assert.True(Shows("Delete Tower of II?"));
		Do("tap Yes", "wait 300");
		// After the delete, the mine list has no map lines left.
		Assert.EndsWith("true\nend", Ask("listmaps", ("criteria", "mine"), ("start", "0"), ("username", "ann")));
	}

	[Fact]
	public void UploadOnlineFromTheEditorAsksAndItsCancelReturnsToTheLevel() {
		Ask("newaccount", ("username", "ann"), ("password", Hash("secret")));
		PlayerPrefs.SetString("RolanetUsername", "ann");
		PlayerPrefs.SetString("RolanetPassword", Hash("secret"));
		// Builds a new level, places a block and saves it as "mine". The click at 400, 700 focuses
		// the name field.
		Do("tap CREATE", "tap NEW LEVEL", "wait 2", "tap NEW", "wait 20", "tap Place", "wait 2", "tap MENU", "tap SAVE", "click 400 700", "type mine", "tap SAVE LEVEL", "wait 2");
		Do("tap UPLOAD ONLINE", "wait 300");
		Assert.True(Shows("Upload this level online?"));
		Do("tap Cancel", "wait 2");
		// Cancel returns to the editor scene with the level's blocks unchanged.
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(2, World.CurrentWorld.blocks.Count);
	}

	[Fact]
	public void AdsStayOnWithNoDonationOnRecord() {
		Assert.Equal(2, Pref("ShowAds"));
		// A donation recorded for this device's id takes ShowAds from 2 to 1 at the next start.
		QueryServer.Server.Data.RecordDonation(SystemInfo.deviceUniqueIdentifier);
		Restart();
		Assert.Equal(1, Pref("ShowAds"));
	}
}
