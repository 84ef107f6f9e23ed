/*
 * Walks an enemy back and forth one grid unit at a time along a single axis, reversing where the
 * downward raycast against layer 9 finds no floor ahead. Start fixes the axis, FixedUpdate moves
 * the target on by one cell each time Move reports arrival, and touching a Player-tagged trigger
 * freezes the enemy for good.
 */
using UnityEngine;
using Facebook.MiniJSON;

public class EnemyAI1 : MonoBehaviour {
	public Transform avatar;
	
	private IngameMenuScript ig;
	
	private Vector3 position;
	private bool fulfilledLifePurpose;
	private bool move = true;
	
	private Vector3 movementDirection;
	
	void Start () {
		// Snapping to whole units puts every later target on the grid, so the first Move calls
		// carry the enemy from its unrounded spawn point onto this cell.
		position = new Vector3(Mathf.Round(transform.position.x), Mathf.Round(transform.position.y), Mathf.Round(transform.position.z));
		ig = GameObject.Find("Main Camera").GetComponent<IngameMenuScript>();
		
		if(Physics.Raycast( position + transform.right, -transform.up, 1f, 1 << 9 )) {
			movementDirection = transform.right;
		} else if(Physics.Raycast( position - transform.right, -transform.up, 1f, 1 << 9 )) {
			movementDirection = -transform.right;
		} else if(Physics.Raycast( position + transform.forward, -transform.up, 1f, 1 << 9 )) {
			movementDirection = transform.forward;
		} else if(Physics.Raycast( position - transform.forward, -transform.up, 1f, 1 << 9 )) {
			movementDirection = -transform.forward;
		} else {
			// With no floor on any of the four sides, the enemy never moves.
			move = false;
		}
	}
	
	void FixedUpdate () {
		if(move && Application.loadedLevel == 1 && !fulfilledLifePurpose && ig.uiMode == 0) {
			// Sway angle in degrees with a one-second period: at Time.time 0.25 the sine argument
			// is 0.5π, which gives +15; the range is ±15.
			float extraYaw = Mathf.Sin(Time.time * 2 % 2 * Mathf.PI) * 15;
			Quaternion rotation = Quaternion.Euler(Quaternion.LookRotation(movementDirection, transform.up).eulerAngles + new Vector3(90,90 + extraYaw,0));
			
			// Easing 7.5% of the way each step keeps the turn smooth when movementDirection flips.
			avatar.localRotation = Quaternion.Lerp(avatar.localRotation, rotation, 0.075f);
			
			if(Move()) {	// if we have arrived at the new location, change direction
				// check we don't go out of bounds
				if(!Physics.Raycast( position + movementDirection, -transform.up, 1f, 1 << 9)) {
					movementDirection = -movementDirection;
				}
				
				position += movementDirection;
				
			}
		}
		
	}
	
	bool Move () {
		if(!ApproxVector3(transform.position, position)) {
			transform.position = Vector3.MoveTowards(transform.position, position, 0.1f);
			return false;
		} else {
			return true;
		}
	}
	
	bool ApproxVector3(Vector3 a, Vector3 b) {
		return Mathf.Approximately(a.x,b.x) && Mathf.Approximately(a.y,b.y) && Mathf.Approximately(a.z,b.z);
	}
	
	void OnTriggerEnter( Collider col ) {
		if(col.transform.tag == "Player") {
			fulfilledLifePurpose = true;
		}
	}
	
}
