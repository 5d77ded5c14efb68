using UnityEngine;

public class ScrollAllowAnime : MonoBehaviour {
	private float timer;

	// Use this for initialization
	void Start () {
		timer = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// timer climbs 0 to 0.5 in about one second, so the scale shrinks from 1.1 to 0.6 and
		// snaps back.
		timer += Time.deltaTime / 2;
		if (timer > 0.5f) {
			timer = 0;
		}
		transform.localScale = new Vector3(1.1f - timer, 1.1f - timer,1);
		
	}
}
