/*
 * Builds the game's first scene by hand. build clears the host and registers a builder for each
 * scene name. It then creates a root object that carries the engine, the text table and the
 * interface components, and wires their fields to child objects and to prefabs kept as assets.
 * start runs 0.1 s of frames, which at 0.0625 s a frame is two frames; the first of them gives
 * every behaviour its Start after all the wiring is done. AddComponent already calls Awake, so
 * each component's Awake runs before the fields below are set.
 */
using UnityEngine;

/// <summary>
/// The host's part: the game's persistent objects as its first scene holds them, the prefabs, and the scenes
/// that Unity would load (engine scenes are not written here: every scene gets an empty "objects", and a
/// game scene the character).
/// </summary>
public static class world {
	public static GameObject root;

	// The game's start: its objects, then the first frames, where Awake and Start run and the main menu loads.
	public static void start (){
		build ();
		Host.Run (0.1f);
	}

	public static void build (){
		// Reset also empties scenes, so the scene builders must be registered after it.
		Host.Reset ();
		// A builder runs on the frame after SceneManager.LoadScene names it, once the host has
		// destroyed every parentless object that is neither kept nor an asset.
		Host.scenes ["main_menu"] = () => {
			new GameObject ("objects");
			menuIcon ("mm_fb_en");
			menuIcon ("mm_vk_ru");
		};
		foreach (string scene in new string[] { "S1E1_start_cutscene_01", "S1E1_cabin", "game_scene" }) {
			Host.scenes [scene] = () => gameScene ();
		}

		// Everything game-wide hangs under root, so what happens to root on a scene change happens
		// to all of it.
		root = new GameObject ("root");
		engine e = root.AddComponent<engine> ();
		root.AddComponent<eps> ();
		root.AddComponent<textBase> ();
		e.rootObj = root;
		e.isMusicOn = true;
		// Resources.Load gives null for a missing file, which leaves that slot null; slots not set
		// here stay as they were.
		e.logicScript [0] = (TextAsset)Resources.Load ("logic/S1E1");
		e.logicScript [3] = (TextAsset)Resources.Load ("logic/common");
		e.logicScript [4] = (TextAsset)Resources.Load ("logic/episode9");
		child (root, "Main Camera").AddComponent<Camera> ();
		e.soundContainer = child (root, "sounds");
		// Host.Asset makes this a prefab: it is never found and never gets Start or Update, only
		// copied.
		e.soundObject = Host.Asset (new GameObject ("sound"));
		e.soundObject.AddComponent<AudioSource> ();
		e.soundObject.AddComponent<destroySound> ();
		e.musicObject = Host.Asset (new GameObject ("music"));
		e.musicObject.AddComponent<AudioSource> ();
		e.menuMusic = child (e.soundContainer, "sound_main_menu");
		e.menuMusic.AddComponent<AudioSource> ().loop = true;
		e.menuMusic.AddComponent<isMusic> ().isMainMenu = true;
		e.msgWindow = Host.Asset (new GameObject ("msgWindow"));
		child (e.msgWindow, "msgText").AddComponent<TextMesh> ();
		e.textToVoice = child (root, "voice");
		e.textToVoice.AddComponent<TestVoice> ();
		e.SteamObj = child (root, "steam");
		e.SteamObj.AddComponent<steamScript> ();

		GameObject gi = child (root, "_GameInterface");
		game_interface g = gi.AddComponent<game_interface> ();
		g.actionInterface = child (gi, "actionInterface");
		g.actionInterface.AddComponent<SpriteRenderer> ();
		g.actionInterface.AddComponent<Animator> ();
		g.actionInterface_objectName = text (g.actionInterface, "actionInterface_objectName");
		g.talkIcon = child (g.actionInterface, "talkIcon");
		g.subtitles = text (gi, "subtitles");
		g.subtitles.AddComponent<MeshRenderer> ();
		child (g.subtitles, "subtitles_back");
		g.onMouseName = text (gi, "onMouseName");
		g.itemTaken = child (gi, "itemTaken");
		text (g.itemTaken, "takenObjectName");
		g.screenShiftObject = child (child (gi, "screenShift"), "screenShiftObject");
		g.inventoryObject = child (g.screenShiftObject, "inventory");
		child (g.inventoryObject, "inventory_back_square");
		g.inventory_item_active = child (gi, "inventory_item_active");
		g.tips_button = child (gi, "help_button");
		g.skip_button = child (gi, "skip_intro");
		g.blackIn = child (gi, "blackIn");
		g.blackIn.AddComponent<SpriteRenderer> ();
		g.achivementBlock = child (gi, "achivementBlock");
		g.achivementBlock.AddComponent<Animator> ();
		text (g.achivementBlock, "achivementText");
		g.loadingText = text (gi, "loading_text");
		g.loadingText.AddComponent<textIngame> ();
		// The shadow, child 0, takes the same name so that both textIngame components look up the
		// same id, loading_text, and show the same text.
		g.loadingText.transform.GetChild (0).name = "loading_text";
		g.loadingText.transform.GetChild (0).gameObject.AddComponent<textIngame> ();
		g.debugField = child (gi, "debugField");
		child (g.debugField, "enter_debug_field").AddComponent<UnityEngine.UI.InputField> ();
		g.task = child (gi, "task");
		g.task.AddComponent<Animator> ();
		text (g.task, "taskText");
		child (g.task, "taskNewIcon");
		child (g.task, "taskCompleteIcon");
		g.defaultCursor = new Texture2D ();
		g.cursorExit = new Texture2D ();
		g.mark_item = Host.Asset (new GameObject ("mark_item"));
		g.mark_item_on_use = Host.Asset (new GameObject ("mark_item_on_use"));
		string[] items = { "card", "screwdriver", "coffee_cup" };
		// Items fill inventoryItems from index 0 in this order, and each item's name is also its
		// sceneObjectName.
		for (int i = 0; i < items.Length; i++) {
			g.inventoryItems [i] = item (items [i]);
		}
	}

	// An inventory item's prefab.
	public static GameObject item (string name){
		GameObject prefab = Host.Asset (new GameObject (name));
		prefab.AddComponent<SpriteRenderer> ();
		prefab.AddComponent<Animator> ();
		prefab.AddComponent<inventory_object> ().sceneObjectName = name;
		return prefab;
	}

	// What a game scene holds at the least: its objects and the character, standing.
	public static GameObject gameScene (){
		GameObject objects = new GameObject ("objects");
		GameObject oddy = new GameObject ("character");
		// The character's Start runs in the same frame as this builder, because the host gathers
		// behaviours only after the scene is built.
		oddy.AddComponent<Animator> ().Play ("stand");
		oddy.AddComponent<character> ();
		return objects;
	}

	public static GameObject child (GameObject parent, string name){
		GameObject go = new GameObject (name);
		// Setting parent keeps the world position, and a new object sits at the origin, so its
		// local position becomes minus the parent's position.
		go.transform.parent = parent.transform;
		return go;
	}

	// A text and its shadow, child 0.
	public static GameObject text (GameObject parent, string name){
		GameObject go = child (parent, name);
		go.AddComponent<TextMesh> ();
		child (go, name + "_shadow").AddComponent<TextMesh> ();
		return go;
	}

	static void menuIcon (string name){
		new GameObject (name).AddComponent<SpriteRenderer> ();
	}
}
