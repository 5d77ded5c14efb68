/*
 * Removes the sprite on touch, so the renderer draws nothing afterwards.
 */
using UnityEngine;

public class TouchPreStageBG : MonoBehaviour {

	void OnTouch(){
		GetComponent<SpriteRenderer>().sprite = null;
    }
}
