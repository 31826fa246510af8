/*
 * Rebuilds the storage item list UI from the player's stored items. updateListData sorts a copy by
 * a chosen column, presets the detail panel with the first item, then creates one tier-coloured
 * button per item with its image prefab attached. Each button click goes through
 * UpdateItemButtonClick, which refills the detail panel and rewires the effects and use buttons.
 * For type 5 items, the use button learns the linked wugong, consumes one item and calls
 * updateListData again with the stored itemOrder. The three direction flags and itemOrder are
 * state shared between the rebuild and the use handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoaderStorageItem : MonoBehaviour {
    public GameObject itemPrefab;
    public GameObject itemDetailPanel;
    public ItemDetailPanelControl itemDetailPanelController;
    public MainSceneSystem mainSceneSystem;
    public GameObject scrollViewPanel;

    public GameObject floatingTextPrefab;
    public GameObject floatingContainer;

    public GameObject effectsPanel;
    public LoaderAllEffects effectsLoader;
    public GameObject listContentObject;
    public GameObject skillListContentObject;

    /// <summary>
    /// Each flag gives the direction of the next sort on its column: false sorts descending, true
    /// ascending, and every sort on that column flips it.
    /// </summary>
    private bool typeAscending = false;
    private bool numberAscending = false;
    private bool tierAscending = false;
    /// <summary>
    /// Remembered so that the use-button handler can rebuild the list with the same column.
    /// </summary>
    private int itemOrder;

    private TaskManager taskManager;

    // Start is called before the first frame update
    void Start() {
        // The TaskManager is found by tag once at Start; an object tagged task_manager must exist
        // by then, because the use handler calls it.
        taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
    }

    // Update is called once per frame
    void Update() {
    }

    /// <summary>
    /// Maps item type codes 0 to 7 to display labels; any other code falls back to the same label
    /// as type 2.
    /// </summary>
    public static string getTypeName(int type) {
        string typeName = "武器";
        switch (type) {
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
            default:
                break;
        }

        return typeName;
    }

    public GameObject getItemButton(int type) {
        return Instantiate(itemPrefab);
    }

    public void updateListData(int order) {
        itemOrder = order;
        // Clears the previous buttons; Unity's Destroy takes effect at the end of the frame, not
        // at once.
        foreach (Transform child in this.gameObject.transform) {
            Destroy(child.gameObject);
        }
        // With no player data, the list is left empty and the detail panel keeps its old contents.
        if (UniversalClass.playerData == null) {
            return;
        }

        // Sorting works on this copy, so the order of storageItemList itself is not changed.
        List<Item> itemList = new List<Item>();
        for (int i = 0; i < UniversalClass.playerData.storageItemList.Count; i++) {
            itemList.Add(UniversalClass.playerData.storageItemList[i]);
        }
        if (itemList.Count > 0) {
            // Order 1 sorts by type, 2 by number and 3 by tier; any other value keeps storage
            // order and flips no flag. Example: with typeAscending false, the first call with 1
            // sorts types 5, 2, 0 descending and sets the flag to true, so the next call sorts
            // them ascending.
            switch (order) {
                case 1:
                    if (typeAscending) {
                        itemList.Sort(delegate(Item p1, Item p2) { return p1.type.CompareTo(p2.type); });
                    } else {
                        itemList.Sort(delegate(Item p1, Item p2) { return p2.type.CompareTo(p1.type); });
                    }
                    // Re-calling with the same order flips the direction again.
                    typeAscending = !typeAscending;
                    break;
                case 2:
                    if (numberAscending) {
                        itemList.Sort(delegate(Item p1, Item p2) { return p1.number.CompareTo(p2.number); });
                    } else {
                        itemList.Sort(delegate(Item p1, Item p2) { return p2.number.CompareTo(p1.number); });
                    }
                    numberAscending = !numberAscending;
                    break;
                case 3:
                    if (tierAscending) {
                        itemList.Sort(delegate(Item p1, Item p2) { return p1.tier.CompareTo(p2.tier); });
                    } else {
                        itemList.Sort(delegate(Item p1, Item p2) { return p2.tier.CompareTo(p1.tier); });
                    }
                    tierAscending = !tierAscending;
                    break;
                default:
                    break;
            }
        }

        // The first item after sorting fills the detail panel's text, and its use button is shown
        // only for type 5; an empty list clears the panel.
        if (itemList.Count > 0 && itemList[0] != null) {
            itemDetailPanelController.nameText.text = itemList[0].name;
            itemDetailPanelController.descriptionText.text = itemList[0].description;
            itemDetailPanelController.numberText.text = string.Empty + itemList[0].number;
            itemDetailPanelController.typeText.text = getTypeName(itemList[0].type);
            if (itemList[0].effects.Count > 0) {
                string effectString = string.Empty;
                foreach (var effect in itemList[0].effects) {
                    effectString += ColorPicker.getRichTextWithColor(effect.name + effect.level, ColorPicker.colorLightBlue) + " ";
                }
                itemDetailPanelController.effectText.text = effectString;
            } else {
                itemDetailPanelController.effectText.text = "无";
            }
            Button button = itemDetailPanelController.useButton;
            if (itemList[0].type != 5) {
                button.gameObject.SetActive(false);
            } else {
                button.gameObject.SetActive(true);
            }
        } else {
            itemDetailPanelController.nameText.text = string.Empty;
            itemDetailPanelController.descriptionText.text = string.Empty;
            itemDetailPanelController.typeText.text = string.Empty;
            itemDetailPanelController.numberText.text = string.Empty;
            itemDetailPanelController.effectText.text = "无";
            itemDetailPanelController.useButton.gameObject.SetActive(false);
            // For an empty list, the detail image container is emptied as well, since no item will
            // replace its image.
            GameObject imageObject = itemDetailPanelController.imageContainer;
            foreach (Transform child in imageObject.transform) {
                Destroy(child.gameObject);
            }
        }

        for (int i = 0; i < itemList.Count; i++) {
            var item = itemList[i];
            var itemObject = getItemButton(item.type);
            itemObject.name = "ItemButton" + i;

            var rgba = new Color();
            // Tier is turned into an HTML colour string, then parsed into the Color used to tint
            // the button background.
            string colorString = ColorPicker.getColorFromTier(item.tier);
            ColorUtility.TryParseHtmlString(colorString, out rgba);
            itemObject.GetComponent<Image>().color = rgba;

            var controller = itemObject.GetComponent<ItemListItemControl>();
            controller.item = item;
            controller.itemName.text = item.name;
            controller.itemNumber.text = string.Empty + item.number;
            // bookSingleName is optional on the prefab and is only filled for type 0 items, using
            // their subType.
            if (controller.bookSingleName != null) {
                if (item.type == 0) {
                    controller.bookSingleName.text = getSingleBookName(item.subType);
                }
            }
            // For the first item, the click handler runs once now so the effects and use buttons
            // are wired without a click.
            if (i == 0) {
                UpdateItemButtonClick(controller.item, controller);
            }

            string imagePath = LoaderImage.getItemImagePathByItem(item);
            // Items with no image path fall back to a default prefab, so Instantiate always gets a
            // path to load.
            if (imagePath.Equals(string.Empty)) {
                imagePath = "ItemPrefabs/Book1";
            }
            var itemImagePrefab = (GameObject)Resources.Load(imagePath, typeof(GameObject));
            var itemImageObject = Instantiate(itemImagePrefab);
            itemImageObject.transform.SetParent(itemObject.transform);
            itemImageObject.transform.localPosition = Vector3.zero;
            itemImageObject.transform.localScale = Vector3.one;
            // In Unity UI, later siblings draw on top, so the image goes first and the
            // single-character name and number are moved after it.
            itemImageObject.transform.SetAsFirstSibling();
            var itemSingleName = itemObject.transform.Find("ItemSingleName").gameObject;
            if (item.type == 0) {
                itemSingleName.GetComponent<Text>().text = getSingleBookName(item.subType);
                itemSingleName.transform.SetAsLastSibling();
            }
            controller.itemNumber.transform.SetAsLastSibling();

            // worldPositionStays false keeps the button's local layout values when it enters the
            // list.
            itemObject.transform.SetParent(this.gameObject.transform, false);
            itemObject.transform.localScale = Vector3.one;
            if (i == 0) {
                // Runs again for the first item now that its image child and parent are in place.
                controller.UpdateItemImagePrefab(itemDetailPanelController);
            }

            // Old listeners are removed before adding, and each iteration's controller is
            // captured, so every button selects only its own item.
            controller.button.onClick.RemoveAllListeners();
            controller.button.onClick.AddListener(delegate {
                UpdateItemButtonClick(controller.item, controller);
            });
        }
        // Turning the scroll view off and on again makes Unity run its disable and enable
        // callbacks after the rebuild.
        scrollViewPanel.SetActive(false);
        scrollViewPanel.SetActive(true);
    }

    /// <summary>
    /// Maps a type 0 item's subType 0 to 8 to a single character; other values fall back to the
    /// subType 0 character.
    /// </summary>
    private string getSingleBookName(int subType) {
        string singleName = "武";
        switch (subType) {
            case 0:
                singleName = "武";
                break;
            case 1:
                singleName = "拳";
                break;
            case 2:
                singleName = "指";
                break;
            case 3:
                singleName = "刀";
                break;
            case 4:
                singleName = "剑";
                break;
            case 5:
                singleName = "枪";
                break;
            case 6:
                singleName = "暗";
                break;
            case 7:
                singleName = "内";
                break;
            case 8:
                singleName = "轻";
                break;
            default:
                break;
        }

        return singleName;
    }

    private void UpdateItemButtonClick(Item item, ItemListItemControl itemControl) {
        // Pickable items leave the detail panel and its buttons as they are.
        if (itemControl.isPickable) {
            return;
        }
        if (item != null) {
            itemControl.UpdateItemImagePrefab(itemDetailPanelController);
            itemDetailPanelController.nameText.text = item.name;
            itemDetailPanelController.descriptionText.text = item.description;
            itemDetailPanelController.typeText.text = getTypeName(item.type);
            itemDetailPanelController.numberText.text = string.Empty + item.number;
            if (item.effects.Count > 0) {
                string effectString = string.Empty;
                foreach (var effect in item.effects) {
                    effectString += ColorPicker.getRichTextWithColor(effect.name + effect.level, ColorPicker.colorLightBlue) + " ";
                }
                itemDetailPanelController.effectText.text = effectString;
                // The listener is replaced on every selection, so the effects button always opens
                // the effects panel for the last selected item, after clearing both content lists.
                itemDetailPanelController.effectsButton.onClick.RemoveAllListeners();
                itemDetailPanelController.effectsButton.onClick.AddListener(delegate {
                    effectsPanel.SetActive(true);
                    foreach (Transform child in listContentObject.transform) {
                        Destroy(child.gameObject);
                    }
                    foreach (Transform child in skillListContentObject.transform) {
                        Destroy(child.gameObject);
                    }
                    effectsLoader.updateEntryWugongData(item, null);
                });
            } else {
                itemDetailPanelController.effectText.text = "无";
                // Items with no effects leave the effects button with no listener.
                itemDetailPanelController.effectsButton.onClick.RemoveAllListeners();
            }
            Button button = itemDetailPanelController.useButton;
            if (item.type != 5) {
                button.gameObject.SetActive(false);
            } else {
                button.gameObject.SetActive(true);
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(delegate {
                    // The wugong named by the item's subType is checked against all three known
                    // lists before it is added.
                    PlayerData data = UniversalClass.playerData;
                    List<Wugong> wugongs = new List<Wugong>();
                    wugongs.AddRange(data.wugongList);
                    wugongs.AddRange(data.neigongList);
                    wugongs.AddRange(data.qinggongList);
                    Wugong wugong = DatabaseWugong.LoadWugongFromId(item.subType);
                    bool learnSuccess = true;
                    if (!wugongs.Contains(wugong)) {
                        // Types below 7 go to wugongList, type 7 to neigongList and type 8 to
                        // qinggongList. For type 7, id 148 fails when genderF is true and id 149
                        // fails when it is false. Example: id 148 with genderF true sets
                        // learnSuccess false, so the item is kept and the fail text is shown.
                        if (wugong.type < 7) {
                            data.wugongList.Add(wugong);
                        } else if (wugong.type == 7) {
                            if (wugong.id == 148 && data.genderF) {
                                learnSuccess = false;
                            } else if (wugong.id == 149 && !data.genderF) {
                                learnSuccess = false;
                            } else {
                                data.neigongList.Add(wugong);
                            }
                        } else if (wugong.type == 8) {
                            data.qinggongList.Add(wugong);
                        }
                        // The task update only runs when a wugong not known before is learned.
                        if (learnSuccess) taskManager.UpdateTaskStatus("10,1");
                    }
                    // If the wugong is already known, learnSuccess stays true, so one item is
                    // still consumed and the learn text is shown.
                    if (learnSuccess) {
                        data.MinusItem(item, 1);
                        string learnText = "领悟 " + ColorPicker.getWugongColorPrefix() + item.subName + ColorPicker.getColorEnd();
                        // Rebuilding before showing the text makes the list reflect the consumed
                        // manual; the column's direction is flipped back first so the order stays.
                        if (itemOrder == 1) typeAscending = !typeAscending;
                        else if (itemOrder == 2) numberAscending = !numberAscending;
                        else if (itemOrder == 3) tierAscending = !tierAscending;
                        updateListData(itemOrder);
                        mainSceneSystem.DisplayFloatingText(learnText, 0.1f);
                    } else {
                        // Shown in the highlight colour; the item and all lists are left
                        // unchanged.
                        string failText = ColorPicker.getRichTextWithColor("未达修行条件", ColorPicker.colorButtonHighlightText);
                        mainSceneSystem.DisplayFloatingText(failText, 0.1f);
                    }
                });
            }
        }
    }

}
