/*
 * Exercises the engine's scene flow and rule table. Each fact starts a fresh game through
 * game.start or game.play, then drives it with engine calls, interface clicks or comma-separated
 * action scripts, and finally checks globals, scene names, subtitles and object states. Rules are
 * built with game.rule from an action, an object, a condition string and an action script, and the
 * facts expect the first row whose conditions hold to run. Host.Run advances simulated time
 * wherever the engine works across frames, such as scene loads, walks and waits.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class EngineTests {
	/// <summary>
	/// Reads the subtitle TextMesh, so asserts see the line the engine last showed.
	/// </summary>
	static string subtitles { get { return game.gi.subtitles.GetComponent<TextMesh> ().text; } }

	[Fact]
	public void NewGameResetsStateAndReadsTheEpisodesTableAndStartScene (){
		game.start ();
		engine e = engine.Instance;
		// Setting CARD_FOUND and a task slot before startNewGame lets the asserts below show that
		// a new game clears both.
		e.globalQuestVariables [engine.CARD_FOUND] = 1;
		game.gi.tasks [0] = "2";
		e.startNewGame (1);
		// The start scene loads across frames, so time must pass before the character exists.
		Host.Run (0.1f);
		Assert.Equal (0, game.global (engine.CARD_FOUND));
		Assert.Equal (1, game.global (engine.CURRENT_EPISODE));
		Assert.Equal (string.Empty, game.gi.tasks [0]);
		Assert.NotNull (character.Instance);
		// The AFTER check runs the start scene's opening row, which starts the theme music and
		// queues the next cutscene step.
		e.checkAction ("AFTER", "AFTER");
		Assert.NotNull (GameObject.Find ("sound_S1E1_theme"));
		Assert.Equal ("S1E1_start_cutscene_02", e.afterAction);

		// With argument 9 the game opens game_scene instead; there the AFTER row says a line and
		// using the skip object only gets the refusal line.
		e.startNewGame (9);
		Host.Run (0.1f);
		Assert.Equal ("game_scene", e.currentScene);
		e.checkAction ("AFTER", "AFTER");
		Assert.Equal ("Where am I?", subtitles);
		e.checkAction ("USE", "S1E1_skip_start_cutscene");
		Assert.Equal ("I can't use that.", subtitles);

		// With argument 0, using the skip object moves to S1E1_cabin after about a second and puts
		// task 1 into the first task slot.
		e.startNewGame (0);
		e.checkAction ("USE", "S1E1_skip_start_cutscene");
		Host.Run (1.1f);
		Assert.Equal ("S1E1_cabin", e.currentScene);
		Assert.Equal ("1", game.gi.tasks [0]);
	}

	[Fact]
	public void ActingOnAnObjectRunsTheFirstRuleWhoseConditionsHold (){
		// The two LOOK rows for card differ only in condition, so a result of 1 shows the on_table
		// row, listed first, won. The door is placed so the walk to it ends at x 1.5.
		game.play (game.rule ("LOOK", "card", "card=on_table", "SETGLOBAL(CARD_FOUND=1)")
			+ game.rule ("LOOK", "card", "nil", "SETGLOBAL(CARD_FOUND=2)")
			+ game.rule ("USE", "door", "nil", "SETGLOBAL(TERMINAL_ACCESS_GRANTED=1)")
			+ game.rule ("USEON", "door", "card=inhand", "SETGLOBAL(TERMINAL_ACCESS_GRANTED=2)"),
			() => { world.gameScene (); game.obj ("card", "on_table"); game.obj ("door", "closed", 2, 1.5f); });
		// Clicking a scene object opens the action interface with the object's display name;
		// closing it with an action runs the matching row.
		game.gi.scene_object_clicked (GameObject.Find ("card"));
		Assert.True (game.gi.isInterfaceOpened);
		Assert.Equal ("Access card", game.gi.actionInterface_objectName.GetComponent<TextMesh> ().text);
		game.gi.hideActionInterface ("LOOK");
		Assert.Equal (1, game.global (engine.CARD_FOUND));

		game.gi.scene_object_clicked (GameObject.Find ("door"));
		game.gi.hideActionInterface ("USE");
		// USE on the door waits for the walk: the global is still 0 right after the click and is
		// set only once the character has arrived.
		Assert.Equal (0, game.global (engine.TERMINAL_ACCESS_GRANTED));
		Host.Run (1.5f);
		Assert.Equal (1.5f, character.Instance.transform.position.x);
		Assert.Equal (1, game.global (engine.TERMINAL_ACCESS_GRANTED));

		// Taking the card, moving it into the inventory and selecting it turns the next scene
		// click into a USEON with the card in hand; the use also ends the selection.
		engine.Instance.debugAction ("TAKE(card)");
		game.gi.showItemInInventory ();
		game.gi.inventory_object_clicked (game.gi.inventory [0]);
		game.gi.scene_object_clicked (GameObject.Find ("door"));
		Host.Run (0.1f);
		Assert.Equal (2, game.global (engine.TERMINAL_ACCESS_GRANTED));
		Assert.False (game.gi.inventoryObjectSelected);
	}

	[Fact]
	public void EachConditionKindThatFailsPassesTheRowOver (){
		// Rows one to five each fail on a different condition kind, because the lamp is off,
		// ghost=on does not hold, the card is neither in hand nor in the inventory, and CARD_FOUND
		// is 0. The row prefixed with // is passed over, so row seven, with two conditions joined
		// by a semicolon, wins with 7.
		game.play (game.rule ("USE", "box", "lamp=on", "SETGLOBAL(DONUTS=1)")
			+ game.rule ("USE", "box", "ghost=on", "SETGLOBAL(DONUTS=2)")
			+ game.rule ("USE", "box", "card=inhand", "SETGLOBAL(DONUTS=3)")
			+ game.rule ("USE", "box", "GLOBALVARIABLE%CARD_FOUND=1", "SETGLOBAL(DONUTS=4)")
			+ game.rule ("USE", "box", "card=inInventory", "SETGLOBAL(DONUTS=5)")
			+ "// " + game.rule ("USE", "box", "nil", "SETGLOBAL(DONUTS=6)")
			+ game.rule ("USE", "box", "lamp=off;GLOBALVARIABLE%CARD_FOUND=0", "SETGLOBAL(DONUTS=7)"),
			() => { world.gameScene (); game.obj ("lamp", "off"); });
		engine.Instance.checkAction ("USE", "box");
		Assert.Equal (7, game.global (engine.DONUTS));
		// Once the card is taken, the inInventory row is the first to hold, giving 5; card=inhand
		// still fails because the card is not selected.
		engine.Instance.debugAction ("TAKE(card)");
		engine.Instance.checkAction ("USE", "box");
		Assert.Equal (5, game.global (engine.DONUTS));
	}

	[Fact]
	public void AnyObjectRowsSayTheObjectsOwnLineElseTheirOwnActions (){
		// With no rows of its own, LOOK on card says the card's own line, while LOOK on bucket
		// gets the general line.
		game.play (string.Empty, () => world.gameScene ());
		engine.Instance.checkAction ("LOOK", "card");
		Assert.Equal ("An access card with my photo.", subtitles);
		engine.Instance.checkAction ("LOOK", "bucket");
		Assert.Equal ("Nothing special.", subtitles);
	}

	[Fact]
	public void ScriptActionsChangeStatesGlobalsAndTheCharacter (){
		game.play (string.Empty, () => { world.gameScene (); game.obj ("lamp", "off"); });
		// One script carries several actions that run in order; each assert below checks one of
		// them, with CHAR_FLIPX shown as a negative x scale.
		engine.Instance.debugAction ("CHANGE_STATE(lamp=on),SETGLOBAL(DONUTS=3),PROGRESS(4),CHAR_STATE(char_use),MOUSE_BLOCK,CHAR_BLOCK,CHAR_FLIPX");
		Assert.True (game.isIn ("lamp", "on"));
		Assert.Equal (3, game.global (engine.DONUTS));
		Assert.True (engine.Instance.progressChecked [4]);
		Assert.True (character.Instance.checkCurrentCharState ("char_use"));
		Assert.True (game.gi.isActionPerformed);
		Assert.True (game.gi.mouseScriptBlocked);
		Assert.True (character.Instance.charBlocked);
		Assert.Equal (-1, character.Instance.transform.localScale.x);
		engine.Instance.debugAction ("MOUSE_UNBLOCK,CHAR_UNBLOCK");
		Assert.False (game.gi.mouseScriptBlocked);
		Assert.False (character.Instance.charBlocked);
	}

	[Fact]
	public void SetAfterWithWaitAndCharMoveContinueTheScript (){
		game.play (game.rule ("AFTER", "step_2", "nil", "CHAR_MOVE(door),SETAFTER(step_3)")
			+ game.rule ("AFTER", "step_3", "nil", "SETGLOBAL(DONUTS=3)"),
			() => { world.gameScene (); game.obj ("door", "closed", 2, 1.5f); });
		// The script is parsed under ru-RU, whose decimal separator is a comma, to show WAIT(0.5)
		// still reads as half a second. The culture is restored at once so later steps are
		// unaffected.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo ("ru-RU");
		engine.Instance.debugAction ("SETAFTER(step_2),WAIT(0.5)");
		CultureInfo.CurrentCulture = culture;
		// At 0.4 s the wait has not ended. By 0.6 s the step_2 row has run, starting the walk to
		// the door and queuing step_3, which runs only after the walk ends at x 1.5.
		Host.Run (0.4f);
		Assert.Equal ("step_2", engine.Instance.afterAction);
		Host.Run (0.2f);
		Assert.Equal ("step_3", engine.Instance.afterAction);
		Host.Run (1f);
		Assert.Equal (1.5f, character.Instance.transform.position.x);
		Assert.Equal (3, game.global (engine.DONUTS));
	}

	[Fact]
	public void AnAfterRuleFiresOnceAndAnUnknownActionIsLogged (){
		// FLY is not a known action, so it is logged as a warning while the SETGLOBAL before it
		// still runs.
		game.play (game.rule ("AFTER", "step_2", "nil", "SETGLOBAL(DONUTS=1),FLY(away)"), () => world.gameScene ());
		engine.Instance.debugAction ("SETAFTER(step_2)");
		engine.Instance.checkAction ("AFTER", "AFTER");
		Assert.Equal (1, game.global (engine.DONUTS));
		Assert.Contains ("WARNING! action:FLY(away) not recognized", game.said ());
		// Resetting DONUTS and checking AFTER again shows the row fires only once per SETAFTER.
		engine.Instance.globalQuestVariables [engine.DONUTS] = 0;
		engine.Instance.checkAction ("AFTER", "AFTER");
		Assert.Equal (0, game.global (engine.DONUTS));
	}

	[Fact]
	public void LeavingASceneSavesItsStatesAndReturningGivesThemBack (){
		// The exit gets a changeLocationObject and a pivot at x 1.5, and the hall is registered
		// with Host so CHANGE_SCENE(hall) can load it.
		game.play (game.rule ("USE", "exit_to_hall", "nil", "CHANGE_SCENE(hall)"), () => {
			world.gameScene ();
			game.obj ("lamp", "off");
			GameObject exit = world.child (GameObject.Find ("objects"), "exit_to_hall");
			exit.AddComponent<changeLocationObject> ();
			world.child (exit, "pivot").transform.position = new Vector3 (1.5f, 0);
		});
		Host.scenes ["hall"] = () => world.gameScene ();
		engine.Instance.debugAction ("CHANGE_STATE(lamp=on)");
		game.take ("card");
		// Clicking the exit walks the character to the pivot and then changes scene; the lamp
		// stays behind, while the taken card is still found.
		game.gi.interface_button_clicked (GameObject.Find ("exit_to_hall"));
		Host.Run (2f);
		Assert.Equal ("hall", engine.Instance.currentScene);
		Assert.Null (GameObject.Find ("lamp"));
		Assert.NotNull (GameObject.Find ("card"));

		// REMOTE_STATE sets the lamp's state in the start scene from the hall, and
		// CHANGE_PREVIOUS_SCENE returns there, where the lamp shows that state and the character
		// stands at the exit's pivot.
		engine.Instance.debugAction ("REMOTE_STATE(S1E1_start_cutscene_01%lamp=broken),CHANGE_PREVIOUS_SCENE");
		Host.Run (1.2f);
		Assert.Equal ("S1E1_start_cutscene_01", engine.Instance.currentScene);
		Assert.True (game.isIn ("lamp", "broken"));
		Assert.Equal (1.5f, character.Instance.transform.position.x);

		// Clicking the exit twice with no time passing leaves the scene change started and the
		// character already at the pivot.
		character.Instance.transform.position = new Vector3 (0, 0);
		game.gi.interface_button_clicked (GameObject.Find ("exit_to_hall"));
		game.gi.interface_button_clicked (GameObject.Find ("exit_to_hall"));
		Assert.True (engine.Instance.changingScene);
		Assert.Equal (1.5f, character.Instance.transform.position.x);
	}

	[Fact]
	public void LeavingTheMainMenuSavesNoSceneState (){
		// Leaving the main menu keeps its scene number at 99 and records it as the previous scene.
		game.start ();
		engine.Instance.changeScene ("S1E1_cabin");
		Host.Run (0.1f);
		Assert.Equal (99, engine.Instance.getCurrentSceneNum ("main_menu"));
		Assert.Equal ("main_menu", engine.Instance.previousScene);
	}
}
