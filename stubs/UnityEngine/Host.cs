// Stand-in for the Unity engine (not Unity's code): the host's side. It runs frames (pending scene load,
// Starts, Updates, due Invokes) and builds the scenes that the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
	public static class Host {
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		internal static List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)> ();
		internal static string pendingScene;
		internal static float now;

		// A prefab: kept by the host as an asset, never found or run, only copied.
		public static GameObject Asset (GameObject prefab){
			prefab.asset = true;
			return prefab;
		}

		// Ends the running game: every object, pending call and scene goes, so that a new one can be built.
		public static void Reset (){
			foreach (GameObject g in GameObject.all.ToList ()) {
				g.kill ();
			}
			invokes.Clear ();
			scenes.Clear ();
			pendingScene = null;
		}

		public static void Run (float seconds){
			for (float t = 0; t < seconds; t += Time.deltaTime) {
				frame ();
			}
		}

		static void frame (){
			now += Time.deltaTime;
			if (pendingScene != null) {
				string scene = pendingScene;
				pendingScene = null;
				foreach (GameObject g in GameObject.all.Where (g => g.transform.parent == null && !g.kept && !g.asset).ToList ()) {
					Object.DestroyObject (g);
				}
				if (scenes.TryGetValue (scene, out Action build)) {
					build ();
				}
			}
			List<MonoBehaviour> behaviours = GameObject.all.Where (g => !g.root.asset).SelectMany (g => g.components).OfType<MonoBehaviour> ().ToList ();
			foreach (MonoBehaviour m in behaviours.Where (m => !m.started)) {
				if (!m.destroyed && m.isActiveAndEnabled) {
					m.started = true;
					call (m, "Start");
				}
			}
			foreach (MonoBehaviour m in behaviours.Where (m => m.started)) {
				if (!m.destroyed && m.isActiveAndEnabled) {
					call (m, "Update");
				}
			}
			while (true) {
				var due = invokes.Where (i => i.due <= now).OrderBy (i => i.due).FirstOrDefault ();
				if (due.target == null) {
					break;
				}
				invokes.Remove (due);
				call (due.target, due.method);
			}
		}

		internal static void call (MonoBehaviour target, string method){
			MethodInfo m = target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			try {
				m?.Invoke (target, null);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
			}
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// Takes effect on the next frame.
		public static void LoadScene (string sceneName){
			Host.pendingScene = sceneName;
		}
	}
}
