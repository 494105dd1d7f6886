// Stand-in for Steam's achievements: records each achievement it is told of, as Steam would, and logs it.
using System.Collections.Generic;
using UnityEngine;

public class steamScript : MonoBehaviour {
	public HashSet<int> achievements = new HashSet<int> ();

	public void setAchivement (int achNum){
		achievements.Add (achNum);
		Debug.Log ("steam achievement: " + achNum);
	}
}
