// Stand-in for the Unity engine's player loop: messages by name, activation, coroutines, the frame
// order (Start, physics, Update, coroutines, then deferred Destroy) and Instantiate's copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float wait;
		internal int startFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	internal static class World {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static bool loadingAsset;

		static MethodInfo Find(Type type, string name) {
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			}
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a message on one behaviour; an exception is logged and the frame goes on.</summary>
		internal static bool Call(Component c, string name, object arg) {
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return false;
			try {
				object result = m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { arg } : null);
				if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static void Awaken(Behaviour b) {
			if (!b.awoken) {
				b.awoken = true;
				Call(b, "Awake", null);
			}
			if (b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null);
		}

		/// <summary>Awake and OnEnable, or OnDisable, down the part of the hierarchy whose state changed.</summary>
		internal static void Activation(GameObject go, bool active) {
			foreach (Component c in go.components.ToArray()) {
				Behaviour b = c as Behaviour;
				if (b == null || b.destroyed) continue;
				if (active) Awaken(b);
				else if (b.enabledFlag) Call(b, "OnDisable", null);
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				if (child.gameObject.activeSelfFlag && child.gameObject.activeInHierarchy == active) Activation(child.gameObject, active);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine { owner = owner, routine = routine, startFrame = Time.frameCount };
			Step(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Step(Coroutine co) {
			try {
				if (!co.routine.MoveNext()) { co.done = true; return; }
			} catch (Exception e) {
				Debug.LogException(e);
				co.done = true;
				return;
			}
			// Anything yielded other than WaitForSeconds, a nested Coroutine included, resumes on
			// the next frame, unlike Unity, where yielding a Coroutine waits until that coroutine
			// finishes.
			WaitForSeconds w = co.routine.Current as WaitForSeconds;
			co.wait = w == null ? 0f : w.seconds;
		}

		static IEnumerable<Behaviour> ActiveBehaviours() {
			foreach (GameObject go in objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) {
					Behaviour b = c as Behaviour;
					if (b is MonoBehaviour && !b.destroyed && b.enabledFlag && go.activeInHierarchy) yield return b;
				}
			}
		}

		internal static void Frame() {
			// Delta time is fixed at timeScale divided by targetFrameRate, or by 30 when none is
			// set: 1/30 s per frame at scale 1, and 0 while timeScale is 0. Unity instead measures
			// the real time each frame took.
			Time.deltaTime = Time.timeScale / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			foreach (Behaviour b in ActiveBehaviours().ToArray()) {
				if (b.started || b.destroyed || !b.enabledFlag) continue;
				b.started = true;
				Call(b, "Start", null);
			}
			// Physics advances once per frame by the whole delta, unlike Unity, which steps it in
			// fixed Time.fixedDeltaTime steps; this loop also sends no FixedUpdate or LateUpdate.
			Physics2D.Step(Time.deltaTime);
			foreach (Behaviour b in ActiveBehaviours().ToArray()) {
				if (b.started && !b.destroyed && b.enabledFlag && b.gameObject.activeInHierarchy) Call(b, "Update", null);
			}
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done || co.startFrame == Time.frameCount) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				co.wait -= Time.deltaTime;
				if (co.wait > 0f) continue;
				Step(co);
			}
			coroutines.RemoveAll(co => co.done);
			FlushDestroy();
			Time.frameCount++;
		}

		internal static void FlushDestroy() {
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go == null) {
				Component c = (Component)o;
				Behaviour b = c as Behaviour;
				if (b != null && b.awoken && b.enabledFlag && c.gameObject.activeInHierarchy) Call(b, "OnDisable", null);
				if (b != null && b.awoken) Call(b, "OnDestroy", null);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			if (go.activeInHierarchy) Activation(go, false);
			DestroyTree(go);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
		}

		static void DestroyTree(GameObject go) {
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray()) {
				Behaviour b = c as Behaviour;
				if (b != null && b.awoken) Call(b, "OnDestroy", null);
				c.destroyed = true;
			}
			go.transform.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		/// <summary>Unity's LoadLevel: every root that DontDestroyOnLoad did not keep goes.</summary>
		internal static void Unload() {
			foreach (GameObject go in objects.ToArray()) {
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			}
		}

		internal static void Clear() {
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyTree(go);
			objects.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
		}

		internal static void SendToAll(string name, object arg) {
			foreach (Behaviour b in ActiveBehaviours().ToArray()) Call(b, name, arg);
		}
	}

	/// <summary>Instantiate: copies the hierarchy and its serialized fields, remapping references inside it.</summary>
	internal static class Cloner {
		internal static GameObject Clone(GameObject original, Vector3? position) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefComparer());
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CopyTree(original, null, map, pairs);
			copy.name = original.name + "(Clone)";
			copy.transform.localPosition = position ?? original.transform.position;
			copy.transform.localScale = original.transform.lossyScale;
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			if (copy.activeInHierarchy) World.Activation(copy, true);
			return copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfFlag = src.activeSelfFlag;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.rotation = src.transform.rotation;
			if (parent != null) go.transform.SetParentLocal(parent);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components) {
				if (c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.owner = go;
				go.components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			if (src is Behaviour) ((Behaviour)dst).enabledFlag = ((Behaviour)src).enabledFlag;
			bool engine = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					// Components from outside the engine assembly copy only their public fields,
					// unlike Unity's Instantiate, which also copies private fields marked
					// SerializeField.
					if (!engine && !f.IsPublic) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		internal static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v == null || v is string || v.GetType().IsValueType) return v;
			Object o = v as Object;
			if (o != null) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array a = v as Array;
			if (a != null) {
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (!v.GetType().IsSerializable) return v;
			object copy = Activator.CreateInstance(v.GetType(), true);
			// Only the public fields of a nested serializable object are copied, so its private
			// SerializeField fields keep their defaults, unlike Unity, which copies those as well.
			foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
			return copy;
		}

		sealed class RefComparer : IEqualityComparer<Object> {
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
