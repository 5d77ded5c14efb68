/*
 * Runs each round of a stage. InitStage clears every child and copies the round's time, block
 * interval and block speed from the stage table into DataManager. It then shows the explanation
 * popup or, on retry, starts the countdown at once. Update runs the countdown, then subtracts
 * frame time from DM.time and spawns a block whenever blockTimer reaches blockInterval. A round
 * ends once, by OnDead or by OnClear when time runs out; each stops the children by message and
 * shows a result popup, and the isDead and isClear flags halt Update.
 */
using UnityEngine;
using System.Collections.Generic;
using VelriNex;

/// <summary>
/// ステージの進行（説明、カウントダウン、ブロック生成、死亡、クリア）を管理するシングルトン・クラス
/// </summary>
public class StageManager : SMonoBehaviour<StageManager> {
	public bool isDead;
	public bool isClear;
	public GameObject nowPlayer;
	/// <summary>床の上端（画面上端からのピクセル）</summary>
	public float floarY;

	private DataManager DM;
	/// <summary>カウントダウンが終わりラウンド中ならtrue</summary>
	private bool isStart;
	private float blockTimer;
	private GameObject counter;
	private float countTime;

	private string playerPath = "GameScene/Player";
	private string popupPath = "CommonScene/Popup/Popup";
	private string popupClearPath = "GameScene/PopupClear";

	/// <summary>GameSceneを初めて生成したときだけ呼ばれる。2回目以降はStageButtonが初期化する</summary>
	void Start() {
		DataManager.Instance.isOnGameScene = true;
		InitStage(false);
		InitPlayer();
	}

	/// <summary>
	/// 前のラウンドを片付けてステージを初期化する。生成したブロック、破片、爆発、ポップアップ、カウンターはこのオブジェクトの子
	/// </summary>
	public void InitStage(bool isRetry) {
		DM = DataManager.Instance;
		foreach (Transform child in transform) {
			Destroy(child.gameObject);
		}
		counter = null;
		isDead = false;
		isClear = false;
		isStart = false;
		blockTimer = 0f;

		// 4: 耐える時間, 5: ブロックの間隔, 6: ブロックの速さ, 7: 説明文
		string[] row = DM.TableStageAt(DM.StageKey);
		// Cells 4 to 6 must parse as floats or this throws; cell 7 is read only when the
		// explanation popup is shown.
		DM.time = float.Parse(row[4]);
		DM.blockInterval = float.Parse(row[5]);
		DM.blockSpeed = float.Parse(row[6]);

		if (isRetry) {
			OnCount();
			return;
		}
		// 説明ポップアップ（ボタンなし）。Filterをタッチすると閉じてOnCountが呼ばれる
		ShowPopup(new string[] { row[1], row[7] }, true, false);
	}

	/// <summary>プレイヤーを作り直し、ボタンの操作対象にする</summary>
	public void InitPlayer() {
		if (nowPlayer != null) {
			Destroy(nowPlayer);
		}
		// 当たり判定は名前 "player" で見ている
		nowPlayer = Util.CreateGameObject(playerPath, "player", transform.parent);
		PlayerButtonManager.Instance.target = nowPlayer;
	}

	/// <summary>3, 2, 1 のカウントダウンを始める。終わるとラウンド開始</summary>
	public void OnCount() {
		counter = new GameObject("counter");
		counter.transform.parent = transform;
		counter.AddComponent<TextMesh>().text = "3";
		CommonSetting cs = counter.AddComponent<CommonSetting>();
		cs.x = 240f;
		cs.y = 400f;
		cs.z = -20f;
		countTime = 3f;
	}

	void Update() {
		if (counter != null) {
			countTime -= Time.deltaTime;
			if (countTime > 0f) {
				// Seconds are shown rounded up: 2.3 left shows 3, and 0.4 shows 1. At zero the
				// counter goes and, with no return, the round starts in that same frame.
				counter.GetComponent<TextMesh>().text = ((int)System.Math.Ceiling(countTime)).ToString();
				return;
			}
			Destroy(counter);
			counter = null;
			isStart = true;
		}
		if (!isStart || isDead || isClear) {
			return;
		}

		DM.time -= Time.deltaTime;
		// Surviving until the time runs out clears the round; the clamp keeps the time from
		// reading below zero.
		if (DM.time <= 0f) {
			DM.time = 0f;
			OnClear();
			return;
		}

		blockTimer += Time.deltaTime;
		if (blockTimer >= DM.blockInterval) {
			// Resetting to 0 drops the overshoot: with an interval of 1.0 and frames of 0.3 s the
			// timer reads 0.3, 0.6, 0.9, 1.2, so blocks come every 1.2 s.
			blockTimer = 0f;
			CreateBlock();
		}
	}

	/// <summary>GameScene/Block にある "StageKey_" で始まる非アクティブなテンプレートから1つ選んで生成する</summary>
	private void CreateBlock() {
		List<GameObject> templates = new List<GameObject>();
		foreach (Transform t in transform.parent.Find("Block")) {
			// The underscore keeps stage key 3 from picking a template such as 30_a; no match
			// means no block this time.
			if (t.name.StartsWith(DM.StageKey + "_")) {
				templates.Add(t.gameObject);
			}
		}
		if (templates.Count == 0) {
			return;
		}
		GameObject block = Instantiate(templates[Random.Range(0, templates.Count)]) as GameObject;
		block.transform.parent = transform;
		BlockManager bm = block.GetComponent<BlockManager>();
		bm.x = Random.Range(32f, 448f);
		// 物理で動くブロック（ステージ2）は初速を与える
		Rigidbody2D body = block.GetComponent<Rigidbody2D>();
		if (body != null && !body.isKinematic) {
			body.velocity = new Vector2(bm.vx, bm.vy);
		}
		block.SetActive(true);
	}

	private void ShowPopup(string[] param, bool isDead, bool button) {
		GameObject popup = Util.CreateGameObject(popupPath, "Popup", transform);
		popup.GetComponent<PopupInit>().OnPopupUpdate(param, isDead, button);
	}

	/// <summary>ブロック、破片、爆発を止める</summary>
	private void StopAll() {
		foreach (Transform child in transform) {
			child.gameObject.SendMessage("Stop", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnDead() {
		if (Global.immortal || isDead || isClear) {
			return;
		}
		isDead = true;
		StopAll();
		SoundManager.Instance.PlaySE(3);
		ShowPopup(new string[] { DM.TableStageAt(DM.StageKey)[1], DM.time.ToString("F") }, true, true);
	}

	private void OnClear() {
		isClear = true;
		StopAll();
		DM.StageStatus[DM.StageKey] = "1";
		SoundManager.Instance.PlaySE(5);

		List<string> keys = new List<string>(DM.tableStage.Keys);
		// The stage whose key is last in tableStage's key order counts as the final one and gets
		// the clear popup from Resources instead.
		if (DM.StageKey == keys[keys.Count - 1]) {
			// 最終ステージ: bt_PopupClear_back でエンディングへ（InputManager.TouchEasyConf）
			GameObject clear = Instantiate(Resources.Load(popupClearPath)) as GameObject;
			clear.transform.parent = transform;
			return;
		}
		ShowPopup(new string[] { DM.TableStageAt(DM.StageKey)[1], "CLEAR!" }, false, true);
	}

	/// <summary>デバッグボタン: ラウンドをクリアで終える</summary>
	public void OnDebug() {
		if (isDead || isClear) {
			return;
		}
		OnClear();
	}
}
