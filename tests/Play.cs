using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using VelriNex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the start does (the opening scene "Title") and drives it with the
/// commands a user types.</summary>
static class Play {
	public static readonly string Root = FindRoot();
	public static StringWriter Log = new StringWriter();
	public static string SaveDir;

	static string FindRoot() {
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.csproj"))) dir = Path.GetDirectoryName(dir);
		return dir;
	}

	static Play() {
		WebRequest.DefaultWebProxy = null;
		Application.dataPath = Path.Combine(Root, "Assets");
		Host.RegisterScene("Title", Program.BuildTitle);
	}

	/// <summary>A fresh world and save folder; the config request goes to url (a closed loopback
	/// port when none is given) and the game runs in real time until Init has built the title, then
	/// five frames more unless settle is false.</summary>
	public static void Start(string saveDir = null, string url = null, bool settle = true) {
		Host.Reset();
		ServerManager.instance = null;
		Global.immortal = false;
		UnityEngine.Random.seed = 7;
		// No 9 in the folder name: GetSprite treats a path holding "999" apart.
		SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N").Replace('9', '8'));
		Application.persistentDataPath = SaveDir;
		App.confPath = string.Empty;
		Server.SetBind();
		Server.AMS_DOWNLOAD = url ?? "http://127.0.0.1:9/spapp_gp/download.php";
		Log = new StringWriter();
		Host.Out = Log;
		Application.LoadLevel("Title");
		Host.RealTime = true;
		for (int i = 0; i < 300 && GameObject.Find("TitleScene") == null; i++) Host.Frame();
		Host.RealTime = false;
		if (settle) Run("wait 5");
	}

	public static void Run(params string[] commands) {
		foreach (string c in commands) Host.Execute(c);
	}

	/// <summary>Title, select, the stage button at list row `row` (0 for Stage1), explain popup
	/// closed and the countdown run out.</summary>
	public static void EnterStage(int row = 0, bool countdown = true) {
		Run("tap 240 500", "wait 5", "tap 240 " + (100 + 100 * row), "wait 5");
		if (countdown) Run("tap 240 400", "wait 95");
	}

	public static GameObject Find(string name) { return GameObject.Find(name); }
	public static DataManager DM { get { return DataManager.Instance; } }
	public static StageManager SM { get { return StageManager.Instance; } }
	public static GameObject Player { get { return Find("player"); } }

	public static void Clean() {
		Assert.DoesNotContain("Exception:", Log.ToString());
	}

	/// <summary>Start with the config server stand-in on a free loopback port, serving conf from a
	/// copy of its folder.</summary>
	public static void StartWithServer(string conf) {
		string dir = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "files"));
		File.Copy(Path.Combine(Root, "stubs", "server", "server.py"), Path.Combine(dir, "server.py"));
		File.WriteAllText(Path.Combine(dir, "files", "conf.txt"), conf);
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		using (Process p = Process.Start(new ProcessStartInfo("python3", "server.py " + port) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true })) {
			for (int i = 0; i < 100; i++) {
				try {
					using (new TcpClient("127.0.0.1", port)) break;
				} catch (SocketException) {
					Thread.Sleep(50);
				}
			}
			try {
				Start(null, "http://127.0.0.1:" + port + "/spapp_gp/download.php");
			} finally {
				p.Kill();
			}
		}
	}
}
