using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, with its saves in a new temporary folder, and reads its log.
/// </summary>
public static class game {
	static StringWriter log;

	public static game_interface gi { get { return game_interface.Instance; } }

	public static void start (){
		Application.persistentDataPath = Path.Combine (Path.GetTempPath (), "game-tests-" + Guid.NewGuid ());
		Application.platform = RuntimePlatform.LinuxPlayer;
		eps.records = new int[5];
		log = new StringWriter ();
		Console.SetOut (log);
		world.build ();
		Host.Run (0.1f);
	}

	// What was logged since the last call.
	public static string said (){
		string text = log.ToString ();
		log.GetStringBuilder ().Clear ();
		return text;
	}
}
