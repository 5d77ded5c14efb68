// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. Messages go by name through reflection, as Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		static int lastId;
		internal readonly int id = ++lastId;
		internal bool destroyed;
		string objectName = string.Empty;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>
		/// Only a GameObject can be cloned here: passing a component throws on the cast, while
		/// Unity clones the component's object and returns the copied component.
		/// </summary>
		public static Object Instantiate(Object original) { return Cloner.Clone((GameObject)original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = Cloner.Clone((GameObject)original, position);
			copy.transform.rotation = rotation;
			return copy;
		}
		public static void Destroy(Object obj) { if (obj) World.pendingDestroy.Add(obj); }
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj is Component ? ((Component)obj).gameObject : (GameObject)obj;
			go.transform.root.gameObject.keepOnLoad = true;
		}
		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in World.objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		public string tag = "Untagged";
		public int layer;
		public readonly Transform transform;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.owner = this;
			isAsset = World.loadingAsset;
			if (!isAsset) World.objects.Add(this);
		}

		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy {
			get {
				if (destroyed || isAsset || !activeSelfFlag) return false;
				return transform.parent == null || transform.parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value) {
			if (activeSelfFlag == value) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (was != activeInHierarchy) World.Activation(this, !was);
		}

		/// <summary>
		/// Only the whole name is compared, so a path such as "Parent/Child" finds nothing, while
		/// Unity's Find follows it down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject go in World.objects.ToArray()) {
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			c.OnAdded();
			if (activeInHierarchy && c is Behaviour) World.Awaken((Behaviour)c);
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(Type type) {
			if (type.IsInstanceOfType(transform)) return transform;
			foreach (Component c in components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour && World.Call(c, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}
	}

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

		internal virtual void OnAdded() {}
		public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
	}

	public class Behaviour : Component {
		internal bool enabledFlag = true;
		internal bool awoken;
		internal bool started;

		public bool enabled {
			get { return enabledFlag; }
			set {
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (awoken && gameObject.activeInHierarchy) World.Call(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine); }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 lossyScale {
			get {
				if (parentTransform == null) return localScale;
				Vector3 p = parentTransform.lossyScale;
				return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			}
		}

		/// <summary>
		/// Position and scale combine only parent offset and scale; rotation is never applied,
		/// unlike Unity.
		/// </summary>
		public Vector3 position {
			get {
				if (parentTransform == null) return localPosition;
				Vector3 s = parentTransform.lossyScale;
				Vector3 p = parentTransform.position;
				return new Vector3(p.x + s.x * localPosition.x, p.y + s.y * localPosition.y, p.z + s.z * localPosition.z);
			}
			set {
				if (parentTransform == null) { localPosition = value; return; }
				Vector3 s = parentTransform.lossyScale;
				Vector3 p = parentTransform.position;
				localPosition = new Vector3(Div(value.x - p.x, s.x), Div(value.y - p.y, s.y), Div(value.z - p.z, s.z));
			}
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		/// <summary>Setting the parent keeps the world position, as Unity's transform.parent does.</summary>
		public Transform parent {
			get { return parentTransform; }
			// Only the world position is kept: localScale and rotation stay as they are, while
			// Unity's parent setter also keeps world rotation and scale.
			set {
				Vector3 world = position;
				bool was = gameObject.activeInHierarchy;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
				if (was != gameObject.activeInHierarchy) World.Activation(gameObject, !was);
			}
		}

		internal void SetParentLocal(Transform p) {
			parentTransform = p;
			p.children.Add(this);
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// Only direct children are matched by whole name, while Unity's Find also takes a path
		/// like "a/b".
		/// </summary>
		public Transform Find(string childName) { return children.FirstOrDefault(c => c.name == childName); }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
