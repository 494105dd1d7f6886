using UnityEngine;

/// <summary>
/// A spawned sound object goes destroyTime seconds after it starts.
/// </summary>
public class destroySound : MonoBehaviour {
	public float destroyTime = 3f;

	void Start (){
		Invoke ("destroyNow", destroyTime);
	}

	private void destroyNow (){
		DestroyObject (gameObject);
	}
}
