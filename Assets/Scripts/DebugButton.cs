using UnityEngine;

public class DebugButton : MonoBehaviour {
	private StageManager SM;

	// Use this for initialization
	void Start () {
		SM = StageManager.Instance;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnTouch(){
		// SM is set in Start, so a touch before Start runs would hit a null reference.
		SM.OnDebug ();
	}
}
