/*
 * Makes a set of buttons act as one selection: clicking a button colors its label with the
 * highlight color and turns every other button's label white.
 */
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
            // A per-iteration copy, so each listener keeps its own index instead of the loop
            // variable's final value.
            int index = i;
            buttons[i].onClick.RemoveAllListeners();
            buttons[i].onClick.AddListener(delegate {
                UnselectOtherButtons(index);

                Color highlightColor = new Color();

                ColorUtility.TryParseHtmlString(ColorPicker.colorButtonHighlightText, out highlightColor);

                // Expects each button's label Text on its second child, index 1.
                var textObject = buttons[index].gameObject.transform.GetChild(1).gameObject;
                textObject.GetComponent<Text>().color = highlightColor;

            });

        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UnselectOtherButtons(int exceptIndex)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if(i == exceptIndex)
            {
                continue;
            }

            Color white = new Color();

            ColorUtility.TryParseHtmlString(ColorPicker.colorWhite, out white);

            var textObject = buttons[i].gameObject.transform.GetChild(1).gameObject;
            textObject.GetComponent<Text>().color = white;
        }
    }
}
