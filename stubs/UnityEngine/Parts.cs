// Stand-in for the Unity engine: plain box physics, animation time, and parts that keep state but draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>An axis-aligned box at its object's world position.</summary>
	public class Collider : Component {
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
		public bool isTrigger;
		internal Rigidbody body;
		internal Vector3 min, max;

		/// <summary>Works out the box's corners in the world now.</summary>
		internal void Cache () {
			Vector3 c = transform.position + transform.rotation * center;
			// The box's extents ignore the object's rotation and scale; Unity's BoxCollider box
			// turns and scales with its transform.
			min = c - size / 2;
			max = c + size / 2;
		}
		internal bool Holds (Vector3 p) {
			return p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
		}
	}

	public class Rigidbody : Component {
		internal Vector3 velocity;
	}

	public class Collision { }

	public struct RaycastHit {
		public Collider collider;
		public float distance;
	}

	public static class Physics {
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();

		public static bool Raycast (Vector3 origin, Vector3 direction, float maxDistance) {
			RaycastHit hit;
			return Cast(origin, direction.normalized, maxDistance, out hit);
		}
		public static bool Linecast (Vector3 start, Vector3 end, out RaycastHit hitInfo) {
			return Cast(start, (end - start).normalized, (end - start).magnitude, out hitInfo);
		}

		// Hits solid colliders only, and skips one that holds the start point.
		static bool Cast (Vector3 o, Vector3 d, float maxDistance, out RaycastHit hit) {
			hit = new RaycastHit { distance = maxDistance };
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider))) {
				c.Cache();
				// Triggers are skipped here; Unity's raycasts hit triggers by default
				// (Physics.queriesHitTriggers).
				if (c.isTrigger || c.Holds(o)) continue;
				float near = 0, far = hit.distance;
				for (int i = 0; i < 3 && near <= far; i++) {
					if (Math.Abs(d[i]) < 1e-7f) {
						if (o[i] < c.min[i] || o[i] > c.max[i]) far = -1;
						continue;
					}
					float t1 = (c.min[i] - o[i]) / d[i], t2 = (c.max[i] - o[i]) / d[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far) hit = new RaycastHit { collider = c, distance = near };
			}
			return hit.collider != null;
		}

		internal static void Reset () { contacts.Clear(); triggers.Clear(); }

		static List<Collider> Colliders () {
			List<Collider> all = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) {
				Collider c = (Collider)o;
				c.body = null;
				for (Transform t = c.transform; t != null && c.body == null; t = t.parentT) c.body = t.gameObject.GetComponent<Rigidbody>();
				all.Add(c);
			}
			return all;
		}

		// The overlap of two boxes along each axis; all positive means they overlap.
		static Vector3 Overlap (Collider a, Collider b) {
			return new Vector3(Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x), Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y), Math.Min(a.max.z, b.max.z) - Math.Max(a.min.z, b.min.z));
		}
		static bool Inside (Vector3 o, float margin) { return o.x > margin && o.y > margin && o.z > margin; }

		/// <summary>
		/// Rigidbodies fall and are pushed out of solid colliders along the shortest axis, with
		/// OnCollisionEnter on first touch; triggers send OnTriggerEnter once and then OnTriggerStay.
		/// </summary>
		internal static void Step () {
			List<Collider> all = Colliders();
			foreach (Collider c in all) c.Cache();
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody))) {
				Rigidbody rb = (Rigidbody)o;
				rb.velocity.y -= 9.81f * Time.deltaTime;
				rb.transform.position += rb.velocity * Time.deltaTime;
				List<Collider> own = all.FindAll(c => c.body == rb);
				own.ForEach(c => c.Cache());
				foreach (Collider a in own) {
					if (a.isTrigger) continue;
					foreach (Collider b in all) {
						if (b.body == rb || b.isTrigger) continue;
						Vector3 lap = Overlap(a, b);
						if (!Inside(lap, -0.01f)) continue;
						touching.Add((a, b));
						if (!contacts.Contains((a, b))) {
							// Only OnCollisionEnter is ever sent; Unity also sends OnCollisionStay
							// while touching and OnCollisionExit on separation.
							Host.Send(rb.gameObject, "OnCollisionEnter", new Collision());
							Host.Send(b.gameObject, "OnCollisionEnter", new Collision());
						}
						if (!Inside(lap, 0)) continue;
						Vector3 push, side = a.min + a.max - b.min - b.max;
						if (lap.x <= lap.y && lap.x <= lap.z) push = new Vector3(side.x < 0 ? -lap.x : lap.x, 0, 0);
						else if (lap.y <= lap.z) push = new Vector3(0, side.y < 0 ? -lap.y : lap.y, 0);
						else push = new Vector3(0, 0, side.z < 0 ? -lap.z : lap.z);
						rb.transform.position += push;
						own.ForEach(c => c.Cache());
						if (push.y > 0 && rb.velocity.y < 0) rb.velocity.y = 0;
					}
				}
			}
			contacts = touching;

			HashSet<(Collider, Collider)> inside = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++) {
				Collider a = all[i];
				if (a.body == null) continue;
				for (int j = 0; j < all.Count; j++) {
					Collider b = all[j];
					if (!a.isTrigger && !b.isTrigger || b.body == a.body || b.body != null && j < i) continue;
					if (!Inside(Overlap(a, b), 0)) continue;
					inside.Add((a, b));
					// No OnTriggerExit is sent when a pair stops overlapping; Unity sends one.
					string message = triggers.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
					Host.Send(a.gameObject, message, b);
					Host.Send(b.gameObject, message, a);
				}
			}
			triggers = inside;
		}
	}

	public enum WrapMode { Once = 1, Loop = 2 }

	public class AnimationClip : Object {
		public float length;
	}

	public class AnimationState {
		public float time, length, weight;
		public bool enabled;
		public float normalizedTime {
			get { return time / length; }
			set { time = value * length; }
		}
	}

	/// <summary>Named clips; the state that plays has its time grow each frame.</summary>
	public class Animation : Behaviour {
		public AnimationClip[] clips = new AnimationClip[0];
		public WrapMode wrapMode;
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip { get { return clips.Length > 0 ? clips[0] : null; } }
		public AnimationState this[string name] {
			get {
				if (!states.ContainsKey(name)) {
					AnimationClip c = Array.Find(clips, k => k.name == name);
					if (c == null) return null;
					states[name] = new AnimationState { length = c.length };
				}
				return states[name];
			}
		}
		public void Play (string name) {
			foreach (AnimationState s in states.Values) s.enabled = false;
			AnimationState state = this[name];
			if (state == null) return;
			state.enabled = true;
			state.time = 0;
		}
		/// <summary>
		/// fadeLength is ignored and the switch is immediate; Unity blends the clips over that
		/// time.
		/// </summary>
		public void CrossFade (string name, float fadeLength) { Play(name); }
		public bool IsPlaying (string name) { return this[name] != null && this[name].enabled; }
		internal void Advance () {
			// Time grows past the clip length and wrapMode is ignored, so a state never stops or
			// loops by itself; in Unity a Once clip stops at its end.
			foreach (AnimationState s in states.Values) if (s.enabled) s.time += Time.deltaTime;
		}
	}

	public class AudioClip : Object {
		public float length { get; private set; }
		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>No sound: keeps what was played.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1;
		internal bool playing;
		public AudioClip lastOneShot;
		/// <summary>
		/// Nothing ever ends playback here, so isPlaying stays true until Stop; in Unity it turns
		/// false when a non-looping clip finishes.
		/// </summary>
		public bool isPlaying { get { return playing && gameObject.activeInHierarchy; } }
		public void Play () { playing = true; }
		public void Stop () { playing = false; }
		public void PlayOneShot (AudioClip clip) { lastOneShot = clip; }
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		/// <summary>The first active camera.</summary>
		public static Camera main { get { Object[] all = FindObjectsOfType(typeof(Camera)); return all.Length > 0 ? (Camera)all[0] : null; } }
		public Ray ScreenPointToRay (Vector3 position) {
			float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			Vector3 d = new Vector3((2 * position.x / Screen.width - 1) * t * Screen.width / Screen.height, (2 * position.y / Screen.height - 1) * t, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	public class Light : Behaviour {
		public float intensity = 1;
	}

	public class Texture : Object { }

	public class Texture2D : Texture {
		public Texture2D (int width, int height) { }
	}

	public class GUIText : Behaviour {
		public string text = "";
	}

	public class GUITexture : Behaviour {
		public Texture texture;
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		/// <summary>In pixels from the bottom left: the position as a fraction of the screen plus the inset.</summary>
		public Rect GetScreenRect () {
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}

	/// <summary>Draws nothing: keeps a line for each control of the last OnGUI pass. Controls answer the mouse.</summary>
	public static class GUI {
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static List<string> shown = new List<string>();

		static Vector2 Mouse () { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }

		public static void DrawTexture (Rect position, Texture image) { shown.Add("texture " + (image ? image.name : "-") + " " + position); }
		public static void Label (Rect position, string text) { shown.Add("label " + text + " " + position); }
		/// <summary>True when the mouse is let go over the button.</summary>
		public static bool Button (Rect position, string text) {
			shown.Add("button " + text + " " + position);
			return Input.GetMouseButtonUp(0) && position.Contains(Mouse());
		}
		public static float HorizontalSlider (Rect position, float value, float leftValue, float rightValue) {
			if (Input.GetMouseButton(0) && position.Contains(Mouse())) {
				value = leftValue + (rightValue - leftValue) * (Mouse().x - position.x) / position.width;
			}
			shown.Add("slider " + value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + position);
			return value;
		}
	}

	public static class GUIUtility {
		public static void RotateAroundPivot (float angle, Vector2 pivotPoint) {
			GUI.matrix = Matrix4x4.RotateAround(angle, pivotPoint) * GUI.matrix;
		}
	}
}
