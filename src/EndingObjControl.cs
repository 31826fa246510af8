using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references for an ending display.
/// </summary>
public class EndingObjControl : MonoBehaviour {
	
	public Text centerText;
	public Text titleText;
	public Image edImage;
	public Button edButton;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
