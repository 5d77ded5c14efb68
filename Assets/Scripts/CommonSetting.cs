using UnityEngine;
using VelriNex;

public class CommonSetting : MonoBehaviour {
	public float x;
	public float y;
	public float z;
	public bool isCameraFollow;
	public bool isAutoAddCollision;
	public bool isAutoAddOnlyTrigger;
	

	/// <summary>
	/// An existing BoxCollider2D is replaced so the new one is sized to the current sprite.
	/// </summary>
	void Start () {	

		BoxCollider2D col = this.gameObject.GetComponent<BoxCollider2D>();
		if(isAutoAddCollision){
			if(col != null ){
				Destroy(col);
			}
			col = this.gameObject.AddComponent<BoxCollider2D>();

		}

		// Requires a BoxCollider2D to be present, either added above or already on the object.
		// Destroy waits for the end of the frame, so the added collider is set, not the old one.
		if(isAutoAddOnlyTrigger){
			col.isTrigger=true;
		}

	}

	Vector2 v;

	void Update () {	
		// Converts pixel offsets from the top-left of a 480x800 base screen to world units; for
		// example x=240, y=400 gives (0, 0).
		v = new Vector2(Global.BaseTopLeftX + x / Global.PixelToUnits ,Global.BaseTopLeftY - y / Global.PixelToUnits);

		// Adds the camera's vertical position so the object keeps its screen position while the
		// camera scrolls.
		if(isCameraFollow){
			v.y += Camera.main.transform.position.y;
		}
		this.transform.position = new Vector3(v.x,v.y,z);
	}
}
