// Stand-in for the Unity engine (not Unity's code): game objects, components, transforms and behaviours,
// kept in one plain list of live objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName;
		internal bool destroyed;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		// A destroyed object equals null, as in the engine.
		public static bool operator == (Object a, Object b){
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : (object)a == (object)b;
		}
		public static bool operator != (Object a, Object b){
			return !(a == b);
		}
		internal Object clone (){
			return (Object)MemberwiseClone ();
		}

		// The copy gets copies of the original's components and children; references inside the copied
		// tree point at the copies, and each copied behaviour gets its own Awake.
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			Dictionary<Object, Object> map = new Dictionary<Object, Object> ();
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			GameObject copy = source.copy (map);
			copy.name = source.name + "(Clone)";
			foreach (Component c in map.Values.OfType<Component> ()) {
				for (Type t = c.GetType (); t != typeof(Component); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.GetValue (c) is Object o && map.TryGetValue (o, out Object mapped)) {
							f.SetValue (c, mapped);
						}
					}
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (MonoBehaviour m in map.Values.OfType<MonoBehaviour> ().ToList ()) {
				Host.call (m, "Awake");
			}
			return (T)map [original];
		}

		/// <summary>
		/// Destruction happens at once here: the object leaves the live list and its components are
		/// marked destroyed in the same call, unlike Unity, which destroys at the end of the frame.
		/// </summary>
		public static void DestroyObject (Object obj){
			if (obj == null) {
				return;
			}
			if (obj is Component c) {
				c.gameObject.components.Remove (c);
				c.destroyed = true;
				return;
			}
			GameObject g = (GameObject)obj;
			g.transform.setParent (null);
			g.kill ();
		}

		public static void DontDestroyOnLoad (Object target){
			GameObject g = target as GameObject ?? ((Component)target).gameObject;
			g.root.kept = true;
		}

		// Inactive objects and the host's prefabs too.
		public static Object[] FindObjectsOfTypeAll (Type type){
			return GameObject.all.SelectMany (g => g.components).Where (c => type.IsInstanceOfType (c)).ToArray<Object> ();
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject> ();
		internal List<Component> components = new List<Component> ();
		internal bool active = true;
		internal bool kept;
		internal bool asset;
		public Transform transform;

		public GameObject (string name){
			this.name = name;
			all.Add (this);
			transform = (Transform)add (new Transform ());
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal GameObject root { get { return transform.parent == null ? this : transform.parent.gameObject.root; } }

		/// <summary>
		/// Only the flag changes and no OnEnable or OnDisable is called, unlike Unity.
		/// </summary>
		public void SetActive (bool value){
			active = value;
		}

		public T GetComponent<T> (){
			return components.OfType<T> ().FirstOrDefault ();
		}

		public T[] GetComponents<T> (){
			return components.OfType<T> ().ToArray ();
		}

		public T AddComponent<T> () where T : Component, new() {
			return (T)add (new T ());
		}

		// Itself and its active children, depth first.
		public Component[] GetComponentsInChildren (Type type){
			List<Component> found = components.Where (c => type.IsInstanceOfType (c)).ToList ();
			foreach (Transform child in transform.children) {
				if (child.gameObject.activeSelf) {
					found.AddRange (child.gameObject.GetComponentsInChildren (type));
				}
			}
			return found.ToArray ();
		}

		internal Component add (Component c){
			c.gameObject = this;
			components.Add (c);
			if (c is MonoBehaviour m) {
				// Awake is called even on an inactive object, unlike Unity, which waits until the
				// object becomes active.
				Host.call (m, "Awake");
			}
			return c;
		}

		// Active objects of the loaded scene and the kept ones; never a prefab.
		public static GameObject Find (string name){
			// A name containing '/' is compared whole, unlike Unity, which reads it as a path.
			return all.FirstOrDefault (g => g.name == name && !g.root.asset && g.activeInHierarchy);
		}

		internal GameObject copy (Dictionary<Object, Object> map){
			GameObject g = new GameObject (name);
			g.active = active;
			map [this] = g;
			foreach (Component c in components) {
				if (c is Transform t) {
					g.transform.localPosition = t.localPosition;
					g.transform.localScale = t.localScale;
					g.transform.rotation = t.rotation;
					map [c] = g.transform;
					continue;
				}
				// MemberwiseClone copies every field, private ones too, and leaves lists and
				// arrays shared with the original, unlike Unity, which copies serialized fields
				// only and gives the copy its own collections.
				Component n = (Component)c.clone ();
				n.gameObject = g;
				if (n is MonoBehaviour m) {
					m.started = false;
				}
				g.components.Add (n);
				map [c] = n;
			}
			foreach (Transform child in transform.children) {
				child.gameObject.copy (map).transform.setParent (g.transform);
			}
			return g;
		}

		internal void kill (){
			destroyed = true;
			all.Remove (this);
			Host.invokes.RemoveAll (i => i.target.gameObject == this);
			foreach (Component c in components) {
				c.destroyed = true;
			}
			foreach (Transform child in transform.children) {
				child.gameObject.kill ();
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T> (){
			return gameObject.GetComponent<T> ();
		}

		public T[] GetComponents<T> (){
			return gameObject.GetComponents<T> ();
		}

		public Component[] GetComponentsInChildren (Type type){
			return gameObject.GetComponentsInChildren (type);
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
		public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void Invoke (string methodName, float time){
			Host.invokes.Add ((this, methodName, Host.now + time));
		}

		public void CancelInvoke (string methodName){
			Host.invokes.RemoveAll (i => i.target == this && i.method == methodName);
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position {
			// Only the parents' positions add up; their scale and rotation are ignored, unlike
			// Unity.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		// Setting the parent keeps the world position, as in the engine.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				setParent (value);
				position = world;
			}
		}

		internal void setParent (Transform value){
			parentTransform?.children.Remove (this);
			parentTransform = value;
			value?.children.Add (this);
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int index){
			return children [index];
		}
	}
}
