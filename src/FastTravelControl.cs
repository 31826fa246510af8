using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the travel dialog's buttons.
/// </summary>
public class FastTravelControl : MonoBehaviour {
	
	private Button confirmButton;
	private Button cancelButton;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
