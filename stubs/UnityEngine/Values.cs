// Stand-in for the Unity engine (not Unity's code): value types, rendering, sound, resources and the
// application's settings, each in a plain working form.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y){ this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2 (0, 0); } }
		public static implicit operator Vector3 (Vector2 v){ return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v){ return new Vector2 (v.x, v.y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z = 0){ this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b){ return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b){ return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1){ this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Bounds {
		public Vector3 size;
	}

	public static class Mathf {
		public static int CeilToInt (float f){ return (int)Math.Ceiling (f); }
	}

	public static class Random {
		// The upper bound is excluded.
		public static int Range (int min, int max){ return System.Random.Shared.Next (min, max); }
	}

	public static class Debug {
		public static void Log (object message){ Console.WriteLine (message); }
	}

	public static class Time {
		// A power of two, so that frame times add up exactly and Invoke delays fall on frames.
		public static float deltaTime = 0.0625f;
	}

	public static class Input {
		public static Vector3 mousePosition;
	}

	public class Animator : Behaviour {
		int state;
		public RuntimeAnimatorController runtimeAnimatorController;

		// Any state name is accepted.
		public void Play (string stateName){ state = StringToHash (stateName); }
		/// <summary>
		/// The layer and normalizedTime are ignored here, unlike Unity.
		/// </summary>
		public void Play (int stateNameHash, int layer, float normalizedTime){ state = stateNameHash; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex){ return new AnimatorStateInfo { shortNameHash = state }; }

		// The same number for a name in every run, so saves can keep it.
		public static int StringToHash (string name){
			int hash = 0;
			foreach (char c in name) {
				hash = hash * 31 + c;
			}
			return hash;
		}
	}

	public struct AnimatorStateInfo {
		public int shortNameHash;
		public bool IsName (string name){ return Animator.StringToHash (name) == shortNameHash; }
	}

	public class RuntimeAnimatorController : Object {}
	public class AudioClip : Object {}
	public class Texture2D : Object {}

	public class TextAsset : Object {
		public string text;
		public TextAsset (string text){ this.text = text; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public bool bypassReverbZones;
		public float volume = 1;
		public bool isPlaying;
		/// <summary>
		/// No sound plays, and isPlaying stays true until Stop or Pause, unlike Unity, where it
		/// turns false when a clip that does not loop ends.
		/// </summary>
		public void Play (){ isPlaying = true; }
		public void Stop (){ isPlaying = false; }
		public void Pause (){ isPlaying = false; }
		public void UnPause (){ isPlaying = true; }
	}

	public class Renderer : Component {
		/// <summary>
		/// Every renderer has the same fixed bounds, unlike Unity, where bounds follow the drawn
		/// sprite or mesh and its position.
		/// </summary>
		public Bounds bounds = new Bounds { size = new Vector3 (1, 0.5f, 0) };
	}

	public class MeshRenderer : Renderer {}

	public class SpriteRenderer : Renderer {
		public Color color = new Color (1, 1, 1);
		public int sortingOrder;
	}

	public class TextMesh : Component {
		public string text;
		public Color color = new Color (1, 1, 1);
	}

	public class BoxCollider2D : Behaviour {}

	// A plain orthographic camera: world units around its position, pixelHeight / (2 * orthographicSize) pixels each.
	public class Camera : Behaviour {
		public int pixelWidth = 1920;
		public int pixelHeight = 1080;
		public float orthographicSize = 2.5f;

		/// <summary>
		/// Gives the first camera of any non-prefab object, enabled or not; Unity takes the first
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return GameObject.all.Where (g => !g.root.asset).SelectMany (g => g.components).OfType<Camera> ().FirstOrDefault (); } }

		float pixelsPerUnit { get { return pixelHeight / (2 * orthographicSize); } }

		public Vector3 WorldToScreenPoint (Vector3 p){
			return new Vector3 ((p.x - transform.position.x) * pixelsPerUnit + pixelWidth / 2f, (p.y - transform.position.y) * pixelsPerUnit + pixelHeight / 2f, p.z);
		}

		public Vector3 ScreenToWorldPoint (Vector3 p){
			return new Vector3 ((p.x - pixelWidth / 2f) / pixelsPerUnit + transform.position.x, (p.y - pixelHeight / 2f) / pixelsPerUnit + transform.position.y, p.z);
		}
	}

	public enum CursorMode { Auto }

	// No pointer is drawn here.
	public static class Cursor {
		public static void SetCursor (Texture2D texture, Vector2 hotspot, CursorMode cursorMode){}
	}

	public static class Resources {
		// A file under the program's Resources/ folder: a text file gives a TextAsset; nothing found gives null.
		public static Object Load (string path){
			string dir = Path.Combine (AppContext.BaseDirectory, "Resources", Path.GetDirectoryName (path));
			string file = Directory.Exists (dir) ? Directory.GetFiles (dir, Path.GetFileName (path) + ".txt").FirstOrDefault () : null;
			return file == null ? null : new TextAsset (File.ReadAllText (file)) { name = Path.GetFileName (path) };
		}

		public static void UnloadUnusedAssets (){}
	}

	public enum RuntimePlatform { LinuxPlayer, Android }
	public enum SystemLanguage { English, Russian, Unknown }

	public static class Application {
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		static string dataPath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game");

		public static SystemLanguage systemLanguage {
			get {
				// Only Russian and English are told apart here; Unity names many more languages.
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
				case "ru": return SystemLanguage.Russian;
				case "en": return SystemLanguage.English;
				default: return SystemLanguage.Unknown;
				}
			}
		}

		public static string persistentDataPath {
			get { Directory.CreateDirectory (dataPath); return dataPath; }
			// Settable here, while in Unity the property is read-only.
			set { dataPath = value; }
		}
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Screen {
		public static int sleepTimeout;
	}
}

namespace UnityEngine.UI {
	public class InputField : Component {
		public string text = string.Empty;
	}
}

namespace UnityEngine.Audio {
	public class AudioMixer : Object {}
}

namespace UnityEngine.Purchasing {
	public class Product : Object {}
}
