using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only holds references to the UI elements of one skill-pick entry.
/// </summary>
public class PickWugongItemControl : MonoBehaviour
{
    public Image borderImage;
    public Image iconImage;
    public Text nameText;
    public Text nameText2;
    public Text tierText;
    public Text pathText;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
