using System;
using UnityEngine;

// The game's start: its first scene's objects, Awake and Start; with an episode number, a new game of that
// episode as the main menu's button starts it. Each line on standard input then runs as actions, as the
// debug console runs them, followed by a second of frames.
world.start ();
if (args.Length > 0) {
	engine.Instance.startNewGame (int.Parse (args [0]));
	Host.Run (1f);
}
string line;
while ((line = Console.ReadLine ()) != null) {
	try {
		engine.Instance.debugAction (line);
	} catch (Exception) {
		Debug.Log ("Incorrect action!");
	}
	Host.Run (1f);
}
