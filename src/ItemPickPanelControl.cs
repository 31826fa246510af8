/*
 * Builds a pick list of stored items for one equipment or reserve slot, then writes the chosen
 * item into the matching player data field. A slot opens the panel and calls updateListContent
 * with a panel type (1 equip, otherwise reserve), a slot number and a callback. The list is
 * rebuilt from a tier-sorted copy of the player's storage and filtered by item type and by items
 * already held elsewhere. Clicking a row or the clear button runs the callback first, then
 * equipItem or reserveItem on the shared static UniversalClass.playerData, then hides the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemPickPanelControl : MonoBehaviour
{
    public Button closeButton;
    public Button clearButton;
    public GameObject listScrollView;
    public GameObject listContent;
    public GameObject itemPrefab;

    private TaskManager taskManager;
    private int panelType = 1; // 1:equip, 2:reserve
    private int slotItemType = 1; // 1:distance 2:weapon 3:armor 4:special 6:work(study)
    void Start()
    {
        // The task manager is looked up by tag once here, so UpdateTask works only after Start has
        // run.
        this.taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
        // Existing listeners are removed first so the close handler is never registered twice.
        this.closeButton.onClick.RemoveAllListeners();
        this.closeButton.onClick.AddListener(() =>
        {
            this.gameObject.SetActive(false);
        });
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void setPanelType(int type)
    {
        this.panelType = type;
    }

    public void setSlotType(int type)
    {
        this.slotItemType = type;
    }

    public void updateListContent(int localPanelType, int localSlotType, Action<Item> callback)
    {
        // Old rows are removed before rebuilding. Destroy takes effect at the end of the frame, so
        // looping over the children while destroying them does not skip any.
        foreach (Transform childTransform in listContent.transform)
        {
            Destroy(childTransform.gameObject);
        }

        // Without player data the list stays empty, and the clear button keeps whatever listener
        // an earlier call gave it.
        if (UniversalClass.playerData == null)
        {
            return;
        }

        // The clear handler is replaced on every call so it captures this call's slot, panel type
        // and callback; passing null to the callback and to equipItem or reserveItem empties the
        // slot.
        this.clearButton.onClick.RemoveAllListeners();
        this.clearButton.onClick.AddListener(() =>
        {
            callback(null);
            if (localPanelType == 1)
            {
                equipItem( UniversalClass.playerData, localSlotType, null);
            } else
            {
                reserveItem(UniversalClass.playerData, localSlotType, null);
            }
            this.gameObject.SetActive(false);
        });

        // Sorting a copy leaves the player's storage order untouched. The comparer puts p2 before
        // p1, so tiers 1, 3, 2 come out as 3, 2, 1. List.Sort is not stable, so items of equal
        // tier may swap places.
        List<Item> clonedStorageItemList = new List<Item>(UniversalClass.playerData.storageItemList);
        clonedStorageItemList.Sort(delegate (Item p1, Item p2) { return p2.tier.CompareTo(p1.tier); });
        for (int i = 0; i < clonedStorageItemList.Count; i++)
        {
            // Slot numbers map to item types: slots 2 and 3 both take type 3, slot 4 takes type 2
            // and slot 5 takes type 4. For a slot number outside 1 to 6, slotItemType keeps its
            // previous value.
            switch (localSlotType)
            {
                case 1:
                    this.slotItemType = 1;
                    break;
                case 2:
                    this.slotItemType = 3;
                    break;
                case 3:
                    this.slotItemType = 3;
                    break;
                case 4:
                    this.slotItemType = 2;
                    break;
                case 5:
                    this.slotItemType = 4;
                    break;
                case 6:
                    this.slotItemType = 6;
                    break;
            }
            if (this.slotItemType != clonedStorageItemList[i].type)
            {
                continue;
            }

            // Both armor slots list the same item type, so the item already in the other armor
            // slot of the same panel is hidden by id. For example, armor equipped in slot 3 is not
            // offered for slot 2.
            if (localPanelType == 1)
            {
                if (localSlotType == 2 && UniversalClass.playerData.equippedArmorItem2 != null && UniversalClass.playerData.equippedArmorItem2.id == clonedStorageItemList[i].id)
                {
                    continue;
                }
                if (localSlotType == 3 && UniversalClass.playerData.equippedArmorItem1 != null && UniversalClass.playerData.equippedArmorItem1.id == clonedStorageItemList[i].id)
                {
                    continue;
                }

            }
            else
            {
                if (localSlotType == 2 && UniversalClass.playerData.reservedArmorItem2 != null && UniversalClass.playerData.reservedArmorItem2.id == clonedStorageItemList[i].id)
                {
                    continue;
                }
                if (localSlotType == 3 && UniversalClass.playerData.reservedArmorItem1 != null && UniversalClass.playerData.reservedArmorItem1.id == clonedStorageItemList[i].id)
                {
                    continue;
                }
            }


            // For the distance slot, the item held in the other panel's distance slot is hidden
            // only while its stack number is 1 or less. With number 2 it is still offered, so one
            // copy can go in each panel.
            if (localSlotType == 1)
            {
                if (localPanelType == 2)
                {
                    if (UniversalClass.playerData.equippedDistanceItem != null && 
                        UniversalClass.playerData.equippedDistanceItem.id == clonedStorageItemList[i].id && 
                        clonedStorageItemList[i].number <= 1)
                    {
                        continue;
                    }
                } else if ( UniversalClass.playerData.reservedDistanceItem != null && 
                    UniversalClass.playerData.reservedDistanceItem.id == clonedStorageItemList[i].id && 
                    clonedStorageItemList[i].number <= 1)
                {
                    continue;
                }
            }


            // The type argument is not used; every row comes from the same prefab.
            GameObject itemObject = this.getItemButton(clonedStorageItemList[i].type);
            Button itemButton = itemObject.GetComponent<Button>();

            // set the background color
            Color rowColor = new Color();
            // The row background takes the tier's color string, parsed as an HTML color.
            string tierColor = ColorPicker.getColorFromTier(clonedStorageItemList[i].tier);
            // If the tier color string does not parse, rowColor stays at its default of all
            // zeros, which is transparent black.
            ColorUtility.TryParseHtmlString(tierColor, out rowColor);
            itemObject.GetComponent<Image>().color = rowColor;

            // The item is copied into a local so each click handler keeps its own item. Capturing
            // clonedStorageItemList[i] directly would read the shared loop variable i at click
            // time, when it equals Count.
            Item pickItem = clonedStorageItemList[i];
            itemButton.onClick.RemoveAllListeners();
            // 把这个event加到addlistener 里面等同于slot上的 event trigger, 这样逻辑比较直观清晰
            itemButton.onClick.AddListener(() =>
            {
                // The callback runs before player data changes, so during the callback the player
                // data still holds the old item.
                callback(pickItem);
                if (localPanelType == 1)
                {
                    equipItem(UniversalClass.playerData, localSlotType, pickItem);
                }
                else
                {
                    reserveItem(UniversalClass.playerData, localSlotType, pickItem);
                }
                this.gameObject.SetActive(false);
            });
            // reset the item number and item name.
            ItemListItemControl itemListItemControl = itemObject.GetComponent<ItemListItemControl>();
            itemListItemControl.item = clonedStorageItemList[i];
            itemListItemControl.itemName.text = clonedStorageItemList[i].name;
            // Appending string.Empty turns the stack count into text.
            itemListItemControl.itemNumber.text = clonedStorageItemList[i].number + string.Empty;

            // instantiate item model prefab and adjust the position and scale
            string itemPath = LoaderImage.getItemImagePathByItem(clonedStorageItemList[i]);
            // An empty path from LoaderImage falls back to a fixed prefab.
            if (itemPath.Equals(string.Empty))
            {
                itemPath = "ItemPrefabs/Book1";
            }
            GameObject selectedItemModel = (GameObject)Resources.Load(itemPath, typeof(GameObject));
            GameObject instantiatedSelectedItem = Instantiate(selectedItemModel);
            instantiatedSelectedItem.transform.SetParent(itemObject.transform);
            instantiatedSelectedItem.transform.localPosition = Vector3.zero;
            instantiatedSelectedItem.transform.localScale = Vector3.one;

            //keep the text visible
            itemListItemControl.itemName.transform.SetAsLastSibling();
            itemListItemControl.itemNumber.transform.SetAsLastSibling();

            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            itemObject.transform.SetParent(listContent.transform, false);
            itemObject.transform.localScale = Vector3.one;
            // The index comes from the sorted list and counts skipped items too, so row names can
            // have gaps.
            itemObject.name = "ItemButton" + i;
        }
    }

    /// <summary>
    /// Each call returns a new instance of itemPrefab; the caller is responsible for parenting it.
    /// </summary>
    public GameObject getItemButton(int type)
    {
        return Instantiate(this.itemPrefab);
    }

    /// <summary>
    /// Maps slot numbers 1 to 6 onto the equipped fields in the same order that PocketControl
    /// displays them. A null item clears the field, and any other slot number changes nothing.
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

    /// <summary>
    /// Same mapping as equipItem, but for the reserved fields.
    /// </summary>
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
    /// Forwards a status string to the task manager found in Start.
    /// </summary>
    public void UpdateTask(string value)
    {
        this.taskManager.UpdateTaskStatus(value);
    }

}
