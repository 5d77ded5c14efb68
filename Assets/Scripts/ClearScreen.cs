/*
 * When touched, returns to the title scene. The GameObject.Find guard stops a second build while
 * the title scene exists. Otherwise it closes the parent popup, removes the player, switches sound
 * and destroys itself.
 */
using UnityEngine;

public class ClearScreen : MonoBehaviour {

	StageManager SM;
	string nextScene = "TitleScene";

	void Start () {
		SM = StageManager.Instance;
	}
	
	void OnTouch()
	{
		if(GameObject.Find(nextScene)) return;
		
		MainCameraSetting.Instance.ChangeLimitBottom(0);
		SceneCreator.Instance.CreateDirectories(nextScene, 1);

		gameObject.transform.parent.SendMessage("OnClose");
		Destroy(SM.nowPlayer);
		
		SoundManager.Instance.PlaySE(SoundManager.SE.Tap);
		SoundManager.Instance.PlayBGM(SoundManager.BGM.Title);	
		
		Destroy(gameObject);
		
	}
}
