/*
 * Runs the point-and-click interface as a singleton. Clicks on scene objects, inventory items and
 * buttons either open a verb menu or dispatch a verb to engine.Instance.checkAction by object
 * name, at once or after the character walks to a child named "pivot". Inventory items sit in a
 * packed slot array shown seven at a time from currentInventoryOffset, and paging wraps around.
 * Dialogue lines come from textBase and are stripped of emotion tags, then shown as placed,
 * colored subtitles with voice clips; dialogSet ids chain to the next numbered line before tips or
 * a pending AFTER action run. Task notices queue into a small buffer that a self-rescheduling
 * five-second timer shows one at a time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class game_interface : MonoBehaviour {
	/// <summary>
	/// Awake overwrites this, so the last instance to wake is the one that every method here and
	/// other scripts reach.
	/// </summary>
	public static game_interface Instance;
	public GameObject actionInterface;
	public GameObject actionInterface_objectName;
	public GameObject subtitles;
	/// <summary>
	/// Raised when the verb menu opens or a verb button is pressed; free_interface clears it one
	/// second after a scene click, and character_say clears it when a line is shown.
	/// </summary>
	public bool isActionPerformed;
	public bool isCharMakingAction;
	public bool isInterfaceOpened;
	/// <summary>
	/// While true, clicks on scene or inventory objects become USEON with the selected item instead
	/// of opening the verb menu; only hideInventoryObjectSelection clears it.
	/// </summary>
	public bool inventoryObjectSelected;
	/// <summary>
	/// Live inventory instances, packed from index 0; most loops here scan indices 0 to 18 only.
	/// </summary>
	public GameObject[] inventory = new GameObject[20];
	/// <summary>
	/// Prefabs looked up by GameObject name when an item is added or restored; index 19 is not
	/// searched.
	/// </summary>
	public GameObject[] inventoryItems = new GameObject[20];
	public GameObject currentObject;
	public GameObject currentInventoryActiveObject;
	public GameObject screenShiftObject;
	/// <summary>
	/// Verb passed to checkAction: LOOK, USE, TALK or USEON, or empty while the verb menu waits for
	/// a choice.
	/// </summary>
	public string currentAction;
	public string selectedLanguage = "EN";

	public bool textOnScreen = false;
	public bool falseClickCheck = false;
	/// <summary>
	/// Id of the subtitle line on screen; the next-phrase helpers read it and strip any speaker
	/// prefix from it.
	/// </summary>
	private string currentTextOnScreen;
	public GameObject itemTaken;
	public GameObject mark_item;
	public GameObject mark_item_on_use;
	public GameObject inventory_item_active;
	public GameObject tips_button;
	/// <summary>
	/// Slot filled by the latest add or restore; showItemInInventory animates the object in this
	/// slot, so it must follow the matching addItemToInventory.
	/// </summary>
	public int emptySlotNumber;
	/// <summary>
	/// Index of the first visible inventory slot; paging only ever sets it to 0 or to a multiple of
	/// 7.
	/// </summary>
	public int currentInventoryOffset = 0;
	public GameObject inventoryObject;

	public bool mouseScriptBlocked;
	public GameObject onMouseName;
	public bool markedObjects = false;
	public GameObject achivementBlock;
	/// <summary>
	/// Cycles through 1 and 2, then 3 resets it to 0; see sayTip.
	/// </summary>
	public int tipsGroupCounter;
	public GameObject selectedInvItem;

	public GameObject loadingText;
	/// <summary>
	/// Camera pixel aspect ratio from refreshResolution; values under 1.4 switch on the
	/// narrow-screen clamps in the verb menu and subtitles.
	/// </summary>
	public float asp;
	public GameObject blackIn;
	/// <summary>
	/// True for one second while a taken item animates into the inventory; the pause button is
	/// ignored meanwhile.
	/// </summary>
	public bool objectGoesToInterface = false;
	public GameObject debugField;
	public GameObject talkIcon;

	/// <summary>
	/// Active task ids kept in the first free slots; an empty string marks a slot freed by
	/// finishTask.
	/// </summary>
	public string[] tasks = new string[25];
	public GameObject task;
	/// <summary>
	/// Queue of pending task notices, each prefixed with :begin: or :complete:; a null or empty
	/// entry is a free slot.
	/// </summary>
	private string[] messages = new string[10];
	public Texture2D cursorExit;
	public Texture2D defaultCursor;
	/// <summary>
	/// Open for 0.5 seconds after a first click on an exit; a second click in that time places the
	/// character on the exit pivot at once.
	/// </summary>
	public bool goingToExit = false;
	public GameObject skip_button;

	public GameObject msgWindow;
	public bool hidingMsgWindow=false;

	/// <summary>
	/// Instance is already set here because Awake runs before Start. The message window is spawned
	/// at (-50, -50), out of view, and parented under the engine root; showMessage and hideMessage
	/// only move it.
	/// </summary>
	void Start () {
		itemTaken.SetActive (false);
		refreshResolution ();
		Instance.loadingText.SetActive (false);
		Instance.blackIn.SetActive (false);
		// messagesTimer reschedules itself, so this single call starts a loop that repeats every
		// five seconds.
		Invoke ("messagesTimer", 5.0f);
		// With the debug field hidden, this opens it only on the main menu with tips and music
		// both off; otherwise it returns.
		debugPanel ();
		msgWindow = Instantiate(engine.Instance.msgWindow, new Vector3(-50,-50,-0.1f), engine.Instance.msgWindow.transform.rotation);
		msgWindow.transform.parent = engine.Instance.rootObj.transform;
	}

	/// <summary>
	/// Centers the shift object's parent on the camera and moves the shift object left on narrower
	/// screens. A 1920x1080 view (1.78) keeps 0, 1280x800 (1.6) gives -0.333, and 1024x768 (1.33)
	/// passes both tests, so the later -1.04 wins.
	/// </summary>
	public void refreshResolution(){
		float screenWidth = UnityEngine.Camera.main.pixelWidth;
		float screenHeight = UnityEngine.Camera.main.pixelHeight;
		asp = screenWidth / screenHeight;
		screenShiftObject.transform.parent.transform.position = new Vector2 (UnityEngine.Camera.main.transform.position.x, UnityEngine.Camera.main.transform.position.y);
		screenShiftObject.transform.localPosition = new Vector2 (0, 0);
		if (asp < 1.7f) {
			screenShiftObject.transform.localPosition = new Vector2 (-0.333f, 0);
		}
		if (asp < 1.4f) {
			screenShiftObject.transform.localPosition = new Vector2 (-1.04f, 0);
		}
	}

	void Awake(){
		Instance = this;
	}

	/// <summary>
	/// Only Russian and English system languages change the setting; any other language keeps the
	/// current value, which starts as EN.
	/// </summary>
	public void setDefaultLanguage(){
		if (Application.systemLanguage == SystemLanguage.Russian) {
			this.selectedLanguage = "RU";
		}
		if (Application.systemLanguage == SystemLanguage.English) {
			this.selectedLanguage = "EN";
		}
	}




	/// <summary>
	/// The default "current" keeps selectedLanguage; any other argument replaces it before every
	/// textIngame component is refreshed.
	/// </summary>
	public void reloadLanguage(string lang = "current"){
		if (lang != "current") {
			this.selectedLanguage = lang;
		}

		Debug.Log ("language: " + selectedLanguage);

		// FindObjectsOfTypeAll also returns inactive objects, so text on hidden panels is
		// refreshed too.
		UnityEngine.Object[] objectsOfType = UnityEngine.Object.FindObjectsOfTypeAll (typeof(textIngame));

		foreach (textIngame tObject in objectsOfType) {
			if (tObject.assignText) {
				tObject.assignTextNow ();
			}

			// Achievement labels take their text id from their own object name rather than from
			// textIngame.
			if(tObject.gameObject.name.Contains("coffee_achievement_")){
				tObject.gameObject.GetComponent<TextMesh> ().text = textBase.Instance.getTextByID(tObject.gameObject.name,25);
			}
		}

		// Both menu sprites are made transparent first, then only the one for the chosen language
		// is made opaque, so a language other than RU or EN leaves both hidden. The check on one
		// name guards all the Find calls below.
		if (GameObject.Find ("mm_fb_en") != null) {
			GameObject.Find ("mm_fb_en").GetComponent<SpriteRenderer>().color = new Color (1,1,1,0);
			GameObject.Find ("mm_vk_ru").GetComponent<SpriteRenderer>().color = new Color (1,1,1,0);

			if (selectedLanguage == "RU") {
				GameObject.Find ("mm_vk_ru").GetComponent<SpriteRenderer>().color = new Color (1,1,1,1);
			}

			if (selectedLanguage == "EN") {
				GameObject.Find ("mm_fb_en").GetComponent<SpriteRenderer>().color = new Color (1,1,1,1);
			}


		}

		// The loading text and its first child are refreshed here as well.
		if (game_interface.Instance.loadingText != null) {
			game_interface.Instance.loadingText.GetComponent<textIngame> ().assignTextNow ();
			game_interface.Instance.loadingText.transform.GetChild (0).GetComponent<textIngame> ().assignTextNow ();
		}
	}

	/// <summary>
	/// Collects every object under "objects" that has an Animator and an active, enabled
	/// BoxCollider2D, the same test markObjects uses. The result always has 100 entries filled from
	/// index 0, with unused entries left null, so callers stop at the first null.
	/// </summary>
	public GameObject[] getCurrentActiveObjects(){
		GameObject[] resultObjects = new GameObject[100];
		int resKey = 0;
		Component[] allObjects = GameObject.Find ("objects").GetComponentsInChildren (typeof(Animator));
		foreach (Component animator in allObjects) {
			if(animator.GetComponent<BoxCollider2D>()!=null){
				if(animator.GetComponent<BoxCollider2D>().isActiveAndEnabled){
					resultObjects[resKey] = animator.transform.gameObject;
					resKey++;
				}
			}
		}

		return resultObjects;
	}    

	/// <summary>
	/// Works in two modes. With an inventory item selected, the click becomes USEON on this object;
	/// otherwise the verb menu opens beside the object and waits for a verb.
	/// </summary>
	public void scene_object_clicked(GameObject clicked_object){
		currentObject = clicked_object;
		if (inventoryObjectSelected) { // если выбран объект из инвентаря
			hideActionInterface("empty");
			// currentAction is set to USEON here, so the empty checks below always pass in this
			// branch.
			currentAction = "USEON";
			Instantiate(mark_item_on_use, currentObject.transform.position, mark_item.transform.rotation);
			engine.Instance.playSoundByID("action_interface_open");
			onMouseName.transform.position = new Vector2(0, -100);
			// A first child named pivot makes the character walk there instead of dispatching at
			// once, and the object's position goes to setMovement as its second argument; with no
			// pivot the action is checked immediately.
			if (currentObject.transform.childCount > 0) {
				if (currentObject.transform.GetChild (0).name == "pivot") {
					// если есть точка входа - идем к ней
					Vector2 pivotPos = currentObject.transform.GetChild(0).transform.position;
					character.Instance.setMovement (pivotPos, currentObject.transform.position, true);
				} else {
					// объект есть.
					if (currentAction != string.Empty) {
						engine.Instance.checkAction (currentAction, currentObject.GetComponent<scene_object>().sceneObjectName);
					}
				}
			} else {
				// объекта нет.
				if (currentAction != string.Empty) {
					engine.Instance.checkAction (currentAction, currentObject.GetComponent<scene_object>().sceneObjectName);
				}
			}
		} else { // если объект выбирается по клику мыши.
			// The menu starts on the object and is clamped in a fixed order: world-space x limits,
			// then pixel limits on its rendered edges, then world-space y limits, so a later clamp
			// can override an earlier one.
			actionInterface.transform.position = clicked_object.transform.position;
			if (actionInterface.transform.position.x > (1.65f)) {
				actionInterface.transform.position = new Vector2 (1.65f, actionInterface.transform.position.y);
			}
			// Narrow screens (aspect under 1.4) use a tighter x range of -1.9 to 0.85.
			if (asp < 1.4f) {
				if (actionInterface.transform.position.x < -1.9f) {
					actionInterface.transform.position = new Vector2 (-1.9f, actionInterface.transform.position.y);
				}
				if (actionInterface.transform.position.x > 0.85f) {
					actionInterface.transform.position = new Vector2 (0.85f, actionInterface.transform.position.y);
				}
			}
			// The menu's left and right edges are projected to screen pixels. On a 1000-pixel-wide
			// camera the left edge must be at 50 px or more and the right edge at 850 px or less;
			// a breach moves the menu back from that limit by half its rendered width.
			Vector3 leftEdgeOnScreen = UnityEngine.Camera.main.WorldToScreenPoint (new Vector3 (actionInterface.transform.position.x - actionInterface.GetComponent<Renderer> ().bounds.size.x / 2, actionInterface.transform.position.y));
			Vector3 rightEdgeOnScreen = UnityEngine.Camera.main.WorldToScreenPoint (new Vector3 (actionInterface.transform.position.x + actionInterface.GetComponent<Renderer> ().bounds.size.x / 2, actionInterface.transform.position.y));
			if (leftEdgeOnScreen.x < 50) {
				actionInterface.transform.position = new Vector2 (UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(50,actionInterface.transform.position.y, actionInterface.transform.position.z)).x + actionInterface.GetComponent<Renderer> ().bounds.size.x / 2, actionInterface.transform.position.y);
			}
			if (rightEdgeOnScreen.x > UnityEngine.Camera.main.pixelWidth*0.85f) {
				actionInterface.transform.position = new Vector2 (UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(UnityEngine.Camera.main.pixelWidth*0.85f,actionInterface.transform.position.y, actionInterface.transform.position.z)).x - actionInterface.GetComponent<Renderer> ().bounds.size.x / 2, actionInterface.transform.position.y);
			}
			if (actionInterface.transform.position.y < -0.42f) {
				actionInterface.transform. position = new Vector2(actionInterface.transform.position.x, -0.42f);
			}
			if (actionInterface.transform.position.y > (1.23f)) {
				actionInterface.transform. position = new Vector2(actionInterface.transform.position.x, 1.23f);
			}


			// The talk icon is shown only for objects that carry isTalkObject.
			talkIcon.SetActive (false);
			if (clicked_object.GetComponent<isTalkObject> () != null) {
				talkIcon.SetActive (true);
			}
			actionInterface.GetComponent<Animator> ().Play ("action_interface_open");
			engine.Instance.playSoundByID ("action_interface_open");
			// Moves the hover label far below the view.
			onMouseName.transform.position = new Vector2 (0, -100);
			setTextToTextObject (actionInterface_objectName, clicked_object.GetComponent<scene_object> ().sceneObjectName);
			// isActionPerformed stays true for one second through free_interface, and
			// currentAction is emptied so the verb later passed to hideActionInterface is the one
			// used.
			isActionPerformed = true;
			isInterfaceOpened = true;
			Instance.currentAction = string.Empty;
			Invoke("free_interface", 1f);
		}
	}

	public void free_interface(){
		isActionPerformed = false;
	}

	/// <summary>
	/// Clicking the already selected item again (same GameObject name) cancels the selection.
	/// Clicking another item while one is selected uses the selected item on it and then clears the
	/// selection.
	/// </summary>
	public void inventory_object_clicked(GameObject clicked_object){ // при клике по объекту в инвентаре
		currentObject = clicked_object;
		if (inventoryObjectSelected) { // если выбран объект из инвентаря
			if (currentInventoryActiveObject.name == currentObject.name) {
				hideActionInterface ("empty");
				hideInventoryObjectSelection ();
				if (character.Instance != null) {
					character.Instance.stopCharacter ();
				}
				return;
			}
			currentAction = "USEON";
			engine.Instance.playSoundByID ("action_interface_open");
			// currentAction is emptied right after dispatch, unlike the scene-object path, where
			// it stays USEON.
			engine.Instance.checkAction(currentAction, currentObject.GetComponent<inventory_object>().sceneObjectName);
			currentAction = string.Empty;
			if (character.Instance != null) {
				character.Instance.stopCharacter ();
			}
			hideActionInterface ("empty");
			hideInventoryObjectSelection ();
		} else { // если объект выбирается по клику мыши.
			engine.Instance.playSoundByID ("action_interface_open");
			currentInventoryActiveObject = currentObject;
			// The menu goes 1.2 units left of the inventory's first child, at the clicked item's
			// height; no screen clamping is done here.
			actionInterface.transform.position = new Vector2 (inventoryObject.transform.GetChild (0).transform.position.x - 1.2f, clicked_object.transform.position.y);

			talkIcon.SetActive (false);
			if (clicked_object.GetComponent<isTalkObject> () != null) {
				talkIcon.SetActive (true);
			}
			actionInterface.GetComponent<Animator>().Play("action_interface_open");
			setTextToTextObject(actionInterface_objectName, clicked_object.GetComponent<inventory_object>().sceneObjectName);
			isActionPerformed = true;
			isInterfaceOpened = true;
			inventoryObjectSelected = true; // все действия теперь меняются на USEON
			inventory_item_active.transform.position = clicked_object.transform.position;
			// создать новый объект для отображения на камере
			if (Application.platform != RuntimePlatform.Android) {
				// Off Android, a smaller copy of the item is spawned at (-100, 0) with sorting
				// order 15, its Animator off and onMouse set; hideInventoryObjectSelection
				// destroys it.
				selectedInvItem = Instantiate (clicked_object, new Vector2 (-100, 0), clicked_object.transform.rotation);
				selectedInvItem.GetComponent<inventory_object> ().onMouse = true;
				selectedInvItem.GetComponent<SpriteRenderer> ().sortingOrder = 15;
				selectedInvItem.transform.localScale = new Vector2 (0.35f, 0.35f);
				selectedInvItem.name = selectedInvItem.GetComponent<inventory_object> ().sceneObjectName;
				selectedInvItem.GetComponent<Animator> ().enabled = false;
			}
			// Cancelling first keeps only one pending auto-hide, so each click restarts the
			// two-second timer. The timer hides the menu but leaves the item selected.
			CancelInvoke ("hideActionInterfaceByTimer");
			Invoke ("hideActionInterfaceByTimer", 2.0f);
		}
	}

	/// <summary>
	/// Invoke target; the "empty" action type hides the menu without dispatching a verb.
	/// </summary>
	public void hideActionInterfaceByTimer(){
		hideActionInterface ("empty");
	}

	/// <summary>
	/// Paging needs at least 8 items, which is more than one page of 7, and no pending afterAction.
	/// A positive direction moves forward and wraps to 0 past the end, so with 10 items the offsets
	/// go 0, 7, 0.
	/// </summary>
	public void interface_scroll(float scroll_direction){
		if (getInventoryRealLength() < 8) {
			return;
		}
		if (engine.Instance.afterAction != string.Empty) {
			return;
		}
		if (scroll_direction > 0) { // кручу в сторону приближения
			currentInventoryOffset += 7;
			if (currentInventoryOffset >= getInventoryRealLength ()) {
				currentInventoryOffset = 0;
			}
			arrangeInterfaceObjects ();
		}
		if (scroll_direction < 0) { // кручу в сторону удаления
			currentInventoryOffset -= 7;
			if (currentInventoryOffset < 0) {
				// This is integer division, so CeilToInt gets a whole number and the result is the
				// start of the last page. With 10 items, 9/7 = 1 and the offset becomes 7, and with
				// 14 items, 13/7 = 1 gives 7 too.
				currentInventoryOffset = Mathf.CeilToInt ((getInventoryRealLength () - 1) / 7) * 7;
			}
			arrangeInterfaceObjects ();
		}
	}

	/// <summary>
	/// Returns at once when no item is selected.
	/// </summary>
	public void unselectInventoryObject(){
		if (!inventoryObjectSelected) {
			return;
		}
		hideActionInterface ("empty");
		hideInventoryObjectSelection ();
		if (character.Instance != null) {
			character.Instance.stopCharacter ();
		}
	}

	/// <summary>
	/// Each check below is a separate if on the button's name or components rather than an else-if
	/// chain, so one button can match more than one of them.
	/// </summary>
	public void interface_button_clicked(GameObject button){
		if (button.name == "enable_debug_set") {
			debugPanel ();
		}

		// Verb buttons only record the press, clear any item selection and cancel the auto-hide
		// timer; the verb itself is dispatched when hideActionInterface is called with LOOK, USE
		// or TALK.
		if (button.name == "action_interface_look" || button.name == "action_interface_use" || button.name == "action_interface_talk") {
			engine.Instance.playSoundByID ("button");
			isActionPerformed = true;
			hideInventoryObjectSelection();
			CancelInvoke ("hideActionInterfaceByTimer");
		}

		// Exit buttons that carry changeLocationObject skip the pressed animation.
		if (button.GetComponent<Animator> () != null) {
			if (button.GetComponent<changeLocationObject> () == null) {
				button.GetComponent<Animator>().Play("button_pressed");
			}
		}

		// For an exit with a pivot, the first click walks the character there and opens a 0.5
		// second window; a second click inside that window sets changingScene and places the
		// character on the pivot at once. currentAction and currentObject are set even when there
		// is no pivot.
		if (button.GetComponent<changeLocationObject> () != null) {
			if (button.transform.childCount > 0) {
				if (button.transform.GetChild (0).name == "pivot") {
					// если есть точка входа - идем к ней
					Vector2 pivotPos = button.transform.GetChild(0).transform.position;
					character.Instance.setMovement (pivotPos, button.transform.position, true);
					if(!goingToExit){
						goingToExit = true;
						Invoke ("disableGoingToExit", 0.5f);
					}else{
						engine.Instance.changingScene = true;
						character.Instance.transform.position = pivotPos;
					}
				}
			}
			currentAction = "USE";
			currentObject = button;
		}

		if (button.name == "action_interface_close") {
			engine.Instance.playSoundByID ("button");
			currentAction = "USE";
			engine.Instance.checkAction (currentAction, "exit_current_scene");
		}

		if (button.name == "action_terminal_close") {
			engine.Instance.playSoundByID ("button");
			currentAction = "USE";
			engine.Instance.checkAction(currentAction, "exit_terminal_scene");
		}

		// Uses the same paging as interface_scroll but without its item-count and afterAction
		// checks; arrangeInterfaceObjects still resets the offset to 0 when fewer than 8 items
		// exist.
		if (button.name == "inventory_button_down") {
			engine.Instance.playSoundByID ("button");
			currentInventoryOffset += 7;
			if (currentInventoryOffset >= getInventoryRealLength ()) {
				currentInventoryOffset = 0;
			}
			arrangeInterfaceObjects ();
		}

		if (button.name == "inventory_button_up") {
			engine.Instance.playSoundByID ("button");
			currentInventoryOffset -= 7;
			if (currentInventoryOffset < 0) {
				currentInventoryOffset = Mathf.CeilToInt ((getInventoryRealLength () - 1) / 7) * 7;
			}
			arrangeInterfaceObjects ();
		}

		// Ignored while an item is flying into the inventory. The menu and selection are hidden
		// before the forbidToMove check, so they are hidden even when the scene change is refused.
		if (button.name == "pause_button") {
			if (objectGoesToInterface) {
				return;
			}
			engine.Instance.playSoundByID ("button");
			hideActionInterface ("empty");
			hideInventoryObjectSelection ();
			if (character.Instance != null) {
				if (character.Instance.forbidToMove) {
					return;
				}
			}
			engine.Instance.pauseMusic (false);
			if (engine.Instance.isMusicOn) {
				engine.Instance.menuMusic.GetComponent<AudioSource>().Play();
			}
			engine.Instance.changeScene ("main_menu");
		}

		// Calls sayTip directly, so help works even with tips switched off or tipsTime below 5.
		if (button.name == "help_button") {
			engine.Instance.playSoundByID ("button");
			hideActionInterface ("empty");
			sayTip ();
		}

		if (button.name == "skip_intro") {
			engine.Instance.checkAction("USE", "S1E1_skip_start_cutscene");
		}
		if (button.name == "S1E1_ending_menu") {
			engine.Instance.playSoundByID ("button");
			engine.Instance.pauseMusic (false);
			if (engine.Instance.isMusicOn) {
				engine.Instance.menuMusic.GetComponent<AudioSource>().Play();
			}
			engine.Instance.gameLaunched = false;
			engine.Instance.changeScene ("main_menu");
		}
	}

	private void disableGoingToExit(){
		goingToExit = false;
	}

	/// <summary>
	/// Toggles the debug input. While hidden, it opens only on the main menu with tips and music
	/// both off. While shown, a call reads and clears the input, closes the field and passes any
	/// non-empty text to debugAction; an exception from that call is caught and only logged.
	/// </summary>
	public void debugPanel(){
		if (!debugField.activeSelf) {
			if (engine.Instance.currentScene != "main_menu") {
				return;
			}
			if (engine.Instance.isTipsOn || engine.Instance.isMusicOn) {
				return;
			}
		}

		string inputted = string.Empty;
		if (debugField.activeSelf) {
			inputted = GameObject.Find ("enter_debug_field").GetComponent<InputField> ().text;
			GameObject.Find ("enter_debug_field").GetComponent<InputField> ().text = string.Empty;
		}

		debugField.SetActive (!debugField.activeSelf);
		if (!debugField.activeSelf && inputted.Length > 0) {
			try {
				engine.Instance.debugAction (inputted);
			} catch (Exception) {
				Debug.Log ("Incorrect action!");
			}
		}
	}


	/// <summary>
	/// Moves the selection highlight to x = -100 and destroys the item copy if one was made.
	/// </summary>
	public void hideInventoryObjectSelection(){ // снимаем выбор объекта из интерфейса
		inventoryObjectSelected = false;
		inventory_item_active.transform.position = new Vector3 (-100, 0, 0);
		if (selectedInvItem != null) {
			DestroyObject (selectedInvItem);
		}
	}

	/// <summary>
	/// Always moves the menu to y = -300 and marks it closed; only LOOK, USE and TALK also
	/// dispatch. Any other value, such as "empty", just hides it.
	/// </summary>
	public void hideActionInterface(string actionType){ // команда скрыть интерфейс
		Instance.actionInterface.transform.position = new Vector2(0,-300);
		Instance.isInterfaceOpened = false;
		if ((actionType == "LOOK") || (actionType == "USE") || (actionType == "TALK")) {

			currentAction = actionType;
			// currentObject must already be set, as a scene click or inventory click does.
			if (currentObject.GetComponent<scene_object> () != null) {
				if (currentObject.transform.childCount > 0) {
					if (currentObject.transform.GetChild (0).name == "pivot") {
						// если есть точка входа - идем к ней
						Vector2 pivotPos = currentObject.transform.GetChild(0).transform.position;
						character.Instance.setMovement (pivotPos, currentObject.transform.position, true);
					}
				}
				// This test is the exact opposite of the pivot branch above, so exactly one of
				// walking or immediate dispatch happens; childCount == 0 short-circuits before
				// GetChild(0) is read.
				if ((currentObject.transform.childCount == 0) || (currentObject.transform.GetChild (0).name != "pivot")) {
					
					if (currentAction != string.Empty) {
						engine.Instance.checkAction (currentAction, currentObject.GetComponent<scene_object> ().sceneObjectName);
					}
				}
			}
			// Inventory items are dispatched at once, with no walking.
			if (currentObject.GetComponent<inventory_object> () != null) {
				engine.Instance.checkAction (currentAction, currentObject.GetComponent<inventory_object> ().sceneObjectName);
			}

		}
	}

	/// <summary>
	/// An id of the form "name%%rest" names the speaking GameObject, and the subtitles are placed
	/// on that object when it exists; without "%%" the speaker is "default", the main character.
	/// The speaker name then picks the text color, the talk animation and the voice clip.
	/// </summary>
	public void character_say(string dialog_id){
		string speaker = "default";
		GameObject charGO = null;
		if (dialog_id.Contains ("%%")) {
			string[] speakObj = dialog_id.Split (new string[] { "%%" }, StringSplitOptions.None);
			speaker = speakObj [0];
			charGO = GameObject.Find (speaker);
			if (charGO != null) {
				subtitles.transform.position = new Vector2 (charGO.gameObject.transform.position.x, charGO.gameObject.transform.position.y);
			}
		}
		setTextToTextObject (subtitles, dialog_id);
		isActionPerformed = false;
		// Child 1 of the subtitles is scaled to the rendered text size.
		subtitles.transform.GetChild (1).transform.localScale = new Vector3 (subtitles.GetComponent<Renderer> ().bounds.size.x * 1f, subtitles.GetComponent<Renderer> ().bounds.size.y * 1f, 1f);
		currentTextOnScreen = dialog_id;
		textOnScreen = true;

		string originalText = textBase.Instance.getTextByID (dialog_id,30);

		// Length is measured after emotion tags are removed, and under 11 characters picks the
		// short voice clip. A four-letter line plays the short clip, while an 11-character line
		// plays the long one.
		int lengthOfText = removeEmotions(originalText).Length;

		if (speaker == "default") {
			if (character.Instance != null) {
				charGO = character.Instance.gameObject;
			}
			if (charGO != null) {
				// The main character's line sits 1.4 units above the character; with no character
				// present it goes to (0, 1).
				subtitles.transform.position = new Vector2 (character.Instance.gameObject.transform.position.x, character.Instance.gameObject.transform.position.y + 1.4f);
				// speak
				if (lengthOfText < 11) {
					if (engine.Instance.isVoiceOn) {
						engine.Instance.playSoundByID ("oddy_talk_short");
					}
				} else {
					if (engine.Instance.isVoiceOn) {
						engine.Instance.playSoundByID ("oddy_talk");
					}
				}

				isCharMakingAction = true;
				// Integer Range excludes 10, so only 8 and 9 pass, giving a 20% chance of the
				// blinking talk state.
				if(UnityEngine.Random.Range(0,10)>7){
					character.Instance.setCharacterState("char_talk");
				}else{
					character.Instance.setCharacterState("char_talk_noblink");
				}

				if (originalText.Contains ("[[emo%")) {
					character.Instance.setOddyEmotion (originalText);
				}



			} else {
				subtitles.transform.position = new Vector2 (0, 1f);
				if (engine.Instance.isVoiceOn) {
					engine.Instance.playSoundByID ("oddy_talk");
				}
			}
			subtitles.GetComponent<TextMesh> ().color = new Color (1, 1, 0.34f);
		}
		// These speakers use the same yellow as the main character.
		if (speaker == "sleepingOdissey" || speaker == "char_diet" || speaker == "oddy_in_shower" || speaker == "radio_talk" || speaker == "oddy_in_shower_wash") {
			subtitles.GetComponent<TextMesh> ().color = new Color (1, 1, 0.34f);
		}
		if (speaker == "oddy_in_shower_wash") {
			if (engine.Instance.isVoiceOn) {
				engine.Instance.playSoundByID ("oddy_sing");
			}
		}

		if (speaker == "duck" || speaker == "rubber_duck_inv") {
			subtitles.GetComponent<TextMesh> ().color = new Color (1, 1, 0.71f);
		}
		if (speaker == "rat_01" || speaker == "rat_02") {
			subtitles.GetComponent<TextMesh> ().color = new Color (1, 0.25f, 0.5f);
		}
		if (speaker == "brother_talk") {
			subtitles.GetComponent<TextMesh> ().color = new Color (1, 0f, 0.2f);
		}
		if (speaker == "door" || speaker == "screen_panel_comp" || speaker == "coffee_machine") {
			subtitles.GetComponent<TextMesh> ().color = new Color (1, 1, 1);
		}
		if (speaker == "intercom_enabling" || speaker == "intercom" || speaker == "barton" || speaker == "robot_diet" || speaker == "robot_barton" || speaker == "intercom_point" || speaker == "radio") {
			subtitles.GetComponent<TextMesh> ().color = new Color (0.7f, 0.83f, 1);
		}


		// The talk animations and voices below run only when a speaker object was found.
		if (charGO != null) {
			if (speaker == "intercom" ||speaker == "intercom_point" ||speaker == "intercom_enabling") {
				if (GameObject.Find ("S1E1_obj_intercom") != null) {
					GameObject.Find ("S1E1_obj_intercom").GetComponent<Animator> ().Play ("intercomTalking");
				}
				// speak
				if (lengthOfText < 11) {
					if (engine.Instance.isVoiceOn) {
						engine.Instance.playSoundByID ("intercom_talk_short");
					}
				} else {
					if (engine.Instance.isVoiceOn) {
						engine.Instance.playSoundByID ("intercom_talk");
					}
				}
			}
			if (speaker == "barton") {
				GameObject.Find ("scene01_obj_barton").GetComponent<Animator> ().Play ("barton_talk");
			}
			if (speaker == "oddy_in_shower") {
				if (GameObject.Find ("S1E1_shower_obj_shower_oddy") != null) {
					GameObject.Find ("S1E1_shower_obj_shower_oddy").GetComponent<Animator> ().Play ("S1E1_oddy_in_shower_talk");
				}
				// speak
				if (lengthOfText < 11) {
					if (engine.Instance.isVoiceOn) {
						engine.Instance.playSoundByID ("oddy_talk_short");
					}
				} else {
					if (engine.Instance.isVoiceOn) {
						engine.Instance.playSoundByID ("oddy_talk");
					}
				}
			}
			if (speaker == "brother_talk") {
				GameObject.Find ("brother").GetComponent<Animator> ().Play ("brother_talk");
			}

			if (speaker == "robot_barton") {
				if (GameObject.Find ("char_barton") != null) {
					GameObject.Find ("char_barton").GetComponent<Animator> ().Play ("char_barton_talk");
					// speak
					if (lengthOfText < 11) {
						if (engine.Instance.isVoiceOn) {
							engine.Instance.playSoundByID ("robot_talk_short");
						}
					} else {
						if (engine.Instance.isVoiceOn) {
							engine.Instance.playSoundByID ("robot_talk");
						}
					}

					if (originalText.Contains ("[[emo%")) {
						if(GameObject.Find ("barton_emotions")!=null){
							GameObject.Find ("barton_emotions").GetComponent<bartonEmotions> ().setBartonEmotion (originalText);
						}
					}
				}
			}


			if (speaker == "robot_diet") {
				GameObject.Find ("scene_diet_objects_intercom").GetComponent<Animator> ().Play ("intercomTalking");
				// speak
				if (lengthOfText < 11) {
					if (engine.Instance.isVoiceOn) {
						engine.Instance.playSoundByID ("intercom_talk_short");
					}
				} else {
					if (engine.Instance.isVoiceOn) {
						engine.Instance.playSoundByID ("intercom_talk");
					}
				}
			}
			if (speaker == "char_diet") {
				GameObject.Find ("char_diet_Oddy").GetComponent<Animator> ().Play ("char_diet_talk");
				// speak
				if (lengthOfText < 11) {
					if (engine.Instance.isVoiceOn) {
						engine.Instance.playSoundByID ("oddy_talk_short");
					}
				} else {
					if (engine.Instance.isVoiceOn) {
						engine.Instance.playSoundByID ("oddy_talk");
					}
				}

			}
		}

		// This branch is outside the charGO check, so it also runs when no object named
		// sleepingOdissey exists.
		if (speaker == "sleepingOdissey" ) {
			character.Instance.setCharacterState("char_sleep_talk");

			if (lengthOfText < 11) {
				if (engine.Instance.isVoiceOn) {
					engine.Instance.playSoundByID ("oddy_talk_short");
				}
			} else {
				if (engine.Instance.isVoiceOn) {
					engine.Instance.playSoundByID ("oddy_talk");
				}
			}

		}
		// Clamping uses the speaker's x, not the subtitles' current x. The left edge must stay at
		// 50 px or more and the right edge at 90% of the camera width or less; narrow screens also
		// cap the right edge at world x 1.5, and a y above 1.6 resets the subtitles to (0, 1.5).
		if (charGO != null) {
			// проверка на пределы экрана
			Vector3 leftEdgeOnScreen = UnityEngine.Camera.main.WorldToScreenPoint (new Vector3 (charGO.transform.position.x - subtitles.GetComponent<Renderer> ().bounds.size.x / 2, charGO.transform.position.y));
			Vector3 rightEdgeOnScreen = UnityEngine.Camera.main.WorldToScreenPoint (new Vector3 (charGO.transform.position.x + subtitles.GetComponent<Renderer> ().bounds.size.x / 2, charGO.transform.position.y));
			if (leftEdgeOnScreen.x < 50) {
				subtitles.transform.position = new Vector2 (UnityEngine.Camera.main.ScreenToWorldPoint (new Vector3 (50, subtitles.transform.position.y, subtitles.transform.position.z)).x + subtitles.GetComponent<Renderer> ().bounds.size.x / 2, subtitles.transform.position.y);
			}
			if (rightEdgeOnScreen.x > UnityEngine.Camera.main.pixelWidth * 0.9f) {
				subtitles.transform.position = new Vector2 (UnityEngine.Camera.main.ScreenToWorldPoint (new Vector3 (UnityEngine.Camera.main.pixelWidth * 0.9f, subtitles.transform.position.y, subtitles.transform.position.z)).x - subtitles.GetComponent<Renderer> ().bounds.size.x / 2, subtitles.transform.position.y);
			}
			if (asp < 1.4f) {
				if (charGO.transform.position.x + subtitles.GetComponent<Renderer> ().bounds.size.x / 2 > 1.5f) {
					subtitles.transform.position = new Vector2 ((1.5f - (subtitles.GetComponent<Renderer> ().bounds.size.x / 2)), subtitles.transform.position.y);
				}
			}
			if (subtitles.transform.position.y > 1.6f) {
				subtitles.transform.position = new Vector3 (0, 1.5f, subtitles.transform.position.z);
			}
		}

		// specialIsSpeakingOver is set true only when no following dialogSet line exists.
		// isThereIsSubtitlesNextPhrase also strips the speaker prefix from currentTextOnScreen.
		if (engine.Instance.specialMode) {
			engine.Instance.textToVoice.GetComponent<TestVoice> ().sayText ("special_mode_game_char_"+speaker);
			engine.Instance.textToVoice.GetComponent<TestVoice> ().sayText (removeEmotions (dialog_id));
			engine.Instance.specialIsSpeakingOver = false;
			if(!isThereIsSubtitlesNextPhrase()){
				engine.Instance.specialIsSpeakingOver = true;
			}
		}

	}

	/// <summary>
	/// Sets the tag-free text on the object and on its first child, which holds the shadow copy, so
	/// the object needs at least one child.
	/// </summary>
	public void setTextToTextObject (GameObject textObject, string text_id){

		string resultText = removeEmotions(textBase.Instance.getTextByID (text_id,30));
		textObject.GetComponent<TextMesh> ().text = resultText;
		GameObject shadowText = textObject.transform.GetChild (0).gameObject;
		if (shadowText != null) {
			shadowText.GetComponent<TextMesh> ().text = resultText;
		}
	}
	/// <summary>
	/// Only the listed tags are removed. Tags preceded by a newline go first, so "Hi\n[[emo%sad]]"
	/// becomes "Hi" with no trailing newline, and bare tags are then removed wherever they sit.
	/// Text without "[[emo%" is returned unchanged.
	/// </summary>
	public string removeEmotions (string textContent){
		if (!textContent.Contains ("[[emo%")) {
			return textContent;
		}
		textContent = textContent.Replace ("\n[[emo%wonder]]", string.Empty);
		textContent = textContent.Replace ("\n[[emo%sad]]", string.Empty);
		textContent = textContent.Replace ("\n[[emo%angry]]", string.Empty);
		textContent = textContent.Replace ("\n[[emo%laugh]]", string.Empty);
		textContent = textContent.Replace ("\n[[emo%tricky]]", string.Empty);
		textContent = textContent.Replace ("\n[[emo%barton_happy]]", string.Empty);
		textContent = textContent.Replace ("\n[[emo%barton_light_wonder]]", string.Empty);
		textContent = textContent.Replace ("\n[[emo%barton_wonder]]", string.Empty);
		textContent = textContent.Replace ("\n[[emo%barton_angry]]", string.Empty);
		textContent = textContent.Replace ("\n[[emo%barton_zero]]", string.Empty);

		textContent = textContent.Replace ("[[emo%wonder]]", string.Empty);
		textContent = textContent.Replace ("[[emo%sad]]", string.Empty);
		textContent = textContent.Replace ("[[emo%angry]]", string.Empty);
		textContent = textContent.Replace ("[[emo%laugh]]", string.Empty);
		textContent = textContent.Replace ("[[emo%tricky]]", string.Empty);
		textContent = textContent.Replace ("[[emo%barton_happy]]", string.Empty);
		textContent = textContent.Replace ("[[emo%barton_light_wonder]]", string.Empty);
		textContent = textContent.Replace ("[[emo%barton_wonder]]", string.Empty);
		textContent = textContent.Replace ("[[emo%barton_angry]]", string.Empty);
		textContent = textContent.Replace ("[[emo%barton_zero]]", string.Empty);
		return textContent;
	}

	/// <summary>
	/// Stores the task in the first null or empty slot and queues a start notice; with all 25 slots
	/// in use the task is dropped and no notice is queued.
	/// </summary>
	public void setNewTask(string taskNum){
		int freeTaskNumber = -1;
		for(int i = 0; i<tasks.Length; i++){
			if (tasks[i] == null || tasks[i] == string.Empty) {
				freeTaskNumber = i;
				break;
			}
		}
		if (freeTaskNumber == -1) {
			return;
		}
		tasks [freeTaskNumber] = taskNum;

		addMessageToLine (taskNum, true);
	}

	/// <summary>
	/// Clears the first slot equal to the id and queues a completion notice; an id not in the list
	/// is ignored.
	/// </summary>
	public void finishTask(string taskNum){
		int taskSlot = -1;
		for(int i = 0; i<tasks.Length; i++){
			if (tasks[i] == taskNum) {
				taskSlot = i;
				break;
			}
		}
		if (taskSlot == -1) {
			return;
		}
		tasks [taskSlot] = string.Empty;

		addMessageToLine (taskNum, false);
	}

	/// <summary>
	/// Queues the text with a :begin: or :complete: marker in the first free slot of 10. When all
	/// slots are full it returns before the special-mode speech too, so that notice is lost.
	/// </summary>
	private void addMessageToLine(string taskNum, bool add){
		
		int freeKey = -1;
		for(int i = 0; i<messages.Length; i++){
			if (messages[i] == null || messages[i] == string.Empty) {
				freeKey = i;
				break;
			}
		}

		if (freeKey == -1) {
			return;
		}
		if (add) {
			messages [freeKey] = ":begin: " + textBase.Instance.getTextByID ("S1E1_tasks_" + taskNum,42);
		}
		if (!add) {
			messages [freeKey] = ":complete: " + textBase.Instance.getTextByID ("S1E1_tasks_" + taskNum,42);
		}

		if (engine.Instance.specialMode) {
			if (add) {
				engine.Instance.textToVoice.GetComponent<TestVoice> ().sayText ("S1E1_new_task");
			}
			if (!add) {
				engine.Instance.textToVoice.GetComponent<TestVoice> ().sayText ("S1E1_finished_task");
			}
			engine.Instance.textToVoice.GetComponent<TestVoice> ().sayText ("S1E1_tasks_" + taskNum);
		}
	}

	/// <summary>
	/// The timer is rescheduled first, so early returns never stop the loop. Each tick hides both
	/// icons and shows at most one notice, taken from the lowest-index filled slot; that is not
	/// always the oldest, since new notices take the lowest free slot.
	/// </summary>
	private void messagesTimer(){
		Invoke ("messagesTimer", 5.0f);
		if (engine.Instance.currentScene == "main_menu") {
			return;
		}
		if (!inventoryObject.activeSelf) {
			return;
		}
		task.transform.GetChild (1).gameObject.SetActive (false);
		task.transform.GetChild (2).gameObject.SetActive (false);

		int messageKey = -1;
		for(int i = 0; i<messages.Length; i++){
			if (messages[i] != null && messages[i] != string.Empty) {
				messageKey = i;
				break;
			}
		}

		if (messageKey == -1) {
			return;
		}
		// The marker picks which icon and sound play and is removed before display; the slot is
		// then emptied so it can be reused.
		if (messages [messageKey].Contains (":begin: ")) {
			messages [messageKey] = messages [messageKey].Replace (":begin: ",string.Empty);
			engine.Instance.playSoundByID ("new_task");
			task.transform.GetChild (1).gameObject.SetActive (true);
		}
		if (messages [messageKey].Contains (":complete: ")) {
			messages [messageKey] = messages [messageKey].Replace (":complete: ",string.Empty);
			engine.Instance.playSoundByID ("task_complete");
			task.transform.GetChild (2).gameObject.SetActive (true);
		}

		// Child 0 of the task panel holds the text, and its own child 0 holds the shadow copy.
		task.transform.GetChild (0).GetComponent<TextMesh> ().text = messages [messageKey];

		task.transform.GetChild (0).transform.GetChild (0).GetComponent<TextMesh> ().text = messages [messageKey];

		messages[messageKey] = string.Empty;
		task.GetComponent<Animator> ().Play ("taskController_show");
	}

	/// <summary>
	/// Continues a multi-line dialogue. For an id containing dialogSet, the part after any "%%" is
	/// split on '^' and its third part is incremented, so "intro^dialogSet^3" looks up
	/// "intro^dialogSet^4". If that text exists, its full id from getTextFullID is spoken;
	/// otherwise, and for ids without dialogSet, the subtitles close. The id needs at least three
	/// '^' parts with a number as the third.
	/// </summary>
	public void checkSubtitlesNextPhrase(){
		string[] speakObj = new string[2];
		if(currentTextOnScreen.Contains("dialogSet")){
			if (currentTextOnScreen.Contains ("%%")) {
				speakObj = currentTextOnScreen.Split (new string[] { "%%" }, StringSplitOptions.None);
				currentTextOnScreen = speakObj [1];
			}
			string[] blocks = currentTextOnScreen.Split (new char[] { '^' });
			string nextPart = blocks [0] + "^" + blocks [1] + "^" + (int.Parse (blocks [2]) + 1);
			if (textBase.Instance.getTextByID (nextPart, 30) != "not_found") {
				nextPart = textBase.Instance.getTextFullID (nextPart);
				this.character_say (nextPart);
			} else {
				hideSubtitles ();
			}
		} else {
			hideSubtitles ();
		}
	}
	/// <summary>
	/// Runs the same next-id test as checkSubtitlesNextPhrase without speaking, and it also
	/// rewrites currentTextOnScreen to drop the speaker prefix.
	/// </summary>
	public bool isThereIsSubtitlesNextPhrase(){
		string[] speakObj = new string[2];
		if(currentTextOnScreen.Contains("dialogSet")){
			if (currentTextOnScreen.Contains ("%%")) {
				speakObj = currentTextOnScreen.Split (new string[] { "%%" }, StringSplitOptions.None);
				currentTextOnScreen = speakObj [1];
			}
			string[] blocks = currentTextOnScreen.Split (new char[] { '^' });
			string nextPart = blocks [0] + "^" + blocks [1] + "^" + (int.Parse (blocks [2]) + 1);
			if (textBase.Instance.getTextByID (nextPart, 30) != "not_found") {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}

	/// <summary>
	/// Hides the subtitles off screen and raises falseClickCheck for 0.1 seconds. With no pending
	/// afterAction the tip check runs; otherwise the AFTER action continues, so exactly one of the
	/// two happens.
	/// </summary>
	public void hideSubtitles(){
		subtitles.transform.position = new Vector2(subtitles.transform.position.x ,-100);
		textOnScreen = false;
		falseClickCheck = true;
		Invoke ("removeFalseClickCheck", 0.1f);
		currentTextOnScreen = string.Empty;
		if (engine.Instance.afterAction == string.Empty) {
			checkTips ();
		}
		if (engine.Instance.afterAction != string.Empty) {
			engine.Instance.checkAction ("AFTER", "AFTER");
		}
	}
	private void removeFalseClickCheck(){
		falseClickCheck = false;
	}

	// проверка на показ подсказки
	private void checkTips(){
		// A tip is offered only with tips switched on and tipsTime at 5 or more.
		if (!engine.Instance.isTipsOn) {
			return;
		}
		if (engine.Instance.tipsTime < 5) {
			return;
		}
		sayTip ();
	}
	/// <summary>
	/// Refused while the character may not move or is not standing; with no character present it
	/// goes ahead. tipsGroupCounter goes 1, 2, 3: the first two calls give a progress tip, and the
	/// third resets the counter and says the fixed nextTip_fb line instead.
	/// </summary>
	private void sayTip(){
		if (character.Instance != null) {
			if (character.Instance.forbidToMove) {
				return;
			}
			if (!character.Instance.checkCurrentCharState ("stand")) {
				return;
			}
		}
		tipsGroupCounter++;
		if (tipsGroupCounter > 2) {
			tipsGroupCounter = 0;
			character_say ("nextTip_fb^dialogSet^1");
			return;
		}
		// The current episode selects a tip prefix, with "0" and "1" meaning none. Episode 2
		// and step 4 give "nextTip_24".
		string prefix = engine.Instance.globalQuestVariables [engine.CURRENT_EPISODE].ToString ();
		if (prefix == "0" || prefix == "1") {
			prefix = string.Empty;
		}
		// The first progress index not yet checked that has a tip text is spoken and tipsTime is
		// reset to 0; if none qualifies, nothing is said, though the counter has already advanced.
		for (int i = 0; i < engine.Instance.progressChecked.Length; i++) {
			if(engine.Instance.progressChecked[i]!=true){
				if(textBase.Instance.getTextByID("nextTip_"+prefix+i.ToString(),30)!="not_found"){
					character_say ("nextTip_"+prefix+i.ToString()+"^dialogSet^1");
					engine.Instance.tipsTime = 0;
					return;
				}
			}
		}
	}


	/// <summary>
	/// Spawns one mark_item at each object that passes the same Animator and active-collider test
	/// as getCurrentActiveObjects.
	/// </summary>
	public void markObjects(){
		markedObjects = true;
		Component[] allObjects = GameObject.Find ("objects").GetComponentsInChildren (typeof(Animator));
		foreach (Component animator in allObjects) {
			if(animator.GetComponent<BoxCollider2D>()!=null){
				if(animator.GetComponent<BoxCollider2D>().isActiveAndEnabled){
					Instantiate(mark_item, animator.transform.position, mark_item.transform.rotation);
				}
			}
		}
	}
	/// <summary>
	/// Only clears the flag.
	/// </summary>
	public void deMarkObjects(){
		markedObjects = false;
	}

	public void showAchivement(int achNum){
		achivementBlock.transform.GetChild (0).GetComponent<TextMesh> ().text = textBase.Instance.getTextByID ("coffee_achievement_" + achNum,20);
		achivementBlock.GetComponent<Animator> ().Play ("coffee_break_up_and_down");
		engine.Instance.playSoundByID ("achievement");
	}


	/// <summary>
	/// Looks up the prefab whose name equals the item in inventoryItems indices 0 to 18 and spawns
	/// it into the first empty slot near the camera center. The loop does not stop at a match, so
	/// each matching prefab adds one copy. In normal mode the item plays scaleToNormal with its
	/// name shown and waits for showItemInInventory; in special mode it is announced by speech and
	/// moved into the inventory at once.
	/// </summary>
	public void addItemToInventory(string item){
		objectGoesToInterface = false;
		// Stopping the sound first restarts the pickup sound if it is already playing.
		engine.Instance.stopSoundByID ("take_object");
		engine.Instance.playSoundByID ("take_object");
		if (!engine.Instance.specialMode) {
			itemTaken.SetActive (true);
			itemTaken.transform.position = new Vector3 (Camera.main.transform.position.x, Camera.main.transform.position.y, itemTaken.transform.position.z);
		}
		for(int i = 0; i<inventoryItems.Length-1; i++){
			if (inventoryItems [i] != null) {
				if (inventoryItems [i].name == item) {
					emptySlotNumber = getInventoryEmptySlotNumber ();
					inventory [emptySlotNumber] = Instantiate (inventoryItems [i], new Vector3 (Camera.main.transform.position.x - 0.3f, Camera.main.transform.position.y, -0.1f), inventoryItems [i].transform.rotation);
					if (!engine.Instance.specialMode) {
						inventory [emptySlotNumber].GetComponent<Animator> ().Play ("scaleToNormal");
						setTextToTextObject (GameObject.Find ("takenObjectName"), item);
					} else {
						engine.Instance.textToVoice.GetComponent<TestVoice> ().sayText ("special_use_take_object");
						engine.Instance.textToVoice.GetComponent<TestVoice> ().sayText (inventory [emptySlotNumber].GetComponent<inventory_object> ().sceneObjectName);
						showItemInInventory ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the inventory from saved names in list order, parenting each copy under the
	/// inventory object with its Animator off; null names are skipped and unknown names add
	/// nothing. The layout runs once at the end.
	/// </summary>
	public void restoreAllInventoryObjects(string[] allInvObjects){
		inventoryObject.SetActive (true);
		for (int q = 0; q < allInvObjects.Length; q++) {
			if (allInvObjects[q] != null) {
				for (int i = 0; i < inventoryItems.Length - 1; i++) {
					if (inventoryItems [i] != null) {
						if (inventoryItems [i].name == allInvObjects[q]) {
							emptySlotNumber = getInventoryEmptySlotNumber ();
							inventory [emptySlotNumber] = Instantiate (inventoryItems [i], new Vector3 (0, 0.84f, -0.1f), inventoryItems [i].transform.rotation);
							inventory [emptySlotNumber].transform.parent = inventoryObject.transform;
							inventory [emptySlotNumber].GetComponent<Animator> ().enabled = false;
							inventory [emptySlotNumber].name = inventory [emptySlotNumber].GetComponent<inventory_object> ().sceneObjectName;
						}
					}
				}
			}
		}
		arrangeInterfaceObjects ();
	}


	/// <summary>
	/// Destroys every item in slots 0 to 18 and returns to the first page.
	/// </summary>
	public void removeAllObjects(){
		for (int i = 0; i < inventory.Length - 1; i++) {
			if (inventory [i] != null) {
				DestroyObject (inventory [i]);
				inventory [i] = null;
			}
		}
		currentInventoryOffset = 0;
	}

	/// <summary>
	/// Removes only the first item whose sceneObjectName matches, then lays out the inventory
	/// again; an unknown name changes nothing.
	/// </summary>
	public void removeItemFromInventory(string item){
		for(int i = 0; i<inventory.Length-1; i++){
			if (inventory [i] != null) {
				if (inventory [i].GetComponent<inventory_object> ().sceneObjectName == item) {
					DestroyObject (inventory [i]);
					// Shift the rest left so the inventory stays packed with no gaps. Both slot
					// helpers stop at the first null, so a hole would hide every item after it.
					// The last slot is never filled, so a null always moves into the freed end.
					for (int j = i; j < inventory.Length-1; j++) {
						inventory [j] = inventory [j + 1];
					}
					arrangeInterfaceObjects ();
					return;
				}
			}
		}
	}

	/// <summary>
	/// Acts on emptySlotNumber, so it must follow the addItemToInventory that filled that slot.
	/// objectGoesToInterface stays true for one second while putToInterface plays.
	/// </summary>
	public void showItemInInventory(){
		objectGoesToInterface = true;
		itemTaken.SetActive (false);
		inventory [emptySlotNumber].GetComponent<Animator> ().Play ("putToInterface");
		inventory [emptySlotNumber].name = inventory [emptySlotNumber].GetComponent<inventory_object> ().sceneObjectName;
		Invoke ("objectIsInInterface", 1f);
	}

	private void objectIsInInterface(){
		objectGoesToInterface = false;
	}

	/// <summary>
	/// Moves every item off screen at scale 0.3, then places up to seven items from
	/// currentInventoryOffset in a column at the x of inventory_back_square. Each row is 0.411
	/// units below the last, starting at y = 1.19, so the third visible item sits at 1.19 - 0.822 =
	/// 0.368. The offset falls back to 0 with fewer than 8 items or when it passes the item count.
	/// </summary>
	public void arrangeInterfaceObjects(){
		if (!inventoryObject.activeSelf) {
			inventoryObject.SetActive (true);
		}
		inventory_item_active.transform.position = new Vector3(-100, 0, 0);
		float mainX = GameObject.Find ("inventory_back_square").transform.position.x;
		if (getInventoryRealLength () < 8) {
			currentInventoryOffset = 0;
		}
		if (currentInventoryOffset > getInventoryRealLength ()) {
			currentInventoryOffset = 0;
		}
		for(int i = 0; i<inventory.Length-1; i++){
			if (inventory [i] != null) {
				inventory [i].transform.localScale = new Vector3(0.3f,0.3f,1);
				inventory [i].transform.position = new Vector3 (-100, 0, -0.1f);
				inventory [i].GetComponent<SpriteRenderer> ().sortingOrder = 12;
			}
		}
		for (int i = currentInventoryOffset; i < currentInventoryOffset + 7 && i < inventory.Length; i++) {
			if (inventory [i] != null) {
				inventory [i].transform.position = new Vector3 (mainX+0.008f, 1.19f-(0.411f*(i-currentInventoryOffset)), -0.1f);
				// The highlight follows the selected item only when that item is on the visible
				// page; otherwise it stays at x = -100.
				if (inventoryObjectSelected) {
					if (currentInventoryActiveObject == inventory [i]) {
						inventory_item_active.transform.position = inventory [i].transform.position;
					}
					
				}
			}
		}
		// A pending afterAction continues once the layout is done.
		if (engine.Instance.afterAction != string.Empty) {
			engine.Instance.checkAction ("AFTER", "AFTER");
		}

	}

	/// <summary>
	/// Returns the first null among slots 0 to 18, or -1 when they are all filled.
	/// </summary>
	private int getInventoryEmptySlotNumber(){
		for(int i = 0; i<inventory.Length-1; i++){
			if (inventory [i] == null) {
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// Counts items up to the first null, capped at 19; with packed slots this is the item count.
	/// </summary>
	private int getInventoryRealLength(){
		for(int i = 0; i<inventory.Length-1; i++){
			if (inventory [i] == null) {
				return i;
			}
		}
		return inventory.Length-1;
	}

	/// <summary>
	/// Centers the loading text on the camera.
	/// </summary>
	public void showLoadingText(){
		Instance.loadingText.SetActive(true);
		Instance.loadingText.transform.position = new Vector2(Camera.main.transform.position.x,Camera.main.transform.position.y);
	}


	/// <summary>
	/// The window is shown by moving it to the origin and hidden by moving it back to (-50, -50).
	/// </summary>
	public void showMessage(string msgTxt){
		msgWindow.transform.position = new Vector2 (0, 0);
		msgWindow.transform.GetChild (0).transform.gameObject.GetComponent<TextMesh> ().text = msgTxt;
	}
	public void hideMessage(){
		msgWindow.transform.position = new Vector2 (-50, -50);
		// hidingMsgWindow stays true for 0.1 seconds after the window is moved away.
		hidingMsgWindow = true;
		Invoke ("enableMsgEntering",0.1f);
	}
	private void enableMsgEntering(){
		hidingMsgWindow = false;
	}
}
