/*
 * Drives a pickup or hazard block: on start it finds the menu, world and player objects, tints
 * collectables and turns itself to face a neighbouring block. Each physics step it spins and bobs
 * its child model and, for a flag, checks whether every key is gone and the player is standing on
 * it. When the player enters its trigger, objectType chooses a score or time reward or the enemy
 * death sequence, then an optional sound and an optional six-piece particle burst before the block
 * removes itself. Animation stays off while an "EditBox" object exists in the scene.
 */
using UnityEngine;
using System.Collections;

public class ActionBlockScript : MonoBehaviour {

	/// <summary>
	/// child[0] is the model that spins, bobs and is tinted, and Start reads it unconditionally;
	/// flags also use child[1], rabbits child[1] and child[2].
	/// </summary>
	public GameObject[] child;
	public GameObject particles;

	/// <summary>
	/// Values 0, 1 and 2 spin child[0] by 2 degrees per physics step about x, y or z; only values
	/// above 0 also hover.
	/// </summary>
	public int rotateAxis;

	// 1 == Key, 2 == Collectable, 3 == Flag, 4 == Enemy, 5 == Coin, 6 == Rabbit
	public int objectType;

	public bool destroySelf;
	public bool ghost; // Ghost mode, give the block a flag to animate off and disable functions etc. Meant to show the object if it has been collected but FX are still present.

	public AudioClip soundClip;
	public float sfxVolume;
	public GameObject sfxHandler;

	float floatSpeed;
	GameObject[] allObjects;
	bool animate = true;

	WorldController worldController;
	IngameMenuScript ingameMenuComp;

	GameObject player;
	BallControl ballControl;

	Vector3[] surroundings = new Vector3[6];
	Quaternion[] rotations = new Quaternion[6];

	bool editorMode;

	Vector3 childPosition;

	/// <summary>
	/// Bitmask 1&lt;&lt;9 limits the orientation raycasts to layer 9.
	/// </summary>
	LayerMask layerMask = 1<<9;

	void Start () 
	{
		GameObject ingameMenu = GameObject.Find ("Main Camera");
		ingameMenuComp = ingameMenu.GetComponent <IngameMenuScript>();

		worldController = GameObject.Find ("World").GetComponent<WorldController>();

		player = GameObject.Find ("Player");
		if (player != null)
		{
			ballControl = player.GetComponent<BallControl>();
		}

		// Animation runs only when no "EditBox" object is found.
		if (GameObject.Find ("EditBox") == null)
		{
			animate = true;
		}
		else
		{
			animate = false;
		}

		switch(objectType)
		{
			// Key
			case 1: break;

			// Collectable/collectible
			case 2:
			{
				if (ghost == false)
				{
				Color objectColor = Color.white;

				// Every channel starts dark, in 0 to 0.25, then one of six cases
				// (Random.Range(0,6) yields 0 to 5) lifts one or two channels to 0.5 to 0.875;
				// case 3, for example, brightens red and green for a yellow tint.
				objectColor.r = Random.Range(0f, 0.25f);
				objectColor.g = Random.Range(0f, 0.25f);
				objectColor.b = Random.Range(0f, 0.25f);

				switch(Random.Range (0,6))
				{
					case 0:	objectColor.r = Random.Range(0.5f, 0.875f);
							break;
					case 1:	objectColor.g = Random.Range(0.5f, 0.875f);
							break;
					case 2:	objectColor.b = Random.Range(0.5f, 0.875f);
							break;
					case 3:	objectColor.r = Random.Range(0.5f, 0.875f);
							objectColor.g = Random.Range(0.5f, 0.875f);
							break;
					case 4:	objectColor.g = Random.Range(0.5f, 0.875f);
							objectColor.b = Random.Range(0.5f, 0.875f);
							break;
					case 5:	objectColor.r = Random.Range(0.5f, 0.875f);
							objectColor.b = Random.Range(0.5f, 0.875f);
							break;
				}

				child[0].GetComponent<Renderer>().material.color = objectColor;
				}

				break;
			}

			// Flag
			case 3: break;
		}

		// The starting local position is kept as the hover baseline, so bobbing never drifts.
		childPosition = child[0].transform.localPosition;
		SetRotation();
	}

	public void SetRotation()
	{
		surroundings[0] = new Vector3(0,-1, 0);
		surroundings[1] = new Vector3(0, 1, 0);
		surroundings[2] = new Vector3(-1, 0, 0);
		surroundings[3] = new Vector3(1, 0, 0);
		surroundings[4] = new Vector3(0, 0, -1);
		surroundings[5] = new Vector3(0, 0, 1);

		rotations[0] = Quaternion.Euler(0,0,0);
		rotations[1] = Quaternion.Euler(0,0,180);
		rotations[2] = Quaternion.Euler(0,0,270);
		rotations[3] = Quaternion.Euler(0,0,90);
		rotations[4] = Quaternion.Euler(90,0,0);
		rotations[5] = Quaternion.Euler(270,0,0);

		bool foundRotation = false;

		// Probes the six unit directions in order and takes the rotation paired with the first
		// that hits within 1 unit; setting i to the length ends the loop. A block below keeps the
		// identity rotation; one to the right gives 90 degrees about z.
		for (int i = 0; i < surroundings.Length;i++)
		{					
			if (Physics.Raycast(transform.position, surroundings[i], 1, layerMask))
			{
				this.transform.rotation = rotations[i];
				foundRotation = true;
				i = surroundings.Length;
			}
		}

		if (foundRotation == false)
		{
			this.transform.rotation = rotations[0];
		}
	}

	void FixedUpdate ()
	{
			if (animate == true)
			{
				switch(rotateAxis)
				{
					case 0: child[0].transform.Rotate(2, 0, 0); break;
					case 1: child[0].transform.Rotate(0, 2, 0); break;
					case 2: child[0].transform.Rotate(0, 0, 2); break;
				}
				
				// Hovering animation
				if (rotateAxis > 0)
				{
					// sin(pi*(time%2)) completes one cycle every 2 seconds, moving the model up to
					// 0.025 units above and below its baseline.
					child[0].transform.localPosition = new Vector3(childPosition.x, childPosition.y + 0.025f*Mathf.Sin(Mathf.PI*(Time.time%2)), childPosition.z);
				}
			}

			switch (objectType)
			{
				// Flag
				case 3: 
				{			
					if (ghost == false)
					{
						// Keys remove themselves from keyList when collected, so an empty list
						// means the flag is open: it turns green and its texture shifts by half.
						if (worldController.keyList.Count == 0)
						{
							Color newColor = Color.black;
							newColor.g = 0.875f;
							child[0].GetComponent<Renderer>().material.color = newColor;
							// Flag
							child[1].GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f, 0);
							if (player != null)
							{
								// A win needs the snapped positions to match and the flag's up to
								// match the up of either the player or its axis; disabling this
								// component stops EndGame from being called again on later steps.
								if (ballControl.SnapVector3(player.transform.position) == ballControl.SnapVector3(this.gameObject.transform.position))
								{
									if (ballControl.SnapVector3(player.transform.up) == ballControl.SnapVector3(this.gameObject.transform.up) 
									    || ballControl.SnapVector3(ballControl.axis.transform.up) == ballControl.SnapVector3 (this.gameObject.transform.up))
									{
										ingameMenuComp.EndGame(true, 54);
										this.enabled = false;
									}
								}
							}
						}
						else 
						{
							child[0].GetComponent<Renderer>().material.color = Color.white;
							child[1].GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, 0);
						}
					}
					break;
				}

				// Rabbit
				case 6:
				{
					if (animate == true)
					{
						child[1].transform.Rotate(0,0,-3);
						child[2].transform.Rotate(0,0,-0.25f);
					}
					break;
				}

			}
	}
	
	/// <summary>
	/// Returning IEnumerator makes Unity run this as a coroutine, so the enemy case can wait
	/// between steps.
	/// </summary>
	IEnumerator OnTriggerEnter (Collider collideObject)
	{
		if (collideObject.transform.tag == "Player")
		{
			switch(objectType)
			{
				// Key
				case 1:
				{
					ingameMenuComp.addScore += 1000;		
					// Removing the key here is what empties keyList for the flag check.
					worldController.keyList.Remove (this.gameObject);
					break;
				}

				// Collectables
				case 2:
				{
					ingameMenuComp.addScore += 500;
					worldController.collectableCount -= 1;
					break;
				}

				// Flag
				case 3:
				{
					
					break;
				}

				// Enemy
				case 4:
				{
					// The renderer toggles six times at 0.05 seconds each, three blinks, so about
					// 0.35 seconds pass before the game ends as a loss.
					yield return new WaitForSeconds(0.05f);
					ballControl.enabled = false;

					if (PlayerPrefs.GetInt("SFX") == 1)
					{
						GetComponent<AudioSource>().Play();
					}

					Renderer avatarRend = ballControl.avatar.GetComponent<Renderer>();
				
					for (int i = 0; i < 6; i++)
					{
						avatarRend.enabled = !avatarRend.enabled;
						yield return new WaitForSeconds(0.05f);
					}

					ingameMenuComp.EndGame(false, 53);

					break;
				}

				// Coins
				case 5:
				{
					ingameMenuComp.addScore += 100;
					worldController.collectableCount -= 1;
					break;
				}

				// Rabbit
				case 6:
				{
					if (ingameMenuComp.timeLimit != 0)
					{
						// 30*60 equals 1800; a time limit of 0 means no limit, so no time is
						// added in that case.
						ingameMenuComp.timeLeft += 30*60; // 1800 frames for every collection of this item, just as an alternative to score or something.
					}
					
					ingameMenuComp.addScore += 50;
					break;
				}
			}

			// SFX
			if (soundClip != null && PlayerPrefs.GetInt("SFX") == 1)
			{
				// The sound plays on a spawned object so it can outlive this block; that object is
				// destroyed after the clip length rounded up to whole seconds.
				GameObject sfx = Instantiate(sfxHandler, transform.position, transform.rotation) as GameObject;
				sfx.GetComponent<AudioSource>().clip = soundClip;
				sfx.GetComponent<AudioSource>().volume =  sfxVolume;
				sfx.GetComponent<AudioSource>().Play();
				Destroy(sfx, Mathf.Ceil(soundClip.length));
			}

			// Final check to see if the object should be removed or otherwise removed from player detection etc.
			if (destroySelf == true)
			{
				// Each of the six particle copies gets its index for SetMaterial and is removed
				// after 7 seconds, then the block itself is destroyed.
				GameObject[] particleObjects = new GameObject[6];

				for (int i = 0; i < particleObjects.Length; i++) // The 6 sides of a cube
				{
					particleObjects[i] = Instantiate(particles, transform.position, transform.rotation) as GameObject;

					if (particleObjects[i].GetComponent<ParticleBehaviour>() != null)
					{
						particleObjects[i].GetComponent<ParticleBehaviour>().SetMaterial(i);
					}

					Destroy(particleObjects[i], 7);
				}

				Destroy(this.gameObject);
			}
		}
	}
}
