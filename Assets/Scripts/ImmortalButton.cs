/*
 * Toggles the shared Global.immortal flag on touch and shows its state on the sprite: full opacity
 * when on, half opacity when off.
 */
using UnityEngine;
using VelriNex;

public class ImmortalButton : MonoBehaviour {

	private SpriteRenderer sr;
	// Use this for initialization
	void Start () {
		sr=GetComponent<SpriteRenderer> ();
		sr.color = new Color (1, 1, 1, Global.immortal ? 1F : 0.5F);
	}

	void OnTouch(){
		if (Global.immortal==false) {
			Global.immortal = true;
			sr.color=new Color(1,1,1);
		} else {
			Global.immortal=false;
			sr.color= new Color(1,1,1,0.5f);
		}
		
	}
}
