/*
 * Fades a block in as the Player object comes near and hides it when the player is far away. In
 * the editor, detected by an object named EditBox, the block stays drawn; outside the editor with
 * no player, it is hidden.
 */
using UnityEngine;
using Facebook.MiniJSON;

public class InvisibleBlockScript : MonoBehaviour {
	
	private GameObject playerObject;
	private GameObject cameraObject;
	private float alphaDifference;
	private bool editing;
	
	private Color defColor;

	void Start () {
		defColor = GetComponent<Renderer>().material.color;
		
		playerObject = GameObject.Find ("Player");
		
		if(GameObject.Find ("EditBox") == null) {
			editing = false;
			if(playerObject == null) {
				GetComponent<Renderer>().enabled = false;
			}
		} else {
			editing = true;
		}
	}
	
	void Update () {
		if(!editing && playerObject != null) {
			// Alpha is 1 − (d − 1)·0.75, clamped: fully opaque within 1 unit, 0.25 at d = 2, and
			// the renderer is switched off beyond about 2.33 units.
			alphaDifference = (Vector3.Distance(transform.position, playerObject.transform.position) - 1) * 0.75f;
			
			if(alphaDifference > 1) alphaDifference = 1;
			if(alphaDifference < 0) alphaDifference = 0;
			
			defColor.a = 1 - alphaDifference;
			
			GetComponent<Renderer>().material.color = defColor;
			
			if(alphaDifference == 1) {
				if(GetComponent<Renderer>().enabled) {
					GetComponent<Renderer>().enabled = false;
				}
			} else {
				if(!GetComponent<Renderer>().enabled) {
					GetComponent<Renderer>().enabled = true;
				}
			}
		}
	}
}
