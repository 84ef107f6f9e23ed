/*
 * Registers the five scene builders under indices 0 to 4, then the ball model. Also holds the main
 * menu and debug scene builders and the shared texture and skin helpers.
 */
using UnityEngine;

namespace Game {
	/// <summary>What each scene file held: its objects, the real scripts on them and their public fields.</summary>
	public static partial class Scenes {
		public static void Register() {
			Engine.RegisterScene(0, MainMenu);
			Engine.RegisterScene(1, GameScene);
			Engine.RegisterScene(2, EditorScene);
			Engine.RegisterScene(3, OnlineScene);
			Engine.RegisterScene(4, DebugScreen);
			RegisterModels();
		}

		/// <summary>A blank placeholder for art.</summary>
		static Texture2D Blank(string name, int width = 1, int height = 1) => new Texture2D(width, height) { name = name };

		/// <summary>
		/// Two custom styles are needed: the main menu uses customStyles[0] and alternates between
		/// indices 0 and 1 for its delete buttons.
		/// </summary>
		static GUISkin Skin() => new GUISkin { customStyles = new[] { new GUIStyle(), new GUIStyle() } };

		static void MainMenu() {
			// MainMenuScript finds this object by the name "Retainer" when it starts, so the name
			// must stay.
			GameObject retainer = new GameObject("Retainer") { tag = "retainer" };
			retainer.AddComponent<RetainerScript>();
			retainer.AddComponent<AudioSource>().loop = true;
			GameObject menu = new GameObject("Menu");
			MainMenuScript main = menu.AddComponent<MainMenuScript>();
			main.flags = new[] { Blank("English") };
			main.textures = new[] { Blank("logo"), Blank("lock"), Blank("balls", 2048, 1024), Blank("levels") };
			menu.AddComponent<MenuCommons>().skin = Skin();
			menu.AddComponent<LanguageServer>();
			menu.AddComponent<FileServer>();
		}

		static void DebugScreen() => new GameObject("Debug").AddComponent<DebugScript>();
	}
}
