/*
 * Opens a fixed URL through Application.OpenURL when touched.
 */
using UnityEngine;

public class AppsButton : MonoBehaviour {

	void OnTouch()
	{
		Application.OpenURL("market://search?q=pub:sample-studio");
	}
}
