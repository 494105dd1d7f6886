/*
 * Starts the game once and checks the main menu's scene, language, logged message, music and
 * message window, then that running the host advances gameTime.
 */
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void StartShowsTheMainMenuWithDefaultsAndMessageWindow (){
		game.start ();
		Assert.Equal ("main_menu", engine.Instance.currentScene);
		Assert.NotNull (GameObject.Find ("mm_fb_en"));
		Assert.Contains (game.gi.selectedLanguage, new[] { "EN", "RU" });
		// said also clears the log it returns.
		Assert.Contains ("empty options", game.said ());
		Assert.True (engine.Instance.menuMusic.GetComponent<AudioSource> ().isPlaying);
		Assert.Equal (world.root.transform, game.gi.msgWindow.transform.parent);
		Host.Run (60f);
		Assert.Equal (1, engine.Instance.gameTime);
	}
}
