/*
 * Toggles pause on touch. The first touch spawns the filter and back button copies under this
 * object's parent and freezes time. The next touch, or a direct ReStart call, resumes time and
 * destroys the copies.
 */
using UnityEngine;

public class StopButtonManager : SMonoBehaviour<StopButtonManager> {
	public bool isStop;
	public GameObject Filter;
	public GameObject BackButton;
	public GameObject filter;
	public GameObject backButton;
	
	void Start(){
		isStop = false;
	}
	
	void OnTouch(){
		if (!isStop) {
			filter=Instantiate(Filter) as GameObject;
			filter.transform.parent=transform.parent;
			filter.SetActive (true);

			backButton=Instantiate(BackButton) as GameObject;
			backButton.transform.parent=transform.parent;
			backButton.SetActive (true);

			isStop=true;
			// A timeScale of 0 stops scaled time until ReStart sets it back to 1.
			Time.timeScale=0;

			SoundManager.Instance.PlaySE (SoundManager.SE.Tap);
		}else{
			ReStart();
			SoundManager.Instance.PlaySE (1);
		}
	}
	public void ReStart(){
		isStop=false;
		Time.timeScale=1;
		if(filter!=null)
		{
			Destroy(filter);
		}
		if(backButton!=null)
			Destroy(backButton);
	}
}
