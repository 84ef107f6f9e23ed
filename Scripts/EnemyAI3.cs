/*
 * Crawls an enemy around floor blocks on layer 9, first trying a one-unit step along its own
 * right. When there is no floor there or a block is in the way, it turns in place by rotating
 * under a helper object. FixedUpdate runs either Move or Turn and calls SetNewDirection when the
 * active one finishes.
 */
using UnityEngine;
using Facebook.MiniJSON;

public class EnemyAI3 : MonoBehaviour {
	
	public GameObject avatar;
	public CapsuleCollider cc;
	
	private bool fulfilledLifePurpose;
	
	private IngameMenuScript ig;
	private Vector3 position;
	private Quaternion rotation;
	
	private GameObject axis;
	private bool turning = false;
	private Quaternion rightTurn;
	
	void Start () {
		ig = GameObject.Find("Main Camera").GetComponent<IngameMenuScript>();
		axis = new GameObject();
		
		position = transform.position;
		rotation = transform.rotation;
		SetNewDirection();
	}
	
	void FixedUpdate () {
		if(Application.loadedLevel == 1 && !fulfilledLifePurpose && ig.uiMode == 0) {
			if((!turning && Move()) || (turning && Turn())) {
				SetNewDirection();
			}
		}
	}
	
	bool Move () {
		if(!ApproxVector3(transform.position, position)) {
			// The speed is 0.05 units per step, so one cell takes 20 fixed steps.
			transform.position = Vector3.MoveTowards(transform.position, position, 0.05f);
			return false;
		} else {
			return true;
		}
	}
	
	bool Turn () {
		if(transform.localRotation != rightTurn) {
			transform.localRotation = Quaternion.RotateTowards(transform.localRotation, rightTurn, 2.5f);
			return false;
		} else {
			return true;
		}
	}
	
	bool ApproxVector3(Vector3 a, Vector3 b) {
		return Mathf.Approximately(a.x,b.x) && Mathf.Approximately(a.y,b.y) && Mathf.Approximately(a.z,b.z);
	}
	
	void SetNewDirection() {
		if(transform.parent != null) {
			// Unparenting keeps the world pose reached by the last turn, so transform.right now
			// points along the new heading.
			transform.parent = null;
		}
		
		if(RaycastDown(position + transform.right) && !Raycast(position, transform.right)) {
			position += transform.right;
			turning = false;
		} else {
			// The turn is 180° by default, 90° when there is floor behind and −90° when there is
			// floor only ahead; at 2.5° per step, a quarter turn takes 36 steps.
			rightTurn = Quaternion.Euler(0,180,0);
			
			if(RaycastDown(position - transform.forward)) {
				rightTurn = Quaternion.Euler(0,90,0);
			} else if(RaycastDown(position + transform.forward)) {
				rightTurn = Quaternion.Euler(0,-90,0);
			}
			
			
			// Lining the helper up with the enemy first makes its local rotation start at
			// identity, so rightTurn acts relative to the current heading.
			axis.transform.position = transform.position;
			axis.transform.rotation = transform.rotation;
			
			transform.parent = axis.transform;
			turning = true;
		}
	}
	
	bool RaycastDown(Vector3 source) {
		return Raycast(source, -transform.up);
	}
	bool Raycast(Vector3 source, Vector3 direction) {
		return Physics.Raycast( source, direction, 1f, 1 << 9);
	}
	
	void OnTriggerEnter( Collider col ) {
		if(col.transform.tag == "Player") {
			fulfilledLifePurpose = true;
		}
	}
}
