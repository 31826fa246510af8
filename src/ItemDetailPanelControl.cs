using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references to the item detail widgets; other scripts, such as ItemListItemControl, fill
/// them in.
/// </summary>
public class ItemDetailPanelControl : MonoBehaviour
{
    public Text nameText;
    public Text descriptionText;
    public Text typeText;
    public GameObject imageContainer;
    public Text inImageText;
    public Text numberText;
    public Text effectText;
    public Button useButton;
    public Button effectsButton;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
