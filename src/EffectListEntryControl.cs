using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references for one effect entry in a list.
/// </summary>
public class EffectListEntryControl : MonoBehaviour {

	public Text nameText;
    public Text descriptionText;
    public Image nameImage;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
