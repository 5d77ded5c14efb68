/*
 * Main camera singleton that fits the orthographic view to the base screen size with letterboxing
 * and scrolls vertically between two limits. OnSlide adds drag distance to a pending offset, which
 * Update drains by a tenth per frame before clamping.
 */
using UnityEngine;
using VelriNex;

/// <summary>
/// メインカメラの設定
/// </summary>
public class MainCameraSetting : SMonoBehaviour<MainCameraSetting> {
	/// <summary>上方向リミット</summary>
	public float limitTopY = 0.0f;
	/// <summary>下方向リミット</summary>
	public float limitBottomY = 0.0f;

	// 移動処理用変数
	private Vector3 pos;
	private float accel = 0.0f;
	private float vector = 0.0f;
	private float ddy = 0.0f;

	/// <summary>
	/// カメラの初期化
	/// </summary>
	void Start() {
		// 参照しているカメラを取得
		Camera cameraCom = GetComponent<Camera>();

		// 正射影サイズをスクリーンに合わせて設定
		cameraCom.orthographicSize = Global.BaseScreenHeight / Global.PixelToUnits / 2f;

		// 画面の横縦比が本来の設定より縦に長い場合はレンダリング領域を調整する
		float baseRatio = Global.BaseScreenHeight / Global.BaseScreenWidth;
		// If the screen is wider than the base ratio, the viewport is narrowed and centered. For
		// example, base 1.5 against real 1.0 gives a width of 0.667 starting at x 0.167.
		float realRatio = Screen.height / (float)Screen.width;
		if (baseRatio > realRatio) {
			float points = realRatio / baseRatio;
			cameraCom.rect = new Rect((1f - points) * 0.5f, 0f, points, 1f);
		} else {
			float points = baseRatio / realRatio;
			cameraCom.rect = new Rect(0f, (1f - points) * 0.5f, 1f, points);
		}

		// カメラの他の設定
		cameraCom.depth = 0f;
		cameraCom.backgroundColor = new Color(0f, 0f, 0f);

		// 座標設定
		transform.position = new Vector3(0, 0, Global.TopZ);
		pos = transform.position;
	}

	/// <summary>
	/// カメラの更新
	/// </summary>
	void Update() {
		//スライド処理
		if (ddy < 0f) {
			//簡易慣性
			float dy = ddy / 10f;
			// Each frame moves a tenth of what remains: 10 pending units move 1, then 0.9, then
			// 0.81.
			pos.y += dy;
			ddy -= dy;
		} else if (ddy > 0f) {
			//簡易慣性
			float dy = ddy / 10f;
			pos.y += dy;
			ddy -= dy;
		}
		//リミットを超えない場合
		if (pos.y > limitTopY / Global.PixelToUnits) {
			vector = 0f;
			accel = 0f;
			pos.y = limitTopY / Global.PixelToUnits;
		} else if (pos.y < limitBottomY / Global.PixelToUnits) {
			vector = 0f;
			accel = 0f;
			pos.y = limitBottomY / Global.PixelToUnits;
		}
		//加速度加算
		accel += vector;
		if (accel > 1f) {
			accel = 1f;
		}
		pos.y += accel;
		transform.position = pos;
	}

	/// <summary>
	/// スライド処理
	/// </summary>
	/// <param name="dy">前フレームからのスライド量</param>
	public void OnSlide(float dy) {
		pos = transform.position;
		// A positive drag lowers the pending offset, so dragging up moves the camera down once
		// converted to units.
		ddy -= dy / Global.PixelToUnits;
	}

	public void ChangeLimitBottom(float y) {
		limitBottomY = y;

		// The camera also jumps to y 0 and drops any leftover scroll, so a scene switch starts
		// from a still camera.
		pos.y = 0f;
		vector = 0.0f;
		accel = 0.0f;
		ddy = 0.0f;
	}
}
