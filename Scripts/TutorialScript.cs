/*
 * Shows fading tutorial panels, an image plus a caption, only when the retainer's level name is
 * "lotus.0". Start loads both texture sets and, on a repeat load, restores the saved restore
 * point. Update matches the ball's position against fixed points, picks each stage once and saves
 * a restore point. FixedUpdate steps the opacity. OnGUI draws both textures centred.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialScript : MonoBehaviour {
	private RetainerScript retainerComp;
	private int mode = -1;
	private List<Texture2D> tutGraphics;
	private List<Texture2D> tutText;
	/// <summary>
	/// Texture plus screen rectangle for one drawn panel; Update recomputes the rectangle each
	/// frame from the screen size.
	/// </summary>
	private class Dimensions {
		public Texture2D texture;
		public int x,y,width,height;
	}
	/// <summary>
	/// One flag per stage; indices 0 to 9 index both texture lists, so each list needs at least ten
	/// textures.
	/// </summary>
	private bool[] stageDone = new bool[10];
	private float guiOpacity;
	private bool fader;
	private Dimensions gDim, tDim;
	private BallControl ballControl;
	GameObject player;
	
	void Start()
	{
		retainerComp = GameObject.Find("Retainer").GetComponent<RetainerScript>();
		player = GameObject.Find("Player");
		if (retainerComp!=null)
		{
			if (retainerComp.levelToLoad=="lotus.0")
			{
				ballControl = player.GetComponent<BallControl>();
				enabled = true;
				// The first load skips the restore, and setting the flag afterwards makes later
				// loads return the player to the last saved restore point.
				if (retainerComp.restoreTutorial)
				{
					Transform avatarTransform = ballControl.avatar.transform;
					Vector3 restored = ballControl.position = retainerComp.tutorialPos;
					player.transform.position = restored;
					avatarTransform.position = restored;
					player.transform.rotation = retainerComp.tutorialRot;
				}
				retainerComp.restoreTutorial = true;
				tutGraphics = new List<Texture2D>();
				Object[] tg = Resources.LoadAll("playertut/g");
				foreach (Texture2D t in tg)
				{
					tutGraphics.Add(t);
				}
				tutText = new List<Texture2D>();
				// Caption textures come from a folder named by the language preference number, one
				// folder per language.
				Object[] tt = Resources.LoadAll("playertut/" + PlayerPrefs.GetInt("Language"));
				foreach (Texture2D t in tt)
				{
					tutText.Add(t);
				}
				for (int n=0;n<stageDone.Length;n++)
				{
					stageDone[n] = false;
				}
				fader = false;
				tDim = new Dimensions();
				gDim = new Dimensions();
			}
			else
			{
				enabled = false;
			}
		}
	}
	
	void FixedUpdate()
	{
		// Opacity changes by 0.025 per physics tick, so a full fade takes about 40 ticks; it may
		// overshoot by one step before snapping to 1 or 0.
		if (fader)
		{
			if (guiOpacity<1)
			{
				guiOpacity += 0.025f;
			}
			else
			{
				guiOpacity = 1;
			}
		}
		else if (guiOpacity>0)
		{
			guiOpacity -= 0.025f;
		}
		else
		{
			guiOpacity = 0;
		}
	}
	
	void Update()
	{
		// Unity's Vector3 equality allows only tiny differences, so each trigger fires only while
		// the ball sits at that exact point.
		Vector3 p = ballControl.position;
		if (p==new Vector3(0,1,0))
		{
			// The first stage also waits until the camera's FlyIn component has been disabled.
			if (!stageDone[0] && !GameObject.Find("Main Camera").GetComponent<FlyIn>().enabled)
			{
				gDim.texture = tutGraphics[0];
				tDim.texture = tutText[0];
				mode = 0;
			}
		}
		else if (p==new Vector3(5,1,0) || p==new Vector3(6,1,0))
		{
			if (!stageDone[1])
			{
				gDim.texture = tutGraphics[1];
				tDim.texture = tutText[1];
				mode = 1;
			}
		}
		else if (p==new Vector3(19,1,0) || p==new Vector3(20,1,0))
		{
			if (!stageDone[2])
			{
				gDim.texture = tutGraphics[2];
				tDim.texture = tutText[2];
				mode = 2;
			}
		}
		else if (p==new Vector3(39,3,0))
		{
			if (!stageDone[3])
			{
				gDim.texture = tutGraphics[3];
				tDim.texture = tutText[3];
				mode = 3;
			}
		}
		else if (p==new Vector3(40,-14,1) || p==new Vector3(41,-14,1))
		{
			if (!stageDone[4])
			{
				gDim.texture = tutGraphics[4];
				tDim.texture = tutText[4];
				mode = 4;
			}
		}
		else if (p==new Vector3(44,-7,1))
		{
			if (!stageDone[5])
			{
				gDim.texture = tutGraphics[5];
				tDim.texture = tutText[5];
				mode = 5;
			}
		}
		else if (p==new Vector3(45,3,1) || p==new Vector3(46,3,1))
		{
			if (!stageDone[6])
			{
				gDim.texture = tutGraphics[6];
				tDim.texture = tutText[6];
				mode = 6;
			}
		}
		else if (p==new Vector3(32,-14,1))
		{
			if (!stageDone[7])
			{
				gDim.texture = tutGraphics[7];
				tDim.texture = tutText[7];
				mode = 7;
			}
		}
		else if (p==new Vector3(28,-14,1) || p==new Vector3(27,-14,1))
		{
			if (!stageDone[8])
			{
				gDim.texture = tutGraphics[8];
				tDim.texture = tutText[8];
				mode = 8;
			}
		}
		else if (p==new Vector3(29,3,0) || p==new Vector3(30,3,0))
		{
			if (!stageDone[9])
			{
				gDim.texture = tutGraphics[9];
				tDim.texture = tutText[9];
				mode = 9;
			}
		}
		else if (p==new Vector3(14,1,0) || p==new Vector3(15,1,0) || p==new Vector3(2,1,0) || p==new Vector3(1,1,0) || p==new Vector3(-1,0,0) || p==new Vector3(25,2,0) || p==new Vector3(25,3,0) || p==new Vector3(39,3,1) || p==new Vector3(39,3,2) || p==new Vector3(34,-15,1) || p==new Vector3(34,-14,1) || p==new Vector3(35,-15,1) || p==new Vector3(36,-15,1) || p==new Vector3(37,-15,1) || p==new Vector3(38,-15,1) || p==new Vector3(39,-15,1) || p==new Vector3(40,-15,1) || p==new Vector3(41,-15,1) || p==new Vector3(44,-9,3) || p==new Vector3(44,-9,2) || p==new Vector3(44,-9,1) || p==new Vector3(44,-9,0) || p==new Vector3(44,-9,-1) || p==new Vector3(51,0,1) || p==new Vector3(47,-1,1) || p==new Vector3(32,-14,-1) || p==new Vector3(30,-14,2) || p==new Vector3(30,-14,1) || p==new Vector3(30,-14,0) || p==new Vector3(32,-14,3) || p==new Vector3(23,-14,1) || p==new Vector3(36,3,0) || p==new Vector3(35,3,0))
		{
			fader = false;
		}
		// Once any stage is reached, mode never returns to -1, so this block runs every frame from
		// then on.
		if (mode>-1)
		{
			// The restore point is saved only while the ball's mode is -1.
			if (ballControl.mode==-1)
			{
				retainerComp.tutorialPos = ballControl.position;
				retainerComp.tutorialRot = player.transform.rotation;
			}
			// A stage is marked done on its first frame, and the guards above then stop later
			// visits from reselecting it, so each panel fades in once per load.
			if (!stageDone[mode])
			{
				stageDone[mode] = true;
				fader = true;
			}
			// Example: on a 1080-pixel-high screen the graphic is 324 pixels tall, and a 512×256
			// texture gets width 324/(256/512) = 648, centred on screen.
			gDim.height = (int)(Screen.height*0.3);
			gDim.width = (int)(gDim.height/((double)gDim.texture.height/gDim.texture.width));
			gDim.x = Screen.width/2 - gDim.width/2;
			gDim.y = Screen.height/2 - gDim.height/2;
			// The caption is 12.5% of the screen height, 135 pixels at 1080, and sits 20 pixels
			// below the graphic.
			tDim.height = (int)(Screen.height*0.125);
			tDim.width = (int)(tDim.height/((double)tDim.texture.height/tDim.texture.width));
			tDim.x = Screen.width/2-tDim.width/2;
			tDim.y = gDim.y + gDim.height + 20;
		}
	}
	
	void OnGUI()
	{
		if (mode!=-1)
		{
			// Only the alpha of GUI.color is changed, and that alpha fades both textures together.
			Color guiColor = GUI.color;
			guiColor.a = guiOpacity;
			GUI.color = guiColor;
			GUI.DrawTexture(new Rect(gDim.x, gDim.y, gDim.width, gDim.height), gDim.texture);
			GUI.DrawTexture(new Rect(tDim.x, tDim.y, tDim.width, tDim.height), tDim.texture);
		}
	}
}
