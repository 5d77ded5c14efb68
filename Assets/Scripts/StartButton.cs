/*
 * Title-screen button that waits until all data is loaded, then starts the title music and accepts
 * taps that lower the camera limit and build the next scene.
 */
using UnityEngine;
using System.Collections;

public class StartButton : MonoBehaviour {

	private DataManager DM;
	private SoundManager SM;
	private bool isUpdate;

	private string nextScene = "SelectScene";

	// Use this for initialization
	void Start () {

		DM = DataManager.Instance;
		SM = SoundManager.Instance;

		StartCoroutine (Init ());
	}

	private IEnumerator Init (){
		while (!DM.isLoadedAll) {
			yield return new WaitForSeconds (0.1f);
		}
		SM.PlayBGM (SoundManager.BGM.Title);
		isUpdate = true;
	}

	private void OnTouch(){
		if (!isUpdate) {
			return;
		}

	    // A repeated tap is ignored while the next scene's object already exists.
	    if (GameObject.Find (nextScene)) {
			return;
		}

        // 幕を下す
        MainCameraSetting.Instance.ChangeLimitBottom(-400f);

		SceneCreator.Instance.CreateDirectories (nextScene, 1);

		SM.PlaySE (SoundManager.SE.Tap);
	}

}
