using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references for one image entry in the effect list.
/// </summary>
public class EffectListImageControl : MonoBehaviour
{
    public Text nameText;
    public Image image;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
