using UnityEngine;

public class TakeScreenshot : MonoBehaviour
{
	public int width;
	public int height;
	private bool enabled;
	
	/// <summary>
	/// The flag stays false without a Camera on the same object, so Update ignores the key.
	/// </summary>
	void Start()
	{
		if(GetComponent<Camera>()==null)
		{
			Debug.Log("Please only add this component to a GameObject with a camera");
			enabled = false;
		}
		else
		{
			enabled = true;
		}
	}
	
	void Update()
	{
		if(enabled)
		{
			if (Input.GetKeyDown(KeyCode.T))
			{
			}
		}
	}
}
