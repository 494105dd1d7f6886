// Stand-in for the text-to-speech voice of the special (voiced) mode: the log shows what it would say.
using UnityEngine;

public class TestVoice : MonoBehaviour {
	public void sayText (string id){
		Debug.Log ("voice: " + textBase.Instance.getTextByID (id, 1000));
	}
}
