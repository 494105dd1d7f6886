using UnityEngine;

/// <summary>
/// Marks an exit to another scene.
/// </summary>
public class changeLocationObject : MonoBehaviour {
}
