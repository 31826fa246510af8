using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references for one gift list entry.
/// </summary>
public class GiftListItemControl : MonoBehaviour {
	
	public Text itemName;
	public Text bookSingleName;
	public Text itemNumber;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
