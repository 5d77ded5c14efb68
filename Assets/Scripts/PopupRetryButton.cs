/*
 * Touching resets stage and player through StageManager, closes the parent popup and plays the tap
 * sound.
 */
using UnityEngine;

public class PopupRetryButton : MonoBehaviour {

	StageManager SM;

	void Start () {
		SM = StageManager.Instance;
	}

	void OnTouch()
	{
		SM.InitStage(true);
		SM.InitPlayer();
		
		gameObject.transform.parent.SendMessage("OnClose");
		
		SoundManager.Instance.PlaySE(SoundManager.SE.Tap);
	}
}
