/*
 * Singleton that loads the stage table from a CSV resource, builds each stage's status from a
 * server flag or saved user data, and writes the statuses back on quit and pause. A coroutine
 * waits until the load counter reaches its target, reads the interstitial count from the server,
 * then sets isLoadedAll. TableStageAt and StageStatus return real data only after that flag is
 * set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using VelriNex;

/// <summary>
/// データ（ゲームの進行状況やデータベース、ゲームデータ）を管理するシングルトン・クラス
/// </summary>
public class DataManager : SMonoBehaviour<DataManager> {
	// セーブデータのsaveKeyに連結される文字列
	private const string KEY_STAGESTATUS = "StageStatus";
	// CSV読み込みのターゲットの数
	private const int targetLoadNum = 1;

	#region システム情報
	public int STAGENUM;
	public float blockInterval;
	public float time;
	public float blockSpeed;
	public float speed;
	public float jump;
	public bool isOnGameScene;
	#endregion

	/// <summary>広告メソッドを呼ぶためのクラス</summary>
	AD_AdMob AM;
	/// <summary>全てのデータとアセットがロードされたらtrue</summary>
	public bool isLoadedAll = false;
	/// <summary>生成アセットの読み込み状況</summary>
	private int loadProgress = 0;
	#region データ変数
		/// <summary>ステージのキー参照用の変数</summary>
		public string StageKey = string.Empty;
		public Dictionary<string, string[]> tableStage = null;
		private Dictionary<string, string> stageStatus;
		public int Server_InterstitialCount = 2;
	#endregion

	#region パス情報
		private string path = "DataFile/DB/";
	#endregion

	/// <summary>インスタンス生成時の初期処理</summary>
	void Awake() {
		User.Init();
		LoadTableStage();
		// loadStatusのチェックする非同期メソッドを起動。
		StartCoroutine(CheckLoadStatus());
	}

	/// <summary>アプリ終了時に呼ばれる</summary>
	void OnApplicationQuit() {
		SaveSaveData();
		User.Save();
		Debug.Log("お疲れさまでした");
	}

	void OnApplicationPause(bool pauseStatus) {
		SaveSaveData();
		User.Save();
	}

	/// <summary>
	/// ゲームの進行状況のデータをセーブデータに保存する
	/// </summary>
	private void SaveSaveData() {
		//テーブルステージの各ステージの状態を保存する
		foreach (KeyValuePair<string, string[]> data in tableStage) {
			// StageStatus yields null until isLoadedAll is set. Each entry is saved under the
			// stage key followed by KEY_STAGESTATUS.
			User.SetData(data.Key + KEY_STAGESTATUS, StageStatus[data.Key]);
		}
	}

	/// <summary>
	/// ロード状態によって、isLoadedを変えてやるロジック
	/// </summary>
	IEnumerator CheckLoadStatus() {
		isLoadedAll = false;
		// LoadTableStage runs synchronously in Awake before this coroutine starts. With
		// targetLoadNum at 1, the counter is normally already 1 and the loop is skipped.
		while (loadProgress != targetLoadNum) {
			yield return new WaitForSeconds(0.1f);
			Debug.Log("progress:" + (decimal)loadProgress / targetLoadNum * 100 + "%");
		}
		int cnt = 5;
		int parsed;
		// A missing or non-numeric value keeps the default of 5.
		if (Int32.TryParse(Server.GetBind("interstitial_cnt"), out parsed)) {
			cnt = parsed;
		}
		Server_InterstitialCount = cnt;

		isLoadedAll = true;
	}

	public string[] TableStageAt(string key) {
		if (isLoadedAll) {
			if (tableStage.ContainsKey(key)) {
				return tableStage[key];
			}
		} else {
			Debug.Log("isLoadedAll = false");
		}
		// Unknown keys, and any call made before loading finishes, get a one-element array whose
		// only entry is null.
		return new string[1];
	}

	public Dictionary<string, string> StageStatus {
		get {
			if (isLoadedAll) {
				return stageStatus;
			} else {
				Debug.Log("isLoadedAll = false");
				return null;
			}
		}
	}

	/// <summary>DBファイルを元に、ステージのデータをロードする</summary>
	private void LoadTableStage() {
		TextAsset stage = Resources.Load(path + "tableStage") as TextAsset;
		tableStage = GetParseCheckedCSV(stage.text, 1, 8);
		stageStatus = new Dictionary<string, string>();
		string v;
		foreach (KeyValuePair<string, string[]> x in tableStage) {
			v = x.Key + KEY_STAGESTATUS;
			// When the server flag is_clearstage is "1", every stage is marked cleared and saved
			// data is ignored. Otherwise a saved status wins, and stages without one start as
			// empty strings.
			if (Server.GetBind("is_clearstage") == "1") {
				stageStatus.Add(x.Key, "1");
			} else if (User.HasKey(v)) {
				stageStatus.Add(x.Key, User.GetData(v));
			} else {
				stageStatus.Add(x.Key, string.Empty);
			}
		}
		STAGENUM = tableStage.Count;
		Debug.Log("Success LoadTableProd!!");
		loadProgress++;
	}

	/// <summary>
	/// 読み込んだcsvを解析する
	/// </summary>
	/// <param name="con">ロードしたデータ</param>
	/// <param name="skipline">スキップする行数</param>
	/// <param name="needCellLength">必要な行の長さ</param>
	public Dictionary<string,string[]> GetParseCheckedCSV(string con, int skipline, int needCellLength) {
		int cnt = 0;
		// The split is on newline only, so a carriage return stays at the end of a row's last
		// cell.
		string[] lines = con.Split("\n"[0]);
		Dictionary<string, string[]> dict = new Dictionary<string, string[]>();
		foreach (string x in lines) {
			// cnt grows only while it differs from skipline, so the first skipline lines are
			// dropped and every later line is parsed.
			if (cnt != skipline) {
				cnt++;
				continue;
			}
			if (x == string.Empty) {continue;}
			string[] data = x.Split(","[0]);
			if (data[0] == string.Empty) {continue;}
			// Rows with an empty first cell, or a key already seen, are ignored, so the first row
			// for a key wins.
			if (dict.ContainsKey(data[0])) {continue;}
			string lst = x.Replace('\\', "\n"[0]);
			// Short rows are padded with commas. A 5-cell row with needCellLength 8 gets 3 commas
			// and splits into 8 cells, the last three empty. Longer rows stay as they are.
			int diff = needCellLength - data.Length;
			for (int i = 0; i < diff; i++) {
				lst += ",";
			}
			dict.Add(data[0], lst.Split(","[0]));
		}
		return dict;
	}
}
