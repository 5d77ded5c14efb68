// Stand-in for the Unity engine's Resources and TextAsset: loads from Application.dataPath +
// "/Resources/": TextAsset from .txt/.csv, Sprite from .png (size from the PNG header), AudioClip
// from .wav, and GameObject from a .prefab written in this stand-in's own plain-text format:
//
//   - Name tag=MainCamera layer=Block active=0 pos=x,y,z               an object (tabs nest it)
//   	TypeName field=value field.sub=value ...                          a component of the object above
//   	- Child ...                                                       a child object
//
// Values: numbers, 0/1 or true/false, "quoted text", x,y[,z] for vectors, a,b for
// arrays, @Resources/path for another resource, #Child/Path for an object in the same prefab.
// A missing resource loads as null. A loaded prefab is an asset: it gets no messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine {
	public class TextAsset : Object {
		public string text = string.Empty;
		public override string ToString() { return text; }
	}

	public static class Resources {
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<Type, string[]> extensions = new Dictionary<Type, string[]> {
			{ typeof(GameObject), new[] { ".prefab" } }, { typeof(TextAsset), new[] { ".txt", ".csv" } },
			{ typeof(Sprite), new[] { ".png" } }, { typeof(AudioClip), new[] { ".wav" } },
		};

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type) {
			foreach (KeyValuePair<Type, string[]> kind in extensions) {
				if (!type.IsAssignableFrom(kind.Key)) continue;
				foreach (string ext in kind.Value) {
					// Only the single folder Application.dataPath/Resources is searched, unlike
					// Unity, which serves assets from every folder named Resources in the project.
					string file = Application.dataPath + "/Resources/" + path + ext;
					Object o;
					if (cache.TryGetValue(file, out o)) return o;
					if (!File.Exists(file)) continue;
					o = Read(file, kind.Key);
					o.name = Path.GetFileNameWithoutExtension(file);
					cache[file] = o;
					return o;
				}
			}
			return null;
		}

		static Object Read(string file, Type type) {
			if (type == typeof(TextAsset)) return new TextAsset { text = File.ReadAllText(file) };
			// The clip carries no audio data here, unlike Unity, where a clip loaded from a .wav
			// holds the file's samples and length.
			if (type == typeof(AudioClip)) return new AudioClip();
			// Any .png loads as a sprite pivoted at its centre, unlike Unity, where Load<Sprite>
			// gives null unless the image was imported as a sprite.
			if (type == typeof(Sprite)) {
				Texture2D tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
				tex.LoadImage(File.ReadAllBytes(file));
				tex.name = Path.GetFileNameWithoutExtension(file);
				return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}
			World.loadingAsset = true;
			try {
				return Prefab.Parse(File.ReadAllLines(file), file);
			} finally {
				World.loadingAsset = false;
			}
		}
	}

	internal static class Prefab {
		static readonly Regex pair = new Regex("([\\w.]+)=(\"[^\"]*\"|\\S+)");

		internal static GameObject Parse(string[] lines, string file) {
			List<GameObject> stack = new List<GameObject>();
			List<Action<GameObject>> links = new List<Action<GameObject>>();
			foreach (string raw in lines) {
				string line = raw.TrimStart('\t');
				int depth = raw.Length - line.Length;
				if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
				if (line.StartsWith("- ")) {
					string[] words = line.Substring(2).Split(' ');
					GameObject go = new GameObject(words[0]);
					if (depth > 0) go.transform.SetParentLocal(stack[depth - 1].transform);
					if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
					stack.Add(go);
					foreach (Match m in pair.Matches(line)) SetObjectValue(go, m.Groups[1].Value, m.Groups[2].Value);
					continue;
				}
				string typeName = line.Split(' ')[0];
				GameObject owner = stack[depth - 1];
				Component c = owner.AddComponent(FindType(typeName, file));
				foreach (Match m in pair.Matches(line.Substring(typeName.Length))) Assign(c, m.Groups[1].Value, m.Groups[2].Value.Trim('"'), links);
			}
			foreach (Action<GameObject> link in links) link(stack[0]);
			return stack[0];
		}

		static void SetObjectValue(GameObject go, string key, string value) {
			if (key == "tag") go.tag = value;
			else if (key == "layer") go.layer = LayerMask.NameToLayer(value);
			else if (key == "active") go.activeSelfFlag = value == "1" || value == "true";
			else if (key == "pos") go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3));
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		static Type FindType(string name, string file) {
			Type known;
			if (types.TryGetValue(name, out known)) return known;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t;
				try {
					t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
				} catch (ReflectionTypeLoadException) {
					continue;
				}
				if (t != null) return types[name] = t;
			}
			throw new InvalidDataException(file + ": no component type " + name);
		}

		/// <summary>Sets a field or property by name; "a.b" reaches into a serializable class.</summary>
		static void Assign(object target, string key, string value, List<Action<GameObject>> links) {
			int dot = key.IndexOf('.');
			if (dot > 0) {
				Assign(Member(target, key.Substring(0, dot)).Item2(), key.Substring(dot + 1), value, links);
				return;
			}
			Tuple<Type, Func<object>, Action<object>> m = Member(target, key);
			if (value.StartsWith("#")) {
				links.Add(root => m.Item3(Inside(root, value.Substring(1), m.Item1)));
				return;
			}
			m.Item3(Convert(value, m.Item1));
		}

		static Tuple<Type, Func<object>, Action<object>> Member(object target, string name) {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			FieldInfo f = target.GetType().GetField(name, flags);
			if (f != null) return Tuple.Create<Type, Func<object>, Action<object>>(f.FieldType, () => f.GetValue(target), v => f.SetValue(target, v));
			PropertyInfo p = target.GetType().GetProperty(name, flags);
			if (p == null) throw new InvalidDataException("no member " + name + " on " + target.GetType().Name);
			return Tuple.Create<Type, Func<object>, Action<object>>(p.PropertyType, () => p.GetValue(target, null), v => p.SetValue(target, v, null));
		}

		static object Inside(GameObject root, string path, Type type) {
			Transform t = root.transform;
			foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) t = t.Find(part);
			return type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(type);
		}

		static object Convert(string value, Type type) {
			CultureInfo c = CultureInfo.InvariantCulture;
			if (type.IsArray) {
				string[] parts = value.Split(',');
				Array a = Array.CreateInstance(type.GetElementType(), parts.Length);
				for (int i = 0; i < parts.Length; i++) a.SetValue(Convert(parts[i], type.GetElementType()), i);
				return a;
			}
			if (value.StartsWith("@")) return Resources.Load(value.Substring(1), type);
			if (type == typeof(string)) return value;
			if (type == typeof(bool)) return value == "1" || value == "true";
			float[] n = value.Split(',').Select(s => float.Parse(s, c)).ToArray();
			if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
			if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
			return System.Convert.ChangeType(value, type, c);
		}
	}
}
