// Stand-in for the Unity player as a host: the scenes the host registers, the frame loop driven by
// commands (wait, tap, hold, key, dump, pause, quit), and Time, Input, Debug, Application, Screen,
// QualitySettings and SystemInfo as the game reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace UnityEngine {
	public static class Host {
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		/// <summary>Paces frames at targetFrameRate in real time (the start); tests run unpaced.</summary>
		public static bool RealTime;
		public static TextWriter Out = Console.Out;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		internal static void LoadScene(string name) {
			World.Unload();
			Action build;
			if (scenes.TryGetValue(name, out build)) build();
			else Debug.LogError("Scene not registered: " + name);
		}

		/// <summary>Runs commands until quit or the end of the input.</summary>
		public static void Run(TextReader input) {
			string line;
			while ((line = input.ReadLine()) != null) {
				if (!Execute(line)) return;
			}
			Quit();
		}

		/// <summary>Runs one command line; false after quit.</summary>
		public static bool Execute(string line) {
			string[] a = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#")) return true;
			try {
				return Command(a);
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException) {
				Debug.LogError("Bad command: " + line);
				return true;
			}
		}

		static bool Command(string[] a) {
			switch (a[0]) {
			case "wait": Frames(Int(a, 1)); break;
			case "tap": Touch(Float(a, 1), Float(a, 2), 1, Float(a, 1), Float(a, 2)); break;
			case "hold": Touch(Float(a, 1), Float(a, 2), Int(a, 3), a.Length > 5 ? Float(a, 4) : Float(a, 1), a.Length > 5 ? Float(a, 5) : Float(a, 2)); break;
			case "key":
				Input.key = a[1];
				for (int i = 0; i < Int(a, 2); i++) { Frame(); Input.keyFrames++; }
				Input.key = null;
				Input.keyFrames = 0;
				break;
			case "dump": Out.Write(Dump()); Out.Flush(); break;
			case "pause":
				World.SendToAll("OnApplicationPause", true);
				World.SendToAll("OnApplicationPause", false);
				break;
			case "quit": Quit(); return false;
			default: Debug.LogError("Unknown command: " + string.Join(" ", a)); break;
			}
			return true;
		}

		static int Int(string[] a, int i) { return int.Parse(a[i], CultureInfo.InvariantCulture); }
		static float Float(string[] a, int i) { return float.Parse(a[i], CultureInfo.InvariantCulture); }

		/// <summary>A touch that begins at (x, y), moves to (x2, y2) over n frames and ends on the next.
		/// x, y are screen pixels from the top-left; Unity's touch positions count from the bottom.</summary>
		static void Touch(float x, float y, int n, float x2, float y2) {
			Vector2 last = new Vector2(x, Screen.height - y);
			for (int i = 0; i < n; i++) {
				float t = n > 1 ? i / (float)(n - 1) : 0f;
				Vector2 p = new Vector2(x + (x2 - x) * t, Screen.height - (y + (y2 - y) * t));
				TouchPhase phase = i == 0 ? TouchPhase.Began : (p == last ? TouchPhase.Stationary : TouchPhase.Moved);
				Input.touches = new[] { new Touch { position = p, phase = phase } };
				last = p;
				Frame();
			}
			Input.touches = new[] { new Touch { position = last, phase = TouchPhase.Ended } };
			Frame();
			Input.touches = new Touch[0];
		}

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Frame() {
			DateTime start = DateTime.UtcNow;
			World.Frame();
			if (!RealTime) return;
			double left = 1000.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30) - (DateTime.UtcNow - start).TotalMilliseconds;
			if (left > 0) Thread.Sleep((int)left);
		}

		public static void Quit() { World.SendToAll("OnApplicationQuit", null); }

		/// <summary>Every active object: path, world position, sprite and TextMesh text.</summary>
		public static string Dump() {
			StringBuilder sb = new StringBuilder();
			foreach (GameObject go in World.objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				string path = go.name;
				for (Transform p = go.transform.parent; p != null; p = p.parent) path = p.name + "/" + path;
				Vector3 v = go.transform.position;
				sb.Append(path).Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z));
				SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
				if (sr != null && sr.sprite != null) sb.Append(" sprite=").Append(sr.sprite.name);
				TextMesh tm = go.GetComponent<TextMesh>();
				if (tm != null) sb.Append(" text=\"").Append((tm.text ?? string.Empty).Replace("\n", "\\n")).Append('"');
				sb.Append('\n');
			}
			return sb.ToString();
		}

		/// <summary>Destroys the whole world and resets time, input and physics settings.</summary>
		public static void Reset() {
			World.Clear();
			Time.timeScale = 1f;
			Input.touches = new Touch[0];
			Input.key = null;
			Physics2D.Reset();
		}
	}

	public static class Time {
		public static float deltaTime;
		public static float timeScale = 1f;
		public static int frameCount;
	}

	public static class Debug {
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// Unity sends errors to its console and log file, while this stub writes them with an
		/// "Error: " prefix to Host.Out, the same writer that ordinary messages go to.
		/// </summary>
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception e) { Write("Exception: " + e); }
		static void Write(string s) {
			Host.Out.WriteLine(s);
			Host.Out.Flush();
		}
	}

	public static class Application {
		static string persistent;
		public static string dataPath = string.Empty;
		public static int targetFrameRate = -1;
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		public static string persistentDataPath {
			get { return persistent; }
			set {
				persistent = value;
				// Unlike Unity, where persistentDataPath is read-only and chosen by the player,
				// this stub lets the host set it and creates that folder each time it is set.
				Directory.CreateDirectory(value);
			}
		}
		/// <summary>No browser here: the URL is logged.</summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void LoadLevel(string name) { Host.LoadScene(name); }
	}

	public static class Screen {
		/// <summary>
		/// The screen is fixed at 480 by 800 pixels and can be changed here, while in Unity
		/// Screen.width and Screen.height are read-only and give the device's real resolution.
		/// </summary>
		public static int width = 480;
		public static int height = 800;
	}

	public static class QualitySettings {
		public static int vSyncCount;
	}

	public static class SystemInfo {
		/// <summary>Read from the machine's id, so it stays the same between runs.</summary>
		public static string deviceUniqueIdentifier {
			get {
				// Unity takes this id from the device, while this stub reads the machine id file
				// and falls back to the machine name when that file is missing or empty.
				string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				return id.Length > 0 ? id : Environment.MachineName;
			}
		}
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }
	public enum KeyCode { Escape = 27 }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		internal static Touch[] touches = new Touch[0];
		internal static string key;
		internal static int keyFrames;

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static Vector3 mousePosition { get { return touches.Length > 0 ? (Vector3)touches[0].position : Vector3.zero; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && touches.Length > 0 && touches[0].phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && touches.Length > 0 && touches[0].phase == TouchPhase.Ended; }
		public static bool GetKey(string name) { return key != null && key == name; }
		public static bool GetKey(KeyCode code) { return GetKey(code.ToString().ToLowerInvariant()); }
		public static bool GetKeyDown(string name) { return GetKey(name) && keyFrames == 0; }
	}
}
