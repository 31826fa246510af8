/*
 * Shows one of two status lines, chosen by whether the player is at home. The text is set in Start
 * and set again 0.2 seconds later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DistanceDisplayControl : MonoBehaviour {
	
	public Text distanceDisplay;
	
	// Use this for initialization
	void Start () {
		if (UniversalClass.playerData != null) {
			if (UniversalClass.playerData.atHome) {
				distanceDisplay.text = "家里蹲...";
			} else {
				distanceDisplay.text = "闯江湖...";
			}
		}
		StartCoroutine(UpdateUI());
	}
	
	// Update is called once per frame
	void Update () {	
	}
	
	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus)
		{
		} else {			
			// Resuming the app reruns the delayed refresh, so the text is read again after a
			// pause.
			StartCoroutine(UpdateUI());
		}			
	}

	public IEnumerator UpdateUI() {
		yield return new WaitForSeconds(0.2f);
		if (UniversalClass.playerData != null) {
			if (UniversalClass.playerData.atHome) {
				distanceDisplay.text = "家里蹲...";
			} else {
				distanceDisplay.text = "闯江湖...";
			}
		}
	}	
}
