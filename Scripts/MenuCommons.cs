/*
 * Shared menu state and helpers: an 800×1600 virtual layout scaled to screen height, a drag
 * scroller with momentum, and drawing and button helpers. Update turns left-button drags into
 * scrollPos, then lets momentum decay and clamps to maxXScroll and maxYScroll; when special holds
 * a preference key, it instead snaps horizontally to pages horizontalGraphicWidth wide and stores
 * the page index under that key. GuiStart sets the skin, aspectRatio and scaling matrix at the
 * start of an OnGUI pass, and GuiEnd turns the sizes set during that pass into scroll limits.
 */
using UnityEngine;

public class MenuCommons : MonoBehaviour {
	
	public GUISkin skin;
	
	/// <summary>
	/// Pixels a drag may stray from its start on either axis before it counts as scrolling.
	/// </summary>
	[System.NonSerialized] public int deadzone = 20;
	
	[System.NonSerialized] public Vector2 interfaceSize = new Vector2(800,1600);
	float aspectRatio = 1f;
	
	[System.NonSerialized] public Vector2 scrollPos;
	[System.NonSerialized] public Vector2 startTouchLocation;
	[System.NonSerialized] public Vector2 startScrollPos;
	[System.NonSerialized] public Vector2 lastMousePos;
	[System.NonSerialized] public Vector2 scrollMomentum = Vector2.zero;
	
	[System.NonSerialized] public  bool scrolling;
	
	[System.NonSerialized] public int maxXScroll;
	[System.NonSerialized] public int maxYScroll;
	
	[System.NonSerialized] public string special;
	
	[System.NonSerialized] public int optionButtonHeight = 200;
	[System.NonSerialized] public int buttonHeight = 160;
	[System.NonSerialized] public int horizontalGraphicWidth;
	
	[System.NonSerialized] public int fontSize;
	
	[System.NonSerialized] public int contentHeight;
	[System.NonSerialized] public int scrollHeight;
	
	[System.NonSerialized] public int contentWidth;
	[System.NonSerialized] public int scrollWidth;
	
	[System.NonSerialized] public Color disabledUI;
	[System.NonSerialized] public Color semiTransparentUI;
	
	[System.NonSerialized] public GUIStyle bottomAlignment;
	[System.NonSerialized] public GUIStyle notifyLabel;
	
	[System.NonSerialized] public Rect topHalf = new Rect(0,0,800,800);
	
	void Start () {
		disabledUI = Color.white;
		disabledUI.a = 0.33f;
		
		skin.label.fontSize = skin.customStyles[0].fontSize = skin.customStyles[1].fontSize = 40;
		
		notifyLabel = new GUIStyle(skin.label);
		notifyLabel.alignment = TextAnchor.LowerCenter;
		notifyLabel.fontSize = skin.textField.fontSize = skin.button.fontSize = 70;
		
		bottomAlignment = new GUIStyle(skin.label);
		bottomAlignment.alignment = TextAnchor.LowerCenter;
		bottomAlignment.padding = new RectOffset(20, 20, 20, 20);
	}
	
	[System.NonSerialized] public float guiLeftOffset;
	
	void Update () {
		
		if(Input.GetMouseButtonDown(0)) {
			startTouchLocation = lastMousePos = Input.mousePosition;
			startScrollPos = scrollPos;
		}
		
		if(Input.GetMouseButton(0) ){
			
			// Once set, scrolling stays true until momentum settles or a page is chosen, which
			// OptionsButton uses to ignore clicks.
			if(Input.mousePosition.y < startTouchLocation.y-deadzone || Input.mousePosition.y > startTouchLocation.y+deadzone || Input.mousePosition.x < startTouchLocation.x-deadzone || Input.mousePosition.x > startTouchLocation.x+deadzone){
				scrolling = true;
			} 
			
			if(scrolling) {
				// x is subtracted the other way round from y so both components share the sign of
				// the scrollPos change below.
				// Divided by aspectRatio, as scrollPos below, so momentum is in virtual units too.
				scrollMomentum = new Vector2((lastMousePos.x - Input.mousePosition.x)/aspectRatio, (Input.mousePosition.y - lastMousePos.y)/aspectRatio);
			}
			
			lastMousePos = Input.mousePosition;
			
			// Content follows the finger from the press point: dragging 100 pixels left at
			// aspectRatio 0.5 adds 200 to scrollPos.x. This runs inside the deadzone too.
			scrollPos.x = ((startScrollPos.x) - (Input.mousePosition.x-startTouchLocation.x)/aspectRatio);				
			scrollPos.y = ((startScrollPos.y) - (startTouchLocation.y-Input.mousePosition.y)/aspectRatio);
		
		} else if(string.IsNullOrEmpty(special)){
			
			// Momentum below 1 per frame counts as stopped; shrinking by 15% each frame, a fling
			// of 20 lasts about 19 frames.
			if(Mathf.Abs(scrollMomentum.x) >= 1 || Mathf.Abs(scrollMomentum.y) >= 1){
				
				bool stopX = false;
				bool stopY = false;
				
				// An edge clamps and zeroes momentum on that axis only, so the other axis keeps
				// gliding.
				if(scrollPos.y < 0){
					scrollPos.y = 0;
					stopY = true;
				}
				if(scrollPos.y > maxYScroll){
					scrollPos.y = maxYScroll;
					stopY = true;
				}
				
				if(scrollPos.x < 0){
					scrollPos.x = 0;
					stopX = true;
				}
				if(scrollPos.x > maxXScroll){
					scrollPos.x = maxXScroll;
					stopX = true;
				}
				
				if(stopX) {
					scrollMomentum.x = 0;
				} else {
					scrollMomentum.x *= .85f;
					scrollPos.x += scrollMomentum.x;
				}
				
				if(stopY) {
					scrollMomentum.y = 0;
				} else {
					scrollMomentum.y *= .85f;
					scrollPos.y += scrollMomentum.y;
				}
				
			} 
			else {
			
				// Once momentum has settled, both axes are clamped here.
				if(scrollPos.y < 0)
					scrollPos.y = 0;
				if(scrollPos.y > maxYScroll)
					scrollPos.y = maxYScroll;
				if(scrollPos.x < 0)
					scrollPos.x = 0;
				if(scrollPos.x > maxXScroll)
					scrollPos.x = maxXScroll;
				
				scrolling = false;
			}
			
		
		} else { // horizontal scroll
			
			if(scrollPos.x < 0)
					scrollPos.x = 0;
			if(scrollPos.x > maxXScroll)
					scrollPos.x = maxXScroll;
			
			if(scrolling) {
				// A fling continues while momentum is at least 25, moving twice the momentum per
				// frame.
				if(Mathf.Abs(scrollMomentum.x)*2 >= 50 && scrollPos.x >= 0 && scrollPos.x <= maxXScroll){
					scrollMomentum.x *= .85f;
					scrollPos.x += scrollMomentum.x*2;
				
				} else {
					scrollPos.x = Mathf.Clamp(scrollPos.x, 0, maxXScroll); 
					
					float v = scrollPos.x/horizontalGraphicWidth;
					
					int r;
					
					// The page rounds in the fling direction: scrollPos.x 450 with width 300 gives
					// v 1.5, so page 1 for negative momentum, else 2.
					if(scrollMomentum.x < 0){
						r = Mathf.FloorToInt(v);
					} else {
						r = Mathf.CeilToInt(v);
					}
					
					PlayerPrefs.SetInt(special, r);
					
					scrolling = false;
				}
				
			} else {
				// Not dragging: ease 15% per frame toward the stored page, snapping once within 10
				// units.
				float lerpTo = PlayerPrefs.GetInt(special) *horizontalGraphicWidth;
				if(Mathf.Abs(lerpTo-scrollPos.x) < 10){
					scrollPos.x = lerpTo;
				} else {
					scrollPos.x = Mathf.Lerp(scrollPos.x, lerpTo, 0.15f);
				}
			}
		}
		
	}
	
	public void ResetScroll(){
		scrollPos = startScrollPos = Vector2.zero;
	}
	
	public void GuiStart(){
		GUI.skin = skin;
		// A 1080×2400 screen gives aspectRatio 1.5 and guiLeftOffset 540 − 600 = −60, centring the
		// 1200-pixel-wide layout.
		aspectRatio = Screen.height*1f/interfaceSize.y;
		guiLeftOffset = .5f*Screen.width-interfaceSize.x*aspectRatio*.5f;
		GUI.matrix = Matrix4x4.TRS(new Vector3(guiLeftOffset,0,0), Quaternion.identity, Vector3.one * aspectRatio);
	}
	
	public void GuiEnd(){
				
		// Limits are recomputed only on Repaint, from sizes set during that GUI pass; content
		// smaller than the view gives 0.
		if(Event.current.type == EventType.Repaint){
			maxXScroll = Mathf.Max(contentWidth-scrollWidth, 0);
			maxYScroll = Mathf.Max(contentHeight-scrollHeight, 0);
		}
	}
	
	public int PW(double input){
		return (int) (Screen.width*input);
	}
	
	public int PH(double input){
		return (int) (Screen.height*input);
	}
	
	public void DrawLabelWithShadow(Rect pos, string input, GUIStyle style){
		
		Color backup = GUI.color;
		Color shadow = Color.black;
		shadow.a = .7f*backup.a;
		
		GUI.color = shadow;
		// The shadow sits 12% of the font size down and right, 4 units at size 40, and has
		// rich-text tags stripped so they cannot recolour it.
		int pixOffset = (int) (style.fontSize*0.12);
		GUI.Label(new Rect(pos.x+pixOffset, pos.y+pixOffset, pos.width, pos.height), System.Text.RegularExpressions.Regex.Replace(input, "<.*?>", string.Empty), style);
		
		GUI.color = backup;
		GUI.Label(pos, input, style);
	}
	
	public Rect ButtonRect(int pos, bool centered){
		int prefix = buttonHeight*pos;

		if(centered){
			// Centred lists start at virtual y 800, the lower half of the 1600-tall layout; each
			// button leaves a 20-unit gap below.
			prefix += 800;
		}
	
		return new Rect(0, prefix, 800, buttonHeight-20);
	}
	
	public bool OptionsButton(int pos, string text){
		// Rows alternate between the first two custom styles; a click returns false while
		// scrolling is set.
		return GUI.Button(OptionsButtonRect(pos), text, skin.customStyles[pos%2]) && !scrolling;
	}
	
	public Rect OptionsButtonRect(int pos){
		return new Rect(0, optionButtonHeight*pos, 800, optionButtonHeight);
	}
}
