using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hides the "new" marker image the first time its parent button is clicked; without a Button
/// parent it stays visible.
/// </summary>
public class NewElementIndicatorControl : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        GameObject parent = gameObject.transform.parent.gameObject;
        Button parentButton = parent.GetComponent<Button>();
        if (parentButton != null)
        {
            parentButton.onClick.AddListener(() =>
            {
                gameObject.GetComponent<Image>().enabled = false;
            });

        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
