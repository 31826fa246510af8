/*
 * One equipment or reserve slot button. Opening it shows the pick panel and asks for a list
 * matching this slot's panelType and slotType. It passes a callback that redraws the slot from the
 * picked item, or from null when the slot is cleared. The pick panel runs this callback before it
 * writes the choice into player data.
 */
using UnityEngine;
using UnityEngine.UI;

public class PocketSlotControl : MonoBehaviour
{
    public GameObject itemPickPanel;
    public ItemPickPanelControl itemPickPanelControl;
    public Text itemText;
    public GameObject imageHolder;
    public int panelType = 1; //type 1:equip; 2:reserve;
    public int slotType = 1; // 1:远程饰品, 2:衣服, 3:装束, 4:兵器, 5:特殊, 6:文房

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OpenItemPickPanel()
    {
        // The panel is activated before its list is built, so the list content exists and is
        // visible when it is filled.
        this.itemPickPanel.SetActive(true);
        // The callback captures this slot, so several slots can share one pick panel; each open
        // call replaces the panel's handlers.
        this.itemPickPanelControl.updateListContent(this.panelType, this.slotType, pickItem => {
            // picKItem == null 为清除该武将装备栏的装备。
            // 销毁原有对象
            foreach (Transform childTransform in imageHolder.transform)
            {
                // The old model is removed for both a cleared slot and a new pick.
                Destroy(childTransform.gameObject);
            }
            // 释放白色
            if (pickItem == null)
            {
                // set the icon color
                Color slotColor = new Color();
                string tierColor = ColorPicker.getColorFromTier(1);
                ColorUtility.TryParseHtmlString(tierColor, out slotColor);
                gameObject.GetComponent<Image>().color = slotColor;

                this.itemText.text = "空";

            } else
            {
                
                this.itemText.text = pickItem.name;
                // Task strings are sent only when an item is picked, not when the slot is cleared.
                // They are sent for item types 1 and 6, whichever panel type this slot belongs to.
                if (pickItem.type == 1)
                {
                    this.itemPickPanelControl.UpdateTask("5,1");
                }else if (pickItem.type == 6)
                {
                    this.itemPickPanelControl.UpdateTask("18,1");
                }

                // instantiate new obj prefab
                string itemPath= LoaderImage.getItemImagePathByItem(pickItem);
                if (itemPath.Equals(string.Empty))
                {
                    itemPath = "ItemPrefabs/Book1";
                }
                // The model is loaded by path from Resources and placed at the holder's origin at
                // unit scale.
                GameObject newItemToShowResource = (GameObject)Resources.Load(itemPath, typeof(GameObject));
                GameObject newInstantiatedItemToShow = Instantiate(newItemToShowResource);
                newInstantiatedItemToShow.transform.SetParent(imageHolder.transform);
                newInstantiatedItemToShow.transform.localPosition = Vector3.zero;
                newInstantiatedItemToShow.transform.localScale = Vector3.one;

                // set the icon color
                Color slotColor = new Color();
                // Color is set after the model is added, from the picked item's tier.
                string tierColor = ColorPicker.getColorFromTier(pickItem.tier);
                ColorUtility.TryParseHtmlString(tierColor, out slotColor);
                gameObject.GetComponent<Image>().color = slotColor;
            }
        }) ;
    }
}
