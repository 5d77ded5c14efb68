/*
 * Fills a popup for death, clear or explanation. OnPopupUpdate sets the texts, spawns a filter and
 * picks the background by stage. It also toggles the buttons and icon. OnClose, sent by child
 * buttons, destroys the popup.
 */
using UnityEngine;

public class PopupInit : MonoBehaviour {

	public GameObject BackGround;
	public GameObject BackTitleButton;
	public GameObject RetryButton;
	public GameObject AppsButton;
	public GameObject Title;
	public GameObject Explain;
	public GameObject Icon;
	
	public GameObject Filter;

	public bool isOnButton;
				
	/// <summary>
	/// param needs at least two entries: title then explanation. Setting button to false gives the
	/// explanation layout.
	/// </summary>
	public void OnPopupUpdate(string[] param,bool isDead=true,bool button=true)
	{
		Title.GetComponent<TextMesh>().text = param[0];
		Explain.GetComponent<TextMesh>().text = param[1];
		isOnButton = button;
		
		// A new filter clone is added on every call.
		GameObject fil = Instantiate(Filter) as GameObject;
		fil.transform.parent = gameObject.transform;
		fil.SetActive(true);
		
		int stage = 0;
		int.TryParse (DataManager.Instance.StageKey.Replace("Stage",string.Empty), out stage);

		if(isDead){
			RetryButton.SetActive(true);
			BackGround.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("CommonScene/Popup/bg_dead" + stage);	
			Icon.SetActive(false);		
			AppsButton.SetActive(true);		
		}else{	
			BackGround.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("CommonScene/Popup/bg_clear" + stage);
			Icon.SetActive(false);
			
			// Shifts accumulate if called again on the same popup.
			BackTitleButton.GetComponent<CommonSetting>().x += 50;
			AppsButton.GetComponent<CommonSetting>().x += 50;
			AppsButton.SetActive(true);
		}
		
		// Without buttons, every button is hidden and the player's left0 sprite shown as icon. The
		// filter is moved to z -40, and the explanation background replaces the dead or clear one.
		if(button) return;
		BackTitleButton.SetActive(false);	
		RetryButton.SetActive(false);
		AppsButton.SetActive(false);
		Icon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("GameScene/Player_" + stage + "/left0");
		Icon.SetActive(true);
		BackGround.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("CommonScene/Popup/bg_explain_" + stage);
		fil.GetComponent<CommonSetting>().z = -40f;
		fil.GetComponent<CommonSetting>().isAutoAddOnlyTrigger = true;

	}
	
	public void OnClose()
	{
		Destroy(gameObject);
	}


}
