// Stand-in for the Unity engine: the frame loop that the host drives, and the engine's static services.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// The frame loop. The host registers the scenes in build order, loads one, feeds input and runs
	/// frames: Start once before a behaviour's first Update, Update, physics, animation time, OnGUI,
	/// destroys, then a level load asked for during the frame.
	/// </summary>
	public static class Host {
		internal static List<string> names = new List<string>();
		static List<Action> builders = new List<Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> doomed = new List<Object>();
		internal static string pending;
		public static bool quit;

		public static void AddScene (string name, Action build) {
			names.Add(name);
			builders.Add(build);
		}
		public static void Load (string name) { Load(names.IndexOf(name)); }
		/// <summary>Clears the old objects, builds the scene, then wakes all.</summary>
		public static void Load (int index) {
			foreach (GameObject g in objects) Kill(g);
			objects.Clear();
			doomed.Clear();
			pending = null;
			Physics.Reset();
			Input.axes.Clear();
			Input.held = Input.wasHeld = false;
			Application.loadedLevelName = names[index];
			builders[index]();
			foreach (MonoBehaviour b in Behaviours(null)) Wake(b);
		}

		/// <summary>Takes an object and its children out of the scene, to serve as a prefab.</summary>
		public static void Prefab (GameObject g) {
			objects.Remove(g);
			foreach (Transform child in g.transform.children) Prefab(child.gameObject);
		}

		public static void Key (KeyCode key) { Input.keys.Add(key); }
		public static void Axis (string name, float value) { Input.axes[name] = value; }
		public static void Pointer (float x, float y, bool held) {
			Input.mousePosition = new Vector3(x, y, 0);
			Input.held = held;
		}

		public static void Run (float seconds) {
			for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0 && !quit; i--) Frame();
		}

		public static void Frame () {
			foreach (MonoBehaviour b in Behaviours(null)) {
				if (b.started || !b.enabled) continue;
				b.started = true;
				Wake(b);
				Call(b, "Start", null);
			}
			foreach (MonoBehaviour b in Behaviours(null)) {
				if (b.started && b.enabled && !b.destroyed) Call(b, "Update", null);
			}
			Physics.Step();
			foreach (Object a in Object.FindObjectsOfType(typeof(Animation))) ((Animation)a).Advance();
			GUI.shown.Clear();
			foreach (MonoBehaviour b in Behaviours(null)) {
				if (b.started && b.enabled && !b.destroyed) Call(b, "OnGUI", null);
			}
			foreach (Object o in doomed.ToArray()) {
				GameObject g = o as GameObject;
				Component c = o as Component;
				if (g != null) {
					if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
					Kill(g);
				} else if (c != null) {
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
			doomed.Clear();
			objects.RemoveAll(g => g.destroyed);
			Time.time += Time.deltaTime;
			Input.wasHeld = Input.held;
			Input.keys.Clear();
			if (pending != null) Load(pending);
		}

		static void Kill (GameObject g) {
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
			foreach (Transform child in g.transform.children) Kill(child.gameObject);
		}

		/// <summary>The behaviours of active objects, of the scene or of one hierarchy.</summary>
		internal static List<MonoBehaviour> Behaviours (GameObject root) {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in root == null ? objects.ToArray() : new[] { root }) {
				if (!g.activeInHierarchy || g.destroyed) continue;
				foreach (Component c in g.components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
				if (root != null) foreach (Transform child in g.transform.children) list.AddRange(Behaviours(child.gameObject));
			}
			return list;
		}

		internal static void Wake (MonoBehaviour b) {
			if (b.awoken) return;
			b.awoken = true;
			Call(b, "Awake", null);
		}

		/// <summary>Sends a message, found by name as Unity does, to the behaviours of an active object.</summary>
		internal static void Send (GameObject g, string message, object arg) {
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray()) {
				if (c is MonoBehaviour && !c.destroyed) Call((MonoBehaviour)c, message, arg);
			}
		}

		static void Call (MonoBehaviour b, string message, object arg) {
			(Type, string) key = (b.GetType(), message);
			if (!methods.ContainsKey(key)) methods[key] = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			MethodInfo m = methods[key];
			if (m == null) return;
			try {
				m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				// As the engine does, the error is logged and the frame goes on.
				Console.WriteLine(e.InnerException);
			}
		}
	}

	public static class Time {
		public static float deltaTime = 1 / 60f;
		public static float time;
	}

	public static class Screen {
		public static int width = 800;
		public static int height = 480;
	}

	public enum KeyCode { Return, Escape, Keypad5, KeypadEnter }

	/// <summary>Fed by the host. The mouse position is in pixels from the bottom left.</summary>
	public static class Input {
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static bool held, wasHeld;
		public static Vector3 mousePosition;

		public static bool GetKeyDown (KeyCode key) { return keys.Contains(key); }
		public static float GetAxis (string axisName) { return axes.ContainsKey(axisName) ? axes[axisName] : 0; }
		public static bool GetMouseButton (int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown (int button) { return button == 0 && held && !wasHeld; }
		public static bool GetMouseButtonUp (int button) { return button == 0 && !held && wasHeld; }
	}

	public static class Application {
		public static string loadedLevelName;
		public static bool isEditor { get { return false; } }
		public static bool genuineCheckAvailable { get { return true; } }
		/// <summary>The stand-in is no genuine build: false, unless a test sets it.</summary>
		public static bool genuine;

		public static void LoadLevel (int index) { Host.pending = Host.names[index]; }
		public static void LoadLevel (string name) { Host.pending = name; }
		public static void Quit () { Host.quit = true; }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine(message); }
	}

	/// <summary>Kept in a file beside the program, written by Save.</summary>
	public static class PlayerPrefs {
		static string file = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
		static Dictionary<string, string> data;

		static Dictionary<string, string> Data {
			get {
				if (data == null) {
					data = new Dictionary<string, string>();
					if (File.Exists(file)) {
						foreach (string line in File.ReadAllLines(file)) {
							string[] kv = line.Split('\t');
							if (kv.Length == 2) data[kv[0]] = kv[1];
						}
					}
				}
				return data;
			}
		}
		public static int GetInt (string key, int defaultValue) { return Data.ContainsKey(key) ? int.Parse(Data[key], CultureInfo.InvariantCulture) : defaultValue; }
		public static float GetFloat (string key, float defaultValue) { return Data.ContainsKey(key) ? float.Parse(Data[key], CultureInfo.InvariantCulture) : defaultValue; }
		public static void SetInt (string key, int value) { Data[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat (string key, float value) { Data[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void Save () {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Data) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(file, lines);
		}
		public static void DeleteAll () { data = new Dictionary<string, string>(); }
	}
}
