/*
 * Builds the online screen: a sky object with only a renderer, and one object carrying the online
 * script, its scroller, language and file servers, a skin and three textures.
 */
using UnityEngine;

namespace Game {
	public static partial class Scenes {
		static void OnlineScene() {
			new GameObject("SkySphere").AddComponent<Renderer>().sharedMaterial = NewMaterial("sky");
			GameObject online = new GameObject("Online");
			OLI oli = online.AddComponent<OLI>();
			oli.scroller = online.AddComponent<MenuCommons>();
			oli.scroller.skin = Skin();
			oli.lang = online.AddComponent<LanguageServer>();
			online.AddComponent<FileServer>();
			oli.skin = Skin();
			oli.plates = new[] { Blank("panel"), Blank("loading", 16, 1), Blank("Facebook", 4, 1) };
		}
	}
}
