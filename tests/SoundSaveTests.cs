/*
 * Checks sound, music, saving and loading, options, achievements and the voiced special mode. A
 * sound named in an action is either an AudioSource object already in the scene or an object
 * spawned under the engine's sound container. Saves go to numbered slots and are read back after
 * world.start restarts the world. Purchase records come from eps.records, and Steam calls and
 * voice lines are logged, which the asserts read through game.said.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundSaveTests {
	/// <summary>
	/// Makes an object with count AudioSources, so one sound name has several takes.
	/// </summary>
	static GameObject sources (string name, int count){
		GameObject go = new GameObject (name);
		for (int i = 0; i < count; i++) {
			go.AddComponent<AudioSource> ();
		}
		return go;
	}

	[Fact]
	public void SoundsPlayFromTheSceneInTurnOrAsSpawnedObjectsAndStop (){
		game.play (string.Empty, () => {
			world.gameScene ();
			sources ("radio", 1);
			sources ("steps", 3);
			sources ("beeps", 3).AddComponent<randomizeSound> ().playInOrder = true;
		});
		engine.Instance.debugAction ("SOUND_PLAY(radio)");
		Assert.True (GameObject.Find ("radio").GetComponent<AudioSource> ().isPlaying);
		engine.Instance.debugAction ("SOUND_STOP(radio)");
		Assert.False (GameObject.Find ("radio").GetComponent<AudioSource> ().isPlaying);

		AudioSource[] steps = GameObject.Find ("steps").GetComponents<AudioSource> ();
		int last = -1;
		// Ten plays of steps never repeat the previous source and leave exactly one of the three
		// playing.
		for (int i = 0; i < 10; i++) {
			engine.Instance.debugAction ("SOUND_PLAY(steps)");
			int now = GameObject.Find ("steps").GetComponent<randomizeSound> ().lastAudio;
			Assert.NotEqual (last, now);
			Assert.Equal (new[] { now }, Enumerable.Range (0, 3).Where (s => steps [s].isPlaying));
			last = now;
		}
		// beeps, set to play in order, plays sources 1, 2 and 0 in turn.
		foreach (int expected in new[] { 1, 2, 0 }) {
			engine.Instance.debugAction ("SOUND_PLAY(beeps)");
			Assert.Equal (expected, GameObject.Find ("beeps").GetComponent<randomizeSound> ().lastAudio);
		}

		// Names with no scene object spawn sound_ objects under the sound container. door_open
		// does not loop and is gone after 3.1 s, while engine_loop loops until SOUND_STOP removes
		// it.
		engine.Instance.debugAction ("SOUND_PLAY(door_open),SOUND_PLAY(engine_loop)");
		GameObject door = GameObject.Find ("sound_door_open");
		Assert.Equal (engine.Instance.soundContainer.transform, door.transform.parent);
		Assert.False (door.GetComponent<AudioSource> ().loop);
		Assert.True (GameObject.Find ("sound_engine_loop").GetComponent<AudioSource> ().loop);
		Host.Run (3.1f);
		Assert.Null (GameObject.Find ("sound_door_open"));
		Assert.NotNull (GameObject.Find ("sound_engine_loop"));
		engine.Instance.debugAction ("SOUND_STOP(engine_loop)");
		Assert.Null (GameObject.Find ("sound_engine_loop"));
	}

	[Fact]
	public void MusicPlaysFadesOutAndWaitsForTheMenu (){
		game.play (string.Empty, () => world.gameScene ());
		engine.Instance.debugAction ("MUSIC_PLAY(theme)");
		AudioSource theme = GameObject.Find ("sound_theme").GetComponent<AudioSource> ();
		Assert.True (theme.isPlaying);
		// pauseMusic(false) pauses the track, and pauseMusic(true) resumes it.
		engine.Instance.pauseMusic (false);
		Assert.False (theme.isPlaying);
		engine.Instance.pauseMusic (true);
		Assert.True (theme.isPlaying);
		// MUSIC_STOP fades the volume out over about a second before removing the object. A later
		// pauseMusic(true) brings the theme back, but after MUSIC_STOP(ALL) it brings back neither
		// track.
		engine.Instance.debugAction ("MUSIC_STOP(theme)");
		Host.Run (0.5f);
		Assert.InRange (theme.volume, 0.1f, 0.9f);
		Host.Run (0.6f);
		Assert.Null (GameObject.Find ("sound_theme"));
		engine.Instance.pauseMusic (true);
		Assert.NotNull (GameObject.Find ("sound_theme"));

		engine.Instance.debugAction ("MUSIC_PLAY(second),MUSIC_STOP(ALL)");
		Host.Run (1.1f);
		engine.Instance.pauseMusic (true);
		Assert.Null (GameObject.Find ("sound_theme"));
		Assert.Null (GameObject.Find ("sound_second"));
		// With music off, MUSIC_PLAY spawns nothing.
		engine.Instance.isMusicOn = false;
		engine.Instance.debugAction ("MUSIC_PLAY(theme)");
		Assert.Null (GameObject.Find ("sound_theme"));
	}

	[Fact]
	public void ASavedGameLoadsBackItsSceneStatesInventoryTasksAndMusic (){
		game.play (string.Empty, () => { world.gameScene (); game.obj ("lamp", "off"); });
		Host.scenes ["hall"] = () => world.gameScene ();
		engine.Instance.debugAction ("CHANGE_STATE(lamp=on),SETGLOBAL(DONUTS=4),TASK_SET(2),MUSIC_PLAY(theme)");
		game.take ("card");
		// AUTOSAVE writes slot 1 after a short time; the state is then changed in the hall and
		// saved to slot 2.
		engine.Instance.debugAction ("AUTOSAVE");
		Host.Run (0.5f);
		Assert.True (engine.Instance.checkIfSaveisValid (1));
		engine.Instance.debugAction ("CHANGE_SCENE(hall),SETGLOBAL(DONUTS=0),DROP(card),TASK_COMPLETE(2),MUSIC_STOP(theme)");
		Host.Run (1.2f);
		engine.Instance.saveGameToDisc (2);

		// The start scene's loader is kept across world.start and put back so the load can open
		// that scene.
		Action startScene = Host.scenes ["S1E1_start_cutscene_01"];
		world.start ();
		Host.scenes ["S1E1_start_cutscene_01"] = startScene;
		engine.Instance.loadGameFromDisc (1);
		Host.Run (0.2f);
		Assert.Equal ("S1E1_start_cutscene_01", engine.Instance.currentScene);
		Assert.True (game.isIn ("lamp", "on"));
		Assert.Equal (4, game.global (engine.DONUTS));
		Assert.Equal ("card", game.gi.inventory [0].name);
		Assert.Equal ("2", game.gi.tasks [0]);
		Assert.NotNull (GameObject.Find ("sound_theme"));
		Assert.False (engine.Instance.playMusicAfterLoad);

		// Slot 2 loads its changed global and empty inventory.
		engine.Instance.loadGameFromDisc (2);
		Host.Run (0.2f);
		Assert.Equal ("S1E1_start_cutscene_01", engine.Instance.currentScene);
		Assert.Equal (0, game.global (engine.DONUTS));
		Assert.True (game.gi.inventory [0] == null);
	}

	[Fact]
	public void AMissingSlotLoadsNothingAndOnAndroidAnUnboughtEpisodeIsRefused (){
		game.play (string.Empty, () => world.gameScene ());
		// Slot 3 was never written, so loading it logs empty file and sets no music to play.
		Assert.False (engine.Instance.checkIfSaveisValid (3));
		engine.Instance.loadGameFromDisc (3);
		Assert.Contains ("empty file", game.said ());
		Assert.False (engine.Instance.playMusicAfterLoad);

		engine.Instance.saveGameToDisc (1);
		// On Android a load needs the episode to be bought. While records are all 0 the
		// not-purchased message is shown; once records[1] is 1 and getEps copies it into the
		// engine, the load goes ahead.
		Application.platform = RuntimePlatform.Android;
		engine.Instance.loadGameFromDisc (1);
		Assert.StartsWith ("Episode not purchased", game.text (game.gi.msgWindow.transform.GetChild (0).gameObject));
		Assert.False (engine.Instance.playMusicAfterLoad);
		eps.records [1] = 1;
		engine.Instance.GetComponent<eps> ().getEps ();
		engine.Instance.loadGameFromDisc (1);
		Assert.True (engine.Instance.playMusicAfterLoad);
	}

	[Fact]
	public void OptionsAreKeptForTheNextStart (){
		game.start ();
		// Tips, voice and music start on. Saved options, language included, are read back by
		// world.start, and with music off the menu music does not play.
		Assert.True (engine.Instance.isTipsOn && engine.Instance.isVoiceOn && engine.Instance.isMusicOn);
		engine.Instance.isMusicOn = false;
		engine.Instance.isTipsOn = false;
		engine.Instance.isVoiceOn = false;
		game.gi.selectedLanguage = "RU";
		engine.Instance.saveOptionsToDisc ();
		world.start ();
		Assert.False (engine.Instance.isMusicOn || engine.Instance.isTipsOn || engine.Instance.isVoiceOn);
		Assert.Equal ("RU", game.gi.selectedLanguage);
		Assert.False (engine.Instance.menuMusic.GetComponent<AudioSource> ().isPlaying);
	}

	[Fact]
	public void AnAchievementShowsItsPopupAndSavesOnceAndTellsSteamEveryTime (){
		game.start ();
		// The first ACHIVEMENT(11) shows the popup and stores the achievement in the saved
		// options. A repeat leaves the hidden popup hidden and does not save the changed tips
		// flag, yet Steam is still told.
		engine.Instance.debugAction ("ACHIVEMENT(11)");
		GameObject popup = game.gi.achivementBlock;
		Assert.Equal ("Coffee break:\nfinisher", game.text (popup.transform.GetChild (0).gameObject));
		Assert.True (popup.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName ("coffee_break_up_and_down"));
		Assert.True (saveLoad.LoadOptions ().coffeeCheck [11]);
		Assert.Contains ("steam achievement: 11", game.said ());
		popup.GetComponent<Animator> ().Play ("hidden");
		engine.Instance.isTipsOn = false;
		engine.Instance.debugAction ("ACHIVEMENT(11)");
		Assert.True (popup.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName ("hidden"));
		Assert.True (saveLoad.LoadOptions ().tipsOn);
		Assert.Contains ("steam achievement: 11", game.said ());
	}

	[Fact]
	public void SpecialModeVoicesGreetingPlacesTasksItemsSpeakersAndSaves (){
		game.start ();
		// Special mode is set before the greeting and the new game, and the new game records it as
		// SPECIAL_MODE 1.
		engine.Instance.specialMode = true;
		engine.Instance.Invoke ("saySpecialGreeting", 0);
		Host.Run (0.1f);
		engine.Instance.startNewGame (1);
		Host.Run (0.1f);
		Assert.Equal (1, game.global (engine.SPECIAL_MODE));
		engine.Instance.debugAction ("TASK_SET(1),SPECIAL_TASKS,TAKE(card),TALK(S1E1_intro^dialogSet^1),TASK_COMPLETE(1)");
		engine.Instance.changeScene ("S1E1_cabin");
		engine.Instance.saveGameToDisc (2);
		// Collects the voice lines in order: greeting, new task, the SPECIAL_TASKS listing, taken
		// item, dialog speaker and phrase, task complete, the entered place's name and the save.
		string[] said = game.said ().Split ('\n').Where (l => l.StartsWith ("voice: ")).Select (l => l.Substring (7)).ToArray ();
		Assert.Equal (new[] {
			"Welcome. The game is voiced for you.", "You will hear the name of every place you enter.",
			"New task:", "Get out of the cabin", "Your tasks:", "Get out of the cabin",
			"You took:", "Access card", "Oddy says:", "Another morning on the station.",
			"Task complete:", "Get out of the cabin", "The cabin.", "The game is saved."
		}, said);
	}
}
