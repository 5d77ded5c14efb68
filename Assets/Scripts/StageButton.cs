/*
 * Stage button on the select screen. Once data has loaded, a touch records the stage key and
 * switches to the game scene. If a game scene is already running, it resets the stage and player,
 * then starts the BGM.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// セレクト内のステージボタンを操作する
/// </summary>
public class StageButton : MonoBehaviour {
	// DataManager
	DataManager DM;
	// ターゲットにするシーン名
	private string nextScene = "GameScene";
	private bool isUpdate = false;

	void Start() {
		DM = DataManager.Instance;
		StartCoroutine(Init());
	}

	private IEnumerator Init() {
		while (!DM.isLoadedAll) {
			yield return new WaitForSeconds(0.1f);
		}
		isUpdate = true;
	}

	/// <summary>画像をタッチすると動作するメソッド</summary>
	private void OnTouch() {
		if (!isUpdate) {return;}
		if (GameObject.Find(nextScene)) {return;}
		// コライダーの除去
		MainCameraSetting.Instance.ChangeLimitBottom(0f);
		GameObject.Find("WhiteBoard").GetComponent<BoxCollider2D>().isTrigger = true;
		// The parent's name is used as the stage key; StageSelectManager names each button
		// instance after its table key.
		DM.StageKey = transform.parent.name;
		// シーンの生成
		SceneCreator.Instance.CreateDirectories(nextScene, 1);
		SoundManager.Instance.PlaySE(SoundManager.SE.Tap);
		if (DM.isOnGameScene) {
			// Stageの初期化
			StageManager SCM = StageManager.Instance;
			SCM.InitStage(false);
			SCM.InitPlayer();
			Debug.Log("StageButtonのInitStage");
		}
		// BGMの再生
		SoundManager.Instance.PlayBGM(1);
	}
}
