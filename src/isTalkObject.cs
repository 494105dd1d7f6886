using UnityEngine;

/// <summary>
/// Marks an object that can be talked to.
/// </summary>
public class isTalkObject : MonoBehaviour {
}
