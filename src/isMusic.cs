using UnityEngine;

/// <summary>
/// Marks a music track. A game track pauses for the menu and goes on after it; a main menu track fades out
/// when the game resumes.
/// </summary>
public class isMusic : MonoBehaviour {
	public bool isMainMenu;
	private bool fadingOut;

	public void enableFadeOut (){
		fadingOut = true;
	}

	public void fromGameToMenu (){
		if (!isMainMenu) {
			GetComponent<AudioSource> ().Pause ();
		}
	}

	public void fromMenuToGame (){
		if (isMainMenu) {
			enableFadeOut ();
		} else {
			GetComponent<AudioSource> ().UnPause ();
		}
	}

	// The volume falls to 0 in a second; then a game track goes, and the main menu track stops, kept for the
	// next pause.
	void Update (){
		if (!fadingOut) {
			return;
		}
		AudioSource source = GetComponent<AudioSource> ();
		source.volume -= Time.deltaTime;
		if (source.volume > 0) {
			return;
		}
		fadingOut = false;
		if (isMainMenu) {
			source.Stop ();
			source.volume = 1f;
		} else {
			DestroyObject (gameObject);
		}
	}
}
