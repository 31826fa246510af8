using UnityEngine;

/// <summary>
/// Shows the panel only when its event is cleared or waiting for a fight.
/// </summary>
public class FightPanelControl : MonoBehaviour {
	
	public int initEventId;
	// Use this for initialization
	void Start () {
		// Without loaded player data the panel keeps its scene state.
		if (UniversalClass.playerData == null) {
			return;
		}
		if (UniversalClass.playerData.clearedSpecialEventList.Contains(initEventId) || UniversalClass.playerData.waitingFightEventIds.Contains(initEventId)) {
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
