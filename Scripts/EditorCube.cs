/*
 * Moves an editing cursor through a block grid, switches a preview "ghost" of the selected block
 * type, and places or removes blocks at the cursor. A mode field drives the behaviour. Action only
 * acts at -1 (idle). Move starts mode 0, which FixedUpdate eases toward the target. Holding the
 * right mouse button or two touches starts mode 1, which orbits the camera around an "Axis" pivot.
 * Releasing starts mode 2, which turns the pivot back before the camera is reattached to the cube.
 */
using UnityEngine;

public class EditorCube : MonoBehaviour {
	public Material semiWhite;
	public GameObject mainCamera;
	public CreatorMenuScript menu;
	/// <summary>
	/// Index into menu.wc.blockObjects. A value of 0 means no ghost is shown.
	/// </summary>
	private int currentTool;
	private GameObject ghost;
	private GameObject axis;
	private Vector2 mouseStart;
	/// <summary>
	/// Camera yaw in whole degrees, read once in Start. Orbiting starts from it and returns to it.
	/// </summary>
	private int cameraOffset;
	/// <summary>
	/// Target cell. The transform glides toward it, and DrawWireframeCube outlines it.
	/// </summary>
	[System.NonSerialized] public Vector3 position;
	[System.NonSerialized] public bool placeOccupied = true;
	[System.NonSerialized] public int mode = -1;
	private void Start () {
		position = Vector3.zero;
		axis = new GameObject();
		axis.name = "Axis";
		cameraOffset = (int)mainCamera.transform.rotation.eulerAngles.y;
		
	}
	
	private void Update () {
		// The orbit only starts from idle with menu.uiMode 0. Holding the input during a move has
		// no effect until the move ends.
		if (Input.GetMouseButton(1) || Input.touchCount >= 2){
			if (mode == -1 && menu.uiMode == 0){
			axis.transform.position = transform.position;
			axis.transform.rotation = Quaternion.Euler(0, cameraOffset, 0);
			// Reparenting makes rotating the pivot swing the camera around the cube's current
			// position.
			mainCamera.transform.parent = axis.transform;
			mouseStart = Input.mousePosition;
			mode = 1; //Sets camera to free orbit mode
			}
		}
		else{
			if (mode == 1){
				mode = 2; //Sets camera to auto mode
			}
		}
	}
	private void CheckSpace (){
		// Cell (0,1,0) always counts as occupied, so nothing can be placed there.
		if (position == new Vector3(0,1,0)){
			placeOccupied = true;
		}
		else{
		placeOccupied = false;
		for (int i = 0; i < menu.wc.CurrentWorld.blocks.Count; i++ ){
			if (position == menu.wc.CurrentWorld.blocks[i].Position){
				placeOccupied = true;
				// Setting i to Count ends the linear search at the first match.
				i = menu.wc.CurrentWorld.blocks.Count;
			}
			}
		}
	}
	private void FixedUpdate() {
		switch (mode){
		case 0:
			// MoveTowards steps 0.1 per fixed update and lands exactly on the target, so a
			// one-unit move takes 10 steps.
			if (!ApproxVector3(transform.position, position)){
				transform.position = Vector3.MoveTowards(transform.position, position, 0.1f);
			}
			else{
				if (ghost != null){
					if (ghost.GetComponent<ActionBlockScript>() != null){
						ghost.GetComponent<ActionBlockScript>().SetRotation();
					}
				}
				mode = -1;
			}
			break;
		case 1:
			// Dragging changes pitch and yaw by one degree per pixel, measured from the press
			// point. Lerp at 0.05 smooths the motion.
			axis.transform.localRotation= Quaternion.Lerp(axis.transform.localRotation, 
				Quaternion.Euler(mouseStart.y - Input.mousePosition.y, cameraOffset + mouseStart.x - Input.mousePosition.x, 0), 0.05f);
			break;
		case 2:
			// Turns at most 3 degrees per step. ApproxQuaternion ends this mode once the Euler
			// angles match to the whole degree.
			if (!ApproxQuaternion(axis.transform.localRotation, Quaternion.Euler(0, cameraOffset, 0))){
				axis.transform.localRotation = Quaternion.RotateTowards(axis.transform.localRotation, Quaternion.Euler(0, cameraOffset, 0), 3);
			}
			else{
				// The camera is parented to this cube again, so it follows later moves.
				mainCamera.transform.parent = transform;
				mode = -1;
			}
			break;
		}
	}
	
	/// <summary>
	/// Action only calls this at mode -1, so a move in progress can't be redirected.
	/// </summary>
	public void Move (Vector3 location){
		position = location;
		mode = 0;
		CheckSpace();
	}
	public void SetCurrentTool (int toolId){
		// The index wraps at both ends. With 5 block objects, 4 + 1 becomes 0, and 0 - 1 becomes
		// 4.
		if (toolId > menu.wc.blockObjects.Length -1){
			toolId = 0;
		}
		if (toolId < 0){
			toolId = menu.wc.blockObjects.Length-1;
		}
		Destroy(ghost);
		// The old ghost is destroyed first. Tool 0 leaves none, and other tools spawn a layer-11
		// copy under "Interface".
		if (toolId != 0){
			ghost = (GameObject)Instantiate(menu.wc.blockObjects[toolId], position, Quaternion.identity);
			if (ghost.GetComponent<ActionBlockScript>() != null){
				ghost.GetComponent<ActionBlockScript>().ghost = true;
				ghost.GetComponent<ActionBlockScript>().child[0].layer = 11;
				ghost.GetComponent<ActionBlockScript>().child[0].GetComponent<Renderer>().material = semiWhite;
			}
			ghost.transform.parent = GameObject.Find("Interface").transform;
			ghost.tag = "Untagged";
			ghost.layer = 11;
		}
		currentTool = toolId;
	}
	public void Action (int action){
		if (mode == -1){
			switch (action){
		case 0:
			Move(position + transform.up);
			break;
		case 1:
			Move(position - transform.up);
			break;
		case 2:
			Move(position + transform.right);
			break;
		case 3:
			Move(position - transform.right);
			break;
		case 4:
			Move(position - transform.forward);
			break;
		case 5:
			Move(position + transform.forward);
			break;
		case 6:
			SetCurrentTool(currentTool -1);
			break;
		case 7:
			SetCurrentTool(currentTool +1);
			break;
		// Acts as a toggle: place the current tool in a free cell, or remove the block in an
		// occupied one. CheckSpace then updates the outline color.
		case 9: //Place/remove Block
			if (!placeOccupied)
			{
				menu.wc.AddBlock(position, currentTool);
				CheckSpace();
			}else{
				menu.wc.RemoveBlock(position);
				CheckSpace();
			}
			menu.saved = false;
			break;
			}
		}
	}
	public bool ApproxVector3 (Vector3 a, Vector3 b){
		return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
	}
	/// <summary>
	/// Each Euler angle is rounded to a whole degree before comparing, which gives a tolerance of
	/// about half a degree.
	/// </summary>
	public bool ApproxQuaternion (Quaternion a, Quaternion b){
		return Mathf.Round(a.eulerAngles.x) == Mathf.Round(b.eulerAngles.x) 
			&& Mathf.Round(a.eulerAngles.y) == Mathf.Round(b.eulerAngles.y) 
			&& Mathf.Round(a.eulerAngles.z) == Mathf.Round(b.eulerAngles.z);
	
	}
	
	/// <summary>
	/// Rounds each component to the nearest integer grid coordinate. Mathf.Round sends .5 to the
	/// even integer, so 2.5 becomes 2.
	/// </summary>
	public Vector3 SnapVector3 (Vector3 i){
		return new Vector3(Mathf.Round(i.x), Mathf.Round(i.y), Mathf.Round(i.z));
	}
}
