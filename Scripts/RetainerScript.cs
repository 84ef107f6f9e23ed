/*
 * Keeps one object alive across scene loads, holding values such as the level to load, tutorial
 * restore point and save flags in public fields that other scripts set. Awake keeps a single
 * instance by tag, and Start applies the orientation preference and initializes ads where
 * supported. On every scene load the orientation is reapplied. In scene 1 with music on, it waits
 * for the world, then swaps the track only if the background changed; other scenes stop music.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;

public class RetainerScript : MonoBehaviour {
	[System.NonSerialized]
	public bool isResource = false;
	[System.NonSerialized]
	public bool returnToEditor = false;
	[System.NonSerialized]
	public string levelToLoad;
	[System.NonSerialized]
	public string originalName;
	[System.NonSerialized]
	public int onlineMode = 0;
	[System.NonSerialized]
	public AudioSource musicSource;
	[System.NonSerialized]
	public string previousBackground;
	private string previousWorld;
	[System.NonSerialized]
	public bool restoreTutorial;
	[System.NonSerialized]
	public Vector3 tutorialPos;
	[System.NonSerialized]
	public Quaternion tutorialRot;
	[System.NonSerialized]
	public bool hadBeenSaved = false;
	[System.NonSerialized]
	public float timeForNewAd;
	
	void Awake()
	{
		// The tag count includes this object, so more than one means another retainer already
		// exists and this copy removes itself.
		if (GameObject.FindGameObjectsWithTag("retainer").Length>1)
		{
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			isResource = true;
			levelToLoad = "wait23";
		}
	}
	
	void Start ()
	{
		SetAutorotate();
		if(Advertisement.isSupported)
		    {
		        Advertisement.allowPrecache = true;
		        Advertisement.Initialize ("YOUR_GAME_ID", false);
		    }
		    else
		    {
		        Debug.Log ("Platform not supported");
		    }
	}
	
	public void SetAutorotate()
	{
		// Values 1 to 4 pick an orientation; 0, which is GetInt's default when unset, or any other
		// value leaves the orientation unchanged.
		switch(PlayerPrefs.GetInt("Autorotate"))
		{
			case 1:
				Screen.orientation = ScreenOrientation.AutoRotation;
				break;
			case 2:
				Screen.orientation = ScreenOrientation.Portrait;
				break;
			case 3:
				Screen.orientation = ScreenOrientation.LandscapeLeft;
				break;
			case 4:
				Screen.orientation = ScreenOrientation.LandscapeRight;
				break;
		}
	}
	
	IEnumerator OnLevelWasLoaded(int id)
	{
		SetAutorotate();
		if (id==1)
		{
			if (PlayerPrefs.GetInt("Music")==1)
			{
				WorldController wc = GameObject.Find("World").GetComponent<WorldController>();
				// Polls once per frame until the world controller has a current world, because its
				// background name selects the track.
				while(wc.CurrentWorld==null)
				{
					yield return null;
				}
				// Reloading a world with the same background keeps the current track playing
				// instead of restarting it.
				if (previousWorld!=wc.CurrentWorld.background)
				{
					previousWorld = wc.CurrentWorld.background;
					AudioClip musicClip = (AudioClip)Resources.Load("audio/" + wc.CurrentWorld.background);
					if (musicClip!=null)
					{
						GetComponent<AudioSource>().clip = musicClip;
						GetComponent<AudioSource>().Play();
					}
				}
			}
		}
		else
		{
			GetComponent<AudioSource>().Stop();
			// Clearing the remembered world makes the next entry into scene 1 start music again,
			// even for the same background.
			previousWorld = string.Empty;
		}
	}
}
