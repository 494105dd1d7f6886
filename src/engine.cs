/*
 * Runs a script-driven point-and-click adventure. Text logic scripts are parsed into a table of
 * rows, each holding an action, an object, object-state conditions and an action list. checkAction
 * matches player input against those rows, and implementActions runs the matched comma-separated
 * commands. Before a new scene loads, changeScene stores the outgoing scene's animator states,
 * camera X and character position in per-scene slots, and loadSceneState plays them back. Quest
 * flags live in globalQuestVariables, which scripts index by the names of the int constants below
 * through reflection. saveLoad writes all of this, plus options, to disc, and sounds and music are
 * spawned as children of soundContainer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Audio;

/// <summary>
/// Scene-independent singleton: Awake marks it DontDestroyOnLoad, so its fields survive every
/// SceneManager.LoadScene call and hold state across locations.
/// </summary>
public class engine : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake. Other scripts and waitForAction reach the engine through it.
	/// </summary>
	public static engine Instance = null; 
	/// <summary>
	/// parseLogic reads slot 0 for episodes 0 and 1, slot 4 for episode 9, and slot 3 for every
	/// episode.
	/// </summary>
	public TextAsset[] logicScript = new TextAsset[10];
	/// <summary>
	/// Row layout: [0] action, [1] object name or ANY_OBJECT, [2] ';'-separated object states or
	/// "nil", [3] comma-separated action list. Row index follows line position across the
	/// concatenated scripts, so comment and blank lines leave null rows.
	/// </summary>
	private string[,] logicConditions = new string[3000,4]; //not more than 3000 lines per logic script
	/// <summary>
	/// Last row index written by parseFile. checkAction scans rows 0 through this index inclusive.
	/// </summary>
	private int logic_conditions_counter;
	/// <summary>
	/// Number of scene slots searched in objectConditions and the per-scene arrays.
	/// </summary>
	public int sceneCounter = 100;
	/// <summary>
	/// Indexed [scene slot, entry, field]. saveSceneState writes animator names (field 0) and
	/// layer-0 state hashes as strings (field 1) from entry 0 upward. Entry 100, field 0, holds the
	/// name of the scene that owns the slot.
	/// </summary>
	public string[,,] objectConditions = new string[100,105,2];
	/// <summary>
	/// Indexed by scene slot. saveSceneState sets it, and startNewGame clears it.
	/// </summary>
	public bool[] sceneInited = new bool[100];
	/// <summary>
	/// Indexed by the number given to the PROGRESS(...) script action.
	/// </summary>
	public bool[] progressChecked = new bool[100];
	/// <summary>
	/// Indexed by achievement number. loadOptionsFromDisc replaces the whole array with the saved
	/// one.
	/// </summary>
	public bool[] coffeeCheck = new bool[12];
	public int coffeeCheckLen = 12;
	/// <summary>
	/// main_menu and menu_credits are never state-saved by changeScene. menu_credits also never
	/// becomes previousScene.
	/// </summary>
	public string currentScene = "main_menu";
	/// <summary>
	/// Target of CHANGE_PREVIOUS_SCENE, and the scene that loadGameFromDisc opens for any slot
	/// other than 1.
	/// </summary>
	public string previousScene = "main_menu";
	/// <summary>
	/// Object name that AFTER rows are matched against. Set by SETAFTER or startNewGame. Cleared
	/// when an AFTER row fires, or when checkAction finds no matching row.
	/// </summary>
	public string afterAction;
	/// <summary>
	/// Copied component by component into and out of the save data.
	/// </summary>
	public Vector3 characterPos;
	public int globalCurrentSceneNum;
	public GameObject rootObj;
	/// <summary>
	/// Per-scene-slot character position, written by saveSceneState and read by loadSceneState.
	/// </summary>
	private float[] savedCharacterPosX = new float[100];
	private float[] savedCharacterPosY = new float[100];
	/// <summary>
	/// Indexed by the constants below. Scripts test a flag with GLOBALVARIABLE%NAME=value and set
	/// it with SETGLOBAL(NAME=value). The NAME is resolved by reflection, so
	/// SETGLOBAL(CARD_TAKEN=1) sets globalQuestVariables[2] to 1.
	/// </summary>
	public int[] globalQuestVariables = new int[100]; //SOME GLOBAL GAME VARIABLE (such as have card, done first part of special actions, etc)
	/// <summary>
	/// Scripts look these up by field name, so renaming one breaks every script line that uses it.
	/// Each value indexes the 100-entry globalQuestVariables array, so values must stay below 100
	/// and be distinct.
	/// </summary>
	public const int CARD_FOUND = 1;
	public const int CARD_TAKEN = 2;
	public const int TERMINAL_ACCESS_GRANTED = 3;
	public const int NAVCOMP_ENABLED = 4;
	public const int TELE_ENABLED = 5;
	public const int PLANETS_CALCULATED = 6;
	public const int TELESCOPE_CALCULATED = 7;
	public const int PLANETS_ENTERED = 8;
	public const int TELESCOPE_ENTERED = 9;
	public const int JOKES_COUNT = 10;
	public const int CODE_FOUND = 11;
	public const int ALERT_WAS_ENABLED = 12; //may be one time
	public const int DONUTS = 13;
	public const int DIET_MINIGAME_START = 14;
	public const int SPECIAL_MODE = 15;
	public const int CUT_SCENE_ENABLED = 16;
	public const int INTERCOM_VOLUME = 17;
	public const int SHOW_INTERFACE = 18;
	public const int S1E1_BARTON_LOCATION = 19;
	public const int S1E1_ALLOWED = 20;
	public const int S1E1_MESS_ROOM_LIGHT_1 = 21;
	public const int S1E1_MESS_ROOM_LIGHT_2 = 22;
	public const int S1E1_MESS_ROOM_LIGHT_3 = 23;
	public const int S1E1_MESS_ROOM_LIGHT_4 = 24;
	public const int TERMINAL_LOCATION = 25;
	public const int MESS_ROOM_READY_TO_REPAIR = 26;
	public const int S1E1_CABIN_MINIGAME_FINISHED = 27;
	public const int S1E1_FOUND_SERVICE_TERMINAL_PROBLEM = 28;
	public const int S1E1_LAB_EM_NEAR = 29;
	public const int S1E1_FIND_ROOMBA = 30;
	public const int S1E1_FIX_TRAINING = 31;
	public const int S1E1_FIX_LAB = 32;
	public const int S1E1_PLASMA_CUTTER_OFF = 33;
	public const int S1E1_CAT_IS_SATIESFIED = 34;
	public const int S1E1_GAMEBOY_FOUND = 35;
	public const int S1E1_WIN_HIDE_AND_SEEK = 36;
	public const int S1E1_SHOW_SLINGSHOT = 37;
	public const int S1E1_PASS_TO_NAV = 38;
	public const int S1E1_READY_TO_ROVER = 39;
	public const int S1E1_CABIN_MONITOR = 40;
	public const int S1E1_TRAINING_PICS = 41;
	public const int S1E1_LAB_LIGHT = 42;
	public const int S1E1_SHOWER_VENT = 43;
	public const int S1E1_CORR_VENT = 44;
	public const int S1E1_CAMERAS_ACCESS = 45;
	public const int S1E1_COLLECT_ARBALET = 46;
	public const int S1E1_CABIN_CURTAINS = 47;
	public const int S1E1_REPAIR_NIPPERS = 48;
	public const int S1E1_REPAIR_LAPTOP = 49;
	public const int S1E1_CAN_PROJECTOR_ITEMS = 50;
	public const int S1E1_FINISHED = 51; //DONT PUT SAME NUMBER FOR ANOTHER THINGS!
	public const int S1E1_MESS_ROOM_FIXED = 52;
	public const int S1E1_LAB_PINS = 53;
	public const int S1E1_CURRENT_MUSIC = 54;
	public const int S1E1_MICROSCREW_COLLECTED = 55;
	/// <summary>
	/// startNewGame stores the episode number here. loadGameFromDisc uses it to rebuild the logic
	/// table and, for values below 6, to index epsD.
	/// </summary>
	public const int CURRENT_EPISODE = 56; //0 - current scene, 1 and more - episodes
	public const int S1E1_STARTING = 57;
	/// <summary>
	/// Camera X per scene slot, saved in saveSceneState and restored in loadSceneState.
	/// </summary>
	private float[] currentCameraPositionsX = new float[100];
	/// <summary>
	/// Last game data saved or loaded. checkIfSaveisValid also overwrites it as a side effect.
	/// </summary>
	public dataForSave DATA;
	public dataForOptions DATA_OPTIONS;
	public bool gameLaunched = false;
	/// <summary>
	/// Minutes of play, counted by gameTimer and capped at 30000.
	/// </summary>
	public int gameTime;
	/// <summary>
	/// Minutes since the last change_object_state call, capped at 5 by gameTimer.
	/// </summary>
	public int tipsTime;
	/// <summary>
	/// Prefab cloned for one-shot and loop sounds. Its clone needs an AudioSource and a
	/// destroySound component.
	/// </summary>
	public GameObject soundObject;
	public GameObject musicObject;
	/// <summary>
	/// Parent of every spawned sound and music object. Music children are recognised by their
	/// isMusic component.
	/// </summary>
	public GameObject soundContainer;
	public bool isMusicOn;
	public bool specialIsSpeaking = false;
	public bool specialIsSpeakingOver = false;
	public GameObject spark;
	public GameObject menuMusic;
	public GameObject SteamObj;
	public GameObject msgWindow;
	/// <summary>
	/// Narrated mode. It stops the steps loop on each action, lowers new music to 0.2 volume,
	/// speaks location names on scene change and mirrors itself into
	/// globalQuestVariables[SPECIAL_MODE].
	/// </summary>
	public bool specialMode = false;
	public bool warningOnScreen = false;
	public bool changingScene = false;
	/// <summary>
	/// Set at the end of loadGameFromDisc and cleared by startMusicAfterLoad.
	/// </summary>
	public bool playMusicAfterLoad;
	/// <summary>
	/// Last music id started. stopAllMusic clears it, but serviceStopAllMusic keeps it, so music
	/// can be restarted after a load or a resume.
	/// </summary>
	private string currentMusic;
	public GameObject textToVoice;
	/// <summary>
	/// Written by CHANGE_SCENE and CHANGE_PREVIOUS_SCENE, and read one second later by
	/// changeSceneIngame.
	/// </summary>
	private string nextSceneToChange;
	/// <summary>
	/// Indexed by episode number. On Android, loadGameFromDisc refuses to continue when the entry
	/// for the saved episode is 0.
	/// </summary>
	public int[] epsD = new int[5];
	public bool S1E1_docking_first_attempt = true;
	public bool isTipsOn = true;
	public bool isVoiceOn = true;
	



	/*
	possible actions:
	CHANGE_STATE(OBJECT_NAME=CONDITION)
	REMOTE_STATE(SCENE_NAME%OBJECT_NAME=CONDITION)
	CHAR_MOVE(OBJECT_NAME)
	CHAR_STATE(CONDITION)
	CHANGE_PREVIOUS_SCENE
	CHANGE_SCENE(SCENE_NAME)
	TALK(ID)
	SETAFTER(OBJECT_NAME)
	TAKE(OBJECT_NAME)
	DROP(OBJECT_NAME)
	WAIT(TIME)
	SETGLOBAL(VARIABLE_NAME=VALUE)
	SOUND_PLAY(NAME)
	SOUND_STOP(NAME)
	MUSIC_PLAY(NAME)
	MUSIC_STOP(NAME)
	PROGRESS(NUM)
	ACHIVEMENT(NUM)
	TASK_SET(ID)
	TASK_COMPLETE(ID)
	MOUSE_BLOCK,MOUSE_UNBLOCK, CHAR_BLOCK, CHAR_UNBLOCK,CHAR_FLIPX
	AUTOSAVE
	SPECIAL_TASKS
	*/
	
	void Start (){
		// The default language is set before options load, so a saved language then overrides it.
		game_interface.Instance.setDefaultLanguage ();
		this.GetComponent<eps> ().getEps ();
		loadOptionsFromDisc ();
		
		SceneManager.LoadScene ("main_menu");
		// gameTimer reschedules itself, so this single call keeps the minute counter running for
		// the whole session.
		Invoke ("gameTimer",60f);//1 minute ingame time
		// Checked after loadOptionsFromDisc, so the saved music setting decides whether menu music
		// starts.
		if (isMusicOn) {
			menuMusic.GetComponent<AudioSource> ().Play ();
		}
		if (Application.platform == RuntimePlatform.Android) {
			// Keeps the device screen from dimming during play on Android.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
	}

	void saySpecialGreeting(){
		textToVoice.GetComponent<TestVoice> ().sayText ("special_mode_greeting");
	}

	/// <summary>
	/// Runs once a minute via Invoke and re-invokes itself at the end.
	/// </summary>
	void gameTimer(){
		gameTime++;
		tipsTime++;
		if (tipsTime > 5) {
			tipsTime = 5;
		}
		if (gameTime > 30000) {
			gameTime = 30000;
		}
		Invoke ("gameTimer",60f);
	}
	
	/// <summary>
	/// Resets per-game state, rebuilds the logic table for the episode and loads its first scene.
	/// Episode 1 opens the intro cutscene scene. Episode 9 opens game_scene with afterAction primed
	/// for firstCutscene_01. Any other value loads whatever currentScene already holds.
	/// </summary>
	public void startNewGame(int epNum){ //0-tutorial,1-s1e1, 2-s2e1, etc
		gameLaunched = true;
		gameTime = 0;
		for (int i=0;i<sceneInited.Length;i++) {
			sceneInited[i] = false;
			progressChecked[i] = false;
		}
		for (int i=0;i<globalQuestVariables.Length;i++) {
			globalQuestVariables[i] = 0;
		}

		// Written after the clearing loop so it is the only non-zero quest variable at the start.
		globalQuestVariables[CURRENT_EPISODE] = epNum;
		for (int i=0;i<game_interface.Instance.tasks.Length;i++) {
			game_interface.Instance.tasks [i] = string.Empty;
		}

		// The rows must be in place before the first scene fires any action or AFTER check.
		parseLogic (epNum);
		serviceStopAllMusic ();
		if (epNum == 1) {
			afterAction = "S1E1_start_cutscene_01";
			currentScene = "S1E1_start_cutscene_01";
		}	
		if (epNum == 9) {
			afterAction = "firstCutscene_01";
			currentScene = "game_scene";
		}
		// LoadScene completes on the next frame, so the interface cleanup below runs while the old
		// scene is still present.
		SceneManager.LoadScene(currentScene);

		Resources.UnloadUnusedAssets ();
		game_interface.Instance.removeAllObjects ();
		// Exposes the specialMode flag to scripts as GLOBALVARIABLE%SPECIAL_MODE.
		if(!specialMode){
			globalQuestVariables[engine.SPECIAL_MODE]=0;
		}
		if (specialMode) {
			globalQuestVariables[engine.SPECIAL_MODE]=1;
			textToVoice.GetComponent<TestVoice> ().sayText ("S1E1_special_locations_intro");
		}
	}

	
	
	
	/// <summary>
	/// Clears all 3000 rows, then appends each needed script in order. Starting tmpLogicCounter at
	/// -1 makes the first line land in row 0, and logicScript[3] is always appended last.
	/// </summary>
	private void parseLogic(int epNum){
		
		for (int i=0;i<logicConditions.GetLength(0);i++) {
			logicConditions[i,0] = null;
			logicConditions[i,1] = null;
			logicConditions[i,2] = null;
			logicConditions[i,3] = null;
		}
		tmpLogicCounter = -1;
		if (epNum == 0 || epNum ==1) {
			parseFile (logicScript[0]);
		}

		if (epNum == 9) {
			parseFile (logicScript[4]);
		}

		parseFile (logicScript[3]); //ALWAYS USED
	
	}

	/// <summary>
	/// Running last-row index shared by consecutive parseFile calls within one parseLogic call.
	/// </summary>
	private int tmpLogicCounter;

	/// <summary>
	/// Expected line form:
	/// CONDITIONS[ACTION(use),OBJECT(door),OBJECT_STATES(nil)]|ACTIONS[TALK(x),SETAFTER(door)].
	/// That line yields the row "use", "door", "nil", "TALK(x),SETAFTER(door)". j advances for
	/// every line, so skipped lines still use up a row index.
	/// </summary>
	private void parseFile(TextAsset currentLogicScript){
		int j = tmpLogicCounter;
		// "\n"[0] is the newline char, so the text is split per line.
		string[] lines = currentLogicScript.text.Split("\n"[0]);
		foreach (string line in lines) {
			j++;
			// Any line containing // anywhere is skipped entirely, not just the part after it.
			if (!line.Contains ("//") && line != string.Empty) {
				string[] s1 = line.Split ("|"[0]);
				s1[0] = s1[0].Replace ("CONDITIONS[", string.Empty).Replace ("]", string.Empty); //conditions
				s1[1] = s1[1].Replace ("ACTIONS[", string.Empty).Replace ("]", string.Empty); //actions
				
				// Because the conditions part is split on commas, object states cannot contain
				// commas. Several states are therefore joined with ';'.
				string[] s2 = s1[0].Split (","[0]); //[0] - action, [1] - object, [2] - objectconditions
				string action = s2[0].Replace ("ACTION(", string.Empty).Replace (")", string.Empty);
				string objectName = s2[1].Replace ("OBJECT(", string.Empty).Replace (")", string.Empty);
				// Every ')' is stripped from the states text, so state names cannot contain
				// parentheses.
				string objectStates = s2[2].Replace ("OBJECT_STATES(", string.Empty).Replace (")", string.Empty);
				
				logicConditions[j, 0] = action;
				logicConditions[j, 1] = objectName;
				logicConditions[j, 2] = objectStates;
				logicConditions[j, 3] = s1 [1];
			}
		}
		tmpLogicCounter = j;
		logic_conditions_counter = j;
	}
	
	/// <summary>
	/// Scans the rows in file order, and the first row whose action, object (or ANY_OBJECT) and
	/// conditions all match runs. It returns at once. waitForAction calls it with ("AFTER",
	/// "AFTER"). Null gap rows never equal a non-null action, so they are passed over.
	/// </summary>
	public void checkAction(string currentAction, string currentObject){ //called when player make something
		if (specialMode) {
			stopSoundByID ("steps_loop");
		}
		for (int i=0; i <= logic_conditions_counter; i++) {
			if (currentAction == logicConditions [i, 0]) { //search for actions
				if (currentObject == logicConditions [i, 1] || logicConditions [i, 1] == "ANY_OBJECT") { //search for objects
					if (checkObjectConditions (logicConditions [i, 2])) {//search for conditions
						// For an ANY_OBJECT row, an existing text entry named object_action takes
						// precedence: its first dialog line is spoken instead of the row's own
						// actions.
						if (logicConditions [i, 1] == "ANY_OBJECT" && textBase.Instance.getTextByID (currentObject + "_" + currentAction, 30) != "not_found") {
							implementActions("TALK(" + textBase.Instance.getTextFullID(currentObject + "_" + currentAction + "^dialogSet^1") + ")");
							return;
						}else{
							implementActions (logicConditions [i, 3]);
							game_interface.Instance.hideInventoryObjectSelection ();
							return;
						}
					}
				}
				// Reached only for rows whose action equals the current one. An AFTER row fires
				// when its object column equals the pending afterAction. afterAction is cleared
				// first, so the actions it runs can set a new one.
				if (currentAction == "AFTER" && logicConditions [i, 1] == afterAction && checkObjectConditions (logicConditions [i, 2])) { //search for AFTER actions
					afterAction = string.Empty;
					implementActions (logicConditions [i, 3]);
					return;
				}
			
			} 
			
		}
		
		// No row matched, so any pending AFTER chain ends here.
		afterAction = string.Empty;
		game_interface.Instance.hideInventoryObjectSelection ();
	}
	
	/// <summary>
	/// Returns true for "nil". Otherwise every ';'-separated name=value pair must hold. A plain
	/// scene object must exist and, if it has an Animator, be in the named layer-0 state. "inhand"
	/// requires that item to be the selected inventory item. "inInventory" requires it in an
	/// inventory slot. GLOBALVARIABLE%NAME=n compares the quest variable. Example:
	/// "door=open;GLOBALVARIABLE%CARD_TAKEN=1".
	/// </summary>
	private bool checkObjectConditions(string object_conditions){
		if (object_conditions == "nil") { //no need to check object conditions
			return true;
		} else {
			string[] s1 = object_conditions.Split (";"[0]);
			bool conditionsOK = true;
			foreach (string s in s1) {
				string[] c = s.Split("="[0]);
				// Inventory checks and quest-variable checks skip the scene-object lookup below.
				if (c[1] != "inhand" && !c[0].Contains("GLOBALVARIABLE") && c[1] != "inInventory") {
					GameObject tmpObj = GameObject.Find(c[0]);
					
					if(tmpObj == null){
						conditionsOK = false;
						break;
					}
					
					// A found object without an Animator passes its state check.
					if(tmpObj != null && tmpObj.GetComponent<Animator>() != null){
						if(!tmpObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo (0).IsName(c[1])){
							conditionsOK = false;
							break;
						}
					}
				}

				if(c[1] == "inhand"){
					if(!GameObject.Find ("_GameInterface").GetComponent<game_interface> ().inventoryObjectSelected){
						conditionsOK = false;
						break;
					}
					// The name comparison only applies when the selected object carries an
					// inventory_object component.
					if(GameObject.Find ("_GameInterface").GetComponent<game_interface> ().currentInventoryActiveObject != null 
					   && GameObject.Find ("_GameInterface").GetComponent<game_interface> ().currentInventoryActiveObject.GetComponent<inventory_object>() != null
					   && GameObject.Find ("_GameInterface").GetComponent<game_interface> ().currentInventoryActiveObject.GetComponent<inventory_object>().sceneObjectName != c [0] 
					){
						conditionsOK = false;
						break;
					}
				}
				if(c[1] == "inInventory"){
					bool objectInInventory = false;
					for(int i=0;i<GameObject.Find ("_GameInterface").GetComponent<game_interface> ().inventory.Length-1;i++){
						if(GameObject.Find ("_GameInterface").GetComponent<game_interface> ().inventory[i] != null && GameObject.Find ("_GameInterface").GetComponent<game_interface> ().inventory[i].GetComponent<inventory_object>().sceneObjectName == c [0]){
							objectInInventory = true;
						}
					}
					// Unlike the other checks, this sets the flag without breaking, so later pairs
					// are still evaluated.
					if(!objectInInventory){
						conditionsOK = false;
					}
				
				}
				
				if (c [0].Contains ("GLOBALVARIABLE")) {
					string[] gv = c [0].Split ("%"[0]);
					// GetField finds the public constant by its name and GetValue reads its index.
					// int.Parse throws if the expected value is not a whole number.
					if (globalQuestVariables [(int)GetType().GetField (gv [1]).GetValue (this)] != int.Parse (c [1])) {
						conditionsOK = false;
						break;
					}
				}
				
			}
			
			return conditionsOK;
		}
	}
	
	public void debugAction(string debugActionString){ //for debug
		implementActions (debugActionString);
	}

	/// <summary>
	/// Splits the list on commas, so no argument can contain a comma. Each entry is tested with
	/// Contains against every keyword, so an entry whose text includes more than one keyword runs
	/// every matching branch. CHANGE_SCENE, CHANGE_PREVIOUS_SCENE, WAIT and AUTOSAVE take effect
	/// after a delay. Every other entry, including ones later in the same list, runs immediately in
	/// the current scene.
	/// </summary>
	private void implementActions(string actionsString){ //called when action was found and checking objectConditions ok

		string[] s1 = actionsString.Split (","[0]);
		
		foreach (string s in s1) {
			Debug.Log ("Implement action:" + s);
			bool recognized = false;
			if(s.Contains("CHANGE_STATE")){
				// The argument is name=state. The Replace calls strip every ')', so names and
				// states cannot contain parentheses.
				string tmp = s.Replace ("CHANGE_STATE(", string.Empty).Replace (")", string.Empty);
				string[] s2 = tmp.Split ("="[0]);
				change_object_state(s2[0],s2[1]);
				recognized = true;
			}
			if(s.Contains("REMOTE_STATE")){
				string tmp = s.Replace ("REMOTE_STATE(", string.Empty).Replace (")", string.Empty);
				
				remoteChangeObject(tmp);
				
				recognized = true;
			}
			if(s.Contains("CHAR_MOVE")){ 
				string tmp = s.Replace ("CHAR_MOVE(", string.Empty).Replace (")", string.Empty);
				// Walks the character to the target's first child, which serves as the standing
				// point, and passes the object's own position as the second argument. The target
				// must exist and have at least one child.
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().currentAction = string.Empty;
				character.Instance.scriptMoving = true;
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().currentObject = GameObject.Find(tmp);
				Vector2 movePoint = GameObject.Find(tmp).transform.GetChild(0).transform.position;
				character.Instance.setMovement (movePoint, GameObject.Find (tmp).transform.position,true);
				recognized = true;
			}
			if(s.Contains("CHAR_STATE")){ 
				string tmp = s.Replace ("CHAR_STATE(", string.Empty).Replace (")", string.Empty);
				// These states mark an action as in progress so mouse input is blocked while it
				// plays.
				if(tmp == "char_use" || tmp == "char_small_use_from_stool" || tmp == "char_from_floor" || tmp=="char_floor_up" 
					|| tmp=="char_use_from_stool" || tmp=="char_turn_and_work" || tmp == "char_sit" || tmp == "char_sit_to_chair"
				   || tmp == "char_go_to_bed"
				  ){
					GameObject.Find ("_GameInterface").GetComponent<game_interface> ().isActionPerformed=true;//for block mouse actions
					GameObject.Find ("_GameInterface").GetComponent<game_interface> ().isCharMakingAction = true;//for volkswagen test
				}
				
				character.Instance.setCharacterState (tmp);
				// Every other state releases the movement lock except the three listed, which keep
				// it.
				if(tmp!="char_sleep" && tmp!="char_switch_alarm" && tmp!="cliveland_throw_alarm"){
					character.Instance.forbidToMove = false;
				}
				recognized = true;
			}
			if(s.Contains("CHANGE_SCENE")){
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().hideActionInterface ("empty");
				string tmp = s.Replace ("CHANGE_SCENE(", string.Empty).Replace (")", string.Empty);
				recognized = true;
				nextSceneToChange = tmp;
				// blackIn is reset to fully transparent before it is activated. The cursor is
				// reset, input is blocked, and changeSceneIngame loads nextSceneToChange one
				// second later.
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().blackIn.GetComponent<SpriteRenderer>().color = new Color(1F,1F,1F,0F);
				GameObject.Find("_GameInterface").GetComponent<game_interface>().blackIn.SetActive(true);
				Cursor.SetCursor(GameObject.Find("_GameInterface").GetComponent<game_interface>().defaultCursor, Vector2.zero, CursorMode.Auto);
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().isActionPerformed=true;
				Invoke("changeSceneIngame",1f);
			}
			if(s.Contains("CHANGE_PREVIOUS_SCENE")){
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().hideActionInterface ("empty");
				recognized = true;
				// Unlike CHANGE_SCENE, this branch leaves blackIn's colour and the cursor
				// unchanged.
				nextSceneToChange = previousScene;
				GameObject.Find("_GameInterface").GetComponent<game_interface>().blackIn.SetActive(true);
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().isActionPerformed=true;
				Invoke("changeSceneIngame",1f);
			}
			if(s.Contains("TALK")){
				string tmp = s.Replace ("TALK(", string.Empty).Replace (")", string.Empty);
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().character_say (tmp);
				recognized = true;
			}
			if(s.Contains("SETAFTER")){
				string tmp = s.Replace ("SETAFTER(", string.Empty).Replace (")", string.Empty);
				// Names the row object that the next AFTER check will match. WAIT is what triggers
				// that check.
				afterAction = tmp;
				recognized = true;
			}
			if(s.Contains("TAKE")){
				string tmp = s.Replace ("TAKE(", string.Empty).Replace (")", string.Empty);
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().addItemToInventory (tmp);
				recognized = true;
			}
			if(s.Contains("DROP")){ //ONLY FOR DEBUG
				string tmp = s.Replace ("DROP(", string.Empty).Replace (")", string.Empty);
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().removeItemFromInventory (tmp);
				recognized = true;
			}
			if(s.Contains("WAIT")){
				string tmp = s.Replace ("WAIT(", string.Empty).Replace (")", string.Empty);
				// Parsed with the invariant culture so "1.5" works under any system locale. Each
				// WAIT schedules its own waitForAction call.
				Invoke ("waitForAction",float.Parse(tmp, System.Globalization.CultureInfo.InvariantCulture));
				recognized = true;
			}
			if(s.Contains("SETGLOBAL")){
				string tmp = s.Replace ("SETGLOBAL(", string.Empty).Replace (")", string.Empty);
				string[] s2 = tmp.Split ("="[0]);
				// Example: SETGLOBAL(TERMINAL_ACCESS_GRANTED=1) sets globalQuestVariables[3] to 1.
				globalQuestVariables [(int)GetType().GetField (s2 [0]).GetValue (this)] = int.Parse (s2[1]);
				recognized = true;
			}
			if(s.Contains("SOUND_PLAY")){
				Debug.Log ("Implement action:" + s);
				string tmp = s.Replace ("SOUND_PLAY(", string.Empty).Replace (")", string.Empty);
				playSoundByID(tmp);
				recognized = true;
			}
			if(s.Contains("SOUND_STOP")){
				string tmp = s.Replace ("SOUND_STOP(", string.Empty).Replace (")", string.Empty);
				stopSoundByID(tmp);
				recognized = true;
			}
			if(s.Contains("MUSIC_PLAY")){
				string tmp = s.Replace ("MUSIC_PLAY(", string.Empty).Replace (")", string.Empty);
				playMusicByID(tmp);
				recognized = true;
			}
			if(s.Contains("MUSIC_STOP")){
				string tmp = s.Replace ("MUSIC_STOP(", string.Empty).Replace (")", string.Empty);
				stopMusicById(tmp);
				recognized = true;
			}
			if(s.Contains("PROGRESS")){
				string tmp = s.Replace ("PROGRESS(", string.Empty).Replace (")", string.Empty);
				setProgress(tmp);
				recognized = true;
			}
			if(s.Contains("ACHIVEMENT")){
				string tmp = s.Replace ("ACHIVEMENT(", string.Empty).Replace (")", string.Empty);
				// The number is passed on to giveAchivement, which uses it as an index into
				// coffeeCheck.
				giveAchivement(int.Parse(tmp));
				
				recognized = true;
			}
			if(s.Contains("TASK_SET")){
				string tmp = s.Replace ("TASK_SET(", string.Empty).Replace (")", string.Empty);
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().setNewTask (tmp);
				
				recognized = true;
			}
			if(s.Contains("TASK_COMPLETE")){
				string tmp = s.Replace ("TASK_COMPLETE(", string.Empty).Replace (")", string.Empty);
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().finishTask (tmp);
				
				recognized = true;
			}
			if(s.Contains("MOUSE_BLOCK")){
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().mouseScriptBlocked = true;
				recognized = true;
			}
			if(s.Contains("MOUSE_UNBLOCK")){
				GameObject.Find ("_GameInterface").GetComponent<game_interface> ().mouseScriptBlocked = false;
				recognized = true;
			}
			if(s.Contains("CHAR_BLOCK")){
				if(character.Instance != null){
					character.Instance.charBlocked = true;
				}
				recognized = true;
			}
			if(s.Contains("CHAR_UNBLOCK")){
				if(character.Instance != null){
					character.Instance.charBlocked = false;
				}
				recognized = true;
			}
			if(s.Contains("CHAR_FLIPX")){
				if(character.Instance != null){
					character.Instance.flip();
				}
				recognized = true;
			}
			if(s.Contains("AUTOSAVE")){
				// Delayed 0.3 s, then written to slot 1, which also saves the current scene's
				// state.
				Invoke("autosave",0.3f);
				recognized = true;
			}
			if(s.Contains("SPECIAL_TASKS")){
				special_say_tasks();
				recognized = true;
			}
			// Unknown entries are only logged, and the remaining entries still run.
			if (!recognized) {
				Debug.Log("WARNING! action:"+s+" not recognized");
			}
		}
	}

	/// <summary>
	/// changeScene cancels this pending call, so an AFTER step never fires in the next scene.
	/// </summary>
	void waitForAction(){
		Instance.checkAction ("AFTER", "AFTER");
	}

	void autosave(){
		saveGameToDisc (1);
	}

	/// <summary>
	/// The argument must be an integer below progressChecked's length. Resetting tipsGroupCounter
	/// restarts the tips sequence for the new progress point.
	/// </summary>
	void setProgress(string progressNum){
		progressChecked [int.Parse (progressNum)] = true;
		game_interface.Instance.tipsGroupCounter = 0;
	}

	/// <summary>
	/// A scene object with the given name and an AudioSource is played in place. With several
	/// sources, a randomizeSound component is added on first use to remember the last index. Later
	/// calls pick a different random source, or the next one in order if playInOrder is set,
	/// wrapping so that 3 sources with last index 2 give 0. Otherwise a soundObject clone named
	/// sound_&lt;id&gt; plays Resources/sounds/&lt;id&gt; at the camera.
	/// </summary>
	public void playSoundByID(string sound_id){
		if (GameObject.Find (sound_id) != null) {
			GameObject tmpObj = GameObject.Find(sound_id);
			if(tmpObj.GetComponent<AudioSource>()!=null){
				AudioSource[] tmpSources = tmpObj.GetComponents<AudioSource>();
				if(tmpSources.Length==1){
					tmpObj.GetComponent<AudioSource>().Play();
				}else if(tmpObj.GetComponent<randomizeSound>()==null){
					int tmpId = UnityEngine.Random.Range(0, tmpSources.Length);
					tmpSources[tmpId].Play();
					tmpObj.AddComponent<randomizeSound>();
					tmpObj.GetComponent<randomizeSound>().lastAudio = tmpId;
				}else{
					int lastId = tmpObj.GetComponent<randomizeSound>().lastAudio;
					if(tmpSources[lastId].isPlaying){
						tmpSources[lastId].Stop();
					}
					bool notSame = false;
					int newId = 0;
					// This branch only runs with at least two sources, so the retry loop always
					// finds a different index.
					while(!notSame){
						newId = UnityEngine.Random.Range(0, tmpSources.Length);
						if(newId != lastId){
							notSame = true;
						}
					}

					// In order mode the random pick above is discarded and replaced by the next
					// index.
					if(tmpObj.GetComponent<randomizeSound>().playInOrder){
						newId = tmpObj.GetComponent<randomizeSound>().lastAudio+1;
						if(newId > tmpSources.Length - 1){
							newId = 0;
						}
					}
					tmpObj.GetComponent<randomizeSound>().lastAudio = newId;
					tmpSources[newId].Play();
				}
				return;
			}
		} 
 
		// Also reached when a same-named scene object exists but has no AudioSource.
		GameObject soundObj = Instantiate (soundObject, Camera.main.transform.position, soundObject.transform.rotation); 
 
		soundObj.transform.parent = soundContainer.transform; 
		soundObj.name = "sound_" + sound_id; 
		soundObj.GetComponent<AudioSource> ().clip = Resources.Load ("sounds/" + sound_id) as AudioClip; 
		// Any id containing "loop" loops, and its destroySound lifetime is raised to 300.
		if (sound_id.Contains ("loop")) {
			soundObj.GetComponent<AudioSource> ().loop = true;
			soundObj.GetComponent<destroySound> ().destroyTime = 300f;
		} 
		soundObj.GetComponent<AudioSource> ().bypassReverbZones = true;
		soundObj.GetComponent<AudioSource> ().Play (); 
	} 
 
	/// <summary>
	/// Handles both kinds of sound: the spawned sound_&lt;id&gt; clone is destroyed, and a
	/// same-named scene object has its AudioSource stopped.
	/// </summary>
	public void stopSoundByID(string sound_id){ 
		if (GameObject.Find ("sound_" + sound_id) != null) {
			DestroyObject (GameObject.Find ("sound_" + sound_id));
		} 
		if (GameObject.Find (sound_id) != null) { 
			GameObject.Find (sound_id).GetComponent<AudioSource> ().Stop (); 
		} 
	} 
 
	/// <summary>
	/// Skipped when music is off or the id is empty. The clone gets an isMusic component so the
	/// stop, pause and resume loops can find it. currentMusic is recorded so load and resume can
	/// replay it.
	/// </summary>
	public void playMusicByID(string music_id){ 
		if (!isMusicOn || music_id == string.Empty) { 
			return; 
		} 
		GameObject soundObj = Instantiate (musicObject, Camera.main.gameObject.transform.position, soundObject.transform.rotation); 
 
		soundObj.transform.parent = soundContainer.transform; 
		soundObj.name = "sound_" + music_id; 
		soundObj.AddComponent<isMusic> (); 
		soundObj.GetComponent<AudioSource> ().clip = Resources.Load ("music/" + music_id) as AudioClip;
		soundObj.GetComponent<AudioSource> ().volume = 1f; 
		soundObj.GetComponent<AudioSource> ().bypassReverbZones = true;
		soundObj.GetComponent<AudioSource> ().Play ();
		currentMusic = music_id;
		if (this.specialMode) {
			soundObj.GetComponent<AudioSource>().volume = 0.2f;
		}
	} 
 
	/// <summary>
	/// "ALL" stops every music object. A sound_&lt;id&gt; object without isMusic is handled as a
	/// plain sound. Real music fades out via isMusic rather than stopping at once.
	/// </summary>
	public void stopMusicById(string music_id){ 
		if (music_id == "ALL") { 
			stopAllMusic (); 
			return; 
		} 
		GameObject tmpObj = GameObject.Find ("sound_" + music_id); 
		if (tmpObj == null) { 
			return; 
		} 
 
		if (tmpObj.GetComponent<isMusic> () == null) { 
			stopSoundByID (music_id); 
			return; 
		} 
		tmpObj.GetComponent<isMusic> ().enableFadeOut (); 
	} 
 
	/// <summary>
	/// Clears currentMusic, so a later resume or load will not restart the track.
	/// </summary>
	void stopAllMusic(){ 
		currentMusic = string.Empty;
		for (int i = 0; i < soundContainer.transform.childCount; i++) { 
			if (soundContainer.transform.GetChild (i).GetComponent<isMusic> () != null) { 
				stopMusicById (soundContainer.transform.GetChild (i).name.Replace ("sound_", string.Empty)); 
			} 
		} 
	} 
 
	/// <summary>
	/// Same loop as stopAllMusic but keeps currentMusic, so startMusicAfterLoad can replay the
	/// saved track.
	/// </summary>
	void serviceStopAllMusic(){ 
		for (int i = 0; i < soundContainer.transform.childCount; i++) { 
			if (soundContainer.transform.GetChild (i).GetComponent<isMusic> () != null) { 
				stopMusicById (soundContainer.transform.GetChild (i).name.Replace ("sound_", string.Empty)); 
			} 
		} 
	} 
 
	/// <summary>
	/// false moves every music object into its menu mode. true brings them back, and restarts
	/// currentMusic only if no in-game (non-main-menu) music object is left. The isMusicOn check
	/// applies only on resume.
	/// </summary>
	public void pauseMusic(bool resume){
		if (!resume) { 
			for (int i = 0; i < soundContainer.transform.childCount; i++) { 
				if (soundContainer.transform.GetChild (i).GetComponent<isMusic> () != null) { 
					soundContainer.transform.GetChild (i).GetComponent<isMusic> ().fromGameToMenu (); 
				} 
			} 
 
		} else { 
 
			if (!isMusicOn) { 
				return; 
			} 
			bool foundGameMusic = false; 
			for (int i = 0; i < soundContainer.transform.childCount; i++) { 
				if (soundContainer.transform.GetChild (i).GetComponent<isMusic> () != null) { 
					soundContainer.transform.GetChild (i).GetComponent<isMusic> ().fromMenuToGame (); 
					if (!soundContainer.transform.GetChild (i).GetComponent<isMusic> ().isMainMenu) { 
						foundGameMusic = true; 
					} 
				} 
			} 
			Debug.Log (foundGameMusic);
			if(!foundGameMusic){
				playMusicByID(currentMusic);
			}
		} 
	} 

	/// <summary>
	/// Speaks the task-list header, then one line per non-empty task id, in slot order.
	/// </summary>
	void special_say_tasks(){
		textToVoice.GetComponent<TestVoice> ().sayText ("S1E1_list_task");
		for (int i=0;i<game_interface.Instance.tasks.Length;i++) {
			if(game_interface.Instance.tasks[i]!=string.Empty && game_interface.Instance.tasks[i]!=null){
				textToVoice.GetComponent<TestVoice> ().sayText ("S1E1_tasks_"+game_interface.Instance.tasks [i]);
			}			
		}
	}

	/// <summary>
	/// A missing object is logged and left alone, but tipsTime is still reset. Inventory objects
	/// get a still animator controller before the state is played. Their position and scale are
	/// captured and reapplied around that swap. The target must have an Animator.
	/// </summary>
	void change_object_state(string object_name, string condition){
		if (GameObject.Find (object_name) == null) {
			Debug.Log(object_name+" not found on scene!");
		}
		GameObject tmpObj = GameObject.Find (object_name);
		if (tmpObj != null) {
			if(tmpObj.GetComponent<inventory_object>()!=null){ //fix for inventory anim
				Vector3 tmpPos = tmpObj.transform.position;
				Vector3 tmpScale = tmpObj.transform.localScale;
				tmpObj.GetComponent<inventory_object> ().anim.runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load ("animations/inventory_object_still");
				tmpObj.GetComponent<inventory_object> ().anim.enabled = true;
				tmpObj.transform.position = tmpPos;
				tmpObj.transform.localScale = tmpScale;

			}
			GameObject.Find (object_name).GetComponent<Animator> ().Play (condition);
		}
		tipsTime = 0;
	}
	
	/// <summary>
	/// Awake runs before Start, so Instance exists before Start calls into other singletons.
	/// </summary>
	void Awake() {
		Instance = this;
		DontDestroyOnLoad(this);
	}

	void changeSceneIngame(){
		changeScene (nextSceneToChange);
	}

	/// <summary>
	/// Cancels any pending WAIT and shows loading text unless a cutscene is flagged. It updates
	/// previousScene except around the credits. The outgoing scene's state is saved before
	/// LoadScene, while its objects still exist, and the slot number is updated. Loading text and
	/// the camera check are finished 0.1 s later.
	/// </summary>
	public void changeScene(string newScene){
		Debug.Log ("changing to:" + newScene);
		CancelInvoke ("waitForAction");
		if (globalQuestVariables[engine.CUT_SCENE_ENABLED]==0 && !game_interface.Instance.loadingText.activeSelf) {
			game_interface.Instance.loadingText.transform.position = new Vector2(Camera.main.transform.position.x,Camera.main.transform.position.y);
			game_interface.Instance.showLoadingText();
		}
		game_interface.Instance.objectGoesToInterface = false;
		// Parks the hover label at y -100, below the view.
		game_interface.Instance.onMouseName.transform.position = new Vector2(gameObject.transform.position.x,-100);
		game_interface.Instance.currentAction = string.Empty;
		if (currentScene != "menu_credits" && newScene!="menu_credits") {
			previousScene = currentScene;
		}
		if (currentScene != "main_menu" && currentScene != "menu_credits") {
			saveSceneState (currentScene);
		}
		currentScene = newScene;
		// Returns 99 when the new scene has no saved slot yet.
		globalCurrentSceneNum = getCurrentSceneNum (currentScene);
		SceneManager.LoadScene(currentScene);

		Cursor.SetCursor(game_interface.Instance.defaultCursor, Vector2.zero, CursorMode.Auto);

		Resources.UnloadUnusedAssets ();
		Invoke ("hideLoadingText",0.1f);
		game_interface.Instance.refreshResolution ();
		game_interface.Instance.isActionPerformed=false;
		game_interface.Instance.goingToExit=false;
		changingScene = false;
		Invoke ("checkCameraAfterLoad",0.1f);
		game_interface.Instance.objectGoesToInterface = false;
		game_interface.Instance.skip_button.SetActive(false);
		if(game_interface.Instance.onMouseName != null){
			game_interface.Instance.onMouseName.transform.position = new Vector2(gameObject.transform.position.x,-100);
		}
		if (specialMode) {
			sayLocationName();
		}
	}

	/// <summary>
	/// Runs 0.1 s after a scene change, once the new scene's character exists.
	/// </summary>
	void checkCameraAfterLoad(){
		if (character.Instance != null) {
			character.Instance.checkCamera ();
		}
	}

	/// <summary>
	/// Speaks a location name only when the text base has an entry for this scene.
	/// </summary>
	void sayLocationName(){
		if (textBase.Instance.getTextByID ("special_location_name_" + currentScene, 30) == "not_found") {
			return;
		}
		textToVoice.GetComponent<TestVoice> ().sayText ("special_location_name_" + currentScene);
	}
	
	/// <summary>
	/// Also hides blackIn, which ends the black overlay started by CHANGE_SCENE.
	/// </summary>
	void hideLoadingText(){
		game_interface.Instance.loadingText.SetActive (false);
		game_interface.Instance.blackIn.SetActive (false);
	}
	
	/// <summary>
	/// coffeeCheck is indexed by achievement number. The default array holds coffeeCheckLen entries, and
	/// loaded options replace it. The popup and options save happen once per achievement, while the
	/// Steam call is made every time.
	/// </summary>
	public void giveAchivement(int achNum){
		if (!coffeeCheck[achNum]) {
			game_interface.Instance.showAchivement (achNum);
			coffeeCheck[achNum] = true;
			saveOptionsToDisc ();
		}
		// Without a SteamObj, only the local popup and options save happen.
		if (SteamObj != null) {
			SteamObj.GetComponent<steamScript>().setAchivement(achNum);
		}
	}
	
	/// <summary>
	/// Takes SCENE%OBJECT=STATE, for example lab%lamp=on. Only a scene that already has a saved
	/// slot is affected, and only an object recorded there. The state is stored as
	/// Animator.StringToHash(state), the same form saveSceneState records, so loadSceneState plays
	/// it on the next visit.
	/// </summary>
	private void remoteChangeObject(string command){
		string[] s1 = command.Split ("%"[0]);
		string sceneName = s1 [0];
		
		string[] s2 = s1 [1].Split ("="[0]);
		
		string objectStr = s2 [0];
		string stateStr = s2 [1];
		
		int sceneNum = -1;
		for (int i=0;i<sceneCounter;i++) {
			// No break, so the last match wins. saveSceneState assigns each name a single slot, so
			// there is at most one.
			if (objectConditions[i,100,0] == sceneName){
				sceneNum = i;
			}
		}
		
		if (sceneNum == -1) {
			Debug.Log ("scene not inited yet!");
			return;
		}
		
		//get object num
		for (int i=0;i<objectConditions.GetLength(1);i++) {
			if(objectConditions[sceneNum,i,0] == objectStr){
				Debug.Log ("set savestate to: "+objectStr);
				objectConditions[sceneNum,i,1] = Animator.StringToHash(stateStr).ToString();
				break;
			}
		}
	}

	/// <summary>
	/// Returns 0 for null, 99 for a scene with no saved slot, and otherwise the slot index.
	/// </summary>
	public int getCurrentSceneNum(string scene){
		
		if (scene == null) {
			return 0;
		}
		int saved_scene_num = -1;
		for (int i=0;i<sceneCounter;i++) {
			if (objectConditions[i,100,0] == scene){
				saved_scene_num = i;
			}
		}
		if (saved_scene_num == -1) {
			return 99;
		}
		return saved_scene_num;
	}
	
	/// <summary>
	/// Reuses the scene's slot, or claims the first empty one by writing the name into entry 100.
	/// It records the camera X, then the layer-0 short state hash of every Animator under the
	/// GameObject "objects", in hierarchy order, and finally the character position.
	/// </summary>
	public void saveSceneState(string scene){
		Debug.Log ("=== SAVE ===");
		Debug.Log ("scene name: "+scene);
		if (scene == null) {
			return;
		}
		int saved_scene_num = -1;
		for (int i=0;i<sceneCounter;i++) {
			if (objectConditions[i,100,0] != null && objectConditions[i,100,0] == scene){
				saved_scene_num = i;
			}
		}
		if (saved_scene_num == -1) {
			for (int i=0;i<sceneCounter;i++) {
				if (objectConditions[i,100,0] == null){
					saved_scene_num = i;
					objectConditions[i,100,0] = scene;
					break;
				}
			}
		}
		sceneInited [saved_scene_num] = true;
		
		
		currentCameraPositionsX[saved_scene_num] = Camera.main.transform.position.x;
		
		
		
		//save state of objects
		
		Component[] animators = GameObject.Find ("objects").GetComponentsInChildren (typeof(Animator));
		// Entries are rewritten from 0 each time, so the order follows the current child
		// hierarchy.
		int j = 0;
		foreach (Component animator in animators) {
			
			objectConditions [saved_scene_num, j, 0] = animator.name;
			objectConditions [saved_scene_num, j, 1] = animator.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).shortNameHash.ToString ();
			j++;
		}
		
		//save char pos
		if (character.Instance != null) {
			savedCharacterPosX[saved_scene_num] = character.Instance.transform.position.x;
			savedCharacterPosY[saved_scene_num] = character.Instance.transform.position.y;
		}
	}
	
	/// <summary>
	/// Returns quietly for a scene never saved. Each Animator under "objects" replays its recorded
	/// state from the start. An unrecorded one with a scene_object plays its initialState. The
	/// character position is restored and its x scale negated, and the camera returns to its saved
	/// X with its Animator disabled.
	/// </summary>
	public void loadSceneState(string scene){
		
		if (scene == null) {
			return;
		}
		Debug.Log ("=== LOAD ===");
		int saved_scene_num = -1;
		for (int i=0;i<sceneCounter;i++) {
			if (objectConditions[i,100,0] == scene){
				saved_scene_num = i;
			}
		}
		
		if (saved_scene_num == -1) {
			return;
		}		
		
		//restore state
		Component[] animators = GameObject.Find ("objects").GetComponentsInChildren (typeof(Animator));
		foreach (Component animator in animators) {
			bool inited = false;
			for(int i=0;i<objectConditions.GetLength(1);i++){
				if(objectConditions[saved_scene_num,i,0] == animator.name){
					// The stored string is the hash written by saveSceneState or
					// remoteChangeObject, parsed back for Play.
					animator.GetComponent<Animator> ().Play (int.Parse(objectConditions[saved_scene_num,i,1]), 0, 0.0f);
					inited = true;
					break;
				}
			}
			if(!inited && animator.GetComponent<scene_object>() != null){
				animator.GetComponent<Animator> ().Play(animator.GetComponent<scene_object>().initialState);
			}
		}
		
		
		//restore char pos
		if (character.Instance != null && savedCharacterPosX != null) {
			character.Instance.transform.position = new Vector3 (savedCharacterPosX [saved_scene_num], savedCharacterPosY [saved_scene_num], character.Instance.transform.position.z);
			character.Instance.transform.localScale = new Vector3 (-character.Instance.transform.localScale.x, character.Instance.transform.localScale.y, character.Instance.transform.localScale.z);
		}
		
		
		//restore interface if no action sequence 
		if (Camera.main.GetComponent<Animator> () != null) {
			// Disabled so the camera's animation does not override the saved X set below.
			Camera.main.GetComponent<Animator> ().enabled = false;
		}

		//move camera to saved position
		Camera.main.transform.position = new Vector3 (currentCameraPositionsX[saved_scene_num], Camera.main.transform.position.y, Camera.main.transform.position.z);
		
		//move interface to camera pos
		game_interface.Instance.inventoryObject.transform.parent.transform.position = new Vector3 (Camera.main.transform.position.x,Camera.main.transform.position.y, 0);
		
		if(!game_interface.Instance.inventoryObject.activeSelf){
			game_interface.Instance.inventoryObject.SetActive(true);
		}

		game_interface.Instance.tips_button.SetActive (Instance.isTipsOn);
	}


	/// <summary>
	/// Slot 1 (autosave) also snapshots the live scene first, so its current object states are
	/// included. Other slots save only what earlier scene changes stored.
	/// </summary>
	public void saveGameToDisc(int slotNum) {
		if (specialMode) {
			textToVoice.GetComponent<TestVoice> ().sayText ("special_mode_mainmenu_is_saved");
		}
		if (DATA == null) {
			DATA = new dataForSave ();
		}
		
		Debug.Log ("autosave");
		Debug.Log ("current scene = " + currentScene);
		Debug.Log ("previous scene = " + previousScene);
		
		if (slotNum == 1) {
			saveSceneState (currentScene); //for save progress
		}
		
		DATA.currentDate = System.DateTime.Now.ToString ();
		
		DATA.objectConditions = objectConditions;
		
		DATA.afterAction = afterAction;
		DATA.currentScene = currentScene;
		DATA.previousScene = previousScene;
		DATA.characterPosX = characterPos.x;
		DATA.characterPosY = characterPos.y;
		DATA.characterPosZ = characterPos.z;
		DATA.sceneInited = sceneInited;
		DATA.globalQuestVariables = globalQuestVariables;
		DATA.globalCurrentSceneNum = globalCurrentSceneNum;
		DATA.currentInventoryOffset = game_interface.Instance.currentInventoryOffset;
		DATA.tasks = game_interface.Instance.tasks;
		DATA.gameTime = gameTime;
		DATA.progressChecked = progressChecked;
		DATA.specialMode = this.specialMode;
		
		DATA.currentCameraPositionsX = currentCameraPositionsX;
		DATA.savedCharacterPosX = savedCharacterPosX;
		DATA.savedCharacterPosY = savedCharacterPosY;

		DATA.currentMusic = currentMusic;

		// GameObjects cannot be written, so each inventory slot is stored by its sceneObjectName,
		// keeping the slot index. Empty slots stay null.
		string[] inv = new string[100];
		for (int i = 0; i < game_interface.Instance.inventory.Length; i++) {
			if (game_interface.Instance.inventory [i] != null) {
				inv [i] = game_interface.Instance.inventory [i].GetComponent<inventory_object> ().sceneObjectName;
			}
		}
		DATA.currentInventory = inv;

		saveLoad.Save (DATA,slotNum); //2 for 2nd file
	}

	/// <summary>
	/// Returns whether the slot loads. DATA is left pointing at whatever was read, including null.
	/// </summary>
	public bool checkIfSaveisValid(int slotNum){
		DATA = saveLoad.Load (slotNum);
		if (DATA == null) {
			return false;
		} else {
			return true;
		}
	}

	/// <summary>
	/// Copies the saved fields back, then blocks unpurchased episodes on Android; by that point the
	/// fields are already replaced. Slot 1 reopens the saved current scene and other slots the
	/// previous scene. It then rebuilds the logic rows for the saved episode, restores inventory
	/// and tasks, and stops music while keeping currentMusic for startMusicAfterLoad.
	/// </summary>
	public void loadGameFromDisc(int slotNum) {
		
		DATA = saveLoad.Load (slotNum);//2 for 2nd
		if (DATA == null) {
			Debug.Log ("empty file");
			return;
		}
		
		gameLaunched = true;
		
		objectConditions = DATA.objectConditions;
		
		afterAction = DATA.afterAction;
		currentScene = DATA.currentScene;
		previousScene = DATA.previousScene;
		characterPos.x = DATA.characterPosX;
		characterPos.y = DATA.characterPosY;
		characterPos.z = DATA.characterPosZ;
		sceneInited = DATA.sceneInited;
		globalQuestVariables = DATA.globalQuestVariables;
		globalCurrentSceneNum = DATA.globalCurrentSceneNum;
		gameTime = DATA.gameTime;
		progressChecked = DATA.progressChecked;
		this.specialMode = DATA.specialMode;
		
		currentCameraPositionsX = DATA.currentCameraPositionsX;
		savedCharacterPosX = DATA.savedCharacterPosX;
		savedCharacterPosY = DATA.savedCharacterPosY;
		currentMusic = DATA.currentMusic;

		// Episode numbers of 6 and above skip the epsD lookup.
		if (globalQuestVariables [CURRENT_EPISODE] < 6) { //not main menu
			if (Instance.epsD [globalQuestVariables [CURRENT_EPISODE]] == 0) {
				if (Application.platform == RuntimePlatform.Android) {
					game_interface.Instance.showMessage ("Episode not purchased.\n Please purchase or restore");
					return;
				}
			}
		}

		if (slotNum == 1) {
			changeScene (currentScene); //for save progress
		} else {
			changeScene (previousScene);
		}

		// The rows depend on the episode, which is only known after the save has been read.
		parseLogic (globalQuestVariables [CURRENT_EPISODE]); //for changed locations
		game_interface.Instance.removeAllObjects ();

		game_interface.Instance.currentInventoryOffset = DATA.currentInventoryOffset;
		game_interface.Instance.restoreAllInventoryObjects (DATA.currentInventory);
		game_interface.Instance.tasks = DATA.tasks;
		
		serviceStopAllMusic ();
		playMusicAfterLoad = true;
	}

	/// <summary>
	/// Clears the flag after playing, so the saved track starts only once per load.
	/// </summary>
	public void startMusicAfterLoad(){
		playMusicByID (currentMusic);
		playMusicAfterLoad = false;
	}

	/// <summary>
	/// Options are written to their own store, separate from game slots. giveAchivement calls this
	/// so unlocks persist at once.
	/// </summary>
	public void saveOptionsToDisc() {
		if (DATA_OPTIONS == null) {
			DATA_OPTIONS = new dataForOptions ();
		}
		
		DATA_OPTIONS.coffeeCheck = coffeeCheck;
		DATA_OPTIONS.musicOn = isMusicOn;
		DATA_OPTIONS.tipsOn = isTipsOn;
		DATA_OPTIONS.speechOn = isVoiceOn;
		DATA_OPTIONS.selectedLanguage = game_interface.Instance.selectedLanguage;
		saveLoad.SaveOptions (DATA_OPTIONS);
	}
	
	 /// <summary>
	 /// With no saved options every field keeps its default. A saved file without a language falls
	 /// back to the default language.
	 /// </summary>
	 public void loadOptionsFromDisc() {
		
		DATA_OPTIONS = saveLoad.LoadOptions ();
		if (DATA_OPTIONS == null) {
			Debug.Log ("empty options");
			return;
		}
		
		coffeeCheck = DATA_OPTIONS.coffeeCheck;
		game_interface.Instance.selectedLanguage = DATA_OPTIONS.selectedLanguage;
		isMusicOn = DATA_OPTIONS.musicOn;
		isTipsOn = DATA_OPTIONS.tipsOn;
		isVoiceOn = DATA_OPTIONS.speechOn;
		if (DATA_OPTIONS.selectedLanguage == null) {
			game_interface.Instance.setDefaultLanguage ();
		}
	}
}
