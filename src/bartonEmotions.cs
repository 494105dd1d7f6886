using UnityEngine;

/// <summary>
/// Plays the emotion of a robot's line, the [[emo%NAME]] tag's NAME, on its Animator.
/// </summary>
public class bartonEmotions : MonoBehaviour {
	public void setBartonEmotion (string text){
		GetComponent<Animator> ().Play (character.emotion (text));
	}
}
