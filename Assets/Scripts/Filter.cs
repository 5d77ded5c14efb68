/*
 * Closes the parent popup and calls StageManager.OnCount on touch. Touches do nothing until
 * DataManager reports all data loaded, or when the popup has buttons.
 */
using UnityEngine;
using System.Collections;

public class Filter : MonoBehaviour {

	DataManager DM;
	StageManager SM;

	bool isUpdate;

	void Start () {
		DM = DataManager.Instance;
		SM = StageManager.Instance;
		StartCoroutine(Init());
	}

	IEnumerator Init()
	{
		// Polls every 0.1 seconds; isUpdate stays false if loading never completes.
		while(!DM.isLoadedAll) {
			yield return new WaitForSeconds(0.1f);
		}
		isUpdate = true;
	}
	
	void OnTouch()
	{
		if(!isUpdate) return;
		if(gameObject.transform.parent.GetComponent<PopupInit>().isOnButton) return;
		
		gameObject.transform.parent.SendMessage("OnClose");
		SM.OnCount();	
	}
}
