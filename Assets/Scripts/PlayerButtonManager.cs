/*
 * Passes on-screen jump and move button presses to the Player component on target. A coroutine
 * first waits for target to be assigned, then reads the jump force from DataManager.
 */
using UnityEngine;
using System.Collections;

public class PlayerButtonManager : SMonoBehaviour<PlayerButtonManager> {

	private DataManager DM;

	public GameObject target;
	public float force;
	
	public bool isTouchingLeft;
	public bool isTouchingRight;
	
	private bool isLoaded;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(Init());
	}
	
	private IEnumerator Init(){
		while(target==null){
			yield return new WaitForSeconds(0.1f);
		}
		DM=DataManager.Instance;
		
		force = DM.jump;
		// Buttons work only once target is assigned and force is read.
		isLoaded=true;
	}
	
	// Update is called once per frame
	void Update () {
		if(!isLoaded) return;
		if(target==null) return;
		
		// The touch flags are cleared every frame, so a flag set by a button call holds only until
		// the next Update.
		isTouchingLeft=false;
		isTouchingRight=false;
	}
	
	public void OnJumpButton(){
		if(!isLoaded) return;
		if(target==null) return;

		target.GetComponent<Player>().OnJump(force);
	}
	public void OnLeftButton(){
		if(!isLoaded) return;
		if(target==null) return;
		
		isTouchingLeft=true;
		target.GetComponent<Player>().OnMove(-1f);
	}
	public void OnRightButton(){
		if(!isLoaded) return;
		if(target==null) return;
		
		isTouchingRight=true;
		target.GetComponent<Player>().OnMove(1f);
	}
}
