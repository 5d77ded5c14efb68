/*
 * Singleton that builds a scene's object tree from a text list of prefab paths under Resources.
 * Each folder becomes an empty GameObject and each prefab is instantiated inside it.
 * CreateDirectories builds CommonScene once and reuses cached scenes. Depending on mode, it keeps,
 * destroys, or caches and hides the scene it replaces.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using VelriNex;

/// <summary>
/// アセットからプレハブを読み込みオブジェクト生成を行うクラス
/// </summary>
/// 
public class SceneCreator : SMonoBehaviour<SceneCreator> {

	// -- 共通設定の変数 -- //
	public GameObject nowScene;
	public TextAsset dirList;
	private Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

	/// <summary>
	/// ディレクトリベースでオブジェクト生成を行います。
	/// 
	/// ディレクトリ構造
	/// (371) "GameScene/Common/Failure_Block/blockStamp1.prefab"
	/// (372) "GameScene/Common/Failure_Block/blockStamp2.prefab"
	///
	/// この引数に"GameScene"を指定すると、
	/// 指定した"GameScene"ディレクトリの直下にオブジェクトが生成されます
	/// 
	/// 生成前のオブジェクトの親：
	/// 
	///     not mother heierarchy yet...
	/// 
	/// 生成後のオブジェクトの親：
	/// 
	///     GameScene
	///     ├ (371)
	///     └ (372)
	/// 
	/// </summary>
	/// <param name="scene">生成するディレクトリ</param>
	public void CreateDirectories(string scene, int mode= 0) {
		// Requesting the current scene does nothing.
		if (nowScene != null && nowScene.name == scene) {
			return;
		}
		if (dirList == null) {
			dirList = Resources.Load("DataFile/HierarchyList") as TextAsset;
		}
		Debug.Log(dirList);

		GameObject formerScene = nowScene;

		//コモンシーンの読み込み
		if (GameObject.Find("CommonScene") == null) {
			GameObject commonScene = new GameObject();
			commonScene.name = "CommonScene";
			CreateDirectories_("CommonScene", commonScene, dirList.text.Split("\n"[0]));
		}
		// Cached scenes are reactivated rather than rebuilt, so their objects keep their state.
		if (!cache.ContainsKey(scene)) {
			GameObject newScene = new GameObject();		
			newScene.name = scene;
			CreateDirectories_(scene, newScene, dirList.text.Split("\n"[0]));
			nowScene = newScene;
		} else {
			cache[scene].SetActive(true);
			nowScene = cache[scene];
		}
		
		// Mode 0 leaves the old scene active beside the new one. Mode 2 destroys it. Mode 1 hides
		// it and caches it by name for reuse.
		if (mode == 0) {}
		else if (mode == 2)
			Destroy(formerScene);
		else if (mode == 1) {
			if (!cache.ContainsKey(formerScene.name)) {
				cache.Add(formerScene.name, formerScene);
			}
			formerScene.SetActive(false);
		}
	}
	private void CreateDirectories_(string dir, GameObject parent, string[] fileList, string relativePath = "") {
		if (relativePath == string.Empty) {
			relativePath = dir;
		}
		List<string> fileNames = new List<string>(); // ファイル名のみのリストは別に用意
		List<string> subPaths = new List<string>(); // 上位ディレクトリのパスを切ったリスト
		// Entries containing dir + "/" are kept with that text removed. Only entries with no slash
		// left reach fileNames, so a folder is recursed into only if the list also has a line for
		// the folder itself.
		foreach (string element in fileList) {
			// 検索ディレクトリの絶対ディレクトリが含まれていた場合だけ追加
			if (element.IndexOf(dir + "/") != -1) {
				string subPath = element.Replace(dir + "/", string.Empty);
				subPaths.Add(subPath);
				// 余計なパスが含まれていない場合はファイル名だけのリストに保存
				if (subPath.IndexOf("/") == -1) {
					fileNames.Add(subPath);
				}
			}
		}

		foreach(string fName in fileNames) {
			if (fName.IndexOf("/") == -1 && fName.IndexOf(".prefab") >= 0) {
				// The Resources path drops the extension. relativePath carries the whole folder
				// chain, so nested prefabs load from paths such as "GameScene/Common/a".
				string path = relativePath + "/" + fName.Replace(".prefab", string.Empty);
				Debug.Log(path);
				GameObject prefab = (GameObject)Resources.Load(path);
				GameObject instance = (GameObject)(UnityEngine.Object.Instantiate(prefab));
				instance.transform.parent = parent.transform;
				instance.name = Path.GetFileNameWithoutExtension(path);
			} else {
				Debug.Log(fName);
				GameObject folder = new GameObject();
				folder.transform.parent = parent.transform;
				folder.name = fName;
				// The recursion passes the already shortened paths, so the child level strips its
				// own folder name next.
				CreateDirectories_(fName, folder, subPaths.ToArray(), relativePath + "/" + fName);
			}
		}
	}
}
