/*
 * Draws the 12 edges of a one-unit wireframe cube around editrig.position as flat screen-space
 * lines, after this camera has rendered its frame. Each corner is projected to viewport
 * coordinates (0 to 1), and GL.LoadOrtho makes those same numbers the drawing space. The material
 * is red while editrig.placeOccupied is true and white otherwise, so the outline shows whether the
 * targeted cell is taken.
 */
using UnityEngine;

public class DrawWireframeCube : MonoBehaviour {
	/// <summary>
	/// Used when the targeted cell is free; redMaterial below is used when it is occupied.
	/// </summary>
	public Material whiteMaterial;
	public Material redMaterial;
	/// <summary>
	/// Read on every render for the cube centre (position) and the occupied flag.
	/// </summary>
	public EditorCube editrig;
	
	/// <summary>
	/// Scratch value that each corner's projection overwrites just before its GL.Vertex3 call.
	/// </summary>
	private Vector3 screenVertex;
	private Material lineMaterial;
    /// <summary>
    /// Unity calls this after the camera finishes rendering, so the object must carry a Camera for
    /// GetComponent&lt;Camera&gt;() to find.
    /// </summary>
    private void OnPostRender() {
		// placeOccupied starts as true in EditorCube, so the outline is red until its first
		// occupancy check runs.
		if (editrig.placeOccupied == true){
			lineMaterial = redMaterial;
		}
		else{
			lineMaterial = whiteMaterial;
		}
		// LoadOrtho sets an orthographic projection over 0 to 1, matching WorldToViewportPoint
		// output. PushMatrix and PopMatrix restore the previous matrices for later rendering.
		GL.PushMatrix();
		lineMaterial.SetPass (0);
		GL.LoadOrtho();
		// GL.LINES joins vertices in pairs, so the 24 vertices below make 12 separate segments.
		// Shared corners are projected again for each edge.
		GL.Begin(GL.LINES);
		GL.Color( Color.white );
		// With position (2,1,3), the first edge runs from (1.5,1.5,2.5) to (1.5,1.5,3.5), along
		// one side of the top face.
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y + 0.5f, 
				editrig.position.z - 0.5f));
		// Only the viewport x and y are kept. Depth is replaced by 0, so every line is drawn in
		// one flat plane.
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y + 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		
		// The next three pairs close the top face (y + 0.5), going round its four corners back to
		// the start.
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y + 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
					editrig.position.x + 0.5f,
					editrig.position.y + 0.5f,
					editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y + 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y + 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y + 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y + 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
	
		// Four vertical edges follow, each joining a top corner to the bottom corner below it.
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y + 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
	
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y + 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
	
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y + 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
	
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y + 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
	
		// The last four pairs trace the bottom face (y - 0.5) in the same corner order as the top.
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
	
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );

		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z + 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
	
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x + 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		screenVertex = GetComponent<Camera>().WorldToViewportPoint(
			new Vector3(
				editrig.position.x - 0.5f,
				editrig.position.y - 0.5f,
				editrig.position.z - 0.5f));
		GL.Vertex3( screenVertex.x, screenVertex.y, 0 );
		// End submits the 24 vertices. PopMatrix undoes the LoadOrtho projection set above.
		GL.End();
		GL.PopMatrix();
    }
}
