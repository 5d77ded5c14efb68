using UnityEngine;
using VelriNex;

/// <summary>
/// サブカメラの設定
/// </summary>
public class SubCameraSetting : MonoBehaviour {

	/// <summary>
	/// カメラの初期化
	/// </summary>
	void Start () {
		// 参照しているカメラを取得
		Camera cameraCom = GetComponent<Camera>();

		// カメラの他の設定
		cameraCom.depth = -1f;
		cameraCom.backgroundColor = new Color(0f, 0f, 0f);

		// 座標設定
		transform.position = new Vector3(0, 0, Global.BottomZ);

		// Setup is one-time; the component removes itself and the camera keeps these settings.
		Destroy(this);
	}
}
