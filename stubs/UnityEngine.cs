// stand-in for the Unity engine: only the members this project calls. the scene, frames, messages
// and coroutines run on a simulated clock, and what the screen would show is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using StbImageSharp;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
	public enum KeyCode { None, Escape }

	public class Object {
		public string name = "";
		/// <summary>
		/// Only null is false here; in Unity a destroyed object also tests false.
		/// </summary>
		public static implicit operator bool(Object o) { return o != null; }

		// takes a game object and its children out of the scene and stops their coroutines
		public static void Destroy(Object o) {
			GameObject g = (GameObject)o;
			foreach(GameObject t in g.tree()) GameObject.scene.Remove(t);
			MonoBehaviour.routines.RemoveAll(r => !GameObject.scene.Contains(r.owner.gameObject));
			Console.WriteLine(g.name + " destroyed");
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> scene = new List<GameObject>();
		internal static bool loading;
		internal List<MonoBehaviour> components = new List<MonoBehaviour>();
		bool active_ = true;
		public Transform transform;
		public Renderer renderer = new Renderer();

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			scene.Add(this);
		}

		public bool activeInHierarchy {get{return active_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);}}

		internal IEnumerable<GameObject> tree() {
			return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.tree()));
		}

		public static GameObject Find(string name) {
			return scene.Find(g => g.name == name && g.activeInHierarchy);
		}

		public void SetActive(bool value) {
			active_ = value;
			Console.WriteLine(name + (value ? " shown" : " hidden"));
		}

		public void SetActiveRecursively(bool value) {
			foreach(GameObject g in tree()) g.active_ = value;
			SetActive(value);
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : MonoBehaviour {
			return (T)AddComponent(typeof(T).Name);
		}

		// awake runs at once during play, and after the builder set the fields while a level loads
		public Component AddComponent(string className) {
			MonoBehaviour c = (MonoBehaviour)Activator.CreateInstance(Type.GetType(className));
			c.gameObject = this;
			components.Add(c);
			if(!loading) c.call("Awake", null);
			return c;
		}

		/// <summary>
		/// options is ignored, so a missing receiver never logs an error, as RequireReceiver does
		/// in Unity.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			Console.WriteLine((name + " " + methodName + " " + value).TrimEnd());
			foreach(MonoBehaviour c in components.ToArray()) c.call(methodName, value);
		}

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
			Console.WriteLine((name + " " + methodName + " " + value).TrimEnd());
			foreach(MonoBehaviour c in tree().SelectMany(g => g.components).ToArray()) c.call(methodName, value);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) {
			BroadcastMessage(methodName, null, options);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform {get{return gameObject.transform;}}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component {
		Transform parent_;
		internal List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return parent_; }
			// Setting null throws here, and the old parent keeps this child in its list; Unity
			// accepts null and moves the child.
			set { parent_ = value; value.children.Add(this); }
		}

		public Transform FindChild(string name) {
			return children.Find(c => c.gameObject.name == name);
		}
	}

	public class MonoBehaviour : Component {
		internal class Routine { public MonoBehaviour owner; public IEnumerator steps; public int frame; public float until; }
		internal static List<Routine> routines = new List<Routine>();
		internal bool started_;

		// calls the method as a message does: with the argument where it takes one
		internal void call(string methodName, object value) {
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(m != null) invoke(m, m.GetParameters().Length == 0 ? null : new[] { value });
		}

		// an exception is logged, as Unity does, and a returned IEnumerator runs as a coroutine
		public void invoke(MethodInfo m, object[] args) {
			try {
				IEnumerator e = m.Invoke(this, args) as IEnumerator;
				if(e != null) StartCoroutine(e);
			}
			catch(TargetInvocationException x) {
				Console.WriteLine(x.InnerException);
			}
		}

		public void StartCoroutine(IEnumerator routine) {
			Routine r = new Routine { owner = this, steps = routine };
			routines.Add(r);
			step(r);
		}

		static void step(Routine r) {
			try {
				if(!r.steps.MoveNext()) {
					routines.Remove(r);
					return;
				}
			}
			catch(Exception x) {
				Console.WriteLine(x);
				routines.Remove(r);
				return;
			}
			WaitForSeconds w = r.steps.Current as WaitForSeconds;
			r.frame = Time.frameCount;
			// Only WaitForSeconds delays. Any other yield, a WWW too, resumes on the next frame,
			// whereas Unity waits for a yielded WWW to finish.
			r.until = w == null ? 0 : Time.time + w.seconds;
		}

		static void each(Action<MonoBehaviour> a) {
			foreach(GameObject g in GameObject.scene.ToArray()) {
				foreach(MonoBehaviour c in g.components.ToArray()) {
					if(GameObject.scene.Contains(g) && g.activeInHierarchy) a(c);
				}
			}
		}

		internal static void awakeAll() {
			each(c => c.call("Awake", null));
		}

		// one frame: start, fixed update, update, then the coroutines whose wait is over
		public static void frame() {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			each(c => { if(!c.started_) { c.started_ = true; c.call("Start", null); } });
			// FixedUpdate runs exactly once a frame here; Unity runs it on a fixed step, zero or
			// more times a frame.
			each(c => { if(c.started_) c.call("FixedUpdate", null); });
			each(c => { if(c.started_) c.call("Update", null); });
			foreach(Routine r in routines.ToArray()) {
				if(routines.Contains(r) && r.frame < Time.frameCount && r.until <= Time.time) step(r);
			}
			Input.touchCount = 0;
			Input.key = KeyCode.None;
		}
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class Material {
		public Texture mainTexture {
			set { Console.WriteLine("texture " + value.width + "x" + value.height); }
		}
	}

	public class Texture : Object {
		public int width;
		public int height;
	}

	public class TextAsset : Object {
	}

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine("log: " + message); }
	}

	public static class Input {
		public static int touchCount;
		public static DeviceOrientation deviceOrientation;
		public static KeyCode key;
		public static bool GetKeyDown(KeyCode k) { return k == key; }
	}

	public static class Screen {
		static ScreenOrientation orientation_;
		public static ScreenOrientation orientation {
			get { return orientation_; }
			set { orientation_ = value; Console.WriteLine("screen orientation " + value); }
		}
	}

	public static class Time {
		public static float deltaTime = 1f / 60;
		public static float time;
		public static int frameCount;
	}

	public static class Application {
		public static int targetFrameRate;
		public static Action[] levels;
		public static bool quitting;

		public static void LoadLevel(int level) {
			GameObject.scene.Clear();
			MonoBehaviour.routines.Clear();
			Console.WriteLine("level " + level + " loaded");
			GameObject.loading = true;
			levels[level]();
			GameObject.loading = false;
			MonoBehaviour.awakeAll();
		}

		public static void Quit() { quitting = true; }
		public static void OpenURL(string url) { Console.WriteLine("open " + url); }
	}

	// kept as json in the user's config folder, written at each set
	public static class PlayerPrefs {
		static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "weightloss_yoga.json");
		static Dictionary<string, string> prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

		static string get(string key) {
			string v;
			return prefs.TryGetValue(key, out v) ? v : null;
		}

		static void set(string key, object value) {
			prefs[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
			File.WriteAllText(path, JsonSerializer.Serialize(prefs));
		}

		public static string GetString(string key, string defaultValue) { return get(key) ?? defaultValue; }
		public static void SetString(string key, string value) { set(key, value); }
		public static int GetInt(string key, int defaultValue) { return get(key) == null ? defaultValue : int.Parse(get(key)); }
		public static void SetInt(string key, int value) { set(key, value); }
		public static float GetFloat(string key, float defaultValue) { return get(key) == null ? defaultValue : float.Parse(get(key), CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { set(key, value); }

		public static void DeleteAll() {
			prefs.Clear();
			File.Delete(path);
		}
	}

	// a blocking GET through HttpClient, which follows the http_proxy setting
	public class WWW {
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		byte[] bytes_ = new byte[0];
		public string error;
		public bool isDone = true;

		public WWW(string url) {
			try {
				// This blocks until the answer arrives, and isDone is always true; Unity's WWW
				// loads in the background.
				HttpResponseMessage r = client.GetAsync(url).Result;
				bytes_ = r.Content.ReadAsByteArrayAsync().Result;
				if(!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch(Exception x) {
				error = x.GetBaseException().Message;
			}
		}

		public string text {get{return Encoding.UTF8.GetString(bytes_);}}

		// bytes that are no image give an unnamed 8x8 texture, as Unity does
		public Texture texture {
			get {
				try {
					ImageResult i = ImageResult.FromMemory(bytes_);
					return new Texture { width = i.Width, height = i.Height };
				}
				catch(Exception) {
					return new Texture { width = 8, height = 8 };
				}
			}
		}
	}
}
