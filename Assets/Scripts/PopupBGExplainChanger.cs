/*
 * Shows the stage's explanation background, chosen from StageKey's number.
 */
using UnityEngine;

public class PopupBGExplainChanger : MonoBehaviour
{
		SpriteRenderer sr;

		// Use this for initialization
		void Start () {
				sr = GetComponent<SpriteRenderer>();
				sr.sprite = null;
		}
	
		// Update is called once per frame
		void Update () {
				// Keeps retrying every frame while the sprite is still null.
				if(sr.sprite == null){
						int stage = 0;
						int.TryParse (DataManager.Instance.StageKey.Replace("Stage",string.Empty), out stage);
						Debug.Log("explain chnage stage:" + stage);
					
						sr.sprite = Resources.Load<Sprite>("CommonScene/Popup/bg_explain_" + stage);	
				}
		}
}
