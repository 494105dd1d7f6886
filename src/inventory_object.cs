using UnityEngine;

/// <summary>
/// An item in the inventory; a copy with onMouse set follows the mouse.
/// </summary>
public class inventory_object : MonoBehaviour {
	public string sceneObjectName;
	public Animator anim;
	public bool onMouse;

	void Awake (){
		anim = GetComponent<Animator> ();
	}

	// A taken item belongs to the inventory, which scene changes keep.
	void Start (){
		if (!onMouse) {
			transform.parent = game_interface.Instance.inventoryObject.transform;
		}
	}

	void Update (){
		if (onMouse) {
			transform.position = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		}
	}
}
