/*
 * Returns from a paused stage to the title: it restarts the pause manager, resets the camera's
 * bottom limit, builds the title scene, and removes the player and any counter.
 */
using UnityEngine;

public class StopBackButton : MonoBehaviour {
    StageManager SM;
    string nextScene = "TitleScene";

    void Start () {
        SM = StageManager.Instance;
    }

    void OnTouch() {
        // A GameObject named TitleScene means the title already exists, so repeat taps do nothing.
        if (GameObject.Find(nextScene)) {
            return;
        }

		StopButtonManager.Instance.ReStart ();

		MainCameraSetting.Instance.ChangeLimitBottom (0f);
        SceneCreator.Instance.CreateDirectories(nextScene, 1);
        Destroy(SM.nowPlayer);

        if (GameObject.Find("counter") != null) {
            Destroy(GameObject.Find("counter"));
        }
		SoundManager.Instance.PlaySE (SoundManager.SE.Tap);
		SoundManager.Instance.PlayBGM (SoundManager.BGM.Title);
    }
}
