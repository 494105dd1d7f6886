using UnityEngine;

/// <summary>
/// An object of a scene that the player acts on; its name in the script tables and the state it starts in.
/// </summary>
public class scene_object : MonoBehaviour {
	public string sceneObjectName;
	public string initialState;
}
