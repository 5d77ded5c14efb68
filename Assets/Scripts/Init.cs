/*
 * Startup object that initializes Global, runs at 30 fps without vsync, builds the title scene and
 * then destroys itself.
 */
using UnityEngine;
using VelriNex;

/// <summary>
/// ゲーム起動時の処理
/// </summary>
public class Init : MonoBehaviour {
	private string startScene = "TitleScene";

	void Awake() {
		Global.Init();
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 30;

		SceneCreator.Instance.CreateDirectories(startScene);
		Destroy(gameObject);
	}
}
