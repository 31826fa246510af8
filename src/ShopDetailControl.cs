/*
 * Drives the shop's item detail panel: ShopSceneSystem hands it an item, a sold-out flag and the
 * list entry that was tapped, SetItem fills the panel and wires the buy button, and Buy charges
 * the player and updates their data. Buy takes one of three currency paths (cash through the
 * purchaser, gold, or silver). It writes the black-market purchased flags to PlayerPrefs under the
 * same keys ShopSceneSystem reads when it rebuilds the daily list, then marks the tapped list
 * entry as bought where the rules allow and closes the panel. Start must have found the task
 * manager before Buy runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopDetailControl : MonoBehaviour
{
    private static string blackMarketPrefName = "BLACK_MARKET_LAST_TIME";

    /// <summary>
    /// One flag per black-market slot: Buy sets them to 1 by item type, and ShopSceneSystem clears
    /// them daily and reads them to show a slot as bought, so these key strings must match the ones
    /// there.
    /// </summary>
    private static string black1PurchasedPref = "BLACK_1_PURCHASED";
    private static string black2PurchasedPref = "BLACK_2_PURCHASED";
    private static string black3PurchasedPref = "BLACK_3_PURCHASED";
    private static string black4PurchasedPref = "BLACK_4_PURCHASED";
    private static string black5PurchasedPref = "BLACK_5_PURCHASED";

    // Singles
    public Item item;
    public Text itemName;
    public Text itemPrice;
    public Text itemDescription;
    public Text itemStatus;
    public Text silverDisplay;
    public Text goldDisplay;
    public Image detailUnitImage;
    public GameObject imageParent;
    public Button buyButton;
    public ShopSceneSystem shopSystem;
    public Purchaser purchaserManager;
    private TaskManager taskManager;

    private static Action<bool> tk;

    // Start is called before the first frame update
    void Start()
    {
        // Buy reports task progress through this reference, so an object tagged task_manager must
        // exist when Start runs.
        taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Called by ShopSceneSystem.OpenDetail. soldOut decides whether the buy button is shown at
    /// all, and listItem is passed through to Buy so the list entry can be marked bought.
    /// </summary>
    public void SetItem(Item localItem, bool soldOut, GameObject listItem)
    {
        // Removes the previous item's image so the panel shows only the new one; Destroy takes
        // effect at the end of the frame.
        foreach (Transform child in imageParent.transform)
        {
            Destroy(child.gameObject);
        }

        item = localItem;
        detailUnitImage.gameObject.SetActive(true);

        // The currency icon follows the same precedence as the price text below: cash hides the
        // icon, gold loads the gold icon, and anything else loads the silver icon.
        if (localItem.cashPrice > 0)
        {
            detailUnitImage.gameObject.SetActive(false);
        }
        else if (localItem.goldPrice > 0)
        {
            LoaderImage.LoadItemPriceImage(detailUnitImage, true);
        }
        else
        {
            LoaderImage.LoadItemPriceImage(detailUnitImage, false);
        }


        Color myColor = new Color();
        string choice = ColorPicker.getColorFromTier(item.tier);
        ColorUtility.TryParseHtmlString(choice, out myColor);
        imageParent.GetComponent<Image>().color = myColor;

        // load item image from full data
        string itemImagePath = LoaderImage.getItemImagePathByItem(item);
        // An empty path falls back to a default book prefab so Resources.Load always gets a path.
        if (itemImagePath.Equals(string.Empty))
        {
            itemImagePath = "ItemPrefabs/Book1";
        }

        GameObject itemImagePrefab = (GameObject)Resources.Load(itemImagePath, typeof(GameObject));
        GameObject itemImageObj = Instantiate(itemImagePrefab);
        itemImageObj.transform.SetParent(imageParent.transform);
        itemImageObj.transform.localPosition = Vector3.zero;
        itemImageObj.transform.localScale = Vector3.one;

        // First sibling puts the item image behind the panel's other children in draw order.
        itemImageObj.transform.SetAsFirstSibling();


        itemName.text = localItem.name;
        
        // Price precedence is cash, then gold, then a negative silver price (the sold marker of a
        // black-market item, shown as the bought text), then the plain silver price.
        if (localItem.cashPrice > 0)
        {
            itemPrice.text = localItem.cashPrice.ToString();
        }
        else if (localItem.goldPrice > 0)
        {
            itemPrice.text = localItem.goldPrice.ToString();
        }
        else if (localItem.price < 0)
        {
            itemPrice.text = "已购买";
        }
        else
        {
            itemPrice.text = localItem.price.ToString();
        }

        itemDescription.text = "物品介绍:\n" + localItem.description;

        string attributStr = "属性:\n";
        for (int i = 0; i < localItem.effects.Count; i++)
        {
            // Each effect's name is followed directly by its level, e.g. an effect named Attack at
            // level 3 adds Attack3.
            attributStr += localItem.effects[i].name + localItem.effects[i].level;
        }
        itemStatus.text = attributStr;
        // Listeners are cleared first because the same panel is reused for every item; otherwise
        // each open would stack another Buy call.
        buyButton.onClick.RemoveAllListeners();

        // When sold out the button is hidden, and its only listener closes the panel.
        if (!soldOut)
        {
            buyButton.onClick.AddListener(() => Buy(localItem, listItem));
        }
        else
        {
            buyButton.onClick.AddListener(Cancel);
        }

        buyButton.gameObject.SetActive(!soldOut);
    }

    /// <summary>
    /// Each path ends by refreshing the currency texts and hiding the panel, whether or not the
    /// purchase went through.
    /// </summary>
    public void Buy(Item item, GameObject listItem)
    {

        if (item.cashPrice > 0)
        {
            // The cash path deducts nothing locally; the result callback only logs, and task 24 is
            // reported straight after the request is made, not inside the callback.
            purchaserManager.BuyConsumable(item.productId, prodcutExist => {
                Debug.Log("prodoct exists:"+prodcutExist);
            });

            // task 24, complete 玩家限时购买游戏内物品
            this.taskManager.UpdateTaskStatus("24,1");
        }
        else if (item.goldPrice > 0)
        {
            if (UniversalClass.playerData.gold >= item.goldPrice)
            {
                // task 25, complete 玩家通过元宝直接购买物品
                this.taskManager.UpdateTaskStatus("25,1");

                UniversalClass.playerData.gold -= item.goldPrice;
                // Type 1 subtype 1 items are converted on purchase: their exp value is added to
                // silver instead of the item going into storage.
                if (item.type == 1 && item.subType == 1)
                {
                    UniversalClass.playerData.silver += item.exp;
                    this.shopSystem.DisplayFloatingText("获得铜钱 " + item.exp + "文");
                }
                else
                {
                    UniversalClass.playerData.AddItem(item, item.number);

                    if (item.type != 1)//only unsold forEquip item remains after buying
                    {
                        listItem.GetComponent<ShopItemControl>().UpdateSoldOutText();
                    }
                }
            }
            else
            {
                this.shopSystem.DisplayFloatingText("元宝不足");
            }
        }
        else if (UniversalClass.playerData.silver >= item.price)
        {
            UniversalClass.playerData.silver -= item.price; // reduce the price

            if (item.isBlackMarket)
            {
                // task 23, complete 1 purchases from black market
                this.taskManager.UpdateTaskStatus("23,1");

                // A price of -1 is the sold marker that OpenDetail and UpdateShopList read; it
                // changes this in-memory Item, while the PlayerPrefs flag below carries the state
                // across list rebuilds until the day resets.
                item.price = -1;

                // The type-to-flag mapping must pick the flag UpdateBlackMarket reads for the slot
                // this item came from; a type not listed here sets no flag.
                if (item.type == 1)
                {
                    PlayerPrefs.SetInt(black1PurchasedPref, 1);
                }
                else if (item.type == 7)
                {
                    PlayerPrefs.SetInt(black2PurchasedPref, 1);
                }
                else if (item.type == 5)
                {
                    PlayerPrefs.SetInt(black3PurchasedPref, 1);
                }
                else if (item.type == 0)
                {
                    PlayerPrefs.SetInt(black4PurchasedPref, 1);
                }
                else if (item.type == 2 || item.type == 3)
                {
                    PlayerPrefs.SetInt(black5PurchasedPref, 1);
                }
            }

            UniversalClass.playerData.AddItem(item, item.number);

            this.shopSystem.DisplayFloatingText(item.name + " + " + item.number + " \n");

            // These three ids are also taken out of shop page 3 once bought, so they are missing
            // from that list the next time it is built.
            if (item.id == 85 ||
                item.id == 86 ||
                item.id == 83)
            {
                Item foundItem = UniversalClass.playerData.shopItemPage3.Find(obj => obj.id == item.id);
                if (foundItem != null)
                {
                    UniversalClass.playerData.shopItemPage3.Remove(foundItem);
                }
            }

            if (item.isBlackMarket || item.type != 1)//only unsold forEquip item remains after buying
            {
                listItem.GetComponent<ShopItemControl>().UpdateSoldOutText();
            }
        }
        else
        {
            this.shopSystem.DisplayFloatingText("铜钱不足");
        }

        // Refreshed on every path, including the insufficient-funds ones.
        silverDisplay.text = string.Empty + UniversalClass.playerData.silver;
        goldDisplay.text = string.Empty + UniversalClass.playerData.gold;

        gameObject.SetActive(false);
    }

    public void Cancel()
    {
        gameObject.SetActive(false);
    }
}
