/*
 * Switches the view to a separate camera framing the whole level, used for the settings preview
 * and the saved thumbnail. Engaging disables the interface and main cameras and hides the editor
 * menu (uiMode -1). Orient then places the camera from the blocks' bounding box. A mouse click
 * while engaged, or a direct call, restores the other cameras and sets the menu to mode 1.
 */
using UnityEngine;

public class CreatorWideCam : MonoBehaviour {
	bool engaged = false;
	
	public void EngageWideCam()
	{
		engaged = true;
		GameObject.Find("Interface").GetComponent<Camera>().enabled = false;
		GameObject.Find("Main Camera").GetComponent<Camera>().enabled = false;
		GameObject.Find("Main Camera").GetComponent<CreatorMenuScript>().uiMode = -1;
		GetComponent<Camera>().enabled = true;
		
		Orient();
	}
	
	public void DisengageWideCam()
	{
		engaged = false;
		GameObject.Find("Interface").GetComponent<Camera>().enabled = true;
		GameObject.Find("Main Camera").GetComponent<Camera>().enabled = true;
		GameObject.Find("Main Camera").GetComponent<CreatorMenuScript>().uiMode = 1;
		
		GetComponent<Camera>().enabled = false;
	}
	
	void Orient()
	{
		WorldController wc = GameObject.Find("World").GetComponent<WorldController>();
		Vector3 minPos = Vector3.zero;
		Vector3 maxPos = Vector3.zero;
		
		// With no blocks, both corners stay at the origin and the camera centres there.
		if(wc.CurrentWorld.blocks.Count > 0)
		{
			minPos = wc.CurrentWorld.blocks[0].Position;
			maxPos = wc.CurrentWorld.blocks[0].Position;
			
			for(int i = 0; i < wc.CurrentWorld.blocks.Count; i++)
			{
				Vector3 iPos = wc.CurrentWorld.blocks[i].Position;
				if(iPos.x < minPos.x)
					minPos.x = iPos.x;
				if(iPos.y < minPos.y)
					minPos.y = iPos.y;
				if(iPos.z < minPos.z)
					minPos.z = iPos.z;
				
				if(iPos.x > maxPos.x)
					maxPos.x = iPos.x;
				if(iPos.y > maxPos.y)
					maxPos.y = iPos.y;
				if(iPos.z > maxPos.z)
					maxPos.z = iPos.z;
			}
		}
		
		Vector3 midPos = (minPos + maxPos) / 2;
		
		transform.parent.position = midPos;
		// The distance back is the box diagonal over √2, with a minimum of 2.5. For example,
		// corners (0,0,0) and (4,0,0) give -√8 ≈ -2.83, while a diagonal under about 3.54 stays at
		// -2.5.
		float z = -Mathf.Sqrt(Mathf.Pow(Vector3.Distance(minPos, maxPos), 2) / 2);
		if(z > -2.5f)
		{
			z = -2.5f;
		}
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
		
		
		
	}
	
	void Update()
	{
		if(engaged)
		{
			if(Input.GetMouseButtonDown(0))
			{
				DisengageWideCam();
			}
		}
	}
}
