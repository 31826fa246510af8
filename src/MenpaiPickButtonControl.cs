using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspector references for one entry in the sect-picking list.
/// </summary>
public class MenpaiPickButtonControl : MonoBehaviour
{
    public Text menpaiName;
    public Text menpaiShortDescription;
    public Image locationImage;
    public GameObject wugongHolder;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
