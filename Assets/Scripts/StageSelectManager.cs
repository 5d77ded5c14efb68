/*
 * Creates one stage button per table row after data has loaded, stacking them and labeling each
 * from column 1. Update then runs once per enable to set each button's Filter from the stage
 * statuses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// セレクトシーンのステージボタン生成を行うクラス
/// </summary>
public class StageSelectManager : MonoBehaviour {

	/// <summary>ステージボタンのプレハブ</summary>
	public GameObject StageButton;
	bool isUpdate = false;
	/// <summary>今まで開いたステージの数</summary>
	public int openStageNum;
	private DataManager DM;
	// Use this for initialization
	void Start () {
		DM = DataManager.Instance;
		// リソースからプレハブを読み込む
		this.StageButton = (GameObject)Resources.Load("SelectScene/Button/StageButton");
		StartCoroutine(Init());
	}

	private IEnumerator Init() {
		while(!DM.isLoadedAll){
			yield return new WaitForSeconds(0.1f);
		}
		// 基準となる座標
		float baseY = 100f;
		// Y座標をずらす値
		float dy = 100f;
		// 修正値
		float fixY = -15f;
		
		// Row n sits at 100 + 100n, with its text 15 lower; cnt 2 gives BG at 300 and Text at 285.
		int cnt = 0; // インスタンス化するときのオフセットに使用
		// テーブルステージに存在するステージボタンを生成
		foreach (KeyValuePair<string, string[]> data in DM.tableStage) {
			// インスタンス化、名前とカメラの設定
			GameObject instance = (GameObject)(Instantiate(this.StageButton));
			instance.SetActive(true);
			instance.transform.parent = this.transform.parent;
			instance.name = data.Key;
			// 子ステージボタンをいじる
			foreach(Transform childTransform in instance.transform){
				GameObject child = childTransform.gameObject;
				if (child.name == "BG") {
					child.GetComponent<CommonSetting>().y = baseY + dy * cnt;
				} else if (child.name == "Text") {
					child.GetComponent<CommonSetting>().y = (baseY + fixY) + dy * cnt;
					child.GetComponent<TextMesh>().text = DM.TableStageAt(data.Key)[1];
				} else if (child.name == "Filter") {
					child.GetComponent<CommonSetting>().y = baseY + dy * cnt;
					// A "1" in column 2 removes the filter at build time, but Update resets every
					// filter from stage status afterwards.
					if (DM.TableStageAt(data.Key)[2] == "1") {
						child.SetActive(false);
					}
				}
			}
			cnt++;
		}
		isUpdate = true;
	}
	
	// Update is called once per frame
	void Update () {
		if (!isUpdate) {return;}
		// flg stays 1 while the previous stage is cleared, and it starts at 1 so the first stage
		// opens. Statuses 1, 1, empty, empty leave the first three unfiltered and filter the
		// fourth.
		int flg = 1;	// すでにステージを開いているか
		foreach (KeyValuePair<string, string[]> data in DM.tableStage) {
			if (flg == 1 && DM.StageStatus[data.Key] != "1") {
				GameObject target = GameObject.Find(data.Key);
				// A missing button skips the flg update, so the next stage is judged against the
				// last one found.
				if (target == null) {continue;} // 存在しない場合はスルー
				foreach(Transform childTransform in target.transform){
					GameObject child = childTransform.gameObject;
					if (child.name == "Filter") {
						child.SetActive(false);
					}
				}
				flg = 0;
				Debug.Log(data.Key);
			} else if (DM.StageStatus[data.Key] != "1") {
				GameObject target = GameObject.Find(data.Key);
				if (target == null) {continue;} // 存在しない場合はスルー
				foreach(Transform childTransform in target.transform){
					GameObject child = childTransform.gameObject;
					if (child.name == "Filter") {
						child.SetActive(true);
					}
				}
				flg = 0;
				Debug.Log(data.Key);
			} else {
				GameObject target = GameObject.Find(data.Key);
				if (target == null) {continue;} // 存在しない場合はスルー
				foreach(Transform childTransform in target.transform){
					GameObject child = childTransform.gameObject;
					if (child.name == "Filter") {
						child.SetActive(false);
					}
				}
				flg = 1;
				Debug.Log(data.Key);				
			}
		}
		// Update runs once, then again only after OnEnable, such as when the cached select scene
		// is shown again.
		isUpdate = false;
	}

	void OnEnable() {
		isUpdate = true;
	}
}
