/*
 * Builds the level editor on top of the shared world from World(): an edit box carrying the main
 * camera, nine 3D arrow buttons and a disabled wide camera. The menu script on the camera is the
 * hub. The cube, the outline, the tutorial, every arrow and the wide camera are tied to it or to
 * the cube, so all the cross references are set here before the scene runs.
 */
using UnityEngine;

namespace Game {
	public static partial class Scenes {
		/// <summary>The editor's 3D buttons: name, ArrowScript direction, and place in front of the camera.</summary>
		static readonly (string name, int direction, float x, float y)[] arrows = {
			("Previous tool", 6, -0.6f, -0.6f), ("Place", 9, 0, -0.6f), ("Next tool", 7, 0.6f, -0.6f),
			("Left", 3, -0.6f, -0.9f), ("Down", 1, 0, -0.9f), ("Right", 2, 0.6f, -0.9f),
			("Nearer", 4, -0.6f, -1.2f), ("Up", 0, 0, -1.2f), ("Further", 5, 0.6f, -1.2f),
		};

		static void EditorScene() {
			WorldController wc = World();
			GameObject box = new GameObject("EditBox");
			EditorCube cube = box.AddComponent<EditorCube>();
			cube.semiWhite = NewMaterial("semi white");

			GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
			cam.transform.parent = box.transform;
			cam.transform.localPosition = new Vector3(0, 3, -5);
			// The camera sits at (0, 3, -5) and looks along (0, -3, 5), a vector that ends at the
			// box's origin, so it aims at the edit box centre.
			cam.transform.localRotation = Quaternion.LookRotation(new Vector3(0, -3, 5), Vector3.up);
			cam.AddComponent<Camera>();
			CreatorMenuScript menu = cam.AddComponent<CreatorMenuScript>();
			menu.mc = cam.AddComponent<MenuCommons>();
			menu.mc.skin = Skin();
			menu.lang = cam.AddComponent<LanguageServer>();
			menu.fs = cam.AddComponent<FileServer>();
			menu.tutorial = cam.AddComponent<CreatorTutorialScript>();
			menu.tutorial.background = Blank("tutorial background");
			menu.tutorial.buttonTexture = Blank("tutorial button");
			menu.tutorial.menu = menu;
			DrawWireframeCube outline = cam.AddComponent<DrawWireframeCube>();
			outline.whiteMaterial = NewMaterial("white");
			outline.redMaterial = NewMaterial("red");
			outline.editrig = cube;
			menu.editorCube = cube;
			menu.wc = wc;
			cube.mainCamera = cam;
			cube.menu = menu;

			GameObject ui = new GameObject("Interface");
			ui.transform.parent = box.transform;
			ui.AddComponent<Camera>();
			foreach (var (name, direction, x, y) in arrows) {
				GameObject arrow = new GameObject(name) { layer = 11 };
				arrow.transform.parent = ui.transform;
				// The arrows and the camera share the box's local space. Each arrow therefore
				// lands 3 units ahead of the camera along its view, moved by x and y in camera
				// space. "Place", at (0, -0.6), sits just below the view centre.
				arrow.transform.localPosition = cam.transform.localPosition + cam.transform.localRotation * new Vector3(x, y, 3);
				arrow.transform.localRotation = cam.transform.localRotation;
				arrow.AddComponent<MeshFilter>();
				arrow.AddComponent<Renderer>().sharedMaterial = NewMaterial(name);
				arrow.AddComponent<BoxCollider>().size = new Vector3(0.25f, 0.25f, 0.1f);
				ArrowScript a = arrow.AddComponent<ArrowScript>();
				a.direction = direction;
				a.menuComp = menu;
				a.editorCube = cube;
			}

			GameObject pivot = new GameObject("Wide Pivot");
			pivot.transform.rotation = Quaternion.Euler(35, 45, 0);
			GameObject wide = new GameObject("Wide Camera");
			wide.transform.parent = pivot.transform;
			// The wide camera starts disabled and is reached only through the CreatorWideCam
			// handed to the menu.
			wide.AddComponent<Camera>().enabled = false;
			menu.cwc = wide.AddComponent<CreatorWideCam>();
		}
	}
}
