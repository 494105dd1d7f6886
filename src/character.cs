using System;
using UnityEngine;

/// <summary>
/// The player's character: walks to a point in Update and, on arrival, runs the action it walked for. Its
/// Start gives a scene that was entered before its saved state back.
/// </summary>
public class character : MonoBehaviour {
	public static character Instance;
	public bool scriptMoving;
	public bool forbidToMove;
	public bool charBlocked;
	private float speed = 2f;
	private bool moving;
	private bool withAction;
	private Vector3 movePoint;
	private Vector2 lookAtPoint;

	void Awake (){
		Instance = this;
	}

	void Start (){
		if (engine.Instance.sceneInited [engine.Instance.globalCurrentSceneNum]) {
			engine.Instance.loadSceneState (engine.Instance.currentScene);
		}
		if (engine.Instance.playMusicAfterLoad) {
			engine.Instance.startMusicAfterLoad ();
		}
	}

	void Update (){
		if (!moving) {
			// An action or talk animation ends once no subtitles are on screen.
			if (game_interface.Instance.isCharMakingAction && !game_interface.Instance.textOnScreen) {
				game_interface.Instance.isCharMakingAction = false;
				game_interface.Instance.isActionPerformed = false;
				setCharacterState ("stand");
			}
			return;
		}
		if (forbidToMove || charBlocked) {
			return;
		}
		Vector3 way = movePoint - transform.position;
		float distance = (float)Math.Sqrt (way.x * way.x + way.y * way.y);
		float step = speed * Time.deltaTime;
		if (distance > step) {
			transform.position = new Vector3 (transform.position.x + way.x * step / distance, transform.position.y + way.y * step / distance, transform.position.z);
			return;
		}
		transform.position = movePoint;
		moving = false;
		setCharacterState ("stand");
		// A positive x scale faces right.
		if ((lookAtPoint.x < transform.position.x) != (transform.localScale.x < 0)) {
			flip ();
		}
		if (!withAction) {
			return;
		}
		if (scriptMoving) {
			scriptMoving = false;
			engine.Instance.checkAction ("AFTER", "AFTER");
			return;
		}
		GameObject target = game_interface.Instance.currentObject;
		if (game_interface.Instance.currentAction != string.Empty && target != null) {
			engine.Instance.checkAction (game_interface.Instance.currentAction, target.GetComponent<scene_object> () != null ? target.GetComponent<scene_object> ().sceneObjectName : target.name);
		}
	}

	public void setMovement (Vector2 point, Vector2 lookAt, bool withAction){
		movePoint = new Vector3 (point.x, point.y, transform.position.z);
		lookAtPoint = lookAt;
		this.withAction = withAction;
		moving = true;
		setCharacterState ("char_walk");
	}

	public void stopCharacter (){
		moving = false;
		setCharacterState ("stand");
	}

	public void setCharacterState (string state){
		GetComponent<Animator> ().Play (state);
	}

	public bool checkCurrentCharState (string state){
		return GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName (state);
	}

	public void flip (){
		transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);
	}

	public void checkCamera (){
		Camera.main.transform.position = new Vector3 (transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
	}

	// The [[emo%NAME]] tag's NAME is played as a state.
	public void setOddyEmotion (string text){
		setCharacterState (emotion (text));
	}

	// The NAME of a line's [[emo%NAME]] tag.
	public static string emotion (string text){
		return text.Split (new string[] { "[[emo%" }, StringSplitOptions.None) [1].Split (']') [0];
	}
}
