/*
 * Shows a paged help screen over the editor. Open builds the pages, sets stage to 0 and hides the
 * editor menu by setting its uiMode to -1. Update resizes the fonts and button style each frame
 * while a page is open. OnGUI draws the current page with back and next buttons, and Close sets
 * stage back to -1 and returns the editor to its main menu.
 */
using UnityEngine;

public class CreatorTutorialScript : MonoBehaviour {
	public Texture2D background;
	public Texture2D buttonTexture;
	public CreatorMenuScript menu;
	int stage = -1;
	int fontSize;
	GUIStyle buttonStyle;
	
	TutorialPage[] pages;
	
	void Update()
	{
		if(stage != -1)
		{
			// The font size is 3% of the larger screen side. For example, 1920 gives 57, so
			// buttons use 114 and headers use 1.75 × 57 = 99.
			fontSize = (int)(Mathf.Max(Screen.width, Screen.height) * 0.03);
			
			buttonStyle = new GUIStyle(menu.mc.skin.button);
			buttonStyle.fontSize = fontSize * 2;
			buttonStyle.padding = new RectOffset(fontSize * 2, fontSize * 2, fontSize, fontSize);
			buttonStyle.normal.background = buttonTexture;
		}
	}
	
	public void Open()
	{
		// The nine pages are built once, on the first Open. They use the language strings loaded
		// at that time.
		if(pages == null)
		{
			pages = new TutorialPage[9];
			pages[0] = new TutorialPage(menu.lang.strings[74], menu.lang.strings[75], null);
			pages[1] = new TutorialPage(menu.lang.strings[76], menu.lang.strings[77], (Texture2D)Resources.Load("editortut/1"));
			pages[2] = new TutorialPage(menu.lang.strings[76], menu.lang.strings[78], (Texture2D)Resources.Load("editortut/2"));
			pages[3] = new TutorialPage(menu.lang.strings[76], menu.lang.strings[79], (Texture2D)Resources.Load("editortut/3"));
			pages[4] = new TutorialPage(menu.lang.strings[76], menu.lang.strings[80], (Texture2D)Resources.Load("editortut/4"));
			pages[5] = new TutorialPage(menu.lang.strings[76], menu.lang.strings[81], (Texture2D)Resources.Load("editortut/5"));
			pages[6] = new TutorialPage(menu.lang.strings[82], menu.lang.strings[83], (Texture2D)Resources.Load("editortut/6"));
			pages[7] = new TutorialPage(menu.lang.strings[84], menu.lang.strings[85], null);
			pages[8] = new TutorialPage(menu.lang.strings[86], menu.lang.strings[87], null);
		}
		stage = 0;
		menu.uiMode = -1;
	}
	
	void Close()
	{
		stage = -1;
		menu.uiMode = 1;
	}
	
	void OnGUI()
	{
		GUI.skin = menu.mc.skin;
		if(stage != -1)
		{
			Rect tutBox = new Rect(Screen.width * 0.05f, Screen.height * 0.05f, Screen.width * 0.9f, Screen.height * 0.9f);
			GUI.DrawTexture(new Rect(-Screen.width * 0.1f, -Screen.height * 0.1f, Screen.width * 1.2f, Screen.height * 1.2f), background);
			GUILayout.BeginArea(tutBox);
				GUILayout.Label(pages[stage].header, new GUIStyle(menu.mc.skin.label){fontSize = (int)(fontSize * 1.75)});
				// Pages without a graphic get flexible space above and below the text, which
				// centres the description vertically.
				if(pages[stage].graphic == null)
				{
					GUILayout.FlexibleSpace();
				}
				GUILayout.Label(pages[stage].description, new GUIStyle(menu.mc.skin.label){fontSize = fontSize});
				if(pages[stage].graphic != null)
				{
					// An empty box fills the remaining space, and its rect is then used to place
					// the image. The image is 80% of the box height and keeps its aspect ratio.
					// For example, a 500-high box with a 640x480 image gives 400x533, centred in
					// the box.
					GUILayout.Box(string.Empty, GUIStyle.none, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
					Rect grRect = GUILayoutUtility.GetLastRect();
					int gHeight = (int)(grRect.height * 0.8);
					int gWidth = (int)(gHeight * (pages[stage].graphic.width * 1f / pages[stage].graphic.height));
					GUI.DrawTexture(new Rect(grRect.x + grRect.width / 2 - gWidth / 2, grRect.y + grRect.height / 2 - gHeight / 2, gWidth, gHeight), pages[stage].graphic);
				}else
				{
					GUILayout.FlexibleSpace();
				}
				GUILayout.BeginHorizontal();
				// On the first page the left button closes the tutorial instead of going back, and
				// on the last page the right button closes it instead of going forward. This keeps
				// stage within the page array.
				if(stage == 0)
				{
					if(GUILayout.Button(menu.lang.strings[90], buttonStyle))
					{
						Close();
					}
				}else
				if(GUILayout.Button(menu.lang.strings[88], buttonStyle))
				{
					stage--;
				}
				GUILayout.FlexibleSpace();
				if(stage == pages.Length - 1)
				{
					if(GUILayout.Button(menu.lang.strings[90], buttonStyle))
					{
						Close();
					}
				}else
				if(GUILayout.Button(menu.lang.strings[89], buttonStyle))
				{
					stage++;
				}
				GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
	}
	
	/// <summary>
	/// Content of one tutorial page. A null graphic makes it a text-only page.
	/// </summary>
	private class TutorialPage
	{
		public string header;
		public string description;
		public Texture2D graphic;
		public TutorialPage(string inputheader, string inputdescription, Texture2D inputgraphic)
		{
			header = inputheader;
			description = inputdescription;
			graphic = inputgraphic;
		}
	}
}
