/*
 * Shows the gift items from the player's storage as buttons, lets one be selected into a detail
 * panel, and on confirm hands it over and removes one from storage. updateListContent rebuilds the
 * list and also rewires the confirm button. The item buttons and the confirm handler share the
 * selection through currentItem. The hand-over goes to menpaiInsidePanelControl when it is
 * assigned; otherwise it raises a task update and a friend gift event through loaderNPC, which
 * needs the taskManager that Start looks up by tag.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoaderGift : MonoBehaviour
{
    public Button closeButton;
    public Button confirmButton;
    public Text detailItemName;
    public Text detailItemType;
    public Text detailItemDescription;
    public GameObject detailItemImageParent;
    public GameObject detailPanelObj;
    /// <summary>
    /// Set when an item button is clicked and cleared after a confirm; the confirm handler does
    /// nothing while it is null.
    /// </summary>
    private Item currentItem;
    private TaskManager taskManager;

    void Start()
    {
        taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
        // Closing only deactivates the panel; the list and the selection are left as they are.
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() => {
            gameObject.SetActive(false);
        });
    }

    // Update is called once per frame
    void Update()
    {
    }

    //实现列表
    public GameObject listContent;
    public LoaderNPC loaderNPC;
    public MenpaiInsidePanelControl menpaiInsidePanelControl;

    public void updateListContent()
    {
        //remove existing item
        foreach (Transform t in listContent.transform)
        {
            Destroy(t.gameObject);
        }
        // The old entries are already destroyed before this check, so a missing playerData leaves
        // an empty list with the panel and confirm button untouched.
        if (UniversalClass.playerData == null)
        {
            return;
        }
        detailPanelObj.SetActive(false);
        // Calling RemoveAllListeners before AddListener keeps a single confirm handler no matter
        // how often the list is rebuilt.
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(() => {
            if (currentItem != null)
            {
                if (menpaiInsidePanelControl != null)
                {
                    // The hand-over runs before MinusItem, so it still sees the item in storage;
                    // then one is taken away, the selection is cleared and both panels close.
                    menpaiInsidePanelControl.ActionHandInGift(currentItem);
                    UniversalClass.playerData.MinusItem(currentItem, 1);
                    currentItem = null;
                    detailPanelObj.SetActive(false);
                    gameObject.SetActive(false);
                }
                else
                {
                    // Same order in this mode: the task update and the friend event built from
                    // currentItem come first, then the stock change, then both panels close.
                    taskManager.UpdateTaskStatus("16,1");
                    loaderNPC.FireFriendEvent(loaderNPC.GenerateFriendGiftEvent(currentItem));
                    UniversalClass.playerData.MinusItem(currentItem, 1);
                    currentItem = null;
                    detailPanelObj.SetActive(false);
                    gameObject.SetActive(false);
                }
            }
        });
        // Hidden until an item button is clicked.
        confirmButton.gameObject.SetActive(false);
        // Sorting a copy leaves storageItemList in its stored order. Comparing p2 against p1 puts
        // higher tiers first, and because List.Sort is not stable, items of equal tier may appear
        // in any order.
        List<Item> allItemSortList = new List<Item>(UniversalClass.playerData.storageItemList);
        allItemSortList.Sort((Item p1, Item p2) => { return p2.tier.CompareTo(p1.tier); });
        //只显示礼品
        for (int i = 0; i < allItemSortList.Count; i++)
        {
            // Only type 7 is listed, the type that getTypeName labels as a gift.
            if (allItemSortList[i].type != 7)
            {
                continue;
            }
            GameObject itemButtonObj = getItemButton(allItemSortList[i].type);
            Button button = itemButtonObj.GetComponent<Button>();

            Color buttonColor;
            buttonColor = new Color();
            string myColor = ColorPicker.getColorFromTier(allItemSortList[i].tier);
            ColorUtility.TryParseHtmlString(myColor, out buttonColor);
            itemButtonObj.GetComponent<Image>().color = buttonColor;
            // pickItem and controller are per-iteration locals, so each button's lambda selects
            // its own item. With menpaiInsidePanelControl unset, clicks do nothing while the
            // player knows no NPC, so no item can be confirmed then.
            Item pickItem = allItemSortList[i];
            GiftListItemControl controller = itemButtonObj.GetComponent<GiftListItemControl>();
            controller.itemName.text = allItemSortList[i].name;
            controller.itemNumber.text = allItemSortList[i].number + string.Empty;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => {
                if (menpaiInsidePanelControl != null)
                {
                    currentItem = pickItem;
                    detailPanelObj.SetActive(true);
                    confirmButton.gameObject.SetActive(true);
                    UpdateItemImagePrefab(controller, pickItem);
                    detailItemName.text = pickItem.name;
                    detailItemType.text = getTypeName(pickItem.type);
                    detailItemDescription.text = pickItem.description;
                }
                else
                {
                    if (UniversalClass.playerData.knownNPCList.Count == 0)
                    {
                        return;
                    }
                    currentItem = pickItem;
                    detailPanelObj.SetActive(true);
                    confirmButton.gameObject.SetActive(true);
                    UpdateItemImagePrefab(controller, pickItem);
                    detailItemName.text = pickItem.name;
                    detailItemType.text = getTypeName(pickItem.type);
                    detailItemDescription.text = pickItem.description;
                }
            });
            string imagePath = LoaderImage.getItemImagePathByItem(allItemSortList[i]);
            // An empty image path falls back to the same default prefab path that
            // UpdateItemImagePrefab uses.
            if (imagePath.Equals(string.Empty))
            {
                imagePath = "ItemPrefabs/Book1";
            }
            GameObject itemImagePrefab = (GameObject)Resources.Load(imagePath, typeof(GameObject));
            GameObject itemDetail = GameObject.Instantiate(itemImagePrefab);
            itemDetail.transform.SetParent(itemButtonObj.transform);
            itemDetail.transform.localPosition = Vector3.zero;
            itemDetail.transform.localScale = Vector3.one;
            // Moving the name and number to the end of the sibling order draws them above the item
            // image just added.
            controller.itemName.transform.SetAsLastSibling();
            controller.itemNumber.transform.SetAsLastSibling();
            itemButtonObj.transform.SetParent(listContent.transform, false);
            itemButtonObj.transform.localScale = Vector3.one;
            // The name uses the index in the sorted list of all items, so skipped non-gift items
            // leave gaps in the numbering.
            itemButtonObj.name = "ItemButton" + i;
        }
    }
    public GameObject itemPrefab;
    /// <summary>
    /// type is not used; every button is an instance of the same itemPrefab.
    /// </summary>
    public GameObject getItemButton(int type)
    {
        return GameObject.Instantiate(itemPrefab);
    }
    /// <summary>
    /// Slot codes 1 to 6 pick which equipped field to overwrite, and any other code changes
    /// nothing; reserveItem below uses the same codes for the reserved fields.
    /// </summary>
    private void equipItem(PlayerData playerData, int localSlotType, Item pickItem)
    {
        switch (localSlotType)
        {
            case 1:
                playerData.equippedDistanceItem = pickItem;
                break;
            case 2:
                playerData.equippedArmorItem1 = pickItem;
                break;
            case 3:
                playerData.equippedArmorItem2 = pickItem;
                break;
            case 4:
                playerData.equippedWeaponItem = pickItem;
                break;
            case 5:
                playerData.equippedSpecialItem = pickItem;
                break;
            case 6:
                playerData.equippedWorkItem = pickItem;
                break;
        }
    }
    private void reserveItem(PlayerData playerData, int localSlotType, Item pickItem)
    {
        switch (localSlotType)
        {
            case 1:
                playerData.reservedDistanceItem = pickItem;
                break;
            case 2:
                playerData.reservedArmorItem1 = pickItem;
                break;
            case 3:
                playerData.reservedArmorItem2 = pickItem;
                break;
            case 4:
                playerData.reservedWeaponItem = pickItem;
                break;
            case 5:
                playerData.reservedSpecialItem = pickItem;
                break;
            case 6:
                playerData.reservedWorkItem = pickItem;
                break;
        }
    }
    /// <summary>
    /// Types outside 0 to 7 fall back to the same label as type 2.
    /// </summary>
    public static string getTypeName(int type)
    {
        string typeName = "武器";
        switch (type)
        {
            case 0:
                typeName = "心得";
                break;
            case 1:
                typeName = "口粮";
                break;
            case 2:
                typeName = "武器";
                break;
            case 3:
                typeName = "装备";
                break;
            case 4:
                typeName = "特殊";
                break;
            case 5:
                typeName = "秘籍";
                break;
            case 6:
                typeName = "打工";
                break;
            case 7:
                typeName = "礼品";
                break;
        }
        return typeName;
    }
    /// <summary>
    /// Returns early on a null item, leaving the old detail image in place. Otherwise it replaces
    /// the detail image with a 1.5-times copy of the item's prefab, tints the parent by tier, and
    /// rewrites the count text of the clicked list entry.
    /// </summary>
    public void UpdateItemImagePrefab(GiftListItemControl giftItemControl, Item item)
    {
        if (item == null)
        {
            return;
        }
        foreach (Transform t in detailItemImageParent.transform)
        {
            Destroy(t.gameObject);
        }
        string imagePath = LoaderImage.getItemImagePathByItem(item);
        if (imagePath.Equals(string.Empty))
        {
            imagePath = "ItemPrefabs/Book1";
        }
        GameObject itemImagePrefab = (GameObject)Resources.Load(imagePath, typeof(GameObject));
        GameObject itemDetail = GameObject.Instantiate(itemImagePrefab);
        itemDetail.transform.SetParent(detailItemImageParent.transform);
        itemDetail.transform.localPosition = Vector3.zero;
        itemDetail.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        Color buttonColor;
        buttonColor = new Color();
        string myColor = ColorPicker.getColorFromTier(item.tier);
        ColorUtility.TryParseHtmlString(myColor, out buttonColor);
        detailItemImageParent.GetComponent<Image>().color = buttonColor;
        itemDetail.name = "ItemImage";
        giftItemControl.itemNumber.text = item.number + string.Empty;
    }
}
