/*
 * Returns to the title unless an object named "TitleScene" already exists. It closes the popup,
 * destroys the player and switches sound, but unlike ClearScreen this button is not destroyed.
 */
using UnityEngine;

public class PopupTitleButton : MonoBehaviour {

	StageManager SM;
	string nextScene = "TitleScene";

	// Use this for initialization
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

	}
}
