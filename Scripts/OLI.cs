/*
 * Runs the online map-sharing screen: on start it checks the server connection and logs in with
 * stored credentials, Facebook or a new account, then lets the user browse, search, view, rate,
 * download, upload, edit and delete maps. Every server request goes through Open, which posts a
 * form and leaves the reply split into lines in wwwresult; callers treat wwwresult[0] == "true" as
 * success. SetErrorMessage reuses the same list to hold the text that the error and success
 * screens show. The integer uiMode picks the screen OnGUI draws, and errorReturn holds the screen
 * that OK, Back and Cancel buttons go back to. Coroutines set uiMode to 0, a spinner, while they
 * wait, and FixedUpdate counts how long it stays there. A "Retainer" object, when present, carries
 * a requested online action in and the level chosen to play out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class OLI : MonoBehaviour {
	//BASIC VARIABLES
	public MenuCommons scroller;
	public LanguageServer lang;
	/// <summary>
	/// Found by name in Start and may stay null; every use checks it first.
	/// </summary>
	RetainerScript retainerComp;
	/// <summary>
	/// Lines of the last server reply, or a single message put there by SetErrorMessage; index 0 is
	/// the status or the text to display.
	/// </summary>
	List<string> wwwresult = new List<string>();
	/// <summary>
	/// mapLoc is the base address from the handshake reply, prefixed to a map id plus ".xml" or
	/// ".png"; socialdpname is the name greeted on the main menu.
	/// </summary>
	string mapLoc, socialdpname;
	/// <summary>
	/// Entries from FileServer; index 0 becomes the upload id and index 1 is shown in parentheses
	/// after it.
	/// </summary>
	List<string[]> localFiles = new List<string[]>();
	List<MapButton> mapList = new List<MapButton>();
	bool downloading, moreMaps;
	/// <summary>
	/// errorReturn of -1 makes the error screen's OK reload scene 0; loadingTimeout counts fixed
	/// steps spent in mode 0; loadingProgress of -1 hides the percentage.
	/// </summary>
	int errorReturn = -1, loadingTimeout = 0, uiMode = 0, loadingProgress = -1;
	//PublishInfo
	string[] inputStrings = new string[4];
	/// <summary>
	/// The last list query is remembered so the page buttons can repeat it with a new start.
	/// </summary>
	string currentMapListCriteria, uploadId;
	int currentMapListStart;
	/// <summary>
	/// Map that view, vote, stat, edit and delete requests act on; null while in the upload form
	/// means a new upload rather than an edit.
	/// </summary>
	MapButton selectedMap;
	//Skins
	public Texture2D[] plates;
	public GUISkin skin;

	IEnumerator Start() {
		lang.LoadLang();
		// Empty strings rather than null, so the text fields and the length and compare checks
		// have a value to work on.
		for(int i = 0; i < inputStrings.Length; i++) { inputStrings[i] = string.Empty; }
		if(GameObject.Find("Retainer") != null) {
			retainerComp = GameObject.Find("Retainer").GetComponent<RetainerScript>();
		}
		GameObject.Find("SkySphere").GetComponent<Renderer>().material.mainTexture = Resources.Load("backgrounds/honey") as Texture2D;
		//Test connection first
		WWWForm form = new WWWForm();
		form.AddField("mode", "testcon");
		// Waits until Open has filled wwwresult with the reply.
		yield return StartCoroutine(Open(form));
		if(wwwresult[0] == "true") {
			if(wwwresult[1] == "iidesuyo") {
				mapLoc = wwwresult[2];
			} else {
				SetErrorMessage("Failed secure handshake");
				ThrowError(-1);
				yield break;
			}
		} else {
			ThrowError(-1);
			yield break;
		}
		// No stored username opens the login screen; the "FB" password marker restarts the
		// Facebook SDK, which calls CallFBLogin once ready; otherwise the stored credentials are
		// sent.
		if(PlayerPrefs.GetString("RolanetUsername") == string.Empty) {
			uiMode = 2;
		} else if(PlayerPrefs.GetString("RolanetPassword") == "FB") {
			FB.Init(this.CallFBLogin, this.OnHideUnity);
		} else {
			StartCoroutine(Login());
		}
	}


	/// <summary>
	/// Callback of the graph request for the user's name: the JSON reply's "name" becomes the
	/// display name before logging in to the server. An error returns to the login screen.
	/// </summary>
	void NameRetrieve(FBResult result) {
		if(result.Error == null) {
			var dict = Facebook.MiniJSON.Json.Deserialize(result.Text) as IDictionary;
			socialdpname = dict["name"].ToString();
			StartCoroutine(Login());
		} else {
			SetErrorMessage(lang.Format(129, result.Error));
			ThrowError(2);
		}
	}


	/// <summary>
	/// Callback of FB.Login; only an empty error plus a logged-in state continues, anything else
	/// shows an error that returns to the login screen.
	/// </summary>
	void AuthCallback (FBResult result) {
		if (string.IsNullOrEmpty (result.Error)) {
			if(FB.IsLoggedIn) {
				FacebookInternalLogin();
			} else {
				SetErrorMessage("Unknown Facebook Login Error");
				ThrowError(2);
			}
		} else {
			SetErrorMessage(result.Error);
			ThrowError(2);
		}
	}


	void FacebookInternalLogin() {
		//Login to rolAnet now, since they're functionally the same
		PlayerPrefs.SetString("RolanetUsername", FB.UserId);
		// The "FB" marker sends the next Start down the Facebook path, and makes Login send a
		// display name as well.
		PlayerPrefs.SetString("RolanetPassword", "FB");
		FB.API("me?fields=name", Facebook.HttpMethod.GET, NameRetrieve);
	}


	/// <summary>
	/// Passed to FB.Init as the callback run once the SDK is ready.
	/// </summary>
	void CallFBLogin() {
		if(FB.IsLoggedIn) {
			FacebookInternalLogin();
		} else {
			FB.Login(string.Empty, AuthCallback);
		}
	}


	/// <summary>
	/// Pauses game time while the SDK overlay hides the game and restores it when shown again.
	/// </summary>
	void OnHideUnity(bool isGameShown) {
		if (!isGameShown) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// The stored password is either the SHA-1 hex from the sign-in or account screens or the "FB"
	/// marker, and it is sent as it is. On success the success message shows for 2.5 s before
	/// EnterOnline; failure returns to the sign-in screen.
	/// </summary>
	IEnumerator Login() {
		uiMode = 0;
		WWWForm form = new WWWForm();
		form.AddField("mode", "login");
		form.AddField("username", PlayerPrefs.GetString("RolanetUsername"));
		form.AddField("password", PlayerPrefs.GetString("RolanetPassword"));
		form.AddField("language", PlayerPrefs.GetInt("Language"));
		form.AddField("platform", "android");
		// For Facebook users the name read by NameRetrieve goes to the server; for others the
		// username doubles as the display name.
		if(PlayerPrefs.GetString("RolanetPassword") == "FB") {
			form.AddField("displayname", socialdpname);
		} else {
			socialdpname = PlayerPrefs.GetString("RolanetUsername");
		}
		yield return StartCoroutine(Open(form));
		if(wwwresult[0] == "true") {
			yield return StartCoroutine(ThrowSuccess(lang.strings[91]));
			//Check if we need to do anything
			EnterOnline();
		} else {
			ThrowError(3);
		}
	}


	/// <summary>
	/// onlineMode 1 opens the upload prompt for the retainer's level; 2 lists maps for "solo." plus
	/// that level, which ListMaps then opens directly; anything else, or no retainer, goes to the
	/// main menu.
	/// </summary>
	void EnterOnline() {
		if(retainerComp != null) {
			switch(retainerComp.onlineMode) {
				case 1:
					uploadId = retainerComp.levelToLoad;
					uiMode = 9;
					break;
				case 2:
				StartCoroutine(ListMaps("solo." + retainerComp.levelToLoad, 0));
				retainerComp.levelToLoad = string.Empty;
					break;
				default:
					StartCoroutine(GoHome());
					break;
			}
		} else {
			StartCoroutine(GoHome());
		}
	}

	IEnumerator GetPersonalVotingStats() {
		WWWForm form = new WWWForm();
		form.AddField("mode", "getvotes");
		form.AddField("username", PlayerPrefs.GetString("RolanetUsername"));
		form.AddField("mapid", selectedMap.id);
		yield return StartCoroutine(Open(form));
		if(wwwresult[0] == "true") {
			for(int i = 0; i < wwwresult.Count; i++) {
				print(wwwresult[i]);
			}
			selectedMap.userRating = int.Parse(wwwresult[1]);
		} else {
			selectedMap.userRating = -2;
		}
	}

	/// <summary>
	/// Saves the map under its "'name' by displayname.xml" file name; once that file exists, the
	/// view screen shows play and vote buttons instead of download. A path outside the data folder
	/// stops silently. A failed request is only printed, and downloading is cleared either way.
	/// </summary>
	IEnumerator DownloadMap(MapButton info) {
		string targetPath = DataFolderPath(GenerateDownloadName(info.name, info.displayname));
		if(targetPath == null) {
			yield break;
		}
		downloading = true;
		if(info.author != PlayerPrefs.GetString("RolanetUsername")) {
			// Started without waiting, so the stat update runs alongside the download and counts
			// only other people's maps.
			StartCoroutine(IncreaseStat("downloads"));
		}
		WWW downloader = new WWW(mapLoc + info.id + ".xml");
		yield return downloader;
		if(downloader.error == null) {
			byte[] data = downloader.bytes;
			File.WriteAllBytes(targetPath, data);
		} else {
			print(downloader.error);
		}
		downloading = false;
	}


	/// <summary>
	/// Returns null unless the resolved path lies inside the persistent data folder. For example, a
	/// name holding "../x.xml" resolves to the folder's parent and fails the prefix test. Trailing
	/// separators are trimmed so base plus one separator is the exact prefix; the comparison is
	/// ordinal.
	/// </summary>
	string DataFolderPath(string fileName) {
		string baseDir = Path.GetFullPath(Application.persistentDataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		string fullPath = Path.GetFullPath(Application.persistentDataPath + "/" + fileName);
		if(!fullPath.StartsWith(baseDir + Path.DirectorySeparatorChar, StringComparison.Ordinal)) {
			return null;
		}
		return fullPath;
	}


	/// <summary>
	/// Example: name "Hill", author "bob" gives "'Hill' by bob.xml". Callers pass the display name
	/// as author, and the same string is used for saving, for the existence checks and, minus
	/// ".xml", as the level to play.
	/// </summary>
	string GenerateDownloadName(string name, string author) {
		return "'" + name + "' by " + author + ".xml";
	}

	/// <summary>
	/// Validation runs in order, so later checks override earlier ones: a mismatch gives 2, a
	/// matched password under 5 characters gives 3, and any empty field gives 1 over both. For
	/// example "abc"/"abc" gives 3, which falls to the default message.
	/// </summary>
	IEnumerator CreateAccount() {
		uiMode = 0;
		int error = 0;
		if(inputStrings[1].CompareTo(inputStrings[2]) != 0) { error = 2; }
		if(error != 2 && inputStrings[1].Length < 5) { error = 3; }
		// Covers username, password and confirmation.
		for(int i = 0; i < 3 ; i++) {
			if(string.IsNullOrEmpty(inputStrings[i])) { error = 1; }
		}
		switch(error) {
			case 0:
				WWWForm form = new WWWForm();
				form.AddField("mode", "newaccount");
				form.AddField("username", inputStrings[0]);
				// The server gets the SHA-1 hex and the same hex is stored below, so later logins
				// send a matching value.
				form.AddField("password", SHA1sum(inputStrings[1]));
				yield return StartCoroutine(Open(form));
				if(wwwresult[0] == "true") {
					yield return StartCoroutine(ThrowSuccess(lang.strings[92]));
					PlayerPrefs.SetString("RolanetUsername", inputStrings[0]);
					PlayerPrefs.SetString("RolanetPassword", SHA1sum(inputStrings[1]));
					socialdpname = inputStrings[0];
					EnterOnline();
				} else {
					ThrowError(2);
				}
				break;
			case 1:
				SetErrorMessage(lang.strings[93]);
				ThrowError(2);
				break;
			case 2:
				SetErrorMessage(lang.strings[94]);
				ThrowError(2);
				break;
			default:
				SetErrorMessage(lang.strings[95]);
				ThrowError(2);
				break;
		}
	}

	/// <summary>
	/// Shows the spinner for one second, then the main menu.
	/// </summary>
	IEnumerator GoHome() {
		uiMode = 0;
		yield return new WaitForSeconds(1f);
		uiMode = 4;
	}

	/// <summary>
	/// -1 marks the vote pending, which disables both vote buttons and draws spinners over them;
	/// the vote is read back from the server after the stat post finishes.
	/// </summary>
	IEnumerator ChangeRating(string rating) {
		selectedMap.userRating = -1;
		yield return StartCoroutine(IncreaseStat(rating));
		StartCoroutine(GetPersonalVotingStats());
	}

	/// <summary>
	/// The reply is "true", then one line per map starting with "map", then a terminator line that
	/// is "more" when a further page exists.
	/// </summary>
	IEnumerator ListMaps(string criteria, int start) {
		uiMode = 0;
		WWWForm form = new WWWForm();
		form.AddField("mode", "listmaps");
		form.AddField("criteria", criteria);
		currentMapListCriteria = criteria;
		form.AddField("start", start);
		currentMapListStart = start;
		form.AddField("username", PlayerPrefs.GetString("RolanetUsername"));
		yield return StartCoroutine(Open(form));
		if(wwwresult[0] == "true") {
			mapList.Clear();
			loadingProgress = 0;
			int mapCount = 1;
			for(int i = 1; i < wwwresult.Count; i++) {
				if(wwwresult[i].Length >= 3 && wwwresult[i].Substring(0,3) == "map") {
					mapCount++;
				} else {
					if(wwwresult[i] == "more") {
						moreMaps = true;
					} else {
						moreMaps = false;
					}
					i = wwwresult.Count;
				}
			}
			for(int i = 1; i < mapCount; i++) {
				// Fields: 1 name, 2 description, 3 author, 4 display name, 5 id, 6 to 9 views,
				// downloads, ups, downs. Commas inside text arrive as "&comma;" so the split stays
				// aligned.
				string[] mapInfo = wwwresult[i].Split(',');
				//Make element for this
				MapButton newmap = new MapButton();
				newmap.name = CSVDecode(mapInfo[1]);
				newmap.desc = CSVDecode(mapInfo[2]);
				newmap.GenerateShortDesc(50);
				newmap.author = CSVDecode(mapInfo[3]);
				newmap.displayname = CSVDecode(mapInfo[4]);
				newmap.id = mapInfo[5];
				newmap.views = int.Parse(mapInfo[6]);
				newmap.downloads = int.Parse(mapInfo[7]);
				newmap.ups = int.Parse(mapInfo[8]);
				newmap.downs = int.Parse(mapInfo[9]);
				// Pending until the view screen asks for the user's vote.
				newmap.userRating = -1;
				// Thumbnails load one at a time, updating the percentage each frame. Example: 4
				// maps (mapCount 5), i = 2, thumbnail half done gives 100 × (1/4 + 0.5/4) = 37.5,
				// rounded to 38. mapCount is at least 2 inside the loop, so the divisor is never
				// zero.
				WWW getThumb = new WWW(mapLoc + newmap.id + ".png");
				while(!getThumb.isDone) {
					loadingProgress = Mathf.RoundToInt(100f * (
                                        ((i - 1) * 1.0f / (mapCount - 1)) +
                                        (getThumb.progress / (mapCount - 1))
                                    ));
					yield return null;
				}
				// A failed thumbnail leaves it null and the map is still listed.
				if(getThumb.error == null) {
					newmap.thumbnail = getThumb.texture;
				} else {
					print(getThumb.error);
				}
				mapList.Add(newmap);
			}
			scroller.ResetScroll();
			// The auto-open requested by EnterOnline is cleared first so it only happens once; the
			// first map opens with the main menu as its return screen.
			if(retainerComp != null && retainerComp.onlineMode == 2) {
				retainerComp.onlineMode = 0;
				if(mapList.Count > 0) {
					ViewMap(4, mapList[0]);
				} else {
					uiMode = 11;
				}
			} else {
				uiMode = 11;
			}
			loadingProgress = -1;
		} else {
			ThrowError(errorReturn);
		}
	}

	/// <summary>
	/// With no selected map it is a new upload of the level's .xml and .png from the data folder;
	/// otherwise an edit sending only title and description for that map id. A new upload ends at
	/// the main menu, an edit at the user's own list.
	/// </summary>
	IEnumerator Upload() {
		uiMode = 0;
		WWWForm form = new WWWForm();
		if(selectedMap == null) {
			form.AddField("mode", "uploadmap");
			form.AddBinaryData("mapdata", File.ReadAllBytes(Application.persistentDataPath + "/" + uploadId + ".xml"));
			form.AddBinaryData("mapthumb", File.ReadAllBytes(Application.persistentDataPath + "/" + uploadId + ".png"));
		} else {
			form.AddField("mode", "editmap");
			form.AddField("mapid", selectedMap.id);
		}
		form.AddField("maptitle", inputStrings[0]);
		form.AddField("mapdesc", inputStrings[1]);
		form.AddField("username", PlayerPrefs.GetString("RolanetUsername"));
		yield return StartCoroutine(Open(form));
		if(wwwresult[0] == "true") {
			if(selectedMap == null) {
				yield return StartCoroutine(ThrowSuccess(lang.strings[96]));
				StartCoroutine(GoHome());
			} else {
				yield return StartCoroutine(ThrowSuccess(lang.strings[97]));
				StartCoroutine(ListMaps("mine", 0));
			}
		} else {
			ThrowError(7);
		}
	}

	/// <summary>
	/// Deletes selectedMap by id and reloads the user's own list; failure returns to the map list
	/// screen (11).
	/// </summary>
	IEnumerator DeleteMap() {
		uiMode = 0;
		WWWForm form = new WWWForm();
		form.AddField("mode", "deletemap");
		form.AddField("mapid", selectedMap.id);
		yield return StartCoroutine(Open(form));
		if(wwwresult[0] == "true") {
			yield return StartCoroutine(ThrowSuccess(lang.strings[98]));
			StartCoroutine(ListMaps("mine", 0));
		} else {
			ThrowError(11);
		}
	}


	/// <summary>
	/// returnAddr becomes the screen the Back button goes to. The user's vote is fetched only for
	/// maps already downloaded, since vote buttons only appear then; views are counted only for
	/// other people's maps.
	/// </summary>
	void ViewMap(int returnAddr, MapButton info) {
		scroller.ResetScroll();
		errorReturn = returnAddr;
		selectedMap = info;
		uiMode = 13;
		if(File.Exists(Application.persistentDataPath + "/" + GenerateDownloadName(selectedMap.name, selectedMap.displayname))) {
			StartCoroutine(GetPersonalVotingStats());
		}
		if(info.author != PlayerPrefs.GetString("RolanetUsername")) {
			StartCoroutine(IncreaseStat("views"));
		}
	}

	/// <summary>
	/// Clearing the stored credentials makes the next Start open the login screen; the spinner
	/// shows for 2 s first.
	/// </summary>
	IEnumerator Logout() {
		uiMode = 0;
		PlayerPrefs.SetString("RolanetUsername", string.Empty);
		PlayerPrefs.SetString("RolanetPassword", string.Empty);
		for(int i = 0; i < inputStrings.Length; i++) {
			inputStrings[i] = string.Empty;
		}
		if(FB.IsLoggedIn) {
			FB.Logout();
		}
		yield return new WaitForSeconds(2);
		uiMode = 2;
	}

	/// <summary>
	/// At the default fixed timestep of 0.02 s, the 450 steps checked in OnGUI are about 9 s of
	/// loading.
	/// </summary>
	void FixedUpdate() {
		if(uiMode == 0) {
			loadingTimeout++;
		} else {
			loadingTimeout = 0;
		}
	}

	void OnGUI() {
		//Apply Skins
		GUI.skin = skin;
		Rect interfaceRect = new Rect();
		float fontSize;
		int contentHeight = 0, scrollHeight = 0;
		// Landscape uses a 10:16 panel 90% of the screen high; for example a 1080-high screen
		// gives 972/16 = 60 by integer division, times 10, so 600 wide, and a font size of 600 ×
		// 0.0625 = 37.5. Portrait uses 95% of the screen with the font at 4% of its height.
		if(Screen.width > Screen.height) {
			//Landscape Mode
			int width = (PH(0.9)/16) * 10;
			int x = (int) (PW(0.5) - width * 0.5f);
			interfaceRect = new Rect(x, PH(1 - 0.9)/2, width, PH(0.9));
			fontSize = interfaceRect.width * 0.0625f;
		} else {
			interfaceRect = new Rect(PW(1 - 0.95)/2, PH(1 - 0.95)/2, PW(0.95), PH(0.95));
			fontSize = interfaceRect.height * 0.04f;
		}
		//Apply font sizes
		GUIStyle leftAlignStyle = skin.label;
		skin.textArea.fontSize = skin.textField.fontSize = skin.button.fontSize = leftAlignStyle.fontSize = Mathf.RoundToInt(fontSize);
		GUIStyle mybtn = skin.button;
		int pade = Mathf.RoundToInt(fontSize * 0.5f);
		mybtn.padding = skin.textField.padding = new RectOffset(pade, pade, pade, pade);
		//Draw Background
		GUI.DrawTexture(new Rect(interfaceRect.x - interfaceRect.width * 0.025f, interfaceRect.y - interfaceRect.height * 0.025f, interfaceRect.width * 1.05f, interfaceRect.height * 1.05f), plates[0]);
		// A copy, so the alignment and padding changes do not alter the skin.
		GUIStyle leftAlign = new GUIStyle(skin.label);
		leftAlign.alignment = TextAnchor.UpperLeft;
		int padie = Mathf.RoundToInt(fontSize * 0.1f);
		leftAlign.padding = new RectOffset(padie, padie, padie, padie);
		switch(uiMode) {
			case 0:
				Rect loadImage;
				if(Screen.width > Screen.height) {
					loadImage = new Rect(PW(0.5) - PW(0.04), PH(0.5) - PW(0.04), PW(0.08), PW(0.08));
				} else {
					loadImage = new Rect(PW(0.5) - PH(0.04), PH(0.5) - PH(0.04), PH(0.08), PH(0.08));
				}
				// Shows frame floor(time × 20) mod 16 of the 16-frame strip, 20 frames a second;
				// at 1.3 s that is frame 10, offset 0.625.
				GUI.DrawTextureWithTexCoords(loadImage, plates[1], new Rect(0.0625f * (Mathf.Floor(Time.time * 20f) % 16), 0, 0.0625f, 1));
				if(loadingProgress != -1) {
					GUI.Label(new Rect(interfaceRect.x, loadImage.y + loadImage.height, interfaceRect.width, (interfaceRect.height - loadImage.y + loadImage.height)/2), loadingProgress + "%");
				}
				// After the loading timeout a button that reloads scene 0 appears, so a stalled
				// request can be left.
				if(loadingTimeout > 450) {
					GUILayout.BeginArea(interfaceRect);
					GUILayout.BeginVertical();
					GUILayout.FlexibleSpace();
					if(GUILayout.Button(lang.strings[62])) {
						Application.LoadLevel(0);
					}
					GUILayout.EndVertical();
					GUILayout.EndArea();
				}
				break;
			case 1:
				#region Error Mode
				string realError;
				if(wwwresult[0].Length > 200) {
					realError = wwwresult[0].Substring(0, 200);
				} else {
					realError = wwwresult[0];
				}
				string errorMessage = lang.strings[99] + "\n\n" + realError;
				if(errorReturn == -1) {
					errorMessage += "\n\n" + lang.strings[100];
				}
				GUI.Label(new Rect(PW(0.5) - interfaceRect.width/2, PH(0.5) - PH(0.375), interfaceRect.width, PH(0.65)), errorMessage);
				if(GUI.Button(new Rect(PW(0.5) - interfaceRect.width/2, PH(0.5) + PH(0.275), interfaceRect.width, PH(0.1)), "OK")) {
					if(errorReturn == -1) {
						Application.LoadLevel(0);
					} else {
						uiMode = errorReturn;
					}
				}
				break;
				#endregion
			case 2:
				#region Regular Login
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				// An empty, unstyled box only reserves a layout slot; the image is drawn over it
				// at 80% of the slot width with height set by the texture's aspect ratio.
				GUILayout.Box(string.Empty, GUIStyle.none);
				Rect buttRect = GUILayoutUtility.GetLastRect();
				Rect buttRect2 = new Rect(buttRect.x + buttRect.width/2 - buttRect.width * 0.4f, buttRect.y, buttRect.width * 0.8f, buttRect.width * 0.8f / (1.0f * plates[2].width/plates[2].height));
				GUI.DrawTexture(buttRect2, plates[2]);
				// An invisible button over the image makes it clickable.
				if(GUI.Button(buttRect2, string.Empty, GUIStyle.none)) {
					uiMode = 0;
					FB.Init(CallFBLogin, OnHideUnity);
				}
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal();
				GUILayout.Label(lang.strings[101], leftAlign, GUILayout.Width(interfaceRect.width * 0.33f));
				inputStrings[0] = GUILayout.TextField(inputStrings[0]);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label(lang.strings[102], leftAlign, GUILayout.Width(interfaceRect.width * 0.33f));
				inputStrings[1] = GUILayout.PasswordField(inputStrings[1],'•');
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label(lang.strings[103], leftAlign, GUILayout.Width(interfaceRect.width * 0.33f));
				inputStrings[2] = GUILayout.PasswordField(inputStrings[2],'•');
				GUILayout.EndHorizontal();
				if(GUILayout.Button(lang.strings[104])) {
					StartCoroutine(CreateAccount());
				}
				// Switches to the sign-in screen, which reuses the same username and password
				// slots.
				if(GUILayout.Button(lang.strings[105])) {
					uiMode = 3;
				}
				GUILayout.FlexibleSpace();
				if(GUILayout.Button(lang.strings[106])) {
					Application.LoadLevel(0);
				}
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
			case 3:
				#region Send Login
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal();
				GUILayout.Label(lang.strings[101], leftAlign, GUILayout.Width(interfaceRect.width * 0.33f));
				inputStrings[0] = GUILayout.TextField(inputStrings[0]);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label(lang.strings[102], leftAlign, GUILayout.Width(interfaceRect.width * 0.33f));
				inputStrings[1] = GUILayout.PasswordField(inputStrings[1],'•');
				GUILayout.EndHorizontal();
				if(GUILayout.Button(lang.strings[107])) {
					// Both fields are required; the hash is stored before Login, which reads it
					// back from preferences, and failure returns here.
					if(string.IsNullOrEmpty(inputStrings[0]) || string.IsNullOrEmpty(inputStrings[1])) {
						SetErrorMessage(lang.strings[93]);
						ThrowError(3);
					} else {
						PlayerPrefs.SetString("RolanetUsername", inputStrings[0]);
						PlayerPrefs.SetString("RolanetPassword", SHA1sum(inputStrings[1]));
						StartCoroutine(Login());
					}
				}
				if(GUILayout.Button(lang.strings[62])) {
					uiMode = 2;
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
			case 4:
				#region Main Menu
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				GUILayout.Label(lang.Format(126, socialdpname));
				GUILayout.FlexibleSpace();
				// Errors from the listing then return to the browse menu.
				if(GUILayout.Button(lang.strings[108])) {
					uiMode = 8;
					errorReturn = 8;
				}
				if(GUILayout.Button(lang.strings[109])) {
					// The local level list is read again each time this is pressed.
					localFiles = GetComponent<FileServer>().ListAllPersonalLevels(true);
					uiMode = 7;
				}
				if(GUILayout.Button(lang.strings[110])) {
					uiMode = 6;
				}
				GUILayout.BeginHorizontal();
				if(GUILayout.Button(lang.strings[111])) {
					StartCoroutine(Logout());
				}
				if(GUILayout.Button(lang.strings[106])) {
					Application.LoadLevel(0);
				}
				GUILayout.EndHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
			case 5:
				// Success screen set by ThrowSuccess; the waiting coroutine moves to the next
				// screen afterwards.
				GUI.Label(interfaceRect, wwwresult[0]);
				break;
			case 6:
				#region Edit Menu
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				if(GUILayout.Button(lang.strings[112])) {
					errorReturn = 6;
					StartCoroutine(ListMaps("mine", 0));
				}
				if(GUILayout.Button(lang.strings[7])) {
					uiMode = 4;
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
			case 7:
				#region Local Levels
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				// The scroll position comes from scroller and the return value is dropped, so only
				// scroller.scrollPos moves the view; clicks are ignored while scroller reports
				// scrolling.
				GUILayout.BeginScrollView(scroller.scrollPos, GUIStyle.none, GUIStyle.none);
				GUILayout.BeginVertical();
				for(int i = 0; i < localFiles.Count; i++) {
					if(GUILayout.Button(localFiles[i][0] + " (" + localFiles[i][1] + ")") && !scroller.scrolling) {
						uploadId = localFiles[i][0];
						uiMode = 9;
					}
				}
				GUILayout.EndVertical();
				// Content and viewport heights feed maxYScroll at the end of OnGUI.
				contentHeight = (int) GUILayoutUtility.GetLastRect().height;
				GUILayout.EndScrollView();
				scrollHeight = (int) GUILayoutUtility.GetLastRect().height;
				if(GUILayout.Button(lang.strings[7])) {
					uiMode = 4;
				}
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
			case 8:
				#region Select Mode
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				if(GUILayout.Button(lang.strings[113])) {
					inputStrings[0] = string.Empty;
					uiMode = 14;
				}
				if(GUILayout.Button(lang.strings[114])) {
					StartCoroutine(ListMaps("newest", 0));
				}
				if(GUILayout.Button(lang.strings[115])) {
					StartCoroutine(ListMaps("mostviewed", 0));
				}
				if(GUILayout.Button(lang.strings[116])) {
					StartCoroutine(ListMaps("mostdownloads", 0));
				}
				if(GUILayout.Button(lang.strings[117])) {
					StartCoroutine(ListMaps("mostups", 0));
				}
				if(GUILayout.Button(lang.strings[118])) {
					StartCoroutine(ListMaps("mostdowns", 0));
				}
				GUILayout.FlexibleSpace();
				if(GUILayout.Button(lang.strings[7])) {
					uiMode = 4;
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
			case 9:
				#region Map Upload Notification
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				GUILayout.Label(lang.strings[119]);
				GUILayout.FlexibleSpace();
				if(GUILayout.Button(lang.strings[120])) {
					// The thumbnail must exist before the upload form opens; the title starts as
					// the level id, and Cancel there returns to the local levels (7). A missing
					// thumbnail shows an error that returns here.
					if(File.Exists(Application.persistentDataPath + "/" + uploadId + ".png")) {
						selectedMap = null;
						inputStrings[0] = uploadId;
						inputStrings[1] = string.Empty;
						errorReturn = 7;
						uiMode = 10;
						scroller.ResetScroll();
					} else {
						SetErrorMessage(lang.strings[121]);
						ThrowError(9);
					}
				}
				if(GUILayout.Button(lang.strings[62])) {
					// Coming from the editor (onlineMode 1), Cancel flags the return and loads
					// scene 2 instead of showing the local list.
					if(retainerComp != null && retainerComp.onlineMode == 1) {
						retainerComp.returnToEditor = true;
						Application.LoadLevel(2);
					} else {
						uiMode = 7;
					}
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
			case 10:
				#region Upload Mode
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal();
				GUILayout.Label(lang.strings[122]);
				inputStrings[0] = GUILayout.TextField(inputStrings[0]);
				GUILayout.EndHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label(lang.strings[123]);
				GUILayout.BeginScrollView(scroller.scrollPos);
				inputStrings[1] = GUILayout.TextArea(inputStrings[1]);
				contentHeight = (int) GUILayoutUtility.GetLastRect().height;
				GUILayout.EndScrollView();
				scrollHeight = (int) GUILayoutUtility.GetLastRect().height;
				GUILayout.FlexibleSpace();
				string uploadLabel;
				if(selectedMap == null) {
					uploadLabel = lang.strings[124];
				} else {
					uploadLabel = lang.strings[125];
				}
				if(GUILayout.Button(uploadLabel)) {
					// A title is required; the error returns to this form with the entered text
					// kept.
					if(!string.IsNullOrEmpty(inputStrings[0])) {
						StartCoroutine(Upload());
					} else {
						SetErrorMessage(lang.strings[93]);
						ThrowError(10);
					}
				}
				if(GUILayout.Button(lang.strings[62])) {
					// Goes back to 7 when uploading a local level, or to the list screen that
					// DrawMapButton recorded for an edit.
					uiMode = errorReturn;
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
				#region Map List
			case 11:
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				GUILayout.BeginScrollView(scroller.scrollPos, GUIStyle.none, GUIStyle.none);
				GUILayout.BeginVertical();
				for(int i = 0; i < mapList.Count; i++ ) {
					DrawMapButton(mapList[i], interfaceRect, fontSize, leftAlign);
				}
				// Pages hold 10 maps; Previous clamps at 0, so start 5 goes to 0 and start 20 to
				// 10.
				if(currentMapListStart > 0) {
					if(GUILayout.Button(lang.strings[88])) {
						if(currentMapListStart - 10 < 0) {
							StartCoroutine(ListMaps(currentMapListCriteria, 0));
						} else {
							StartCoroutine(ListMaps(currentMapListCriteria, currentMapListStart - 10));
						}
					}
				}
				// Shown only when the last reply ended with "more".
				if(moreMaps) {
					if(GUILayout.Button(lang.strings[89])) {
						StartCoroutine(ListMaps(currentMapListCriteria, currentMapListStart + 10));
					}
				}
				GUILayout.EndVertical();
				contentHeight = (int) GUILayoutUtility.GetLastRect().height;
				GUILayout.EndScrollView();
				scrollHeight = (int) GUILayoutUtility.GetLastRect().height;
				if(GUILayout.Button(lang.strings[7])) {
					uiMode = 4;
				}
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
			case 12:
				#region Delete Map
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				GUILayout.Box(selectedMap.thumbnail);
				GUILayout.Label(lang.Format(40, selectedMap.name));
				GUILayout.BeginHorizontal();
				if(GUILayout.Button(lang.strings[30])) {
					StartCoroutine(DeleteMap());
				}
				if(GUILayout.Button(lang.strings[31])) {
					uiMode = errorReturn;
				}
				GUILayout.EndHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
			case 13:
				#region View Map
				// The view screen's padding is set on the per-frame copy, so other screens keep
				// their own.
				int smallpadding = Mathf.RoundToInt(fontSize * 0.25f);
				leftAlign.padding = new RectOffset(smallpadding, smallpadding, smallpadding, smallpadding);
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				//Render top area
				GUILayout.BeginHorizontal();
				GUILayout.Box(selectedMap.thumbnail, GUILayout.MaxWidth(interfaceRect.width * 0.5f), GUILayout.MaxHeight(interfaceRect.width * 0.375f));
				GUILayout.BeginVertical();
				GUILayout.Label("<size=" + fontSize * 0.7 + ">" + selectedMap.name + "</size>", leftAlign);
				GUILayout.Label("<size=" + (fontSize * 0.5) + "><color=#0080ff>" + selectedMap.displayname + "</color></size>", leftAlign);
				GUILayout.EndVertical();
				GUILayout.EndHorizontal();
				MapStats(fontSize, selectedMap.ups, selectedMap.downs, selectedMap.views, selectedMap.downloads);
				//Display map information
				GUILayout.BeginScrollView(scroller.scrollPos, GUIStyle.none, GUIStyle.none);
				GUILayout.Label("<size=" + (fontSize * 0.5) + ">" + selectedMap.desc + "</size>", leftAlign);
				contentHeight = (int) GUILayoutUtility.GetLastRect().height;
				GUILayout.EndScrollView();
				scrollHeight = (int) GUILayoutUtility.GetLastRect().height;
				//Decide which button renderer should be shown
				if(File.Exists(Application.persistentDataPath + "/" + GenerateDownloadName(selectedMap.name, selectedMap.displayname))) {
					Color defaultColor = GUI.color;
					// Authors cannot vote on their own maps.
					if(selectedMap.author != PlayerPrefs.GetString("RolanetUsername")) {
						//Make Upvote/Downvote Button;
						Color colorup = Color.green;
						colorup.b = 0;
						colorup.a = 1;
						GUILayout.BeginHorizontal();
						// Up is disabled while pending (-1), after a failed read (-2) or after a
						// down vote (2), and tinted green after an up vote (1). Clicks act only
						// when userRating is 0, so each user votes once.
						switch(selectedMap.userRating) {
							case -2:
							case -1:
							case 2:
								GUI.enabled = false;
								break;
							case 1:
								GUI.color = colorup;
								break;
						}
						if(GUILayout.Button("▲") && selectedMap.userRating == 0) {
							StartCoroutine(ChangeRating("ups"));
						}
						GUI.enabled = true;
						GUI.color = defaultColor;
						if(selectedMap.userRating == -1) {
							Rect buttonWaitRect = GUILayoutUtility.GetLastRect();
							GUI.DrawTextureWithTexCoords(new Rect(buttonWaitRect.x + buttonWaitRect.width * 0.5f - buttonWaitRect.height * 0.5f, buttonWaitRect.y, buttonWaitRect.height, buttonWaitRect.height), plates[1], new Rect(0.0625f * (Mathf.Floor(Time.time * 20f) % 16), 0, 0.0625f, 1));
						}
					}
					// Hands the download name without ".xml" to the retainer and loads scene 1;
					// for example "'Hill' by bob.xml" becomes "'Hill' by bob".
					if(GUILayout.Button(lang.strings[0])) {
						if(retainerComp != null) {
							string mapName = GenerateDownloadName(selectedMap.name, selectedMap.displayname);
							retainerComp.levelToLoad = mapName.Substring(0, mapName.Length - 4);
							retainerComp.isResource = false;
							Application.LoadLevel(1);
						} else {
							print("Retainer service is not running. Please go to the Main Menu and enter Online mode again.");
						}
					}
					// Same condition as the up-vote block, so the row begun there is closed here,
					// with play sitting between up and down.
					if(selectedMap.author != PlayerPrefs.GetString("RolanetUsername")) {
						Color colordown = Color.red;
						colordown.g = 0;
						colordown.b = 0;
						switch(selectedMap.userRating) {
							case -2:
							case -1:
							case 1:
								GUI.enabled = false;
								break;
							case 2:
								GUI.color = colordown;
								break;
						}
						if(GUILayout.Button("▼") && selectedMap.userRating == 0) {
							StartCoroutine(ChangeRating("downs"));
						}
						GUI.enabled = true;
						GUI.color = defaultColor;
						if(selectedMap.userRating == -1) {
							Rect buttonWaitRect = GUILayoutUtility.GetLastRect();
							GUI.DrawTextureWithTexCoords(new Rect(buttonWaitRect.x + buttonWaitRect.width * 0.5f - buttonWaitRect.height * 0.5f, buttonWaitRect.y, buttonWaitRect.height, buttonWaitRect.height), plates[1], new Rect(0.0625f * (Mathf.Floor(Time.time * 20f) % 16), 0, 0.0625f, 1));
						}
						GUILayout.EndHorizontal();
					}
				} else {
					if(downloading) {
						GUI.enabled = false;
					}
					if(GUILayout.Button(lang.strings[127])) {
						// Setting 0 lets the user vote once the file exists, without asking the
						// server again.
						selectedMap.userRating = 0;
						StartCoroutine(DownloadMap(selectedMap));
					}
					if(downloading) {
						Rect buttonWaitRect = GUILayoutUtility.GetLastRect();
						GUI.DrawTextureWithTexCoords(new Rect(buttonWaitRect.x + buttonWaitRect.width * 0.5f - buttonWaitRect.height * 0.5f, buttonWaitRect.y, buttonWaitRect.height, buttonWaitRect.height), plates[1], new Rect(0.0625f * (Mathf.Floor(Time.time * 20f) % 16), 0, 0.0625f, 1));
					}
				}
				// Back is locked during a download so the screen is not left mid-transfer.
				if(downloading) {
					GUI.enabled = false;
				}
				if(GUILayout.Button(lang.strings[7])) {
					uiMode = errorReturn;
				}
				// Restores enabled state so nothing drawn later stays disabled.
				GUI.enabled = true;
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
			case 14:
				#region Search Menu
				GUILayout.BeginArea(interfaceRect);
				GUILayout.BeginVertical();
				GUILayout.FlexibleSpace();
				inputStrings[0] = GUILayout.TextField(inputStrings[0]);
				if(GUILayout.Button(lang.strings[113])) {
					// Empty text shows an error that returns to this screen; otherwise the
					// criteria become "search." plus the text.
					if(string.IsNullOrEmpty(inputStrings[0])) {
						SetErrorMessage(lang.strings[128]);
						ThrowError(14);
					} else {
						StartCoroutine(ListMaps("search." + inputStrings[0], 0));
					}
				}
				GUILayout.FlexibleSpace();
				if(GUILayout.Button(lang.strings[7])) {
					uiMode = 8;
				}
				GUILayout.EndVertical();
				GUILayout.EndArea();
				break;
				#endregion
		}
		// Set only on Repaint, when the measured rects hold real sizes. Example: content 800,
		// viewport 600 gives 210; screens without a scroll view leave both at 0 and give 10.
		if(Event.current.type == EventType.Repaint) {
			scroller.maxYScroll = Mathf.Max(contentHeight - scrollHeight + 10, 0);
		}
	}

	/// <summary>
	/// Draws one list row as a padded box: thumbnail, name, display name, short description and
	/// stats, plus Edit and Delete for the user's own maps. A borderless button laid over the whole
	/// row opens the map with the current screen as its return.
	/// </summary>
	void DrawMapButton(MapButton info, Rect interfaceRect, float fontSize, GUIStyle leftAlign) {
		GUIStyle mybtn = new GUIStyle(skin.button);
		int smallpad = Mathf.RoundToInt(fontSize * 0.2f);
		mybtn.padding = new RectOffset(smallpad, smallpad, smallpad, smallpad);
		GUILayout.BeginHorizontal(mybtn, GUILayout.ExpandHeight(false), GUILayout.MaxHeight(1));
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Box(info.thumbnail, GUILayout.MaxWidth(interfaceRect.width * 0.25f), GUILayout.MaxHeight(interfaceRect.width * 0.1875f));
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		string mapLabel = 
			"<size=" + fontSize * 0.66 + ">" + info.name + "</size>";
		mapLabel += " <size=" + fontSize * 0.5 + "><color=#0080ff>" + info.displayname + "</color></size>";
		GUILayout.Label(mapLabel, leftAlign);
		GUILayout.Label("<size=" + (fontSize * 0.5) + ">" + info.shortdesc + "</size>", leftAlign);
		GUILayout.EndVertical();
		if(info.author == PlayerPrefs.GetString("RolanetUsername")) {
			GUILayout.BeginVertical(GUILayout.Width(interfaceRect.width * 0.2f), GUILayout.MaxHeight(2000f));
			if(GUILayout.Button("<size=" + fontSize * 0.5 + ">Edit</size>", mybtn) && !scroller.scrolling) {
				selectedMap = info;
				inputStrings[0] = info.name;
				inputStrings[1] = info.desc;
				// Remembers the list screen so Cancel in the edit form comes back to it.
				errorReturn = uiMode;
				uiMode = 10;
			}
			if(GUILayout.Button("<size=" + fontSize * 0.5 + ">Delete</size>", mybtn) && !scroller.scrolling) {
				selectedMap = info;
				errorReturn = uiMode;
				uiMode = 12;
			}
			GUILayout.EndVertical();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndHorizontal();
		MapStats(fontSize, info.ups, info.downs, info.views, info.downloads);
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		// After the row's group closes, the last rect is the whole row.
		if(GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none) && !scroller.scrolling) {
			ViewMap(uiMode, info);
		}
	}


	/// <summary>
	/// Posts the named counter ("views", "downloads", "ups" or "downs") with value "add" for
	/// selectedMap, so that map must be set first; the reply is not checked.
	/// </summary>
	IEnumerator IncreaseStat(string stat) {
		WWWForm form = new WWWForm();
		form.AddField("mode", "updatestats");
		form.AddField(stat, "add");
		form.AddField("mapid", selectedMap.id);
		form.AddField("username", PlayerPrefs.GetString("RolanetUsername"));
		yield return StartCoroutine(Open(form));
	}

	/// <summary>
	/// One rich-text line: up and down counts in colour, then localized views and downloads,
	/// tab-separated.
	/// </summary>
	void MapStats(float fontSize, int ups, int downs, int views, int downloads) {
		GUILayout.Label("<size=" + (fontSize * 0.5) + "><color=lime>▲" + ups + "</color>\t\t<color=red>▼" + downs + "</color>\t\t" + lang.Format(130, views.ToString()) + "\t\t" + lang.Format(131, downloads.ToString()) + "</size>", GUILayout.ExpandHeight(false));
	}



	/// <summary>
	/// Fraction of screen width, truncated; PW(0.5) on a 1080-wide screen is 540. PH does the same
	/// with height.
	/// </summary>
	int PW(double input) {
		return (int)(Screen.width * input);
	}

	int PH(double input) {
		return (int)(Screen.height * input);
	}

	/// <summary>
	/// Shows the message on screen 5 for 2.5 s; callers wait on this coroutine before moving on.
	/// </summary>
	IEnumerator ThrowSuccess(string message) {
		SetErrorMessage(message);
		uiMode = 5;
		yield return new WaitForSeconds(2.5f);
	}

	void SetErrorMessage(string message) {
		wwwresult.Clear();
		wwwresult.Add(message);
	}

	/// <summary>
	/// Switches to the error screen; OK there goes to returnLoc.
	/// </summary>
	void ThrowError(int returnLoc) {
		errorReturn = returnLoc;
		uiMode = 1;
	}

	/// <summary>
	/// Example: "a&amp;comma;b&lt;br&gt;c" becomes "a,b" and "c" on two lines.
	/// </summary>
	string CSVDecode(string input) {
		return input.Replace("&comma;", ",").Replace("<br>", "\n");
	}

	/// <summary>
	/// Adds the app and version fields, then posts to the main endpoint; if its reply begins with
	/// "not yet" before any ';' or the request failed, the same form is posted to the mirror, and
	/// that second result is used whatever it is.
	/// </summary>
	IEnumerator Open(WWWForm form) {
		form.AddField("app", "rolA");
		form.AddField("version", "lotus-1.3.0");
		WWW www = new WWW("http://query.example/query.php", form);
		yield return www;
		if(www.text.Split(';')[0] == "not yet" || !string.IsNullOrEmpty(www.error)) {
			print("Error: " + www.error);
			www = new WWW("http://query-mirror.example/query.php", form);
			yield return www;
		}
		// Cleared only now that the answer is in, so requests that run at once don't mix their lines.
		wwwresult.Clear();
		if(string.IsNullOrEmpty(www.error))
			wwwresult.AddRange(www.text.Split('\n'));
		else
			wwwresult.Add(www.error);
	}

	/// <summary>
	/// UTF-8 bytes are hashed with SHA-1 and each of the 20 bytes becomes two lowercase hex digits,
	/// e.g. 0x0a gives "0a"; the 40-character result is longer than 32, so the final pad leaves it
	/// unchanged.
	/// </summary>
	public string SHA1sum (string strToEncrypt) {
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
		System.Security.Cryptography.SHA1CryptoServiceProvider sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
		byte[] hashBytes = sha1.ComputeHash(bytes);
		string sha1Str = string.Empty;
		for (int i = 0; i < hashBytes.Length; i++) {
			sha1Str += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		return sha1Str.PadLeft(32, '0');
	}

	/// <summary>
	/// One map from a list reply, plus its thumbnail and the user's vote state.
	/// </summary>
	class MapButton {
		public Texture2D thumbnail;
		public string name, desc, author, displayname, id, shortdesc;
		public int views, downloads, ups, downs, userRating;
		/// <summary>
		/// Example: limit 50 and an 80-character description give its first 50 characters with
		/// newlines turned to spaces, plus "..."; a shorter description is kept as it is, newlines
		/// included.
		/// </summary>
		public void GenerateShortDesc(int limit) {
			if(desc.Length > limit) {
				shortdesc = desc.Substring(0, limit).Replace("\n", " ") + "...";
			} else {
				shortdesc = desc;
			}
		}
	}
}
