/*
 * Back control: once DataManager finishes loading, a touch resets the camera's lower limit,
 * switches to the title scene and plays a sound.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 戻るボタンを管理するクラス
/// </summary>
public class BackButton : MonoBehaviour {
	// DataManager
	DataManager DM;
	// SoundManager
	SoundManager SM;
	// ターゲットにするシーン名
	private string nextScene = "TitleScene";
	private bool isUpdate = false;

	void Start() {
		DM = DataManager.Instance;
		SM = SoundManager.Instance;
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
		// A live object named after the target scene means that scene is already shown, so a
		// repeat touch does nothing.
		if (GameObject.Find(nextScene)) {return;}
		// カメラの移動
		MainCameraSetting.Instance.ChangeLimitBottom(0f);
		// シーンの生成
		SceneCreator.Instance.CreateDirectories(nextScene, 1);

		SM.PlaySE(1);
	}
}
