using UnityEngine;

/// <summary>
/// Gives its own TextMesh the text whose id is the object's name.
/// </summary>
public class textIngame : MonoBehaviour {
	public bool assignText = true;

	void Start (){
		if (assignText) {
			assignTextNow ();
		}
	}

	public void assignTextNow (){
		GetComponent<TextMesh> ().text = textBase.Instance.getTextByID (gameObject.name, 30);
	}
}
