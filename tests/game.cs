using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, with its saves in a new temporary folder, and reads its log.
/// </summary>
public static class game {
	static StringWriter log;

	public static game_interface gi { get { return game_interface.Instance; } }

	public static void start (){
		Application.persistentDataPath = Path.Combine (Path.GetTempPath (), "game-tests-" + Guid.NewGuid ());
		Application.platform = RuntimePlatform.LinuxPlayer;
		eps.records = new int[5];
		log = new StringWriter ();
		Console.SetOut (log);
		world.start ();
	}

	// A new game of episode 1 with this table as the episode's own, in a start scene that build fills.
	public static void play (string table, Action build){
		start ();
		engine.Instance.logicScript [0] = new TextAsset (table);
		Host.scenes ["S1E1_start_cutscene_01"] = build;
		engine.Instance.startNewGame (1);
		engine.Instance.afterAction = string.Empty;
		Host.Run (0.1f);
	}

	public static string rule (string action, string objectName, string states, string actions){
		return "CONDITIONS[ACTION(" + action + "),OBJECT(" + objectName + "),OBJECT_STATES(" + states + ")]|ACTIONS[" + actions + "]\n";
	}

	// An object of the scene, under "objects", in its state; with a pivot child at pivotX when it is walked to.
	public static GameObject obj (string name, string state, float x = 0, float? pivotX = null){
		GameObject go = world.child (GameObject.Find ("objects"), name);
		go.AddComponent<Animator> ().Play (state);
		go.AddComponent<BoxCollider2D> ();
		go.AddComponent<scene_object> ().sceneObjectName = name;
		go.GetComponent<scene_object> ().initialState = state;
		go.transform.position = new Vector3 (x, 0);
		if (pivotX != null) {
			world.child (go, "pivot").transform.position = new Vector3 ((float)pivotX, 0);
		}
		return go;
	}

	// TAKE and the end of the item's fly-in.
	public static void take (string item){
		engine.Instance.debugAction ("TAKE(" + item + ")");
		gi.showItemInInventory ();
		gi.arrangeInterfaceObjects ();
	}

	// A click on the interface's button of that name.
	public static void click (string button){
		gi.interface_button_clicked (GameObject.Find (button) ?? new GameObject (button));
	}

	public static string text (GameObject textObject){
		return textObject.GetComponent<TextMesh> ().text;
	}

	public static bool isIn (string name, string state){
		return GameObject.Find (name).GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName (state);
	}

	public static int global (int variable){
		return engine.Instance.globalQuestVariables [variable];
	}

	// What was logged since the last call.
	public static string said (){
		string text = log.ToString ();
		log.GetStringBuilder ().Clear ();
		return text;
	}
}
