/*
 * Runs a level's HUD and menus as a state machine on uiMode, counts down the time limit, animates
 * the score and settles the outcome. FixedUpdate lowers timeLeft once per call and calls EndGame
 * on timeout. OnGUI draws the screen for the current uiMode and switches modes on button presses.
 * EndGame computes totals, saves progress for resource levels and opens results mode 4. The enemy
 * scripts read the public uiMode and act only while it is 0.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class IngameMenuScript : MonoBehaviour {
	
	public TutorialScript tutComp;
	public MenuCommons mc;
	public LanguageServer lang;
	public BallControl ballControl;
	public WorldController wc;
	public AudioSource tickingSound;
	
	/// <summary>
	/// Holds points not yet added to score; FixedUpdate drains them at up to 25 per step.
	/// </summary>
	[NonSerialized]
	public int addScore;
	[NonSerialized]
	public Rect menuButtonRect;
	[NonSerialized]
	public int uiMode;
	
	private int score;
	
	/// <summary>
	/// Both values count fixed steps, 60 per displayed second. A timeLimit of 0 means no countdown,
	/// and that also holds until SetTimeLimit has run.
	/// </summary>
	[NonSerialized]
	public int timeLimit;
	[NonSerialized]
	public int timeLeft;
	
	private int totalScore;
	private int oldLevel;
	private bool won = false;
	private int msg;
	private bool gameEnded = false;
	private bool ballUnlocked = false;
	private bool brokeScore = false;
	private int completedPercentage;
	private RetainerScript rc;
	/// <summary>
	/// Alpha of the results screen: EndGame sets it to 0 and FixedUpdate raises it by 0.04 per
	/// step, so it is opaque after 25 steps.
	/// </summary>
	private float fader = 1;
	
	IEnumerator SetTimeLimit() {
		// Waits frame by frame until the world controller has a world, because the timeout is read
		// from it.
		while(wc.CurrentWorld == null) {
			yield return null;
		}
		
		timeLimit = timeLeft = wc.CurrentWorld.timeout * 60;
	}
	
	void Start () {
		rc = GameObject.Find("Retainer").GetComponent<RetainerScript>();
		lang.LoadLang();
		
		StartCoroutine(SetTimeLimit());
	}
	
	void FixedUpdate () {
		if(!gameEnded) {
			if(uiMode == 0 && timeLimit != 0) {
				if(timeLeft == 0) {
					// 50 is the lang.strings index that mode 4 shows as the message.
					EndGame(false,50);
				} else {
					timeLeft--;
					// Ticks once per displayed second, and only with SFX on. The volume is 0.5·(1
					// − t/1800)², with t clamped to 1800: at timeLeft 900 it is 0.125, and at 1800
					// or more it is 0 and nothing plays.
					if(timeLeft > 0 && timeLeft % 60 == 0 && PlayerPrefs.GetInt("SFX") == 1) {
						 tickingSound.volume = 0.5f * Mathf.Pow( 1 - (Mathf.Clamp(timeLeft,0,30 * 60) * 1f / (30 * 60)), 2);
						 
						 if(tickingSound.volume > 0) {
							 tickingSound.Play();
					 	}
					 }
				}
			}
		}
		
		if(fader < 1) {
			fader += 0.04f;
		}
		
		if(addScore > 0) {
			// For example, an addScore of 60 adds 25, 25 and then 10 over three steps.
			if(addScore < 25) {
				score += addScore;
				addScore = 0;
			} else {
				score += 25;
				addScore -= 25;
			}
		}
	}
	
	/// <summary>
	/// Records the current level as the editor's source and loads scene 2 with returnToEditor set;
	/// the mode 1 and mode 4 menus then check that flag.
	/// </summary>
	void EditLevel() {
		uiMode = 0;
		rc.returnToEditor = true;
		rc.originalName = rc.levelToLoad;
		Application.LoadLevel (2);
	}
	
	void OnGUI() {
		mc.GuiStart();
		
		string str;
		Rect r;
		switch(uiMode) {
			case 0: {
				
				
				GUI.color = mc.disabledUI;
				r = mc.ButtonRect(0, false);
				r.y += 20;
				if(GUI.Button(r, lang.strings[38].ToUpper())) {
					ballControl.Disable();
					uiMode = 1;
				}
				// Converts the button from GUI space to screen pixels through GUI.matrix; only the
				// Repaint pass stores the result, once per frame.
				Vector2 scaledPoint = GUI.matrix.MultiplyVector(new Vector2(r.x, r.y));
				Vector2 scaledPoint2 = GUI.matrix.MultiplyVector(new Vector2(r.width, r.height));
				if(Event.current.type == EventType.Repaint) {
					menuButtonRect = new Rect(scaledPoint.x + mc.guiLeftOffset, scaledPoint.y, scaledPoint2.x, scaledPoint2.y);
				}
				
				str = lang.Format(42, score.ToString());
				
				int displaySeconds = timeLeft / 60;
				
				string unit;
				
				// Uses one format for exactly 1 and another for every other count, including 0.
				if(displaySeconds == 1) {
					unit = lang.Format(17, displaySeconds.ToString());
				} else {
					unit = lang.Format(18, displaySeconds.ToString());
				}
				
				if(timeLimit != 0) {
					str += "\n" + lang.Format(43, unit);
				}
				
				GUI.Label(new Rect(0,0,800,1600), str, mc.bottomAlignment);
				GUI.color = Color.white;
				} break;
			
			// Mode 1 is entered from mode 0's button with the ball disabled. The same button
			// re-enables the ball and returns to mode 0, and the other buttons lead to mode 2,
			// mode 3 or another scene.
			case 1:
				r = mc.ButtonRect(0, false);
				r.y += 20;
				if(GUI.Button(r, lang.strings[38].ToUpper())) {
					ballControl.Enable();
					uiMode = 0;
				}
				if(GUI.Button(mc.ButtonRect(0, true), lang.strings[44].ToUpper())) {
					uiMode = 2;
				}
				
				if(rc.returnToEditor) {
					if(GUI.Button(mc.ButtonRect(1, true), lang.strings[46].ToUpper())) {
						Application.LoadLevel(2);
					}
				} else {
					// Worlds without an onlineID get an edit button and online worlds get a rate
					// button; resource levels get neither.
					if(!rc.isResource) {
						if(string.IsNullOrEmpty(wc.CurrentWorld.onlineID)) {
							if(GUI.Button(mc.ButtonRect(1, true), lang.strings[47].ToUpper())) {
								EditLevel();
							}
						} else {
							if(GUI.Button(mc.ButtonRect(1, true), lang.strings[139].ToUpper())) {
								RateLevel();
							}
						}
					}
					
					if(GUI.Button(mc.ButtonRect(2, true), lang.strings[45].ToUpper())) {
						uiMode = 3;
					}
				}
				
				break;
			case 2:
				// Mode 2 confirms reloading the current scene with restoreTutorial cleared; mode 3
				// confirms loading scene 0.
				mc.DrawLabelWithShadow(mc.topHalf, lang.strings[48], mc.notifyLabel);
				if(GUI.Button(mc.ButtonRect(0, true), lang.strings[30].ToUpper())) {
					rc.restoreTutorial = false;
					Application.LoadLevel(Application.loadedLevel);
				}
				if(GUI.Button(mc.ButtonRect(1, true), lang.strings[31].ToUpper())) {
					uiMode = 1;
				}
				break;
			case 3:
				mc.DrawLabelWithShadow(mc.topHalf, lang.strings[49], mc.notifyLabel);
				if(GUI.Button(mc.ButtonRect(0, true), lang.strings[30].ToUpper())) {
					Application.LoadLevel(0);
				}
				if(GUI.Button(mc.ButtonRect(1, true), lang.strings[31].ToUpper())) {
					// Cancelling returns to the results screen once the game has ended, and to
					// mode 1 otherwise.
					if(gameEnded) {
						uiMode = 4;
					} else {
						uiMode = 1;
					}
				}
				break;
			case 4:
				Color c = Color.white;
				c.a = fader;
				GUI.color = c;
				Rect r2 = mc.ButtonRect(1, false);
				r2.height = mc.buttonHeight*2;
				mc.DrawLabelWithShadow(r2, lang.strings[msg], new GUIStyle(mc.notifyLabel) { fontStyle = FontStyle.Italic });
				
				str = lang.Format(42, score.ToString());
				
				// completedPercentage is in tenths of a percent, so 750 prints as 75.
				str += "\n"+lang.Format(137,(completedPercentage*0.1f).ToString("G7"));
				
				if(completedPercentage == 1000 && wc.collectableLength > 0) {
					str += " (+1000)";
				}
				
				if(timeLimit != 0) {
					int displaySeconds = timeLeft / 60;
					
					string unit;
					if(displaySeconds == 1) {
						unit = lang.Format(17, displaySeconds.ToString());
					} else {
						unit = lang.Format(18, displaySeconds.ToString());
					}
					
					str += "\n" + lang.Format(136, lang.Format(43, unit));
				}
				
				str += "\n"+lang.Format(134, totalScore.ToString() + "\n");

				if(ballUnlocked) {
					str += "\n<color=red>" + lang.strings[132] + "</color>";
				}
				
				if(brokeScore) {
					str += "\n<color=red>" + lang.strings[135] + "</color>";
				}
				
				Rect r3 = mc.ButtonRect(3, false);
				r3.height = mc.buttonHeight*3;
				mc.DrawLabelWithShadow(r3, str, mc.skin.label);
				
				// After a loss, or on a non-resource level, this button just reloads the scene.
				// After a win on a resource level, EndGame has already moved levelToLoad to the
				// next level: the slot 6 button loads it and is hidden when there is none, and
				// slot 7 points levelToLoad back at the finished level before reloading.
				if(!won || !rc.isResource) {
					if(GUI.Button(mc.ButtonRect(6, false), lang.strings[51].ToUpper())) {
						Application.LoadLevel(Application.loadedLevel);
					}
				} else {
					if(rc.levelToLoad != null && GUI.Button(mc.ButtonRect(6, false), lang.strings[4].ToUpper())) {
						Application.LoadLevel(Application.loadedLevel);
					}
					
					if(GUI.Button(mc.ButtonRect(7, false), lang.strings[51].ToUpper())) {
						rc.levelToLoad = "lotus."+oldLevel;
						PlayerPrefs.SetInt("CurrentLevel",oldLevel);
						Application.LoadLevel(Application.loadedLevel);
					}
				}
				
				// This slot 7 button never shows together with the one above, because that one
				// needs rc.isResource and this one needs its negation.
				if(!rc.isResource && !rc.returnToEditor) {
					if(string.IsNullOrEmpty(wc.CurrentWorld.onlineID)) {
						if(GUI.Button(mc.ButtonRect(7, false), lang.strings[47].ToUpper())) {
							EditLevel();
						}
					} else {
						if(GUI.Button(mc.ButtonRect(7, false), lang.strings[139].ToUpper())) {
							RateLevel();
						}
					}
				}
				
				if(!rc.returnToEditor) {
					if(GUI.Button(mc.ButtonRect(8, false), lang.strings[45].ToUpper())) {
						uiMode = 3;
					}
				} else {
					if(GUI.Button(mc.ButtonRect(8, false), lang.strings[46].ToUpper())) {
						Application.LoadLevel(2);
					}
				}
				break;
		}
		mc.GuiEnd();
	}
	
	/// <summary>
	/// Passes the world's onlineID to scene 3 with onlineMode 2.
	/// </summary>
	public void RateLevel() {
		rc.onlineMode = 2;
		rc.levelToLoad = wc.CurrentWorld.onlineID;
		Application.LoadLevel (3);
	}
	
	public void EndGame(bool wonGame, int endMsg) {
		// Moves this object to (0, 0, −30) under a new parent at the origin that carries a
		// SpinScript.
		GameObject go = new GameObject();
		transform.position = new Vector3(0,0,-30);
		transform.rotation = Quaternion.identity;
		transform.parent = go.transform;
		go.transform.position = Vector3.zero;
		go.AddComponent<SpinScript>();

		if(tutComp.enabled) {
			tutComp.enabled = false;
		}
		
		// Adds the points still animating so that the totals include them.
		if(addScore > 0) {
			score += addScore;
			addScore = 0;
		}
		
		if(wc.collectableLength > 0) {
			// Measures completion in tenths of a percent, treating collectableCount as the number
			// left: 8 in total with 2 left gives 750. Levels without collectables count as 1000.
			completedPercentage = Mathf.RoundToInt((1 - (wc.collectableCount * 1f / wc.collectableLength)) * 1000);
		} else {
			completedPercentage = 1000;
		}
		
		if(wonGame) {
			// Time bonus of 10 per remaining displayed second: a timeLeft of 1230 adds 20 × 10 =
			// 200.
			totalScore = score + (timeLeft / 60 * 10);
			
			if(completedPercentage == 1000 && wc.collectableLength > 0) {
				totalScore += 1000;
			}
			
			if(rc.isResource) {
				// levelToLoad holds a prefix and a number separated by a dot: for "lotus.4",
				// oldLevel is 4 and the next level is "lotus.5".
				string[] parts = rc.levelToLoad.Split(new char[] {'.'});
				oldLevel = int.Parse(parts[1]);
				int nextLevel = oldLevel+1;
				
				string nextLevelToLoad = parts[0]+"."+nextLevel;
				
				// When no resource exists for the next number, levelToLoad becomes null, which
				// hides the results screen's slot 6 button.
				if(Resources.Load("worlds/"+nextLevelToLoad) == null) {
					rc.levelToLoad = null;
				} else {
					// Every fifth level raises UnlockedBalls, and only when the stored value is
					// lower: reaching level 6 sets it to 1 and level 11 sets it to 2.
					if(nextLevel > 0 && (nextLevel-1)%5 == 0 && PlayerPrefs.GetInt("UnlockedBalls") < (int)((nextLevel-1)*0.2)) {
						PlayerPrefs.SetInt("UnlockedBalls",(int)((nextLevel-1)*0.2));
						ballUnlocked = true;
					}
					
					rc.levelToLoad = nextLevelToLoad;
					PlayerPrefs.SetInt("CurrentLevel",nextLevel);
					
					if(PlayerPrefs.GetInt("UnlockedLevel") < nextLevel) {
						PlayerPrefs.SetInt("UnlockedLevel",nextLevel);
					}
				}
				
				// Completion and time are saved only together with a new best score; the time is
				// steps used divided by 60.
				if(PlayerPrefs.GetInt("Level"+oldLevel+"Score") < totalScore) {
					brokeScore = true;
					PlayerPrefs.SetInt("Level"+oldLevel+"Score",totalScore);
					PlayerPrefs.SetInt("Level"+oldLevel+"Completed",completedPercentage);
					PlayerPrefs.SetInt("Level"+oldLevel+"Time",(timeLimit-timeLeft) / 60);
				}
			}
		}
		
		won = wonGame;
		msg = endMsg;
		gameEnded = true;
		fader = 0;
		uiMode = 4;
		ballControl.Disable();
	}
	
}
