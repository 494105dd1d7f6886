/*
 * Checks the in-game interface: inventory paging and selection, dialog subtitles, the task message
 * queue, help tips, language reload, the debug console, menu buttons, object marks, the message
 * window and the resolution shift. Each fact sets up a game with game.play or game.start, acts
 * through the interface's click handlers or engine action scripts, and runs simulated time with
 * Host.Run where the interface animates or queues work. Texts are read back through game.text.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InterfaceTests {
	static string subtitles { get { return game.text (game.gi.subtitles); } }

	[Fact]
	public void TakenItemsFlyInAndArePlacedInPagesOfSeven (){
		game.play (string.Empty, () => world.gameScene ());
		// TAKE shows the taken-item popup with the item's name; showItemInInventory hides the
		// popup and puts the item into the inventory.
		engine.Instance.debugAction ("TAKE(card)");
		Assert.True (game.gi.itemTaken.activeSelf);
		Assert.Equal ("Access card", game.text (GameObject.Find ("takenObjectName")));
		game.gi.showItemInInventory ();
		Assert.False (game.gi.itemTaken.activeSelf);
		game.gi.arrangeInterfaceObjects ();
		// The first slot sits 0.008 to the right of the inventory background, at height 1.19.
		float x = GameObject.Find ("inventory_back_square").transform.position.x + 0.008f;
		Assert.Equal (new Vector3 (x, 1.19f, -0.1f), game.gi.inventory [0].transform.position);
		Assert.Equal ("card", game.gi.inventory [0].name);
		for (int i = 1; i < 10; i++) {
			// Nine more items are registered from index 3 and taken, making ten. When i is 6 there
			// are seven items, so scrolling down keeps offset 0 because all of them fit on one
			// page.
			game.gi.inventoryItems [i + 2] = world.item ("item" + i);
			game.take ("item" + i);
			if (i == 6) {
				game.gi.interface_scroll (1);
				Assert.Equal (0, game.gi.currentInventoryOffset);
			}
		}
		Host.Run (0.1f);
		// The eighth item, index 7, is on the second page, so it is parked off screen at x -100.
		Assert.Equal (-100, game.gi.inventory [7].transform.position.x);
		// Scrolling down turns to offset 7, bringing index 7 to slot height and parking index 0.
		// Ten items make two pages, so another scroll wraps to 0, and scrolling up from 0 wraps to
		// 7.
		game.gi.interface_scroll (1);
		Assert.Equal (7, game.gi.currentInventoryOffset);
		Assert.Equal (1.19f, game.gi.inventory [7].transform.position.y);
		Assert.Equal (-100, game.gi.inventory [0].transform.position.x);
		game.gi.interface_scroll (1);
		Assert.Equal (0, game.gi.currentInventoryOffset);
		game.gi.interface_scroll (-1);
		Assert.Equal (7, game.gi.currentInventoryOffset);
		game.click ("inventory_button_down");
		Assert.Equal (0, game.gi.currentInventoryOffset);
		game.click ("inventory_button_up");
		Assert.Equal (7, game.gi.currentInventoryOffset);
		// Nine more cards make 19 items and three pages, so down from offset 7 goes to 14.
		for (int i = 10; i < 19; i++) {
			game.take ("card");
		}
		game.click ("inventory_button_down");
		Assert.Equal (14, game.gi.currentInventoryOffset);
		Assert.Equal (1.19f, game.gi.inventory [14].transform.position.y);
	}

	[Fact]
	public void AnItemInHandIsUsedOnAnotherOrPutBackAndDropClosesTheGap (){
		// Only USEON of the screwdriver with the card in hand sets DONUTS.
		game.play (game.rule ("USEON", "screwdriver", "card=inhand", "SETGLOBAL(DONUTS=1)"), () => world.gameScene ());
		game.take ("card");
		game.take ("screwdriver");
		game.take ("coffee_cup");
		GameObject card = game.gi.inventory [0];
		// A click selects an item and marks it as under the mouse; clicking the same item again
		// deselects it and clears selectedInvItem.
		game.gi.inventory_object_clicked (card);
		Assert.True (game.gi.inventoryObjectSelected);
		Assert.True (game.gi.selectedInvItem.GetComponent<inventory_object> ().onMouse);
		game.gi.inventory_object_clicked (card);
		Assert.False (game.gi.inventoryObjectSelected);
		Assert.True (game.gi.selectedInvItem == null);
		// With the card selected, clicking the screwdriver at index 1 runs the USEON row and ends
		// the selection.
		game.gi.inventory_object_clicked (card);
		game.gi.inventory_object_clicked (game.gi.inventory [1]);
		Assert.Equal (1, game.global (engine.DONUTS));
		Assert.False (game.gi.inventoryObjectSelected);
		game.gi.inventory_object_clicked (card);
		game.gi.unselectInventoryObject ();
		Assert.False (game.gi.inventoryObjectSelected);

		// Dropping the first item moves the rest down one slot, so the screwdriver moves to index
		// 0 at slot height and index 2 becomes empty.
		engine.Instance.debugAction ("DROP(card)");
		Assert.Equal ("screwdriver", game.gi.inventory [0].name);
		Assert.Equal (1.19f, game.gi.inventory [0].transform.position.y);
		Assert.Equal ("coffee_cup", game.gi.inventory [1].name);
		Assert.True (game.gi.inventory [2] == null);
	}

	[Fact]
	public void DialogsShowSpeakersColoursVoicesAndEmotionsPhraseByPhrase (){
		// The setup adds the objects the dialogs use by name: intercom, robot_barton, and
		// char_barton and barton_emotions with Animators.
		game.play (game.rule ("AFTER", "after_intro", "nil", "SETGLOBAL(DONUTS=1)"), () => {
			world.gameScene ();
			new GameObject ("intercom");
			new GameObject ("robot_barton");
			new GameObject ("char_barton").AddComponent<Animator> ();
			GameObject emotions = new GameObject ("barton_emotions");
			emotions.AddComponent<Animator> ();
			emotions.AddComponent<bartonEmotions> ();
		});
		// The first phrase shows in yellow with the player character's talk sound and a sad state;
		// the next phrase switches to the intercom's colour and sound.
		engine.Instance.debugAction ("TALK(S1E1_intro^dialogSet^1),SETAFTER(after_intro)");
		Assert.Equal ("Another morning on the\nstation.", subtitles);
		Assert.Equal (new Color (1, 1, 0.34f), game.gi.subtitles.GetComponent<TextMesh> ().color);
		Assert.NotNull (GameObject.Find ("sound_oddy_talk"));
		Assert.True (character.Instance.checkCurrentCharState ("sad"));
		// Each call moves on one phrase. After the last one no text is on screen, and the
		// after_intro row has set DONUTS.
		game.gi.checkSubtitlesNextPhrase ();
		Assert.Equal ("Attention! All crew to the\nmess room.", subtitles);
		Assert.Equal (new Color (0.7f, 0.83f, 1), game.gi.subtitles.GetComponent<TextMesh> ().color);
		Assert.NotNull (GameObject.Find ("sound_intercom_talk"));
		game.gi.checkSubtitlesNextPhrase ();
		Assert.False (game.gi.textOnScreen);
		Assert.Equal (1, game.global (engine.DONUTS));

		// With robot_barton%% before the dialog, the robot speaks: its talk and emotion states are
		// set and the robot talk sound plays.
		engine.Instance.debugAction ("TALK(robot_barton%%S1E1_barton_hello^dialogSet^1)");
		Assert.True (game.isIn ("char_barton", "char_barton_talk"));
		Assert.True (game.isIn ("barton_emotions", "barton_happy"));
		Assert.NotNull (GameObject.Find ("sound_robot_talk"));
		// any_object_talk plays the short talk sound.
		engine.Instance.debugAction ("TALK(any_object_talk^dialogSet^1)");
		Assert.NotNull (GameObject.Find ("sound_oddy_talk_short"));
	}

	[Fact]
	public void TasksQueueMessagesShownOnePerTickOutsideTheMainMenu (){
		game.play (string.Empty, () => world.gameScene ());
		// Task 1 is set and then completed, emptying slot 0, while task 2 stays in slot 1;
		// completing 7, which was never set, leaves the list as it is.
		engine.Instance.debugAction ("TASK_SET(1),TASK_SET(2),TASK_COMPLETE(1),TASK_COMPLETE(7)");
		Assert.Equal (new[] { string.Empty, "2", string.Empty }, game.gi.tasks [0..3]);
		GameObject taskText = game.gi.task.transform.GetChild (0).gameObject;
		// One message is shown per 5-second step: task 1 is new, then task 2 is new, then task 1
		// is complete, which hides the second child and shows the third; a further step hides the
		// third.
		Host.Run (5f);
		Assert.Equal ("Get out of the cabin", game.text (taskText));
		Assert.True (game.gi.task.transform.GetChild (1).gameObject.activeSelf);
		Assert.NotNull (GameObject.Find ("sound_new_task"));
		Host.Run (5f);
		Assert.Equal ("Find the access card", game.text (taskText));
		Host.Run (5f);
		Assert.Equal ("Get out of the cabin", game.text (taskText));
		Assert.False (game.gi.task.transform.GetChild (1).gameObject.activeSelf);
		Assert.True (game.gi.task.transform.GetChild (2).gameObject.activeSelf);
		Host.Run (5f);
		Assert.False (game.gi.task.transform.GetChild (2).gameObject.activeSelf);

		// In the main menu a newly set task shows no message, so the text stays as it was.
		engine.Instance.changeScene ("main_menu");
		engine.Instance.debugAction ("TASK_SET(2)");
		Host.Run (5f);
		Assert.Equal ("Get out of the cabin", game.text (taskText));
	}

	[Fact]
	public void AFullTaskListAndAFullMessageQueueDropWhatComesAfter (){
		game.play (string.Empty, () => world.gameScene ());
		// The list keeps 25 tasks and drops the 26th.
		for (int i = 1; i <= 26; i++) {
			engine.Instance.debugAction ("TASK_SET(" + i + ")");
		}
		Assert.Equal ("25", game.gi.tasks [24]);
		Assert.DoesNotContain ("26", game.gi.tasks);
		// After 50 s of steps the new-task child is still shown and five seconds later it is gone,
		// so fewer than the 25 new-task messages were queued.
		Host.Run (50f);
		Assert.True (game.gi.task.transform.GetChild (1).gameObject.activeSelf);
		Host.Run (5f);
		Assert.False (game.gi.task.transform.GetChild (1).gameObject.activeSelf);
	}

	[Fact]
	public void HelpSaysTheFirstUncheckedStepsTipAndEveryThirdTimeTheFanPageLine (){
		game.play (string.Empty, () => world.gameScene ());
		// With no progress step checked, help gives the first tip. After PROGRESS(0) the next two
		// presses give the card tip and the fourth press in all gives the page line. Between
		// presses the subtitle is closed and a tick passes.
		game.click ("help_button");
		Assert.Equal ("I should look around the cabin\nfirst.", subtitles);
		engine.Instance.debugAction ("PROGRESS(0)");
		for (int i = 0; i < 2; i++) {
			game.gi.checkSubtitlesNextPhrase ();
			Host.Run (0.1f);
			game.click ("help_button");
			Assert.Equal ("Maybe the card opens the door.", subtitles);
		}
		game.gi.checkSubtitlesNextPhrase ();
		Host.Run (0.1f);
		game.click ("help_button");
		Assert.Equal ("Stuck? Ask for help on our\npage.", subtitles);
	}

	[Fact]
	public void AfterADialogATipIsSaidOnceFiveMinutesHavePassed (){
		game.play (string.Empty, () => { world.gameScene (); new GameObject ("intercom"); });
		// A dialog's end says no tip until 300 simulated seconds have passed, which reads as
		// tipsTime 5; the next dialog end then says the first tip and resets tipsTime to 0.
		engine.Instance.debugAction ("TALK(intercom%%S1E1_intro^dialogSet^2)");
		game.gi.checkSubtitlesNextPhrase ();
		Assert.False (game.gi.textOnScreen);
		Host.Run (300f);
		Assert.Equal (5, engine.Instance.tipsTime);
		engine.Instance.debugAction ("TALK(intercom%%S1E1_intro^dialogSet^2)");
		game.gi.checkSubtitlesNextPhrase ();
		Assert.Equal ("I should look around the cabin\nfirst.", subtitles);
		Assert.Equal (0, engine.Instance.tipsTime);
	}

	[Fact]
	public void TheLanguageFollowsTheSystemAndAReloadRereadsTextsAndMenuIcons (){
		// Starting under the ru-RU UI culture selects RU. The culture is restored right after the
		// start so it affects nothing else.
		CultureInfo culture = CultureInfo.CurrentUICulture;
		CultureInfo.CurrentUICulture = new CultureInfo ("ru-RU");
		game.start ();
		CultureInfo.CurrentUICulture = culture;
		Assert.Equal ("RU", game.gi.selectedLanguage);
		// An in-game text object with assignText off still gets its achievement title on each
		// reload.
		GameObject achievement = new GameObject ("coffee_achievement_3");
		achievement.AddComponent<TextMesh> ();
		achievement.AddComponent<textIngame> ().assignText = false;
		game.gi.reloadLanguage ("EN");
		Assert.Equal ("Loading...", game.text (game.gi.loadingText));
		Assert.Equal ("Loading...", game.text (game.gi.loadingText.transform.GetChild (0).gameObject));
		Assert.Equal ("Coffee break: talker", game.text (achievement));
		// Menu icons follow the language through alpha: the en icon is shown for EN and the ru
		// icon for RU.
		Assert.Equal (1, GameObject.Find ("mm_fb_en").GetComponent<SpriteRenderer> ().color.a);
		Assert.Equal (0, GameObject.Find ("mm_vk_ru").GetComponent<SpriteRenderer> ().color.a);
		game.gi.reloadLanguage ("RU");
		Assert.Equal ("Загрузка...", game.text (game.gi.loadingText));
		Assert.Equal ("Кофе-брейк: болтун", game.text (achievement));
		Assert.Equal (1, GameObject.Find ("mm_vk_ru").GetComponent<SpriteRenderer> ().color.a);
		// An unknown text id gives not_found.
		Assert.Equal ("not_found", textBase.Instance.getTextByID ("no_such_text", 30));
	}

	[Fact]
	public void TheDebugConsoleOpensOnlyInAQuietMainMenuAndRunsWhatIsTyped (){
		// The console button does nothing while tips and music are on, and still nothing after
		// both are saved off until the game restarts. After the restart it opens the field, and a
		// second press runs the typed text and closes it.
		game.start ();
		Assert.False (game.gi.debugField.activeSelf);
		game.click ("enable_debug_set");
		Assert.False (game.gi.debugField.activeSelf);
		engine.Instance.isTipsOn = false;
		engine.Instance.isMusicOn = false;
		engine.Instance.saveOptionsToDisc ();
		world.start ();
		Assert.False (game.gi.debugField.activeSelf);
		game.click ("enable_debug_set");
		Assert.True (game.gi.debugField.activeSelf);
		GameObject.Find ("enter_debug_field").GetComponent<InputField> ().text = "SETGLOBAL(DONUTS=2)";
		game.click ("enable_debug_set");
		Assert.False (game.gi.debugField.activeSelf);
		Assert.Equal (2, game.global (engine.DONUTS));
		game.click ("enable_debug_set");
		// An action naming an unknown variable logs Incorrect action! and still closes the field.
		GameObject.Find ("enter_debug_field").GetComponent<InputField> ().text = "SETGLOBAL(NO_SUCH_VARIABLE=1)";
		game.said ();
		game.click ("enable_debug_set");
		Assert.Contains ("Incorrect action!", game.said ());
		Assert.False (game.gi.debugField.activeSelf);
	}

	[Fact]
	public void ButtonsSkipTheIntroCloseTerminalsPauseAndEndTheGame (){
		game.start ();
		engine.Instance.startNewGame (1);
		Host.Run (0.1f);
		// skip_intro reaches S1E1_cabin after a second; the two close buttons then each change
		// scene, to the start cutscene and back.
		game.click ("skip_intro");
		Host.Run (1.1f);
		Assert.Equal ("S1E1_cabin", engine.Instance.currentScene);
		game.click ("action_interface_close");
		Host.Run (1.1f);
		Assert.Equal ("S1E1_start_cutscene_01", engine.Instance.currentScene);
		game.click ("action_terminal_close");
		Host.Run (1.1f);
		Assert.Equal ("S1E1_cabin", engine.Instance.currentScene);

		engine.Instance.debugAction ("MUSIC_PLAY(S1E1_theme)");
		// While forbidToMove is set, the pause button does nothing. Once it is cleared, the button
		// goes to the main menu, pausing the game music and starting the menu music.
		character.Instance.forbidToMove = true;
		game.click ("pause_button");
		Assert.Equal ("S1E1_cabin", engine.Instance.currentScene);
		Assert.True (GameObject.Find ("sound_S1E1_theme").GetComponent<AudioSource> ().isPlaying);
		Assert.False (engine.Instance.menuMusic.GetComponent<AudioSource> ().isPlaying);
		character.Instance.forbidToMove = false;
		game.click ("pause_button");
		Assert.Equal ("main_menu", engine.Instance.currentScene);
		Assert.False (GameObject.Find ("sound_S1E1_theme").GetComponent<AudioSource> ().isPlaying);
		Assert.True (engine.Instance.menuMusic.GetComponent<AudioSource> ().isPlaying);
		engine.Instance.changeScene ("S1E1_cabin");
		// The ending menu button ends the launched game and returns to the main menu.
		game.click ("S1E1_ending_menu");
		Assert.False (engine.Instance.gameLaunched);
		Assert.Equal ("main_menu", engine.Instance.currentScene);
	}

	[Fact]
	public void MarkingListingMessagesLoadingTextAndResolutionShift (){
		game.play (string.Empty, () => {
			world.gameScene ();
			// The lamp is placed so its mark lands at x 1. The box, with its collider off, gets no
			// mark and is left out of the active objects, so slot 1 stays empty.
			game.obj ("lamp", "off", 1);
			game.obj ("box", "closed").GetComponent<BoxCollider2D> ().enabled = false;
		});
		game.gi.markObjects ();
		Assert.Equal (1, GameObject.Find ("mark_item(Clone)").transform.position.x);
		GameObject[] active = game.gi.getCurrentActiveObjects ();
		Assert.Equal ("lamp", active [0].name);
		Assert.Null (active [1]);

		// showMessage puts the window at the origin with its text; hideMessage moves it to x -50,
		// and the hiding flag clears after a short time.
		game.gi.showMessage ("Hello");
		Assert.Equal (new Vector3 (0, 0, 0), game.gi.msgWindow.transform.position);
		Assert.Equal ("Hello", game.text (game.gi.msgWindow.transform.GetChild (0).gameObject));
		game.gi.hideMessage ();
		Assert.Equal (-50, game.gi.msgWindow.transform.position.x);
		Assert.True (game.gi.hidingMsgWindow);
		Host.Run (0.2f);
		Assert.False (game.gi.hidingMsgWindow);
		game.gi.showLoadingText ();
		Assert.True (game.gi.loadingText.activeSelf);

		// Narrower screens shift the content further left: 1728 pixels gives -0.333 and 1440 gives
		// -1.04.
		float[] widths = { 1920, 1728, 1440 };
		float[] shifts = { 0, -0.333f, -1.04f };
		for (int i = 0; i < 3; i++) {
			Camera.main.pixelWidth = (int)widths [i];
			game.gi.refreshResolution ();
			Assert.Equal (shifts [i], game.gi.screenShiftObject.transform.localPosition.x);
		}
	}
}
