/*
 * Bobs an enemy's avatar and its capsule collider together, so the hit area follows the drawn
 * model, until a Player-tagged trigger stops it.
 */
using UnityEngine;
using Facebook.MiniJSON;

public class EnemyAI2 : MonoBehaviour {
	public GameObject avatar;
	public CapsuleCollider cc;
	private bool fulfilledLifePurpose;
	
	private IngameMenuScript ig;
	
	void Start () {
		ig = GameObject.Find("Main Camera").GetComponent<IngameMenuScript>();
	}
	
	void FixedUpdate () {
		if(Application.loadedLevel == 1 && !fulfilledLifePurpose && ig.uiMode == 0) {
			float elapsed = Time.time % 2;
			// The curve is 2e − e² over each two-second cycle: 0 at the start, 0.75 at e = 0.5 and
			// a peak of 1 at e = 1.
			float heightMod = (2 * elapsed - Mathf.Pow(elapsed,2));
			
			Transform avatarTransform = avatar.transform;
			
			Vector3 newCenter = new Vector3(0,heightMod,0);
			
			cc.center = newCenter;
			
			avatarTransform.localPosition = newCenter;
		}
	}
	void OnTriggerEnter( Collider col ) {
		if(col.transform.tag == "Player") {
			fulfilledLifePurpose = true;
		}
	}
}
