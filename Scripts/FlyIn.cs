/*
 * Animates an object into its scene placement. Start offsets it by (−30, 30, 0) and pitches it
 * 45°, then FixedUpdate eases it back at speeds that shrink every step, and the component disables
 * itself on exact arrival.
 */
using UnityEngine;
using Facebook.MiniJSON;

public class FlyIn : MonoBehaviour {
	
	private Vector3 targetLocation;
	private Quaternion targetRotation;
	
	private float movementSpeed = 1;
	private float rotateSpeed = 1.2f;
	
	void Start () {
		targetLocation = transform.localPosition;
		transform.localPosition += new Vector3(-30, 30, 0);
		
		targetRotation = transform.localRotation;
		transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + new Vector3(45,0,0));
	}
	
	void FixedUpdate () {
		if(targetLocation != transform.localPosition) {
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetLocation, movementSpeed);
		}
		
		if(targetRotation != transform.localRotation) {
			transform.localRotation = Quaternion.RotateTowards(transform.localRotation, targetRotation, rotateSpeed);
		}
		
		if(targetLocation == transform.localPosition && targetRotation == transform.localRotation) {
			enabled = false;
		}
		// A decay of 0.987 per step limits total travel to about 1/0.013 ≈ 77 units and total
		// rotation to about 92°, which is enough for the 42-unit offset and the 45° tilt.
		movementSpeed *= 0.987f;
		rotateSpeed *= 0.987f;
	}
}
