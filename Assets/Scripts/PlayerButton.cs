/*
 * Maps one on-screen control, found by its GameObject name, onto PlayerButtonManager. Keys a and s
 * forward left and right every frame they are held, z forwards jump once per press, and touch
 * callbacks do the same and light the button. The pressed sprite shows only in frames where a
 * touch callback ran before Update.
 */
using UnityEngine;

public class PlayerButton : MonoBehaviour {
    PlayerButtonManager PM;
    public Sprite OffSprite;
    public Sprite OnSprite;
    bool isTouching;
    void Start () {
        PM = PlayerButtonManager.Instance;
	}

    void Update() {

        // Each key is forwarded by its own button only, so a key sends one call per frame.
        if (Input.GetKey("a") && gameObject.name == "LeftButton") {
            PM.OnLeftButton();
        }

        if (Input.GetKey("s") && gameObject.name == "RightButton") {
            PM.OnRightButton();
        }

        if (Input.GetKeyDown("z") && gameObject.name == "JumpButton") {
            PM.OnJumpButton();
        }	

		if(isTouching){
			GetComponent<SpriteRenderer>().sprite = OnSprite;
		}else{
			GetComponent<SpriteRenderer>().sprite = OffSprite;
		}
		// Cleared every frame, so the On sprite needs a touch call each frame; keys never set it.
		isTouching = false;
    }

    public void OnTouching() {
        if (gameObject.name == "LeftButton") {
            PM.OnLeftButton();
        }else if(gameObject.name == "RightButton"){
			PM.OnRightButton();
        }

        isTouching = true;
    }

	public void OnTouch(){
		if (gameObject.name == "JumpButton") {
			PM.OnJumpButton ();

			isTouching = true;
		}
	}

}
