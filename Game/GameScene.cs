/*
 * Builds the shared play world and the game scene. World() first creates the particle and sound
 * objects, then every block and action prefab in the fixed order that level files index by Type.
 * It wires each enemy AI to its first visual child and then passes each prefab to Engine.Prefab.
 * GameScene() reuses that world and adds the player ball, its avatar and a camera rig that follows
 * it, with the in-game menu and the ball holding references to each other.
 */
using UnityEngine;

namespace Game {
	public static partial class Scenes {
		/// <summary>
		/// Each call makes a new material, so no two objects share one, even when their names
		/// match.
		/// </summary>
		static Material NewMaterial(string name) => new Material(Shader.Find("Diffuse")) { name = name };

		static GameObject Visual(string name, Transform parent, Vector3 local) {
			GameObject g = new GameObject(name);
			g.AddComponent<MeshFilter>();
			g.AddComponent<Renderer>().sharedMaterial = NewMaterial(name);
			g.transform.parent = parent;
			g.transform.localPosition = local;
			return g;
		}

		/// <summary>A block type's prefab: tag, layer 9 unless it is an object, a box collider and a renderer.</summary>
		static GameObject BlockPrefab(string name, string tag, Material material) {
			GameObject g = new GameObject(name) { tag = tag, layer = 9 };
			g.AddComponent<BoxCollider>();
			g.AddComponent<MeshFilter>();
			// A null material gets a fresh one named after the block; only the plain block passes
			// in the world's shared material.
			g.AddComponent<Renderer>().sharedMaterial = material ?? NewMaterial(name);
			return g;
		}

		/// <summary>
		/// Shared by every action prefab: each one is given a reference to these same two objects
		/// rather than its own.
		/// </summary>
		static GameObject particles, sfxHandler;

		/// <summary>An action object's prefab (key, collectable, flag ...): a trigger with its visual children.</summary>
		static ActionBlockScript ActionPrefab(string name, int objectType, bool destroySelf, params string[] children) {
			GameObject g = new GameObject(name) { tag = "object" };
			// Type 4 is what every enemy uses here. It gets a capsule trigger, which EnemyAI2 and
			// EnemyAI3 later fetch as their collider; every other type gets a 0.8 box trigger.
			if (objectType == 4) {
				CapsuleCollider cc = g.AddComponent<CapsuleCollider>();
				cc.isTrigger = true;
				cc.radius = 0.3f;
				cc.height = 0.8f;
			} else {
				BoxCollider box = g.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(0.8f, 0.8f, 0.8f);
			}
			ActionBlockScript a = g.AddComponent<ActionBlockScript>();
			a.objectType = objectType;
			a.destroySelf = destroySelf;
			a.rotateAxis = 1;
			a.particles = particles;
			a.sfxHandler = sfxHandler;
			a.soundClip = new AudioClip { name = name + " sound", length = 0.5f };
			a.sfxVolume = 1;
			a.child = new GameObject[children.Length];
			// Children stack 0.1 apart upward in the order given, so the third rabbit part sits at
			// y 0.2. child[0] is the one the enemy AIs take as their avatar.
			for (int i = 0; i < children.Length; i++) a.child[i] = Visual(children[i], g.transform, new Vector3(0, 0.1f * i, 0));
			return a;
		}

		/// <summary>An enemy: its avatar moves by its own script only, and an AudioSource sounds the hit.</summary>
		static GameObject Enemy(ActionBlockScript a) {
			// Changes the rotate axis from ActionPrefab's 1 to -1, drops the generic sound clip
			// and adds an AudioSource carrying the hit clip instead.
			a.rotateAxis = -1;
			a.soundClip = null;
			a.gameObject.AddComponent<AudioSource>().clip = Clip("hit");
			return a.gameObject;
		}

		/// <summary>A breakable block with pieces whose renderers are off until it breaks.</summary>
		static GameObject Breakable() {
			GameObject g = BlockPrefab("Breakable block", "blockbreakable", null);
			g.AddComponent<AudioSource>().clip = Clip("crumble");
			g.AddComponent<BlockScriptAdaptive>();
			g.AddComponent<BreakableBlockScript>();
			for (int i = 0; i < 4; i++) {
				// Integer division puts the four pieces on a 2 by 2 grid: i = 0 gives (-0.25, 0,
				// -0.25) and i = 3 gives (0.25, 0, 0.25).
				GameObject piece = Visual("Piece", g.transform, new Vector3(i % 2 - 0.5f, 0, i / 2 - 0.5f) * 0.5f);
				piece.GetComponent<Renderer>().enabled = false;
				piece.AddComponent<BreakableBlockChild>().enabled = false;
			}
			return g;
		}

		/// <summary>"World" with one prefab per block type (the index is the Type in a level file), and "SkySphere".</summary>
		static WorldController World() {
			// Created first because ActionPrefab copies these two static fields into every action
			// object built below.
			particles = new GameObject("Particles");
			particles.AddComponent<ParticleSystem>();
			particles.AddComponent<Renderer>();
			ParticleBehaviour pb = particles.AddComponent<ParticleBehaviour>();
			pb.particleMaterials = new Material[6];
			for (int i = 0; i < 6; i++) pb.particleMaterials[i] = NewMaterial("particle " + i);
			sfxHandler = new GameObject("Sfx");
			sfxHandler.AddComponent<AudioSource>();

			WorldController wc = new GameObject("World").AddComponent<WorldController>();
			wc.blockMaterial = NewMaterial("block");
			GameObject block = BlockPrefab("Block", "block", wc.blockMaterial);
			block.AddComponent<BlockScriptAdaptive>();
			// The array order is the Type index in level files, so a new block has to be appended.
			// Inserting one would shift every later index, including the 9 used just below.
			wc.blockObjects = new[] {
				block,
				ActionPrefab("Key", 1, true, "Key").gameObject,
				ActionPrefab("Collectable", 2, true, "Collectable").gameObject,
				ActionPrefab("Flag", 3, false, "Pole", "Flag cloth").gameObject,
				Enemy(ActionPrefab("Walker", 4, false, "Walker body")).AddComponent<EnemyAI1>().gameObject,
				ActionPrefab("Coin", 5, true, "Coin").gameObject,
				BlockPrefab("Unthemed block", "blockunthemed", null),
				Breakable(),
				BlockPrefab("Ice block", "blockice", null),
				BlockPrefab("Invisible block", "object", null),
				ActionPrefab("Rabbit", 6, true, "Rabbit", "Rabbit ears", "Rabbit tail").gameObject,
				Enemy(ActionPrefab("Hopper", 4, false, "Hopper body")).AddComponent<EnemyAI2>().gameObject,
				Enemy(ActionPrefab("Corner walker", 4, false, "Corner walker body")).AddComponent<EnemyAI3>().gameObject,
			};
			// Index 9 is the invisible block; this line depends on the array order above.
			wc.blockObjects[9].AddComponent<InvisibleBlockScript>();
			foreach (GameObject enemy in wc.blockObjects) {
				// The walker takes the first visual child's transform, while the hopper and the
				// corner walker take the child object itself and the capsule trigger from
				// ActionPrefab. Each prefab is checked for all three AIs, and one with none of
				// them is skipped.
				if (enemy.GetComponent<EnemyAI1>() is EnemyAI1 walker) walker.avatar = enemy.GetComponent<ActionBlockScript>().child[0].transform;
				if (enemy.GetComponent<EnemyAI2>() is EnemyAI2 hopper) { hopper.avatar = enemy.GetComponent<ActionBlockScript>().child[0]; hopper.cc = enemy.GetComponent<CapsuleCollider>(); }
				if (enemy.GetComponent<EnemyAI3>() is EnemyAI3 corner) { corner.avatar = enemy.GetComponent<ActionBlockScript>().child[0]; corner.cc = enemy.GetComponent<CapsuleCollider>(); }
			}
			foreach (GameObject prefab in wc.blockObjects) Engine.Prefab(prefab);
			Engine.Prefab(particles);
			Engine.Prefab(sfxHandler);

			GameObject sky = new GameObject("SkySphere");
			// The sky mesh is a single triangle: three vertices, each with a normal equal to its
			// position, and one triangle in submesh 0.
			sky.AddComponent<MeshFilter>().sharedMesh = new Mesh {
				name = "sphere", vertices = new[] { Vector3.up, Vector3.right, Vector3.forward }, normals = new[] { Vector3.up, Vector3.right, Vector3.forward }
			};
			sky.GetComponent<MeshFilter>().sharedMesh.SetTriangles(new[] { 0, 1, 2 }, 0);
			sky.AddComponent<Renderer>().sharedMaterial = NewMaterial("sky");
			sky.AddComponent<ReverseNormals>();
			return wc;
		}

		/// <summary>Registers the resources that are objects rather than files: the ball models.</summary>
		static void RegisterModels() {
			GameObject model = new GameObject("Ball model 0");
			model.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "ball" };
			model.AddComponent<Renderer>().sharedMaterial = NewMaterial("ball");
			// The model is stored under the key "ballmodels/0", using what Engine.Prefab returns
			// for it.
			Resources.Register("ballmodels/0", Engine.Prefab(model));
		}

		static AudioClip Clip(string name) => new AudioClip { name = name, length = 0.3f };

		static void GameScene() {
			WorldController wc = World();
			GameObject avatar = new GameObject("Avatar");
			AvatarScript avatarScript = avatar.AddComponent<AvatarScript>();
			avatar.AddComponent<MeshFilter>();
			avatar.AddComponent<Renderer>();

			GameObject player = new GameObject("Player") { tag = "Player" };
			player.transform.position = new Vector3(0, 1, 0);
			BoxCollider box = player.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(0.5f, 0.5f, 0.5f);
			BallControl ball = player.AddComponent<BallControl>();
			// Two sources: index 1 loops the ice clip and index 0 gets no clip here, while the two
			// bounce clips go into audioClips.
			ball.audioSource = new[] { player.AddComponent<AudioSource>(), player.AddComponent<AudioSource>() };
			ball.audioSource[1].loop = true;
			ball.audioSource[1].clip = Clip("ice");
			ball.audioClips = new[] { Clip("bounce 1"), Clip("bounce 2") };
			ball.movementSpeed = 0.1f;
			ball.turnSpeed = 9;
			ball.jumpSpeed = 0.05f;
			ball.gravitySpeed = 0.05f;
			ball.avatar = avatar;
			ball.avatarScript = avatarScript;

			GameObject yAxis = new GameObject("yAxis");
			yAxis.transform.parent = player.transform;
			yAxis.transform.localPosition = Vector3.zero;
			// The camera hangs from yAxis, which sits at the player's origin. Placed at (-4, 3, 0)
			// and looking along (4, -3, 0), it points back at the player.
			GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
			cam.transform.parent = yAxis.transform;
			cam.transform.localPosition = new Vector3(-4, 3, 0);
			cam.transform.localRotation = Quaternion.LookRotation(new Vector3(4, -3, 0), Vector3.up);
			cam.AddComponent<Camera>();
			IngameMenuScript ig = cam.AddComponent<IngameMenuScript>();
			ig.mc = cam.AddComponent<MenuCommons>();
			ig.mc.skin = Skin();
			ig.lang = cam.AddComponent<LanguageServer>();
			ig.tutComp = cam.AddComponent<TutorialScript>();
			cam.AddComponent<FlyIn>();
			TakeScreenshot shot = cam.AddComponent<TakeScreenshot>();
			shot.width = 1600;
			shot.height = 900;
			ig.tickingSound = cam.AddComponent<AudioSource>();
			ig.tickingSound.clip = Clip("tick");
			ig.ballControl = ball;
			ig.wc = wc;
			ball.ig = ig;
			ball.mainCamera = cam;
			ball.yAxis = yAxis;
		}
	}
}
