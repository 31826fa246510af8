/*
 * Fills this object with one button per title id in the player's first, second or third title
 * list, picked by type, and tints each button by its colour tier. Clicking a button stores the
 * title as the panel's selected item and shows its name, gain text and the leading part of its
 * effect text. Start does nothing, so updateListTitles must be called to populate the list.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoaderTitleList : MonoBehaviour
{
    /// <summary>
    /// Any value other than 1 or 2 falls through to the third title list.
    /// </summary>
    public int type; // 1,一方;2,二;3,三
    
    public GameObject titleListButtonPrefab;
    public GameObject scrollViewPanel;

    public Text titleNameText;
    public Text statusText;
    public Text effectText;
    
    public ControlsTitlePanel titlePanelControls;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    public void updateListTitles()
    {
        PlayerData playerData = UniversalClass.playerData;
        
        // Old buttons are destroyed at the end of the frame, so for now they sit beside the new
        // ones.
        foreach (Transform child in gameObject.transform)
        {
            Destroy(child.gameObject);
        }
        Color color;
        color = new Color();
        string htmlString = ColorPicker.colorWhite;
        if (type == 1)
        {
            foreach (int titleId in playerData.firstTitles)
            {
                Title title = DatabaseTitle.LoadTitleJson(titleId);
                GameObject titleListButton = Instantiate(titleListButtonPrefab);
                titleListButton.name = "titleListButton" + title.id;
                Button titleButton = titleListButton.GetComponent<Button>();
                // foreach gives each iteration its own title variable, so each button's closure
                // selects its own title.
                titleButton.onClick.AddListener(() =>
                {
                    titlePanelControls.selectedItem = title;
                    UpdateTitleDetail(title);
                });
                Text textComponent = titleButton.GetComponentsInChildren<Text>()[0];
                textComponent.text = title.name;
                titleListButton.GetComponent<ControlsListTitle>().setupTitle(title);
                // Two tiers share one colour, and anything above 12 is capped. Example: tier 7
                // gives index 3, while tiers 12 and 13 both give 6, so colorTitleTiers needs at
                // least seven entries.
                var index = title.colorTier > 12 ? 6 : title.colorTier / 2;
                htmlString = ColorPicker.colorTitleTiers[index];
                ColorUtility.TryParseHtmlString(htmlString, out color);
                titleListButton.GetComponent<Image>().color = color;
                // Passing false keeps the prefab's local position, rotation and scale under the
                // new parent.
                titleListButton.transform.SetParent(gameObject.transform,false);
            }
        }
        else if (type == 2)
        {
            foreach (int titleId in playerData.secondTitles)
            {
                Title title = DatabaseTitle.LoadTitleJson(titleId);
                GameObject titleListButton = Instantiate(titleListButtonPrefab);
                titleListButton.name = "titleListButton" + title.id;
                Button titleButton = titleListButton.GetComponent<Button>();
                titleButton.onClick.AddListener(() =>
                {
                    titlePanelControls.selectedItem = title;
                    UpdateTitleDetail(title);
                });
                Text textComponent = titleButton.GetComponentsInChildren<Text>()[0];
                textComponent.text = title.name;
                titleListButton.GetComponent<ControlsListTitle>().setupTitle(title);
                var index = title.colorTier > 12 ? 6 : title.colorTier / 2;
                htmlString = ColorPicker.colorTitleTiers[index];
                ColorUtility.TryParseHtmlString(htmlString, out color);
                titleListButton.GetComponent<Image>().color = color;
                titleListButton.transform.SetParent(gameObject.transform,false);
            }
        }
        else
        {
            foreach (int titleId in playerData.thirdTitles)
            {
                Title title = DatabaseTitle.LoadTitleJson(titleId);
                GameObject titleListButton = Instantiate(titleListButtonPrefab);
                titleListButton.name = "titleListButton" + title.id;
                Button titleButton = titleListButton.GetComponent<Button>();
                titleButton.onClick.AddListener(() =>
                {
                    titlePanelControls.selectedItem = title;
                    UpdateTitleDetail(title);
                });
                Text textComponent = titleButton.GetComponentsInChildren<Text>()[0];
                textComponent.text = title.name;
                titleListButton.GetComponent<ControlsListTitle>().setupTitle(title);
                var index = title.colorTier > 12 ? 6 : title.colorTier / 2;
                htmlString = ColorPicker.colorTitleTiers[index];
                ColorUtility.TryParseHtmlString(htmlString, out color);
                titleListButton.GetComponent<Image>().color = color;
                titleListButton.transform.SetParent(gameObject.transform,false);
            }
        }
        // Switching the object off and on runs OnDisable and OnEnable on its components after the
        // children have been replaced.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
    
    public void UpdateTitleDetail(Title title)
    {
        // A null title leaves the current detail texts unchanged.
        if (title == null)
        {
            return;
        }

        string statusString = title.gainText;
        // Keeps only the text before the first full-width opening parenthesis. For example, "A（B）"
        // gives "A"; without that character the whole string is kept.
        string effectsString = title.effectDisplay.Split('（')[0];
        titleNameText.text = title.name;
        statusText.text = statusString;
        // Uses rich-text markup, so effectText needs rich text enabled for the tag to show as
        // colour rather than as literal text.
        effectText.text = "<color=#5bffff>" + effectsString + "</color>";
    }
}
