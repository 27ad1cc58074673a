// A plain stand-in of the Unity engine (UnityEngine and UnityEngine.UI), not the engine itself: only
// the members that the scripts in src/ and the start call. The host builds the scene, sets the
// input and runs each frame with Engine.Step.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;
		internal bool destroyed;

		/// <summary>
		/// Only this bool test treats a destroyed object as gone. == is not overloaded here, so a
		/// destroyed object compared with null gives false, unlike Unity, where it equals null.
		/// </summary>
		public static implicit operator bool (Object obj) {
			return obj != null && !obj.destroyed;
		}

		// Copies a prefab, its children and components, into the scene.
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = ((GameObject)original).copy(null);
			copy.name += "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (AudioSource source in copy.components.OfType<AudioSource>().Where(s => s.playOnAwake)) {
				source.Play();
			}
			return copy;
		}

		// Removes the object at the end of the frame that is t seconds away.
		public static void Destroy (Object obj, float t = 0) {
			// Only GameObjects can be destroyed here: a component throws an invalid cast, unlike
			// Unity, which removes just that component.
			Engine.doomed.Add((Time.time + t, (GameObject)obj));
		}

		public static T[] FindObjectsOfType<T> () where T : Object {
			return GameObject.live().SelectMany(o => o.components.OfType<T>()).ToArray();
		}

		public static T FindObjectOfType<T> () where T : Object {
			return FindObjectsOfType<T>().FirstOrDefault();
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> roots = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;

		public GameObject (string name, params Type[] components) {
			this.name = name;
			roots.Add(this);
			foreach (Type type in components.Prepend(typeof(Transform))) {
				Component component = (Component)Activator.CreateInstance(type);
				component.gameObject = this;
				this.components.Add(component);
			}
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes; no OnEnable or OnDisable is sent, unlike Unity.
		/// </summary>
		public void SetActive (bool value) {
			activeSelf = value;
		}

		public T GetComponent<T> () {
			return components.OfType<T>().FirstOrDefault();
		}

		// "A/B/C" starts at a root named A; a plain name is looked for everywhere, roots first.
		public static GameObject Find (string name) {
			string[] path = name.Split('/');
			GameObject found = live().FirstOrDefault(o => o.name == path[0] && (path.Length == 1 || o.transform.parent == null));
			for (int i = 1; found != null && i < path.Length; i++) {
				found = found.transform.children.Select(c => c.gameObject).FirstOrDefault(o => o.name == path[i] && o.activeSelf);
			}
			return found;
		}

		/// <summary>
		/// Any string works as a tag here, unlike Unity, which throws for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return live().Where(o => o.tag == tag).ToArray();
		}

		// The objects active in the hierarchy, breadth first from the roots.
		internal static IEnumerable<GameObject> live () {
			Queue<GameObject> queue = new Queue<GameObject>(roots.Where(o => o.activeSelf));
			while (queue.Count > 0) {
				GameObject obj = queue.Dequeue();
				yield return obj;
				foreach (Transform child in obj.transform.children.Where(c => c.gameObject.activeSelf)) {
					queue.Enqueue(child.gameObject);
				}
			}
		}

		internal GameObject copy (Transform parent) {
			GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			copy.components.AddRange(components.Skip(1).Select(c => c.clone(copy)));
			foreach (Transform child in transform.children) {
				child.gameObject.copy(copy.transform);
			}
			return copy;
		}

		internal void kill () {
			if (transform.parent != null) {
				transform.parent.children.Remove(transform);
			}
			roots.Remove(this);
			mark();
		}

		void mark () {
			destroyed = true;
			components.ForEach(c => c.destroyed = true);
			transform.children.ForEach(c => c.gameObject.mark());
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public string tag {
			get { return gameObject.tag; }
		}

		public T GetComponent<T> () {
			return gameObject.GetComponent<T>();
		}

		internal Component clone (GameObject owner) {
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			if (copy is Renderer renderer) {
				renderer.material = new Material { color = renderer.material.color };
			}
			return copy;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
	}

	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		// Setting the parent keeps the world position and rotation.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 oldPosition = position;
				Quaternion oldRotation = rotation;
				if (parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				GameObject.roots.Remove(gameObject);
				parentTransform = value;
				if (value != null) {
					value.children.Add(this);
				} else {
					GameObject.roots.Add(gameObject);
				}
				position = oldPosition;
				rotation = oldRotation;
			}
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild (int index) {
			return children[index];
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.rotation * localPosition + parent.position; }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// Rotates about the object's own axes.
		public void Rotate (Vector3 eulers) {
			localRotation = localRotation * Quaternion.Euler(eulers);
		}

		public Vector3 TransformDirection (Vector3 direction) {
			return rotation * direction;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a) { return a * d; }

		// Approximate, as in Unity.
		public static bool operator == (Vector3 a, Vector3 b) { return Distance(a, b) < 1e-5f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals (object other) { return other is Vector3 v && this == v; }
		public override int GetHashCode () { return 0; }

		public static float Distance (Vector3 a, Vector3 b) {
			Vector3 d = a - b;
			return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// Rotates about z, then x, then y, as Unity does.
		public static Quaternion Euler (float x, float y, float z) {
			return about(0, 1, 0, y) * about(1, 0, 0, x) * about(0, 0, 1, z);
		}

		public static Quaternion Euler (Vector3 euler) {
			return Euler(euler.x, euler.y, euler.z);
		}

		static Quaternion about (float x, float y, float z, float degrees) {
			double half = degrees * Math.PI / 360;
			float sin = (float)Math.Sin(half);
			return new Quaternion(x * sin, y * sin, z * sin, (float)Math.Cos(half));
		}

		public static Quaternion Inverse (Quaternion q) {
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp(t, 0, 1);
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
			Quaternion q = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
			float length = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
		}

		// Angles in 0..360 that Euler turns back into this rotation.
		public Vector3 eulerAngles {
			get {
				float m12 = 2 * (y * z - w * x);
				double ax = Math.Asin(Math.Clamp(-m12, -1, 1)), ay, az = 0;
				if (Math.Abs(m12) < 0.99999f) {
					ay = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
					az = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				} else {
					ay = Math.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z));
				}
				return new Vector3(degrees(ax), degrees(ay), degrees(az));
			}
		}

		static float degrees (double radians) {
			return (float)((radians * 180 / Math.PI % 360 + 360) % 360);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public static class Mathf {
		// Halves round to even, as in Unity.
		public static int RoundToInt (float f) { return (int)Math.Round(f); }
		public static int FloorToInt (float f) { return (int)Math.Floor(f); }
		public static float Pow (float f, float p) { return (float)Math.Pow(f, p); }
		public static float Clamp (float value, float min, float max) { return Math.Clamp(value, min, max); }
		public static float Abs (float f) { return Math.Abs(f); }
	}

	public static class Random {
		static System.Random random = new System.Random();

		// The upper bound is excluded.
		public static int Range (int min, int max) {
			return random.Next(min, max);
		}
	}

	public static class Time {
		internal static float step;
		public static float timeScale = 1;
		public static float deltaTime { get { return step * timeScale; } }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	// Set by the host: keys and buttons are down for one frame, axes are held.
	public static class Input {
		public static HashSet<string> keys = new HashSet<string>(), buttons = new HashSet<string>();
		public static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKeyDown (string name) { return keys.Contains(name); }
		public static bool GetButtonDown (string name) { return buttons.Contains(name); }

		/// <summary>
		/// An axis never set gives 0 here, unlike Unity, which throws for an axis that is not set
		/// up.
		/// </summary>
		public static float GetAxis (string name) {
			float value;
			axes.TryGetValue(name, out value);
			return value;
		}
	}

	// Kept in a text file of "key value" lines; the host names the file.
	public static class PlayerPrefs {
		static string file;
		static Dictionary<string, int> values;

		public static string path {
			get { return file; }
			set { file = value; values = null; }
		}

		static Dictionary<string, int> all () {
			if (values == null) {
				values = File.Exists(file) ? File.ReadLines(file).Select(l => l.Split(' ')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
			}
			return values;
		}

		public static int GetInt (string key) {
			int value;
			all().TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// Each SetInt rewrites the file at once, unlike Unity, which writes on quit or on
		/// PlayerPrefs.Save.
		/// </summary>
		public static void SetInt (string key, int value) {
			all()[key] = value;
			File.WriteAllLines(file, values.Select(p => p.Key + " " + p.Value));
		}
	}

	// The host hands each scene's builder, reads quitting, and sets isWebPlayer and absoluteURL.
	public static class Application {
		public static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		public static string loadedLevelName { get; private set; }
		public static bool quitting, isWebPlayer;
		public static string absoluteURL, openedURL;

		public static void LoadLevel (string name) {
			// The old scene is removed and the new one built inside this call, with no OnDestroy
			// sent. In Unity the load finishes on the next frame.
			GameObject.roots.ToList().ForEach(o => o.kill());
			loadedLevelName = name;
			Time.timeSinceLevelLoad = 0;
			levels[name]();
		}

		public static void OpenURL (string url) {
			openedURL = url;
		}

		/// <summary>
		/// Only a flag is set for the host to read; Unity's player would exit.
		/// </summary>
		public static void Quit () {
			quitting = true;
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine(message);
		}
	}

	public static class Cursor {
		public static bool visible = true;
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public class Material {
		public Color color;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
	}

	public class MeshRenderer : Renderer {
	}

	public class Camera : Behaviour {
	}

	public class AudioSource : Behaviour {
		public static int played;
		public bool playOnAwake;
		public float time, pitch = 1;

		public void Play () {
			if (enabled) {
				played++;
			}
		}
	}

	public class Rigidbody : Component {
		public bool freezeRotation;
	}

	// An axis-aligned box: its size times the object's scale, at its position.
	public class Collider : Component {
		public Vector3 size = Vector3.one;

		/// <summary>
		/// Boxes stay aligned with the world axes whatever the object's rotation, unlike Unity's
		/// colliders, which turn with the object.
		/// </summary>
		internal bool overlaps (Collider other) {
			Vector3 d = transform.position - other.transform.position;
			Vector3 a = transform.localScale, b = other.transform.localScale;
			return Math.Abs(d.x) * 2 < size.x * a.x + other.size.x * b.x && Math.Abs(d.y) * 2 < size.y * a.y + other.size.y * b.y && Math.Abs(d.z) * 2 < size.z * a.z + other.size.z * b.z;
		}
	}

	public class AddComponentMenu : Attribute {
		public AddComponentMenu (string menuName) {
		}
	}

	public class HideInInspector : Attribute {
	}

	// What the engine does once a frame; the host calls Step.
	public static class Engine {
		internal static List<(float time, GameObject obj)> doomed = new List<(float, GameObject)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>
		/// No Awake, OnEnable, FixedUpdate, LateUpdate, OnTriggerStay or OnTriggerExit is ever
		/// sent, unlike in Unity.
		/// </summary>
		public static void Step (float seconds) {
			Time.step = seconds;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
			foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started && runs(b))) {
				behaviour.started = true;
				call(behaviour, "Start");
			}
			foreach (MonoBehaviour behaviour in behaviours.Where(b => runs(b))) {
				call(behaviour, "Update");
			}

			// OnTriggerEnter when two boxes begin to overlap.
			Collider[] colliders = Object.FindObjectsOfType<Collider>();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in colliders) {
				foreach (Collider b in colliders.Where(b => b != a && a && b && a.overlaps(b))) {
					now.Add((a, b));
					if (!touching.Contains((a, b))) {
						// Each ordered pair tells its first object, so both sides hear of it. No
						// Rigidbody or isTrigger is needed, and disabled behaviours are left out.
						// Unity needs a Rigidbody and a trigger collider, and also tells disabled
						// behaviours.
						foreach (MonoBehaviour behaviour in a.gameObject.components.OfType<MonoBehaviour>().Where(m => m.enabled)) {
							call(behaviour, "OnTriggerEnter", b);
						}
					}
				}
			}
			touching = now;

			List<(float time, GameObject obj)> due = doomed.FindAll(d => d.time <= Time.time);
			doomed.RemoveAll(due.Contains);
			due.ForEach(d => d.obj.kill());
			Input.keys.Clear();
			Input.buttons.Clear();
		}

		static bool runs (MonoBehaviour behaviour) {
			return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
		}

		static void call (MonoBehaviour behaviour, string name, params object[] args) {
			MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) {
				method.Invoke(behaviour, args);
			}
		}
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour {
	}
}
