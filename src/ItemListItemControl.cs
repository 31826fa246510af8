/*
 * Holds the UI references and the Item for one row of an item list, and fills an
 * ItemDetailPanelControl from that item. UpdateItemImagePrefab replaces whatever sits in the
 * panel's image container with a prefab chosen through LoaderImage, tints the container by the
 * item's tier, and writes the overlay text and the item count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemListItemControl : MonoBehaviour
{
    public Text itemName;

    // only for book
    public Text bookSingleName;
    
    public Text itemNumber;
    public Button button;

    /// <summary>
    /// Must be set before UpdateItemImagePrefab runs, because that method reads its tier, type,
    /// subType and number.
    /// </summary>
    public Item item;

    public bool isPickable;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateItemImagePrefab(ItemDetailPanelControl itemDetailPanelControl) {
        GameObject imageContainer = itemDetailPanelControl.imageContainer;
        // Clears earlier images so that only the new prefab remains in the container.
        foreach (Transform child in imageContainer.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        
        String path = LoaderImage.getItemImagePathByItem(item);
        // An empty path falls back to the Book1 prefab.
        if(path.Equals(String.Empty)) {
            path = "ItemPrefabs/Book1";
        }
        GameObject itemPrefabResource = Resources.Load(path, typeof(GameObject)) as GameObject;
        GameObject itemImage = GameObject.Instantiate(itemPrefabResource);
        
        // setting the same size for the prefab image
        itemImage.transform.SetParent(imageContainer.transform);
        // SetParent keeps the world transform, so the local position and scale are set afterwards
        // to center the image at 1.5 times its size.
        itemImage.transform.localPosition = Vector3.zero;
        itemImage.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        
        Color color = new Color();
        string htmlString = ColorPicker.getColorFromTier(item.tier);
        // The parse result is not checked; the container gets whatever color the call leaves.
        ColorUtility.TryParseHtmlString(htmlString, out color);
        imageContainer.GetComponent<Image>().color = color;
        
        itemImage.name = "ItemImage";


        Text itemInImageText = itemDetailPanelControl.inImageText;
        // Type 0 items get a one-character label from getSingleBookName, and every other type
        // clears the label.
        if(item.type == 0) {
            itemInImageText.text = getSingleBookName(item.subType);
        } else {
            itemInImageText.text = string.Empty;
        }

        Text itemNumberText = itemDetailPanelControl.numberText;
        // Appending string.Empty turns the count into text.
        itemNumberText.text = item.number + string.Empty;
    }

    /// <summary>
    /// Maps subType 0–8 to one character each; any other value keeps the starting value, which
    /// matches case 0.
    /// </summary>
    private String getSingleBookName(int subType) {
        String name = "武";
        switch(subType) {
            case 0:
                name = "武"; break;
            case 1:
                name = "拳"; break;
            case 2:
                name = "指"; break;
            case 3:
                name = "刀"; break;
            case 4:
                name = "剑"; break;
            case 5:
                name = "枪"; break;
            case 6:
                name = "暗"; break;
            case 7:
                name = "内"; break;
            case 8:
                name = "轻"; break;
            default:
                break;
        }
        return name;
    }
}
