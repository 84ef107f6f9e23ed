/*
 * Xunit tests that drive the level editor with taps, clicks, drags and typed text, then check the
 * editor's fields, the files in the data folder and what the screen shows. Each test starts with
 * OpenEditor, which picks a language and opens a new level. Save runs the save dialog with a given
 * name. A test that reopens a level from the game side uses Restart and PlayPersonal from the
 * Level base.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EditorTests : Level {
	EditorCube Cube => GameObject.Find("EditBox").GetComponent<EditorCube>();
	CreatorMenuScript Editor => GameObject.Find("Main Camera").GetComponent<CreatorMenuScript>();
	/// <summary>
	/// The tool's ghost is the child of Interface past its first nine; with no tool there is none
	/// and this gives null, while two such children would make SingleOrDefault throw.
	/// </summary>
	string Ghost => GameObject.Find("Interface").transform.Cast<Transform>().Select(t => t.name).Skip(9).SingleOrDefault();
	/// <summary>
	/// Expects exactly one "lines COUNT MATERIAL" entry on screen; Single throws if there is none
	/// or more than one.
	/// </summary>
	string Outline => Screen.Split('\n').Single(l => l.StartsWith("lines ")).Trim();

	void OpenEditor() {
		PickLanguage();
		Do("tap CREATE", "tap NEW LEVEL", "wait 2", "tap NEW", "wait 20");
	}

	/// <summary>
	/// The click at (400, 700) comes before the name is typed, the same way that test 563 does by
	/// hand.
	/// </summary>
	void Save(string name) => Do("tap MENU", "tap SAVE", "click 400 700", "type " + name, "tap SAVE LEVEL", "wait 2");

	[Fact]
	public void ArrowsMoveTheCursorToolsCycleAndPlaceAddsOrRemoves() {
		OpenEditor();
		Assert.Equal(new Vector3(1, 0, 0), Cube.transform.position);
		Assert.Equal("lines 12 white", Outline);
		// One frame after Up the cursor is still moving, so it must not yet be at (1,1,0); fifteen
		// frames let it settle.
		Do("tap Up", "wait 1");
		Assert.NotEqual(new Vector3(1, 1, 0), Cube.transform.position);
		Do("wait 15", "tap Left", "wait 15");
		Assert.Equal(new Vector3(0, 1, 0), Cube.transform.position);
		// The outline is white at the start, where (1,0,0) is empty, and red at (0,1,0) once Left
		// has moved the cursor.
		Assert.Equal("lines 12 red", Outline);
		Do("tap Nearer", "wait 15", "tap Down", "wait 15");
		Assert.Equal(new Vector3(0, 0, -1), Cube.position);
		Assert.Null(Ghost);
		// Next tool steps through these twelve names and then back to no ghost, so thirteen taps
		// make one full round.
		string[] tools = { "Key", "Collectable", "Flag", "Walker", "Coin", "Unthemed block", "Breakable block", "Ice block", "Invisible block", "Rabbit", "Hopper", "Corner walker", null };
		foreach (string tool in tools) { Do("tap Next tool"); Assert.Equal(tool, Ghost); }
		Do("tap Previous tool");
		Assert.Equal("Corner walker", Ghost);
		// From Corner walker, two more Previous taps reach Rabbit, and the block placed with that
		// tool must have type 10.
		Do("tap Previous tool", "tap Previous tool", "tap Place", "wait 2");
		Assert.Equal("lines 12 red", Outline);
		Assert.Equal(new Vector3(0, 0, -1), World.CurrentWorld.blocks.Last().Position);
		Assert.Equal(10, World.CurrentWorld.blocks.Last().Type);
		// A second Place on the same cell takes the block away, leaving the level's one starting
		// block and no object-tagged objects.
		Do("tap Place", "wait 2");
		Assert.Equal("lines 12 white", Outline);
		Assert.Single(World.CurrentWorld.blocks);
		Assert.Empty(GameObject.FindGameObjectsWithTag("object"));
		Transform cam = GameObject.Find("Main Camera").transform;
		Vector3 before = cam.position;
		string line = CameraLine;
		// A right-button drag of 300 pixels over 30 frames puts the camera under Axis; after 120
		// frames it is back under EditBox, within 0.1 of where it started.
		Do("drag 400 600 100 600 30 right");
		Assert.NotEqual(line, CameraLine);
		Assert.Equal("Axis", cam.parent.name);
		Do("wait 120");
		Assert.Equal("EditBox", cam.parent.name);
		Assert.True(Vector3.Distance(before, cam.position) < 0.1f);
	}

	[Fact]
	public void NewSaveOpenDeleteAndQuit() {
		OpenEditor();
		// Seven Next tool taps from no tool reach Breakable block (Key is the first), so the saved
		// XML must hold type 7.
		Do("tap Next tool", "tap Next tool", "tap Next tool", "tap Next tool", "tap Next tool", "tap Next tool", "tap Next tool", "tap Place", "wait 2");
		Do("tap MENU", "tap NEW", "wait 1");
		Assert.True(Shows("Save your work before starting a new level?"));
		// CANCEL closes the prompt; YES on the second one leads to the save dialog, uiMode 5.
		Do("tap CANCEL", "tap NEW", "tap YES", "tap SAVE LEVEL", "wait 1");
		Assert.Equal(5, Editor.uiMode);
		// The name holds a space and a percent sign, and both must survive into the file names
		// checked below.
		Do("click 400 700", "type first 5%", "tap SAVE LEVEL", "wait 2");
		Assert.Equal(1, Editor.uiMode);
		byte[] png = File.ReadAllBytes(Path.Combine(data, "first 5%.png"));
		// In a PNG the big-endian width and height fill bytes 16 to 19 and 20 to 23; only the low
		// two bytes of each are read, so 320 is 1 and 64 at bytes 18 and 19.
		Assert.Equal((320, 240), (png[18] << 8 | png[19], png[22] << 8 | png[23]));
		Assert.Contains("<Type>7</Type>", File.ReadAllText(Path.Combine(data, "first 5%.xml")));
		// After the save, NEW asks nothing and clears the level, so uiMode is 0 and no breakable
		// block is left.
		Do("tap NEW", "wait 2");
		Assert.Equal(0, Editor.uiMode);
		Assert.Empty(GameObject.FindGameObjectsWithTag("blockbreakable"));
		Do("tap Place", "wait 2");
		// Saving new work under the same name must ask before it overwrites.
		Save("first 5%");
		Assert.True(Shows("Overwrite first 5%?"));
		// The unsaved block makes OPEN ask to save first; NO then goes straight to the list.
		Do("tap NO", "tap CANCEL", "tap OPEN", "wait 1");
		Assert.True(Shows("Save your work before opening another level?"));
		Do("tap NO", "wait 1", "tap first 5%", "wait 2");
		Assert.Equal(7, World.CurrentWorld.blocks.Last().Type);
		// Objects with a parent are left out of the count.
		Assert.Single(GameObject.FindGameObjectsWithTag("blockbreakable").Where(g => g.transform.parent == null));
		// Each slow drag moves 0.75 pixels a frame (300 pixels over 400 frames), and no delete X
		// may show afterwards.
		Do("tap MENU", "tap OPEN", "wait 1", "drag 600 600 300 600 400", "drag 300 600 500 600 400", "wait 20");
		Assert.DoesNotContain(Screen.Split('\n'), l => l.EndsWith("] X"));
		// This drag takes the default ten frames, 30 pixels a frame, and after it an X shows that
		// can be tapped.
		Do("drag 600 100 300 100", "wait 20", "tap X", "wait 1");
		Assert.True(Shows("Delete first 5%?"));
		Do("tap Yes", "wait 1");
		Assert.False(File.Exists(Path.Combine(data, "first 5%.xml")) || File.Exists(Path.Combine(data, "first 5%.png")));
		// Quitting from the editor menu asks before going back to scene 0.
		Do("tap BACK", "tap QUIT", "wait 1");
		Assert.True(Shows("Quit to the main menu?"));
		Do("tap YES", "wait 2");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void TestPlayReturnsToTheEditorWithTheLevelNameAndSavedFlag() {
		OpenEditor();
		Do("tap Place", "wait 2");
		Save("tried");
		// TEST plays the level in scene 1 from editor.temp.ak47.xml in the data folder; 150 frames
		// pass before the checks.
		Do("tap TEST", "wait 150");
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(File.Exists(Path.Combine(data, "editor.temp.ak47.xml")));
		// Two blocks: the new level's starting block and the one that was placed.
		Assert.Equal(2, World.CurrentWorld.blocks.Count);
		Do("tap MENU", "tap BACK TO EDITOR", "wait 2");
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(2, World.CurrentWorld.blocks.Count);
		// Coming back from the test keeps the saved flag set, so SAVE then shows the name "tried".
		Assert.True(Editor.saved);
		Do("tap MENU", "tap SAVE", "wait 1");
		Assert.True(Shows("tried"));
	}

	[Fact]
	public void SettingsShowTheOverviewAndCycleBackgroundThemeAndTimeLimit() {
		OpenEditor();
		// Overview turns on the wide camera in place of the main one; a click at (400, 250) closes
		// it and returns to uiMode 1.
		Do("tap SETTINGS", "wait 1", "tap Overview", "wait 1");
		Assert.True(GameObject.Find("Wide Camera").GetComponent<Camera>().enabled);
		Assert.False(GameObject.Find("Main Camera").GetComponent<Camera>().enabled);
		Do("click 400 250", "wait 1");
		Assert.Equal(1, Editor.uiMode);
		// One Background tap gives Sunset and one Theme tap gives Wood, which also becomes
		// World.blockMaterial's texture.
		Do("tap MENU", "tap SETTINGS", "wait 1", "tap Background", "tap Theme");
		Assert.True(Shows("Sunset") && Shows("Wood"));
		Assert.Equal("Sunset", GameObject.Find("SkySphere").GetComponent<Renderer>().material.mainTexture.name);
		Assert.Equal("Wood", World.blockMaterial.mainTexture.name);
		// Two more Background taps give Stars, and one more Theme tap gives White.
		Do("tap Background", "tap Background", "tap Theme");
		Assert.True(Shows("Stars") && Shows("White"));
		Assert.True(Shows("2 minutes"));
		// The time limit starts at 2 minutes; seven taps reach None, and one more gives 30
		// seconds.
		for (int i = 0; i < 7; i++) Do("tap Time limit");
		Assert.True(Shows("None"));
		// This fourth Background tap in all comes back to Sunset, which is what the saved file
		// must name.
		Do("tap Time limit", "tap Background");
		Assert.True(Shows("30 seconds"));
		Do("tap SETTINGS");
		Save("set");
		Assert.Contains("<Background>Sunset</Background>", File.ReadAllText(Path.Combine(data, "set.xml")));
		Assert.Contains("<Timeout>30</Timeout>", File.ReadAllText(Path.Combine(data, "set.xml")));
		// Changing the time limit after saving leaves the work unsaved, so QUIT asks to save it
		// first.
		Do("tap MENU", "tap SETTINGS", "tap Time limit", "tap SETTINGS", "tap MENU", "tap QUIT", "wait 1");
		Assert.True(Shows("Save your work before quitting?"));
	}

	[Fact]
	public void TheEditorTutorialPagesThroughNinePages() {
		OpenEditor();
		Do("tap MENU", "tap TUTORIAL", "wait 2");
		Assert.True(Shows("Welcome to the editor"));
		// Eight Next taps take the tutorial from its first page to its ninth, Sharing; Previous
		// goes back to Testing.
		for (int i = 0; i < 8; i++) Do("tap Next", "wait 1");
		Assert.True(Shows("Sharing"));
		Do("tap Previous", "wait 1");
		Assert.True(Shows("Testing"));
		Do("tap Next", "wait 1", "tap Close", "wait 1");
		Assert.Equal(1, Editor.uiMode);
		Do("tap TUTORIAL", "wait 2", "tap Next", "wait 1");
		// On the second page the screen must list a texture control whose text ends in "] 1".
		Assert.Contains(Screen.Split('\n'), l => l.StartsWith("texture") && l.TrimEnd().EndsWith("] 1"));
		Do("tap Previous", "wait 1", "tap Close", "wait 1");
		Assert.Equal(1, Editor.uiMode);
	}

	[Fact]
	public void UploadOnlineAsksToSaveFirstAndAPersonalLevelOpensFromTheGame() {
		OpenEditor();
		// With nothing saved, UPLOAD ONLINE refuses and asks for a save first.
		Do("tap MENU", "tap UPLOAD ONLINE", "wait 1");
		Assert.True(Shows("Save the level before uploading it."));
		Do("tap BACK", "tap MENU", "tap Place", "wait 2");
		Save("mine");
		Do("tap UPLOAD ONLINE", "wait 1");
		// Once the level is saved, the upload hands Retainer online mode 1 and the level's name to
		// load.
		Assert.Equal((1, "mine"), (Retainer.onlineMode, Retainer.levelToLoad));
		Restart();
		PlayPersonal("mine");
		// EDIT from a personal level in play opens scene 2 on that level with its two blocks and
		// its name.
		Do("tap MENU", "tap EDIT", "wait 2");
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(2, World.CurrentWorld.blocks.Count);
		Do("tap MENU", "tap SAVE", "wait 1");
		Assert.True(Shows("mine"));
	}
}
