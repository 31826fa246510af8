/*
 * Shows or hides the object it sits on when the button is pressed, rotating the button 180 degrees
 * each time. Start hides the object and marks it collapsed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpandControl : MonoBehaviour {
	
	public Button button;
	public ContentSizeFitter _ContentSizeFitter;
	private bool expanded = true;
	// Use this for initialization
	void Start () {
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(delegate {OpenClose();});
		expanded = false;
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void OpenClose() {
		if (expanded) {
			button.transform.Rotate(new Vector3(0, 0, 180));
			gameObject.SetActive(false);
            // The fitter is enabled only long enough to force a size pass, then disabled again.
            _ContentSizeFitter.enabled = true;
            _ContentSizeFitter.SetLayoutVertical();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_ContentSizeFitter.transform as RectTransform);
            _ContentSizeFitter.enabled = false;
			expanded = false;
		} else {
			button.transform.Rotate(new Vector3(0, 0, -180));
			gameObject.SetActive(true);
			_ContentSizeFitter.enabled = true;
            _ContentSizeFitter.SetLayoutVertical();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_ContentSizeFitter.transform as RectTransform);
			LayoutRebuilder.ForceRebuildLayoutImmediate(_ContentSizeFitter.transform as RectTransform);
            _ContentSizeFitter.enabled = false;
			expanded = true;
		}
	}
}
