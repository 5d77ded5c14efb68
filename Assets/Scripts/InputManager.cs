/*
 * Per-frame input singleton that reads the mouse in the editor, or up to two touches on Android or
 * iPhone, as parallel began, ended and position lists. Each Update raycasts 2D colliders at new
 * touches and sends OnTouch to whatever is hit. In SelectScene it scrolls the camera while the
 * WhiteBoard object is dragged, and it calls OnTouching on PlayerButton while a touch stays on
 * either player button. The list getters rebuild their lists on each call.
 */
using UnityEngine;
using System.Collections.Generic;
using VelriNex;

/// <summary>
/// 入力情報を操作し、入力を検知するシングルトン・クラス
/// </summary>
public class InputManager : SMonoBehaviour<InputManager> {
	/// <summary>Androidのエスケープキーでの終了</summary>
	private bool isLockEscape = false; 
	/// <summary>入力開始フラグのリスト</summary>
	public List<bool> isTouchBegan = null;
	/// <summary>入力終了フラグのリスト</summary>
	private List<bool> isTouchEnded = null;
	/// <summary>入力位置のリスト</summary>
	private List<Vector3> touchPosition = null;
	private List<bool> isTouchObject = null;
	private bool isTouching = false;
	private Vector3 startPos;
	public Vector3 deltaDir;
	/// <summary>
	/// dtime acts as a flag. Zero means the next frame records a new start position; non-zero means
	/// the next frame measures the drag from it.
	/// </summary>
	private float dtime;
	private RaycastHit2D hit;

	public string targetName = "WhiteBoard";
	public string touchingName1 = "LeftButton";
	public string touchingName2 = "RightButton";

	/// <summary>
	/// One held-button flag per touch slot; touches past the second are skipped.
	/// </summary>
	private bool[] isTouchingObject = new bool[2] {false, false};

	void Update() {
		Close();
		TouchObject();
		if (SceneCreator.Instance.nowScene.name == "SelectScene") {
			SlideObject();
		}
		TouchingObject();
	}

	public void Close() {
		if (Global.isIPhone) {
			return;
		}
		// While Escape is held the flag flips every frame, because a set flag sends the next frame
		// to the else branch. iPhone skips this entirely.
		if (Input.GetKey(KeyCode.Escape) && !isLockEscape) {
			isLockEscape = true;
		} else {
			isLockEscape = false;
		}
	}
	public void TouchEasyConf(GameObject obj){
		if (obj.name == "bt_PopupClear_back") {
			GameObject prefab = Resources.Load("GameScene/EndingScreen") as GameObject;
			GameObject instance = Instantiate(prefab) as GameObject;
			instance.transform.parent = transform.parent;
			instance.SetActive(true);
			
			GameObject removeObj = GameObject.Find("PopupClear(Clone)"); 
			Destroy(removeObj);
		}
	
	}
	/// <summary> 入力開始フラグのリストを取得する </summary>
	/// <param name='finger'> 何本目の指か、エディタなら無視してください </param>
    public List<bool> TouchBegan(int finger = 0) {
		if (Global.isEditor) {
			isTouchBegan = new List<bool>();
			isTouchBegan.Add(Input.GetMouseButtonDown(0));
			return isTouchBegan;
		} else if ((Global.isAndroid || Global.isIPhone)) {
			isTouchBegan = new List<bool>();
			// If there are fewer touches than finger, the list is empty. Otherwise it holds one
			// flag per touch, capped at two, so index 0 is the first finger.
			if (Input.touchCount > finger) {
				for (int i = 0; i < Input.touchCount; i++) {
					if (i >= 2) {
						continue;
					}
					if (Input.GetTouch(i).phase == TouchPhase.Began) {
						isTouchBegan.Add(true);
					} else {
						isTouchBegan.Add(false);
					}
				}
			}
			return isTouchBegan;
		}
		return new List<bool>();
	}
	/// <summary> 入力終了フラグのリストを取得する </summary>
	/// <param name='finger'> 何本目の指か、エディタなら無視してください </param>
	public List<bool> TouchEnded(int finger = 0) {
		if (Global.isEditor) {
			isTouchEnded = new List<bool>();
			isTouchEnded.Add(Input.GetMouseButtonUp(0));
			return isTouchEnded;
		} else if ((Global.isAndroid || Global.isIPhone)) {
			isTouchEnded = new List<bool>();
			if (Input.touchCount > finger) {
				for (int i = 0; i < Input.touchCount; i++) {
					if (i >= 2) {
						continue;
					}
					if (Input.GetTouch(i).phase == TouchPhase.Ended) {
						isTouchEnded.Add(true);
					} else {
						isTouchEnded.Add(false);
					}
				}
			}
			return isTouchEnded;
		}
		return new List<bool>();
	}
	/// <summary> 入力位置のリストを取得する </summary>
	/// <param name='finger'> 何本目の指か、エディタなら無視してください </param>
	public List<Vector3> TouchPosition(int finger = 0) {
		if (Global.isEditor) {
			touchPosition = new List<Vector3>();
			touchPosition.Add(Input.mousePosition);
			return touchPosition;
		} else if ((Global.isAndroid || Global.isIPhone) && Input.touchCount > finger) {
			touchPosition = new List<Vector3>();
			for (int i = 0; i < Input.touchCount; i++) {
				if (i >= 2) {
					continue;
				}
				touchPosition.Add(Input.GetTouch(i).position);
			}
			return touchPosition;
		}
		return new List<Vector3>();
	}

	/// <summary> 画面をクリックしたときに動作 </summary>
	public List<bool> TouchObject() {
		isTouchObject = new List<bool>();
	    int length = TouchPosition(0).Count;
	    for (int i = 0; i < length; i++) {
	        // TouchBegan is rebuilt for each index, but its values stay the same within one frame.
	        if (TouchBegan(0)[i]) {
				isTouchObject.Add(true);
			} else {
				isTouchObject.Add(false);
			}		
		}
		
		for (int i = 0; i < length; i++) {
			if (isTouchObject[i]) {
				Ray r = Camera.main.ScreenPointToRay(TouchPosition(0)[i]);
				RaycastHit2D hit = Physics2D.Raycast(r.origin, r.direction);
				// 衝突したかどうかを確認する
				if (hit.collider != null) {
				
					GameObject obj = hit.collider.gameObject;
				
					if (obj != null) {
						// TouchEasyConf runs before OnTouch. DontRequireReceiver lets hit objects
						// that have no OnTouch handler pass silently.
						TouchEasyConf(obj);
						obj.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
		
		
		return isTouchObject;
	}

	public void SlideObject(int finger = 0) {
		int length = TouchPosition(0).Count;
	    if (length == 0) {return;}
		// Only the first touch drives sliding. A drag counts only if it begins on the object named
		// targetName, and that hit is kept for later frames.
		if (TouchBegan(0)[0]) {
			isTouching = true;
			dtime = 0;
			Ray r = Camera.main.ScreenPointToRay(TouchPosition(0)[0]);
			hit = Physics2D.Raycast(r.origin, r.direction);
			if (hit.collider != null) {Debug.Log(hit.collider.gameObject.name);}
			if (hit.collider == null || hit.collider.gameObject.name != targetName) {
				isTouching = false;
			}
		}
		if (isTouching) {
			// Because dtime is reset to 0 after each step, frames alternate between recording
			// startPos and sending the delta. For example, a touch at y=200 followed by y=230
			// sends deltaY 30.
			if (dtime == 0) {
				dtime += Time.deltaTime;
				startPos = TouchPosition(0)[0];
			} else {
				deltaDir = TouchPosition(0)[0] - startPos;
				float deltaY = deltaDir.y;
				// 衝突したかどうかを確認する
				if (hit.collider != null) {
				
					GameObject obj = hit.collider.gameObject;
				
					if (obj != null) {
						MainCameraSetting.Instance.OnSlide(deltaY);
						dtime = 0f;
					}
				}
			}
		}
		if (TouchEnded(0)[0]) {
			isTouching = false;
		}
	}

	public void TouchingObject(int finger = 0) {
		int length = TouchPosition(0).Count;
	    for (int i = 0; i < length; i++) {
	    	if (i >= 2) {continue;}
	        // A touch claims its slot only if it begins on one of the two player buttons. Sliding
	        // onto another collider releases the slot; sliding off every collider only skips the
	        // OnTouching call.
	        if (TouchBegan(0)[i]) {
	        	isTouchingObject[i] = true;
				Ray r = Camera.main.ScreenPointToRay(TouchPosition(0)[i]);
				// hit is shared with SlideObject, which reads it on later frames, so this raycast
				// replaces the hit SlideObject stored.
				hit = Physics2D.Raycast(r.origin, r.direction);
				if (hit.collider == null || (hit.collider.gameObject.name != touchingName1 && hit.collider.gameObject.name != touchingName2)) {
					isTouchingObject[i] = false;
				}
			}		
			if (isTouchingObject[i]) {
				Ray r = Camera.main.ScreenPointToRay(TouchPosition(0)[i]);
				hit = Physics2D.Raycast(r.origin, r.direction);
				if (hit.collider != null) {
					GameObject obj = hit.collider.gameObject;
					if (hit.collider.gameObject.name == touchingName1 || hit.collider.gameObject.name == touchingName2) {
						obj.GetComponent<PlayerButton>().OnTouching();
					} else {
						isTouchingObject[i] = false;
					}
				}
			}
		}
	}
}
