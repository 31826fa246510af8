using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list entry that holds the Title set through setupTitle.
/// </summary>
public class ControlsListTitle : MonoBehaviour
{
    public Title title;
    public void setupTitle(Title inputTitle)
    {
        title = inputTitle;
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
