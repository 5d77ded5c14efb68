/*
 * Every frame, writes DataManager's time to this object's TextMesh in fixed-point format.
 */
using UnityEngine;

/// <summary>
/// 時間を取得して文字列に変換するスクリプト
/// </summary>
public class Timer : MonoBehaviour {
	private DataManager DM;
	private TextMesh TM;
	
	void Start () {
		DM = DataManager.Instance;
		TM = GetComponent<TextMesh>();
	}
	
	void Update () {
		TM.text = DM.time.ToString("F");
	}
}
