/*
 * Runs the level editor's menus as an OnGUI state machine keyed on uiMode, where each case draws
 * one screen and its buttons either switch modes or call the world (wc), file (fs) and editor
 * helpers. working marks that a level is open for editing, and saved marks that it matches what
 * was last written; together they decide whether New, Open and Quit first offer to save. Testing
 * and uploading store state on the retainer object (rc) and change scene, and Start reads that
 * state back to resume the edited level. Saving writes the level, then renders a thumbnail through
 * CreatorWideCam, which also resets uiMode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class CreatorMenuScript : MonoBehaviour {
	/// <summary>
	/// OnGUI also handles 4 (delete confirmation) and 6, 7 and 8 (save prompts before New, Open and
	/// Quit). The value -1, set by the tutorial and the wide camera, matches no case, so the menu
	/// draws nothing.
	/// </summary>
	[System.NonSerialized]public int uiMode = 0;
	/*
	 * 0 - In game
	 * 1 - Main menu
	 * 2 - Leave during work confirmation
	 * 3 - Load menu
	 * 5 - Save menu
	 * 9 - Overwrite confirmation
	 * 10 - Online level confirmation
	 * 11 - Settings
	 */
	
	public CreatorTutorialScript tutorial;
	public MenuCommons mc;
	/// <summary>
	/// Half-transparent white, applied in mode 0 so the buttons drawn over the level being edited
	/// are see-through.
	/// </summary>
	Color semi;
	public LanguageServer lang;
	public EditorCube editorCube;
	public FileServer fs;
	public CreatorWideCam cwc;
	public WorldController wc;
	
	string currentFile = string.Empty;
	[System.NonSerialized]public bool saved = false;
	/// <summary>
	/// Mode to go back to when the save screen is cancelled. It is 1 from the main menu, or 6, 7 or
	/// 8 from a prompt, so cancelling reopens that prompt.
	/// </summary>
	int saveReturn = 0;
	
	/// <summary>
	/// Each entry holds a level name at [0] and a second value at [1] that is passed into string 39
	/// in the load list.
	/// </summary>
	private List<string[]> localFiles = new List<string[]>();
	
	RetainerScript rc;
	string tempLoad;
	bool working = false;
	
	string levelDelete = string.Empty;
	int holdDownTime = 0;
	
	/// <summary>
	/// Asset names found under the Resources folders "backgrounds" and "themes"; the settings
	/// screen cycles through them in this order.
	/// </summary>
	List<string> backgrounds = new List<string>();
	List<string> blockThemes = new List<string>();
	
	void Start()
	{
		rc = GameObject.Find("Retainer").GetComponent<RetainerScript>();
		lang.LoadLang();
		// Fills the lists only when they are still empty, so the scan runs at most once per
		// instance.
		if(backgrounds.Count == 0)
		{
			Object[] bgs = Resources.LoadAll("backgrounds");
			for(int i = 0; i < bgs.Length; i++)
			{
				backgrounds.Add(bgs[i].name);
			}
			
			Object[] blts = Resources.LoadAll("themes");
			for(int i = 0; i < blts.Length; i++)
			{
				blockThemes.Add(blts[i].name);
			}
		}
		semi = new Color();
			semi.r = 1;
			semi.g = 1;
			semi.b = 1;
			semi.a = 0.5f;
		
		// After a level test, the test copy is reloaded. LoadWorld sets currentFile to that name
		// and saved to true, so both are overwritten afterwards with the values kept from before
		// the test.
		if(rc.returnToEditor)
		{
			LoadWorld(rc.levelToLoad);
			currentFile = rc.originalName;
			saved = rc.hadBeenSaved;
		} else
		{
			working = false;
			uiMode = 1;
		}
	}
	
	void NewWorld()
	{
		wc.NewWorld();
		uiMode = 0;
		working = true;
		saved = false;
		currentFile = string.Empty;
		editorCube.Move(new Vector3(1f, 0f, 0f));
		editorCube.SetCurrentTool(0);
	}
	
	void LoadMenu()
	{
		mc.ResetScroll();
		localFiles = fs.ListAllPersonalLevels(false);
		uiMode = 3;
	}
	
	void LoadWorld(string name)
	{
		wc.LoadWorld(name, false);
		currentFile = name;
		editorCube.Move(Vector3.zero);
		working = true;
		saved = true;
		uiMode = 0;
	}
	
	/// <summary>
	/// Writes the level, then renders the wide camera into a 320x240 render texture and stores it
	/// as a PNG with the same name as the level in persistentDataPath.
	/// </summary>
	void SaveWorld(string level)
	{
		wc.SaveToPD(level);
		
		cwc.EngageWideCam();
		int captureWidth = 320;
		int captureHeight = 240;
		RenderTexture renTex = new RenderTexture(captureWidth, captureHeight, 24);
		cwc.GetComponent<Camera>().targetTexture = renTex;
		cwc.GetComponent<Camera>().Render();
		Texture2D tex = new Texture2D(captureWidth, captureHeight, TextureFormat.RGB24, false);
		// ReadPixels copies from the active render texture, so it is pointed at renTex for the
		// copy and cleared afterwards. The camera's target is also cleared so the camera draws to
		// the screen again.
		RenderTexture.active = renTex;
		tex.ReadPixels(new Rect(0, 0, captureWidth, captureHeight), 0, 0);
		RenderTexture.active = null;
		cwc.GetComponent<Camera>().targetTexture = null;
		
		Object.Destroy(renTex);
		
		File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, level + ".png"), tex.EncodeToPNG());
		Object.Destroy(tex);
		// Disengaging sets uiMode to 1, so every completed save ends on the main menu. This
		// includes saves started from the New, Open or Quit prompts.
		cwc.DisengageWideCam();
		
		saved = true;
	}
	
	void OnGUI()
	{
		mc.GuiStart();
		
		switch(uiMode)
		{
		case 0:
			
			GUI.color = semi;
			Rect retRect = mc.ButtonRect(0, false); retRect.y += 20;
			if(GUI.Button(retRect, lang.strings[38].ToUpper()))
			{
				uiMode = 1;
			}
			
			//Options button
			if(GUI.Button(mc.ButtonRect(9, false), lang.strings[55].ToUpper()))
			{
				mc.ResetScroll();
				uiMode = 11;
			}
			
			break;
		
		case 1:
			GUI.color = Color.white;
			Rect returnRect = mc.ButtonRect(0, false); returnRect.y += 20;
			// The button call comes first so the button is drawn even when no level is open; it
			// only acts while working.
			if(GUI.Button(returnRect, lang.strings[38].ToUpper()) && working)
			{
				uiMode = 0;
			}
			
			if(working)
			{
				if(GUI.Button(mc.ButtonRect(2, false), lang.strings[56].ToUpper())) // Ez Level Test
				{
					// Saves to a temporary level and records the real file name and saved flag in
					// the retainer, so Start can restore them when the editor scene is loaded
					// again.
					wc.SaveToPD("editor.temp.ak47");
					rc.hadBeenSaved = saved;
					rc.originalName = currentFile;
					rc.returnToEditor = true;
					rc.levelToLoad = "editor.temp.ak47";
					rc.isResource = false;
					Application.LoadLevel(1);
				}
			}
			
			if(GUI.Button(mc.ButtonRect(3, false), lang.strings[36].ToUpper())) // Tutorial
			{
				tutorial.Open();
			}
			
			if(GUI.Button(mc.ButtonRect(4, false), lang.strings[57].ToUpper())) // New
			{
				if(working && !saved)
				{
					uiMode = 6;
				} else
				{
					NewWorld();
				}
			}
			
			if(GUI.Button(mc.ButtonRect(5, false), lang.strings[58].ToUpper())) // Open (Load)
			{
				if(working && !saved)
				{
					uiMode = 7;
				} else
				{
					LoadMenu();
				}
			}
			
			if(working)
			{
				if(GUI.Button(mc.ButtonRect(6, false), lang.strings[59].ToUpper())) // Save
				{
					// uiMode is still 1 here, so Cancel on the save screen returns to the main
					// menu.
					saveReturn = uiMode;
					uiMode = 5;
				}
				
				if(GUI.Button(mc.ButtonRect(7, false), lang.strings[60].ToUpper())) // Upload Online
				{
					// Uploading needs a saved level because the retainer is given currentFile as
					// the name to load. An unsaved level shows notice 10 instead.
					if(saved)
					{
						rc.onlineMode = 1;
						rc.levelToLoad = currentFile;
						Application.LoadLevel(3);
					} else
					{
						uiMode = 10;
					}
				}
			}
			
			if(GUI.Button(mc.ButtonRect(8, false), lang.strings[45].ToUpper())) // Quit
			{
				// Leaving a saved level only asks for confirmation (mode 2). An unsaved one gets
				// the save prompt (mode 8).
				if(saved)
				{
					uiMode = 2;
				} else
				{
					uiMode = 8;
				}
			}
			
			break;
		
		case 2:
			
			mc.DrawLabelWithShadow(mc.topHalf, lang.strings[49], mc.notifyLabel);
			
			if(GUI.Button(mc.ButtonRect(0, true), lang.strings[30].ToUpper()))
			{
				rc.returnToEditor = false;
				Application.LoadLevel(0);
			}
			if(GUI.Button(mc.ButtonRect(1, true), lang.strings[31].ToUpper()))
			{
				uiMode = 1;
			}
			
			break;
		
		case 3:
			mc.contentWidth = 900;
			mc.scrollWidth = 800;
			// The scroll content is one option-button height per listed level.
			mc.contentHeight = mc.optionButtonHeight * localFiles.Count;
			mc.scrollHeight = 1600 - mc.buttonHeight;
			GUI.BeginScrollView(new Rect(0, 0, 800, mc.scrollHeight), mc.scrollPos, new Rect(0, 0, 900, mc.contentHeight), GUIStyle.none, GUIStyle.none);
				
				int lCount = 0;
				foreach(string[] s in localFiles)
				{
					if(s[0].CompareTo(levelDelete) == 0)
					{
						Color trans = new Color();
						trans.r = 1;
						trans.g = 1;
						trans.b = 1;
						// Opacity falls by 0.02 per unit of holdDownTime. For example, 25 gives 1
						// - 0.5 = 0.5, and 0 keeps the entry fully opaque.
						trans.a = 1 - (holdDownTime * 0.02f);
						GUI.color = trans;
					}
					if(mc.OptionsButton(lCount, s[0] + "\n\n" + lang.Format(39, s[1])))
					{
						LoadWorld(s[0]);
					}
					GUI.color = Color.white;
					Rect btnRect = mc.OptionsButtonRect(lCount);
					btnRect.x = 800;
					btnRect.width = 100;
					// A narrow delete button sits at x 800, to the right of the 800-wide list. Its
					// custom style alternates by row parity.
					if(GUI.Button(btnRect, "X", mc.skin.customStyles[(lCount + 1) % 2]))
					{
						levelDelete = s[0];
						uiMode = 4;
					}
					lCount++;
				}
				
			GUI.EndScrollView();
			
			if(GUI.Button(mc.ButtonRect(9, false), lang.strings[7].ToUpper()))
			{
				uiMode = 1;
			}
			
			break;
		
		case 4:
			mc.DrawLabelWithShadow(mc.topHalf, lang.Format(40, levelDelete), mc.notifyLabel);
			
			if(GUI.Button(mc.ButtonRect(0, true), lang.strings[30]))
			{
				// The list is reloaded from disk so the deleted level disappears before the load
				// screen is shown again.
				fs.DeleteLevel(levelDelete);
				localFiles = fs.ListAllPersonalLevels(false);
				levelDelete = string.Empty;
				uiMode = 3;
			}
			if(GUI.Button(mc.ButtonRect(1, true), lang.strings[31]))
			{
				levelDelete = string.Empty;
				uiMode = 3;
			}
			
			break;
		
		case 5:
			
			// The text field edits currentFile directly, so the typed name stays even if Cancel is
			// pressed.
			currentFile = GUI.TextField(mc.ButtonRect(4, false), currentFile);
			
			if(GUI.Button(mc.ButtonRect(5, false), lang.strings[61].ToUpper()))
			{
				// An empty name does nothing. An existing name goes to the overwrite confirmation
				// (mode 9) first.
				if(!string.IsNullOrEmpty(currentFile))
				{
					if(fs.LevelExists(currentFile))
					{
						uiMode = 9;
					} else
					{
						SaveWorld(currentFile);
					}
				}
			}
			if(GUI.Button(mc.ButtonRect(6, false), lang.strings[62].ToUpper()))
				uiMode = saveReturn;
			
			break;
		
		case 6:
			
			mc.DrawLabelWithShadow(mc.topHalf, lang.strings[63], mc.notifyLabel);
			
			if(GUI.Button(mc.ButtonRect(0, true), lang.strings[30].ToUpper()))
			{
				// saveReturn becomes 6, so cancelling the save reopens this prompt. Choosing not
				// to save discards the work and starts a new level.
				saveReturn = uiMode;
				uiMode = 5;
			}
			if(GUI.Button(mc.ButtonRect(1, true), lang.strings[31].ToUpper()))
			{
				NewWorld();
			}
			if(GUI.Button(mc.ButtonRect(2, true), lang.strings[62].ToUpper()))
			{
				uiMode = 1;
			}
			break;
			
		case 7:
			
			mc.DrawLabelWithShadow(mc.topHalf, lang.strings[64], mc.notifyLabel);
			
			if(GUI.Button(mc.ButtonRect(0, true), lang.strings[30].ToUpper()))
			{
				saveReturn = uiMode;
				uiMode = 5;
			}
			if(GUI.Button(mc.ButtonRect(1, true), lang.strings[31].ToUpper()))
			{
				LoadMenu();
			}
			if(GUI.Button(mc.ButtonRect(2, true), lang.strings[62].ToUpper()))
			{
				uiMode = 1;
			}
			break;
			
		case 8:
			
			mc.DrawLabelWithShadow(mc.topHalf, lang.strings[65], mc.notifyLabel);
			
			if(GUI.Button(mc.ButtonRect(0, true), lang.strings[30].ToUpper()))
			{
				// Cancelling this save returns to the quit prompt. Choosing not to save leaves for
				// scene 0 and clears returnToEditor so Start shows the main menu next time.
				saveReturn = uiMode;
				uiMode = 5;
			}
			if(GUI.Button(mc.ButtonRect(1, true), lang.strings[31].ToUpper()))
			{
				rc.returnToEditor = false;
				Application.LoadLevel(0);
			}
			if(GUI.Button(mc.ButtonRect(2, true), lang.strings[62].ToUpper()))
			{
				uiMode = 1;
			}
			break;
		
		case 9:
			
			mc.DrawLabelWithShadow(mc.topHalf, lang.Format(66, currentFile), mc.notifyLabel);
			if(GUI.Button(mc.ButtonRect(0, true), lang.strings[30].ToUpper()))
			{
				// Confirmed overwrite: the existing level with this name is replaced.
				SaveWorld(currentFile);
			}
			if(GUI.Button(mc.ButtonRect(1, true), lang.strings[31].ToUpper()))
			{
				uiMode = 5;
			}
			break;
		
		case 10:
			mc.DrawLabelWithShadow(mc.topHalf, lang.strings[67], mc.notifyLabel);
			if(GUI.Button(mc.ButtonRect(0, true), lang.strings[7].ToUpper()))
			{
				uiMode = 1;
			}
			break;
		
		case 11:
			GUI.color = Color.white;
			// Both widths are 0, so the settings list does not scroll sideways; its four option
			// rows set the content height.
			mc.contentWidth = mc.scrollWidth = 0;
			mc.contentHeight = mc.optionButtonHeight * 4;
			mc.scrollHeight = 1600 - mc.optionButtonHeight;
			GUI.BeginScrollView(new Rect(0, 0, 800, mc.scrollHeight), mc.scrollPos, new Rect(0, 0, 800, mc.contentHeight), GUIStyle.none, GUIStyle.none);
			
			if(mc.OptionsButton(0, "\n" + lang.strings[68] + "\n"))
			{
				// Shows the whole level through the wide camera. A mouse click in
				// CreatorWideCam.Update ends the preview.
				cwc.EngageWideCam();
				
			}
			
			string swatch = wc.CurrentWorld.background;
			if(mc.OptionsButton(1, lang.strings[69] + "\n\n" + swatch))
			{
				// Steps to the next background and wraps to the first. A name missing from the
				// list gives IndexOf -1, so the index becomes 0. For example, with 3 backgrounds
				// and the current one at index 2, 2 + 1 = 3 exceeds 2, so the index goes back to
				// 0.
				int backIndex = backgrounds.IndexOf(wc.CurrentWorld.background) + 1;
				if(backIndex > backgrounds.Count - 1)
					backIndex = 0;
				wc.LoadWorldTexture(backgrounds[backIndex], true);
				
				saved = false;
			}
			
			swatch = wc.CurrentWorld.blockTheme;
			
			if(mc.OptionsButton(2, lang.strings[70] + "\n\n" + swatch))
			{
				int themeIndex = blockThemes.IndexOf(wc.CurrentWorld.blockTheme) + 1;
				if(themeIndex > blockThemes.Count - 1)
					themeIndex = 0;
				
				wc.LoadBlockTheme(blockThemes[themeIndex], true);
				
				saved = false;
			}
			
			// 0 and 120 have their own labels; any other value is shown as a number through string
			// 18.
			switch(wc.CurrentWorld.timeout)
			{
			case 0: swatch = lang.strings[72];
				break;
			case 120: swatch = lang.strings[73];
				break;
			default: swatch = lang.Format(18, wc.CurrentWorld.timeout.ToString());
				break;
			}
			
			if(mc.OptionsButton(3, lang.strings[71] + "\n\n" + swatch))
			{
				// Steps the timeout up by 30 and wraps from 300 back to 0, giving the cycle 0, 30,
				// 60 … 300, 0.
				if(wc.CurrentWorld.timeout == 300)
				{
					wc.CurrentWorld.timeout = 0;
				} else
				{
					wc.CurrentWorld.timeout += 30;
				}
				
				saved = false;
			}
			
			GUI.EndScrollView();
			
			if(GUI.Button(mc.ButtonRect(9, false), lang.strings[55].ToUpper()))
			{
				uiMode = 0;
			}
			
			break;
		}
		
		mc.GuiEnd();
	}
}
