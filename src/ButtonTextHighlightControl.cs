using UnityEngine;
using UnityEngine.UI;
using TigerForge;

public class ButtonTextHighlightControl : MonoBehaviour
{
    public Button[] buttons;

    // Start is called before the first frame update
    void Start()
    {
        for(int i = 0; i < buttons.Length; i++)
        {
            // Copy of the loop variable so each listener keeps its own index.
            int index = i;
            buttons[i].onClick.RemoveAllListeners();
            buttons[i].onClick.AddListener(delegate {
                UnselectOtherButtons(index);

                Color tempColor = new Color();

                string tempString = ColorPicker.colorButtonHighlightText;
                ColorUtility.TryParseHtmlString(tempString, out tempColor);

                // Text is expected on each button's second child.
                var child2 = buttons[index].gameObject.transform.GetChild(1).gameObject;
                child2.GetComponent<Text>().color = tempColor;

            });

        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Resets every other button's text to white.
    /// </summary>
    public void UnselectOtherButtons(int exceptIndex)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if(i == exceptIndex)
            {
                continue;
            }

            Color tempColor = new Color();

            string tempString = ColorPicker.colorWhite;
            ColorUtility.TryParseHtmlString(tempString, out tempColor);

            var child2 = buttons[i].gameObject.transform.GetChild(1).gameObject;
            child2.GetComponent<Text>().color = tempColor;
        }
    }
}
