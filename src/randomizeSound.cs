using UnityEngine;

/// <summary>
/// Kept on an object with several sound sources: the one played last, and whether they play in order.
/// </summary>
public class randomizeSound : MonoBehaviour {
	public int lastAudio;
	public bool playInOrder;
}
