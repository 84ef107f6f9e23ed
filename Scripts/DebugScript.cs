/*
 * Draws a grid of immediate-mode debug buttons on every GUI pass that wipe or overwrite saved
 * PlayerPrefs values, return to scene 0, and show the persistent data path.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class DebugScript : MonoBehaviour
{
	private string levelText;

	public DebugScript()
	{
		levelText = string.Empty;
	}

	public virtual void OnGUI()
	{
		// GUI.Button returns true only on the pass where a click completes, so each action runs
		// once per click.
		if (GUI.Button(new Rect(0f, 0f, 400f, 150f), "Clear PlayerPrefs"))
		{
			PlayerPrefs.DeleteAll();
		}
		if (GUI.Button(new Rect(0f, 150f, 400f, 150f), "Unlock All Balls"))
		{
			PlayerPrefs.SetInt("UnlockedBalls", 420);
		}
		// The caption reads CurrentLevel on every GUI pass, but clicking writes a different key,
		// UnlockedLevel.
		if (GUI.Button(new Rect(0f, 300f, 400f, 150f), RuntimeServices.op_Addition(RuntimeServices.op_Addition("Current Level: ", PlayerPrefs.GetInt("CurrentLevel")), "\nStart Level At: ")))
		{
			PlayerPrefs.SetInt("UnlockedLevel", 99);
		}
		if (GUI.Button(new Rect(0f, 450f, 400f, 150f), "Back to Menu"))
		{
			Application.LoadLevel(0);
		}
		if (GUI.Button(new Rect(400f, 0f, 400f, 150f), "Enable Block Fade"))
		{
			PlayerPrefs.SetInt("EnableBlockFade", 0);
		}
		if (GUI.Button(new Rect(400f, 150f, 400f, 150f), "Disable Block Fade"))
		{
			PlayerPrefs.SetInt("EnableBlockFade", 1);
		}
		GUI.Label(new Rect(400f, 450f, 200f, 50f), Application.persistentDataPath);
	}

	public virtual void Main()
	{
	}
}
