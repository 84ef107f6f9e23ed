/*
 * Drives the game's main menu as a state machine on uiMode: -1 until Start runs, then 0 title, 1
 * language flags, 2 ball skin picker, 3 editor submenu, 4 options, 5 level picker, 6 personal
 * level list, 7 credits and 8 delete prompt. Start normalises stored settings, picks the first
 * screen and launches a background lookup that may change the ShowAds setting. OnGUI draws only
 * the current screen on an 800 by 1600 layout and switches uiMode on button presses, wrapping
 * every frame in mc.GuiStart and mc.GuiEnd. Game launches pass their choices to the Retainer
 * object's RetainerScript before loading another scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuScript : MonoBehaviour {
	/// <summary>
	/// Stays -1 until Start sets it, so OnGUI's switch draws nothing in between.
	/// </summary>
	private int uiMode = -1;

	public Texture2D[] flags;
	public Texture2D[] textures;

	private RetainerScript retainerComp;
	private MenuCommons mc;
	private LanguageServer lang;
	
	private int ballSkinCount;
	private int levelCount;
	private List<string[]> localFiles = new List<string[]>();
	
	private string levelDelete = string.Empty;
	/// <summary>
	/// Each unit lowers the alpha of the row marked for deletion by 0.02.
	/// </summary>
	private int holdDownTime;
	
	private int logoHeight;
	private int logoWidth;
	
	private GUIStyle flagButton;

	/// <summary>
	/// CheckSettings must run before the Language and Framerate reads below, because it fills in
	/// their defaults and migrates older saves.
	/// </summary>
	void Start() {
		mc = GetComponent<MenuCommons>();
		lang = GetComponent<LanguageServer>();
		
		retainerComp = GameObject.Find("Retainer").GetComponent<RetainerScript>();
		
		CheckSettings();
		
		// PlayerPrefs.GetInt returns 0 for a missing key, so 0 means no language has been chosen
		// yet and the flag screen is shown first.
		if (PlayerPrefs.GetInt("Language") == 0) {
			uiMode = 1;
		} else {
			lang.LoadLang();
			uiMode = 0;
		}
		
		Application.targetFrameRate = PlayerPrefs.GetInt("Framerate");
		flagButton = new GUIStyle() { alignment = TextAnchor.MiddleCenter };
		
		StartCoroutine(CheckIfDonated());
	}
	
	/// <summary>
	/// Posts the device identifier and, if the first line of the response is exactly "true", sets
	/// ShowAds to 1, replacing the default of 2 that CheckSettings writes.
	/// </summary>
	IEnumerator CheckIfDonated() {
		WWWForm form = new WWWForm();
		form.AddField("id", SystemInfo.deviceUniqueIdentifier);
		
		WWW www = new WWW("http://donations.example/donate/check.php", form);
		yield return www;
		
		string[] data = www.text.Split(new char[] {'\n'});
		if (data[0] == "true") {
			PlayerPrefs.SetInt("ShowAds", 1);
		}
	}
	
	void Update() {
		// Scales the logo to 900 units high and keeps its aspect ratio, for example a 1024 by 512
		// texture gives a width of 1800, which the title screen centres on x = 400.
		logoHeight = 900;
		logoWidth = (int)(logoHeight * (textures[0].width * 1f / textures[0].height));

		// On the personal level list the content is 900 wide in an 800 wide view, so scrolling is
		// limited to 0..100; once the user lets go, the view snaps 10 units per frame to 100
		// (delete column showing) past the halfway point, or back to 0.
		if (uiMode == 6 && !mc.scrolling) {
			if (mc.scrollPos.x > 50) {
				mc.scrollPos.x = Mathf.MoveTowards(mc.scrollPos.x, 100, 10);
			} else {
				mc.scrollPos.x = Mathf.MoveTowards(mc.scrollPos.x, 0, 10);
			}
		}
	}
	
	/// <summary>
	/// Because a missing key reads as 0, each setting keeps 0 as "unset" and stores real choices as
	/// nonzero values, such as 1 and 2 for on and off; any 0 is replaced with a default here.
	/// </summary>
	void CheckSettings() {
		switch (PlayerPrefs.GetInt("Version")) {
			// Saves with no Version key get UnlockedLevel copied from CurrentLevel before the
			// version is stamped as 123.
			case 0: {
				PlayerPrefs.SetInt("UnlockedLevel", PlayerPrefs.GetInt("CurrentLevel"));
			} break;
			case 120: {} break;
		}
		
		PlayerPrefs.SetInt("Version", 123);
		
		// Keeps the selected level and ball within what is unlocked, so the pickers never open on
		// a locked item.
		if (PlayerPrefs.GetInt("CurrentLevel") > PlayerPrefs.GetInt("UnlockedLevel")) {
			PlayerPrefs.SetInt("CurrentLevel", PlayerPrefs.GetInt("UnlockedLevel"));
		}
		
		if (PlayerPrefs.GetInt("MaxJumpTimeout") == 0) {
			PlayerPrefs.SetInt("MaxJumpTimeout", 60);
		}
		
		if (PlayerPrefs.GetInt("TouchDeadzone") == 0) {
			PlayerPrefs.SetInt("TouchDeadzone", 50);
		}
		
		if (PlayerPrefs.GetInt("Inverted") == 0) {
			PlayerPrefs.SetInt("Inverted", 2);
		}
		
		if (PlayerPrefs.GetInt("BirdseyeView") == 0) {
			PlayerPrefs.SetInt("BirdseyeView", 1);
		}
		
		if (PlayerPrefs.GetInt("Framerate") == 0) {
			PlayerPrefs.SetInt("Framerate", 60);
		}
		
		if (PlayerPrefs.GetInt("Music") == 0) {
			PlayerPrefs.SetInt("Music", 1);
		}
		
		if (PlayerPrefs.GetInt("SFX") == 0) {
			PlayerPrefs.SetInt("SFX", 1);
		}
		
		if (PlayerPrefs.GetInt("Autorotate") == 0) {
			PlayerPrefs.SetInt("Autorotate", 1);
		}
		
		if (PlayerPrefs.GetInt("BallTexture") > PlayerPrefs.GetInt("UnlockedBalls")) {
			PlayerPrefs.SetInt("BallTexture", PlayerPrefs.GetInt("UnlockedBalls"));
		}
		
		if (PlayerPrefs.GetInt("ShowAds") == 0) {
			PlayerPrefs.SetInt("ShowAds", 2);
		}
	}
	
	/// <summary>
	/// Level resources are named "lotus." plus the level number, the same prefix the level picker
	/// counts in the "worlds" resources; isResource tells the loaded scene to read it as a resource
	/// rather than a personal file.
	/// </summary>
	void StartGame() {
		retainerComp.levelToLoad = "lotus." + PlayerPrefs.GetInt("CurrentLevel");
		retainerComp.isResource = true;
		
		retainerComp.restoreTutorial = false;
		retainerComp.returnToEditor = false;
		
		Application.LoadLevel(1);
	}

	void OnGUI() {
		mc.GuiStart();
		
		bool buttonStatus;
		
		string modLabel = string.Empty;
		
		switch (uiMode) {
			case 0: {
				//Title screen
				GUI.DrawTexture(new Rect(400 - logoWidth / 2, -50, logoWidth, logoHeight), textures[0]);
				
				// A player who has never unlocked a level starts straight away; everyone else goes
				// to the ball picker, which needs ballSkinCount filled in first.
				if (GUI.Button(mc.ButtonRect(0, true), lang.strings[0].ToUpper())) {
					if (PlayerPrefs.GetInt("UnlockedLevel") == 0) {
						StartGame();
					} else {
						ballSkinCount = Resources.LoadAll("balltypes").Length;
						
						mc.ResetScroll();
						uiMode = 2;
						mc.special = "BallTexture";
					}
				}
				
				if (GUI.Button(mc.ButtonRect(1, true), lang.strings[1].ToUpper())) {
					uiMode = 3;
				}
				
				if (GUI.Button(mc.ButtonRect(2, true), lang.strings[2].ToUpper())) {
					retainerComp.onlineMode = 0;
					Application.LoadLevel(3);
				}
				
				if (GUI.Button(mc.ButtonRect(3, true), lang.strings[3].ToUpper())) {
					mc.ResetScroll();
					uiMode = 4;
				}
				
				// The footer is tinted with the disabled colour, then the colour is reset so later
				// drawing is unaffected.
				GUI.color = mc.disabledUI;
				GUI.Label(new Rect(0, 0, 800, 1600), lang.Format(41, "@GameDeveloper"), mc.bottomAlignment);
				GUI.color = Color.white;
			} break;
			case 1: {
				// Splits the 1600 unit height evenly between the flags, with 20 units of padding
				// above and below each; for example, 4 flags give rows of 400 and buttons 360 high
				// at y = 20, 420, 820 and 1220.
				int flagHeight = 1600 / flags.Length;
				
				for (int i = 0; i < flags.Length; i ++) {
					if (GUI.Button(new Rect(0, flagHeight * i + 20, 800, flagHeight - 40), flags[i], flagButton)) {
						// Stores i + 1 so that the first flag is not saved as 0, which would read
						// as "no language chosen".
						PlayerPrefs.SetInt("Language", i + 1);
						lang.LoadLang();
						uiMode = 0;
					}
				}
			} break;
			case 2: {
				mc.scrollHeight = mc.contentHeight = 0;
				mc.contentWidth = 800 * ballSkinCount;
				mc.horizontalGraphicWidth = mc.scrollWidth = 800;
				
				GUI.BeginScrollView(mc.topHalf, mc.scrollPos, new Rect(0, 0, mc.contentWidth, 800), GUIStyle.none, GUIStyle.none);
				
				for (int ball = 0; ball < ballSkinCount; ball ++) {
					// The ball nearest the centre is the rounded page index, for example a scroll
					// of 1300 gives round(1.625) = 2; only that ball and its two neighbours are
					// drawn.
					int selectedBall = Mathf.RoundToInt(mc.scrollPos.x / 800);
					
					if (ball >= selectedBall - 1 && ball <= selectedBall + 1) {
						if (ball > PlayerPrefs.GetInt("UnlockedBalls")) {
							GUI.color = mc.disabledUI;
						}
						
						// The atlas holds balls in rows of four cells, each 512 pixels wide and
						// half the texture high; Unity texture coordinates start at the bottom, so
						// ball 5 maps to column 1 of the lower half (v = 1 - 0.5 - 0.5 = 0) and
						// ball 2 to column 2 of the upper half.
						float ratio = 512f / textures[2].width;
						
						GUI.DrawTextureWithTexCoords(new Rect(800 * ball, 0, 800, 800), textures[2], new Rect(ratio * (ball % 4), 1 - Mathf.Floor(ball * 0.25f) * 0.5f - 0.5f, ratio, 0.5f));
	
						GUI.color = Color.white;
						
						if (ball > PlayerPrefs.GetInt("UnlockedBalls")) {
							GUI.DrawTexture(new Rect(800 * ball, 0, 800, 800), textures[1]);
						}
					}
				}
				
				GUI.EndScrollView();
				
				// A locked ball greys out the next two buttons; GUI.Button is evaluated before
				// buttonStatus, so they still draw and take clicks but do nothing.
				if (PlayerPrefs.GetInt("BallTexture") > PlayerPrefs.GetInt("UnlockedBalls")) {
					GUI.color = mc.disabledUI;
					buttonStatus = false;
				} else {
					buttonStatus = true;
				}
				
				if (GUI.Button(mc.ButtonRect(0, true), lang.strings[4].ToUpper()) && buttonStatus) {
					StartGame();
					mc.special = string.Empty;
				}
				
				if (GUI.Button(mc.ButtonRect(1, true), lang.strings[6].ToUpper()) && buttonStatus) {
					// Only resources named with the "lotus." prefix count toward the level
					// picker's width.
					Object[] allLevels = Resources.LoadAll("worlds");
					levelCount = 0;
					
					for (int level = 0; level < allLevels.Length; level ++) {
						if (allLevels[level].name.StartsWith("lotus.")) {
							levelCount ++;
						}
					}
					
					mc.ResetScroll();
					uiMode = 5;
					mc.special = "CurrentLevel";
				}
			
				// Resets the tint so the back button is always drawn at full colour.
				GUI.color = Color.white;
				
				if (GUI.Button(mc.ButtonRect(2, true), lang.strings[7].ToUpper())) {
					uiMode = 0;
					mc.special = string.Empty;
					
					// Leaving the picker with a locked ball selected falls back to the highest
					// unlocked one.
					if (PlayerPrefs.GetInt("BallTexture") > PlayerPrefs.GetInt("UnlockedBalls")) {
						PlayerPrefs.SetInt("BallTexture", PlayerPrefs.GetInt("UnlockedBalls"));
					}
				}
			} break;
			case 3: {
				if (GUI.Button(mc.ButtonRect(0, true), lang.strings[8].ToUpper())) {
					retainerComp.levelToLoad = string.Empty;
					retainerComp.returnToEditor = false;
					Application.LoadLevel(2);
				}
				
				if (GUI.Button(mc.ButtonRect(1, true), lang.strings[9].ToUpper())) {
					localFiles = GetComponent<FileServer>().ListAllPersonalLevels(false);
					mc.ResetScroll();
					uiMode = 6;
				}
				
				if (GUI.Button(mc.ButtonRect(2, true), lang.strings[7].ToUpper())) {
					uiMode = 0;
				}
			} break;
			case 4: {
				//Options
				mc.scrollHeight = 1600 - mc.buttonHeight;
				// Nine option rows (indices 0 to 8) scroll in the area above the back button,
				// which sits at button index 9 outside the scroll view.
				mc.contentHeight = mc.optionButtonHeight * 9;
				
				GUI.BeginScrollView(new Rect(0, 0, 800, mc.scrollHeight), mc.scrollPos, new Rect(0, 0, 800, mc.contentHeight), GUIStyle.none, GUIStyle.none);

				if (mc.OptionsButton(0, "\n" + lang.strings[10] + "\n")) { uiMode = 7; }
				
				if (PlayerPrefs.GetInt("Inverted") == 2) { modLabel = lang.strings[14]; } else { modLabel = lang.strings[15]; }
				if (mc.OptionsButton(1, lang.strings[13] + "\n\n" + modLabel)) {
					if (PlayerPrefs.GetInt("Inverted") == 2) {
						PlayerPrefs.SetInt("Inverted", 1);
					} else {
						PlayerPrefs.SetInt("Inverted", 2);
					}
				}
				
				// The timeout is stored in frames and shown in seconds, for example 90 becomes
				// 1.5; format 17 is used only at 60, where the value is exactly 1.
				double time = PlayerPrefs.GetInt("MaxJumpTimeout") * 1.0 / 60;
				string strTime = time.ToString();
				
				if (PlayerPrefs.GetInt("MaxJumpTimeout") != 60) { modLabel = lang.Format(18, strTime); } else { modLabel = lang.Format(17, strTime); }
				if (mc.OptionsButton(2, lang.strings[16] + "\n\n" + modLabel)) {
					// Steps through 30, 60, 90, 120, 150 and wraps back to 30.
					if (PlayerPrefs.GetInt("MaxJumpTimeout") != 150) {
						PlayerPrefs.SetInt("MaxJumpTimeout", PlayerPrefs.GetInt("MaxJumpTimeout") + 30);
					} else {
						PlayerPrefs.SetInt("MaxJumpTimeout", 30);
					}
				}
				
				switch (PlayerPrefs.GetInt("Autorotate")) {
					case 1: { modLabel = lang.strings[11].ToUpper(); } break;
					case 2: { modLabel = lang.strings[20]; } break;
					case 3: { modLabel = lang.strings[21]; } break;
					case 4: { modLabel = lang.strings[22]; } break;
				}
				

				// Cycles through modes 1 to 4 and then applies the new value via
				// retainerComp.SetAutorotate.
				if (mc.OptionsButton(3, lang.strings[19] + "\n\n" + modLabel)) {
					if (PlayerPrefs.GetInt("Autorotate") == 4) {
						PlayerPrefs.SetInt("Autorotate", 1);
					} else {
						PlayerPrefs.SetInt("Autorotate", PlayerPrefs.GetInt("Autorotate") + 1);
					}
					
					retainerComp.SetAutorotate();
				}
				
				if (PlayerPrefs.GetInt("BirdseyeView") == 1) { modLabel = lang.strings[12].ToUpper(); } else { modLabel = lang.strings[11].ToUpper(); }
				if (mc.OptionsButton(4, lang.strings[23] + "\n\n" + modLabel)) {
					if (PlayerPrefs.GetInt("BirdseyeView") == 1) {
						PlayerPrefs.SetInt("BirdseyeView", 2);
					} else {
						PlayerPrefs.SetInt("BirdseyeView", 1);
					}
				}
				
				switch (PlayerPrefs.GetInt("Framerate")) {
					case 30: { modLabel = lang.strings[25]; } break;
					case 60: { modLabel = lang.strings[26]; } break;
				}
								
				if (mc.OptionsButton(5, lang.strings[24] + "\n\n" + modLabel)) {
					// Toggles between 30 and 60 and applies the new rate immediately; any other
					// stored value is left unchanged.
					switch (PlayerPrefs.GetInt("Framerate")) {
						case 30: PlayerPrefs.SetInt("Framerate", 60); break;
						case 60: PlayerPrefs.SetInt("Framerate", 30); break;
					}
					Application.targetFrameRate = PlayerPrefs.GetInt("Framerate");
				}
				
				if (PlayerPrefs.GetInt("Music") == 1) { modLabel = lang.strings[11].ToUpper(); } else { modLabel = lang.strings[12].ToUpper(); }
				if (mc.OptionsButton(6, lang.strings[27] + "\n\n" + modLabel)) {
					if (PlayerPrefs.GetInt("Music") == 1) {
						PlayerPrefs.SetInt("Music", 2);
					} else {
						PlayerPrefs.SetInt("Music", 1);
					}
				}
				
				if (PlayerPrefs.GetInt("SFX") == 1) { modLabel = lang.strings[11].ToUpper(); } else { modLabel = lang.strings[12].ToUpper(); }
				if (mc.OptionsButton(7, lang.strings[28] + "\n\n" + modLabel)) {
					if (PlayerPrefs.GetInt("SFX") == 1) {
						PlayerPrefs.SetInt("SFX", 2);
					} else {
						PlayerPrefs.SetInt("SFX", 1);
					}
				}

				if (mc.OptionsButton(8, "\n" + lang.strings[29] + "\n")) { uiMode = 1; }

				GUI.EndScrollView();

				if (GUI.Button(mc.ButtonRect(9, false), lang.strings[7].ToUpper())) {
					uiMode = 0;
				}
				
				// The options screen scrolls only vertically, so the horizontal sizes are cleared.
				mc.contentWidth = 0;
				mc.scrollWidth = 0;
			} break;
			case 5: {
				mc.scrollHeight = mc.contentHeight = 0;
				mc.horizontalGraphicWidth = mc.scrollWidth = 800;
				mc.contentWidth = 800 * levelCount;
				
				GUI.BeginScrollView(mc.topHalf, mc.scrollPos, new Rect(0, 0, mc.contentWidth, 800), GUIStyle.none, GUIStyle.none);
				
				for (int level = 0; level < levelCount; level ++) {
					// Same windowing as the ball picker: only the centred level and its neighbours
					// are drawn.
					int selectedLevel = Mathf.RoundToInt(mc.scrollPos.x / 800);
					
					if (level >= selectedLevel - 1 && level <= selectedLevel + 1) {
						if (level > PlayerPrefs.GetInt("UnlockedLevel")) {
							GUI.color = mc.disabledUI;
						}
						// The level atlas is an 8 by 8 grid of 0.125 cells read from the top; for
						// example, level 10 is column 2, row 1, giving u = 0.25 and v = 1 - 0.125
						// - 0.125 = 0.75.
						GUI.DrawTextureWithTexCoords(new Rect(800 * level, 100, 800, 600), textures[3], new Rect((level % 8) * 0.125f, 1 - Mathf.Floor(level * 0.125f) * 0.125f - 0.125f, 0.125f, 0.125f));
	
						GUI.color = Color.white;
						
						if (level > PlayerPrefs.GetInt("UnlockedLevel")) {
							GUI.DrawTexture(new Rect(800 * level, 0, 800, 800), textures[1]);
						}
					}
				}
				
				GUI.EndScrollView();
				
				if (PlayerPrefs.GetInt("CurrentLevel") == 0) {
					modLabel = lang.strings[36];
				} else {
					modLabel = lang.Format(37, PlayerPrefs.GetInt("CurrentLevel").ToString());
				}
				
				if (PlayerPrefs.GetInt("CurrentLevel") > PlayerPrefs.GetInt("UnlockedLevel")) {
					GUI.color = mc.disabledUI;
					buttonStatus = false;
				} else {
					buttonStatus = true;
				}
				
				string time = string.Empty;
				
				// Per-level statistics are read from keys built as "Level" + number + "Time",
				// "Score" or "Completed".
				int lvlTime = PlayerPrefs.GetInt("Level" + PlayerPrefs.GetInt("CurrentLevel") + "Time");
				if (lvlTime == 1) { time = lang.Format(17, lvlTime.ToString()); } else { time = lang.Format(18, lvlTime.ToString()); }
				
				Rect buttonRect = mc.ButtonRect(0, true);
				buttonRect.height *= 2.6f;
				// The label spans 2.6 button heights, so the play button goes at index 2 rather
				// than 1; the Completed value is multiplied by 0.1, so a stored 75 shows as 7.5.
				mc.DrawLabelWithShadow(buttonRect, lang.Format(5, modLabel) + "\n\n" + lang.Format(133, PlayerPrefs.GetInt("Level" + PlayerPrefs.GetInt("CurrentLevel") + "Score").ToString()) + "\n" + lang.Format(137, (PlayerPrefs.GetInt("Level" + PlayerPrefs.GetInt("CurrentLevel") + "Completed") * 0.1f).ToString("G7")) + "\n" + lang.Format(138, time + "\n"), mc.skin.label);
				
				if (GUI.Button(mc.ButtonRect(2, true), lang.strings[35].ToUpper()) && buttonStatus) {
					StartGame();
					mc.special = string.Empty;
				}
				
				GUI.color = Color.white;
			
				// Going back returns to the ball picker and clamps a locked level choice to the
				// highest unlocked one.
				if (GUI.Button(mc.ButtonRect(3, true), lang.strings[7].ToUpper())) {
					uiMode = 2;
					mc.special = "BallTexture";
					
					if (PlayerPrefs.GetInt("CurrentLevel") > PlayerPrefs.GetInt("UnlockedLevel")) {
						PlayerPrefs.SetInt("CurrentLevel", PlayerPrefs.GetInt("UnlockedLevel"));
					}
				}
			} break;
			case 6: {
				mc.contentWidth = 900;
				mc.scrollWidth = 800;
				mc.scrollHeight = 1600 - mc.buttonHeight;
				// Each entry in localFiles is an array whose element 0 is the level name, used for
				// loading and deleting, and whose element 1 is shown through format 39.
				mc.contentHeight = mc.optionButtonHeight * localFiles.Count;
				
				GUI.BeginScrollView(new Rect(0, 0, 800, mc.scrollHeight), mc.scrollPos, new Rect(0, 0, 900, mc.contentHeight), GUIStyle.none, GUIStyle.none);
			
				for (int i = 0; i < localFiles.Count; i ++) {
					// Fades the row of the level named in levelDelete; the alpha reaches 0 when
					// holdDownTime is 50.
					if (localFiles[i][0].CompareTo(levelDelete) == 0) {
						GUI.color = new Color() {
							r = 1,
							g = 1,
							b = 1,
							a = 1 - holdDownTime * 0.02f
						};
					}
					
					if (mc.OptionsButton(i, localFiles[i][0] + "\n\n" + lang.Format(39, localFiles[i][1]))) {
						retainerComp.returnToEditor = false;
						retainerComp.levelToLoad = localFiles[i][0];
						retainerComp.isResource = false;
						Application.LoadLevel(1);
					}
					
					GUI.color = Color.white;
					
					// The delete button sits in the extra 100 units at x = 800, visible only after
					// scrolling right, and alternates between two custom styles by row parity.
					Rect deleteRect = mc.OptionsButtonRect(i);
					deleteRect.x = 800;
					deleteRect.width = 100;
					if (GUI.Button(deleteRect, "X", mc.skin.customStyles[(i + 1) % 2])) {
						levelDelete = localFiles[i][0];
						uiMode = 8;
					}
				}
				
				GUI.EndScrollView();
			
				if (GUI.Button(mc.ButtonRect(9, false), lang.strings[7].ToUpper())) {
					uiMode = 3;
				}
			} break;
			case 7: {
				// Any tap on the full-screen credits text returns to the options screen.
				if (GUI.Button(new Rect(0, 0, 800, 1600), lang.Format(41, "@GameDeveloper") + "\n\n\n\n" + lang.strings[32] + ":\n\nJane Developer\n\n\n\n" + lang.strings[33] + ":\n\nJohn Composer\n\n\n\n" + lang.strings[34] + ":\n\nJane Developer\n\n\n\nwww.developer.example/game", mc.skin.customStyles[0])) {
					uiMode = 4;
				}
			} break;
			case 8: {
				//Menu - Delete level prompt
				mc.DrawLabelWithShadow(mc.topHalf, lang.Format(40, levelDelete), mc.notifyLabel);
				
				if (GUI.Button(mc.ButtonRect(0, true), lang.strings[30].ToUpper())) {
					// After deleting, the list is rebuilt and levelDelete is cleared, so no row on
					// the list keeps the fade.
					GetComponent<FileServer>().DeleteLevel(levelDelete);
					localFiles = GetComponent<FileServer>().ListAllPersonalLevels(false);
					levelDelete = string.Empty;
					
					uiMode = 6;
				}
				
				if (GUI.Button(mc.ButtonRect(1, true), lang.strings[31].ToUpper())) {
					levelDelete = string.Empty;
					uiMode = 6;
				}
			} break;
		}
		
		mc.GuiEnd();
	}
}
