using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part: sets the data folders, registers the opening scene "Title" and runs the frame
/// loop on the commands read from standard input. Usage: Example.exe PERSISTENT_DATA_FOLDER
/// </summary>
public static class Program {
	public static int Main(string[] args) {
		if (args.Length < 1) {
			Console.Error.WriteLine("usage: Example.exe PERSISTENT_DATA_FOLDER  (commands on standard input)");
			return 2;
		}
		Application.dataPath = Path.GetFullPath("Assets");
		Application.persistentDataPath = Path.GetFullPath(args[0]);
		Host.RealTime = true;
		Host.RegisterScene("Title", BuildTitle);
		Application.LoadLevel("Title");
		Host.Run(Console.In);
		return 0;
	}

	/// <summary>What the opening scene file held: SceneCreator, the inactive ad banner, and the
	/// ServerManager whose inactive child Init builds the game once the config request ends.</summary>
	public static void BuildTitle() {
		new GameObject("SceneCreator").AddComponent<SceneCreator>();

		GameObject ad = new GameObject("AdBanner");
		ad.SetActive(false);
		ad.AddComponent<AD_AdMob>();

		GameObject server = new GameObject("ServerManager");
		server.SetActive(false);
		server.AddComponent<ServerManager>().AdBannerObj = ad;
		GameObject init = new GameObject("Init");
		init.SetActive(false);
		init.AddComponent<Init>();
		init.transform.parent = server.transform;
		server.SetActive(true);
	}
}
