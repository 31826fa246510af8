using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the mask and text for a floating skill name.
/// </summary>
public class FloatingWugongTextControl : MonoBehaviour
{
    public Image maskImage;
    public Text wugongDisplayText;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
