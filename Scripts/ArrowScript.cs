/*
 * Highlights this arrow red when the left button goes down on it and, on release over it, calls
 * editorCube.Action with direction; all of this runs only while menuComp.uiMode is 0.
 */
using UnityEngine;

public class ArrowScript : MonoBehaviour {

	public int direction;
	public CreatorMenuScript menuComp;
	public EditorCube editorCube;
	
	Ray ray;
	RaycastHit hit;
	int delay;
	Color originalColor;
	LayerMask layerMask = 0x800;
	
	void Start () {
		if(GetComponent<Renderer>()){
			originalColor = GetComponent<Renderer>().material.color;
		}
	}

	void Update () {
		
		if(menuComp.uiMode == 0){
		if(Input.GetMouseButtonDown(0)){
			
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			if(Physics.Raycast(ray, out hit, 10.0F, layerMask)){
				if(hit.collider.gameObject == gameObject && GetComponent<Renderer>()){
					GetComponent<Renderer>().material.color = Color.red;
				}
			}
		}
		
		// The colour resets on any release, but the action needs a fresh hit on release, so
		// pressing elsewhere and releasing here still acts.
		if(Input.GetMouseButtonUp(0)){
			if(GetComponent<Renderer>()){
				GetComponent<Renderer>().material.color = originalColor;
			}
			
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			if(Physics.Raycast(ray, out hit, 10.0F, layerMask)){
				if(hit.collider.gameObject == gameObject){
					editorCube.Action(direction);
				}
			}
		}
		}
	}
}
