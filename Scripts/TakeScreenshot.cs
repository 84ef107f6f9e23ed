/*
 * Saves a PNG of what the attached Camera sees when T is pressed, rendering once into an
 * off-screen texture sized by width and height and writing it to the persistent data folder.
 */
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
				RenderTexture renTex = new RenderTexture(width, height, 24);
				GetComponent<Camera>().targetTexture = renTex;
				GetComponent<Camera>().Render();
				Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
				// ReadPixels reads from the active render texture, so it is set first and cleared
				// afterwards.
				RenderTexture.active = renTex;
				tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
				RenderTexture.active = null;
				GetComponent<Camera>().targetTexture = null;
				Object.Destroy(renTex);
				// Counts from screenshot0.png up to the first unused name, so earlier files are
				// kept.
				int n = 0;
				while (System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "screenshot" + n + ".png"))) n++;
				System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "screenshot" + n + ".png"), tex.EncodeToPNG());
			}
		}
	}
}
