/*
 * Thin wrapper over one UI Text that sets its string, HTML-style color and font size; callers read
 * its animator to time the text's removal.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatingDamageText : MonoBehaviour
{
    public Animator animator;
    public Text damageText;
    
	// Use this for initialization
	void Start () 
	{
    }
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    public void SetText(string message)
    {
        this.damageText.text = message;
    }

    public void SetTextColor(string textColor)
    {
        Color color = new Color();
        ColorUtility.TryParseHtmlString(textColor, out color);
        damageText.color = color;
    }

    public void SetTextSize(int size)
    {
        this.damageText.fontSize = size;
    }
}
