// Stand-in for the Unity engine: objects, components, transforms, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }
		internal bool destroyed;

		/// <summary>False for null and for an object that has been destroyed.</summary>
		public static implicit operator bool (Object o) { return o is not null && !o.destroyed; }

		/// <summary>Destroys at the end of the frame.</summary>
		public static void Destroy (Object obj) { Host.doomed.Add(obj); }

		/// <summary>
		/// Copies the whole hierarchy: every component is a new instance with its public fields copied,
		/// and references into the original's hierarchy point into the copy. The clone keeps the name.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			// The cast makes a component original throw InvalidCastException, whereas Unity copies
			// that component's object and returns the copy's component; Unity also appends (Clone)
			// to the name.
			GameObject copy = Copy((GameObject)original, null, map);
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Transform || pair.Key is GameObject) continue;
				foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
				}
			}
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			foreach (MonoBehaviour b in Host.Behaviours(copy)) Host.Wake(b);
			return copy;
		}

		static GameObject Copy (GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(src.name);
			go.activeSelf = src.activeSelf;
			go.transform.parentT = parent;
			if (parent != null) parent.children.Add(go.transform);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.go = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children) Copy(child.gameObject, go.transform, map);
			return go;
		}

		static object Remap (object value, Dictionary<Object, Object> map) {
			Object o = value as Object;
			if (o is not null && map.ContainsKey(o)) return map[o];
			Array a = value as Array;
			if (a == null) return value;
			Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
			for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
			return n;
		}

		/// <summary>The components of the type on active objects of the scene.</summary>
		public static Object[] FindObjectsOfType (Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject g in Host.objects.ToArray()) {
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		public bool activeSelf = true;
		public Transform transform { get; private set; }

		public GameObject (string name) {
			this.name = name;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			Host.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeInHierarchy { get { return activeSelf && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { activeSelf = value; }

		/// <summary>
		/// The new behaviour is not woken here, and its Awake waits for Host.Load or the next
		/// Frame, whereas Unity runs Awake inside AddComponent on an active object.
		/// </summary>
		public T AddComponent<T> () where T : Component, new() {
			T c = new T();
			c.go = this;
			components.Add(c);
			return c;
		}
		public T GetComponent<T> () where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent (Type type) { return components.Find(c => type.IsInstanceOfType(c)); }
		public Component GetComponentInChildren (Type type) {
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			foreach (Transform child in transform.children) {
				if (c == null) c = child.gameObject.GetComponentInChildren(type);
			}
			return c;
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public Transform transform { get { return go.transform; } }
		public Animation animation { get { return go.animation; } }
		public AudioSource audio { get { return go.audio; } }
		public T GetComponent<T> () where T : Component { return go.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent {
			get { return parentT; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentT != null) parentT.children.Remove(this);
				parentT = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}
		public Vector3 position {
			get { return parentT == null ? localPosition : parentT.position + parentT.rotation * localPosition; }
			set { localPosition = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position); }
		}
		public Quaternion rotation {
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public void Rotate (float x, float y, float z) { Rotate(x, y, z, Space.Self); }
		public void Rotate (float x, float y, float z, Space relativeTo) {
			Quaternion q = Quaternion.Euler(x, y, z);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Translate (Vector3 translation) { position += rotation * translation; }
		public void LookAt (Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up); }

		public IEnumerator GetEnumerator () { return children.ToArray().GetEnumerator(); }
	}

	public enum Space { World, Self }

	public sealed class RequireComponent : Attribute {
		/// <summary>
		/// The attribute is never read here, so AddComponent adds no required component, unlike in
		/// Unity.
		/// </summary>
		public RequireComponent (Type requiredComponent) { }
	}

	public sealed class ExecuteInEditMode : Attribute { }
}
