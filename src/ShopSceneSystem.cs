/*
 * Runs the shop scene: it switches between four category pages, builds the scrollable item list
 * from the player's page lists or from a generated black-market list, and opens the detail panel
 * when a list entry is tapped. The black market is rebuilt from a seed stored in PlayerPrefs once
 * per local day; quotients and remainders of that seed decide which of five slots appear, which
 * item each holds and how many. A change of day, or the first run, stores a new seed and clears
 * the five purchased flags that ShopDetailControl.Buy sets. currentPage records the page on screen
 * so repeated taps on pages 1 to 3 do nothing, while page 4 is recalculated on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopSceneSystem : MonoBehaviour
{
    // Singles
    public Text silverDisplay;
    public Text goldDisplay;
    /// <summary>
    /// Panel holding ShopDetailControl; hidden in Start and shown by OpenDetail.
    /// </summary>
    public GameObject detailPanel;
    public GameObject scrollViewPanel;
    public Transform listContent;
    public GameObject itemPrefab;
    public GameObject shopPanel;
    public GameObject floatingTextPrefab;
    public GameObject loadingImage;
    /// <summary>
    /// Shown only while page 4 is selected.
    /// </summary>
    public GameObject blackMarketTimerObj;

    /// <summary>
    /// Category labels in page order; index i belongs to page i + 1.
    /// </summary>
    public Text[] categoryTexts;

    // Private Variables
    private int currentPage;

    /// <summary>
    /// Holds the ToBinary value of the local time when the current day's market was created; it
    /// serves as both the day marker and the random seed.
    /// </summary>
    private static string blackMarketPrefName = "BLACK_MARKET_LAST_TIME";

    private static string black1PurchasedPref = "BLACK_1_PURCHASED";
    private static string black2PurchasedPref = "BLACK_2_PURCHASED";
    private static string black3PurchasedPref = "BLACK_3_PURCHASED";
    private static string black4PurchasedPref = "BLACK_4_PURCHASED";
    private static string black5PurchasedPref = "BLACK_5_PURCHASED";
    /// <summary>
    /// Reads 0 until the first black-market check has run; while it is 0 the day check forces a
    /// reset.
    /// </summary>
    private static string blackFirstTime = "BLACK_FIRST_TIME";

    /// <summary>
    /// Item id pools for the fifth black-market slot, ordered by rarity.
    /// </summary>
    private static int[] rareEquip = { 38, 39, 40, 41, 57, 58, 59 };
    private static int[] veryRareEquip = { 60, 61, 62 };
    private static int[] superRareEquip = { 52, 53, 67};

    /// <summary>
    /// Awake runs before Start, so page 1 is built here while currentPage still holds 0, and the
    /// day rollover is applied before any page is shown.
    /// </summary>
    void Awake()
    {
        silverDisplay.text = string.Empty + UniversalClass.playerData.silver;
        goldDisplay.text = string.Empty + UniversalClass.playerData.gold;

        UpdateBlackMarketPref();
        UpdateShopListWithPageIndex(1);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Runs after Awake has set currentPage to 1, so resetting it means the next tap on any
        // page, page 1 included, passes the same-page check and rebuilds the list.
        currentPage = 0;  // by defult scene set to page 1. set to 0 so all future loading works
        detailPanel.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Called from a list entry through ShopItemControl. Black-market items count as sold out when
    /// their price is negative; other items count as sold out when they are not type 1 and are
    /// already in the player's storage. Type 1 items are never marked sold out here.
    /// </summary>
    public void OpenDetail(Item item, GameObject listItem)
    {
        bool soldOut = false;
        if (item.isBlackMarket)
        {
            if (item.price < 0)
            {
                soldOut = true;
            }
        }
        else if (item.type != 1 && UniversalClass.playerData.storageItemList.Contains(item))
        {
            soldOut = true;
        }

        detailPanel.GetComponent<ShopDetailControl>().SetItem(item, soldOut , listItem);
        detailPanel.SetActive(true);
    }

    /*
       1- weapon & armors
       2 - Medical 
       3 - Skill
       4 - BlackMarket
    */
    public void UpdateShopListWithPageIndex(int page)
    {
        if (page != 4 && currentPage == page)//black market update each day, update each time when click on it
        {
            return;
        }

        // Highlights the label of the chosen page and sets every other label to white.
        for (int i = 0; i < categoryTexts.Length; i++)
        {
            if (page == i + 1)
            {
                Color myColor = new Color();
                string choice = ColorPicker.colorButtonHighlightText;
                ColorUtility.TryParseHtmlString(choice, out myColor);
                categoryTexts[i].color = myColor;
            }
            else
            {
                categoryTexts[i].color = new Color(255, 255, 255, 255);
            }
        }

        if (page == 1)
        {
            this.blackMarketTimerObj.SetActive(false);
            UpdateShopList(UniversalClass.playerData.shopItemPage1);
        }
        else if (page == 2)
        {
            this.blackMarketTimerObj.SetActive(false);
            UpdateShopList(UniversalClass.playerData.shopItemPage2);
        }
        else if (page == 3)
        {
            this.blackMarketTimerObj.SetActive(false);
            UpdateShopList(UniversalClass.playerData.shopItemPage3);
        }
        else if (page == 4)
        {
            this.blackMarketTimerObj.SetActive(true);

            // Same day check as UpdateBlackMarketPref, repeated so a day change while the scene is
            // open still resets the market.
            string pref = PlayerPrefs.GetString(blackMarketPrefName);
            // Read before the branch below sets the flag to 1, so on the very first run the reset
            // block still runs.
            bool isFirstTime = (PlayerPrefs.GetInt(blackFirstTime) == 0);

            if (pref == null || pref.Equals(string.Empty))
            {
                // First load the game
                pref = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary().ToString();
                PlayerPrefs.SetInt(blackFirstTime, 1);
            }

            // Convert.ToInt64 throws if the stored string is not a number.
            long last = Convert.ToInt64(pref);
            string now = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary().ToString();

            // Compares only calendar dates in local time, e.g. a seed stored at 23:59 is replaced
            // by the first check after midnight.
            if(DateTime.FromBinary(last).Date != TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().Date || isFirstTime)
            {
                PlayerPrefs.SetString(blackMarketPrefName, now);
                PlayerPrefs.SetInt(black1PurchasedPref, 0);
                PlayerPrefs.SetInt(black2PurchasedPref, 0);
                PlayerPrefs.SetInt(black3PurchasedPref, 0);
                PlayerPrefs.SetInt(black4PurchasedPref, 0);
                PlayerPrefs.SetInt(black5PurchasedPref, 0);
            }

            // The seed is the day's stored time, so the list stays fixed for the day.
            UpdateBlackMarket(Convert.ToInt64(PlayerPrefs.GetString(blackMarketPrefName)));
            
        }

        currentPage = page;
    }

    /// <summary>
    /// Clears and rebuilds the list; null gives an empty list. Each entry gets its item, name,
    /// count, tier colour, item image and a price text chosen with the same precedence as the
    /// detail panel.
    /// </summary>
    public void UpdateShopList(List<Item> itemList)
    {
        // delete all Child
        foreach (Transform child in listContent)
        {
            // Destroy is deferred to the end of the frame, so the old entries still exist while
            // the new ones are added.
            Destroy(child.gameObject);
        }

        if (itemList != null)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                GameObject newItem = Instantiate(itemPrefab);
                newItem.name = "ItemButton" + i;
                ShopItemControl itemControl = newItem.GetComponent<ShopItemControl>();
                itemControl.item = itemList[i];
                itemControl.itemName.text = itemList[i].name;
                itemControl.unitImage.gameObject.SetActive(true);

                // Black-market items check the negative-price sold marker first; other items are
                // shown as bought when they are not type 1 and already in storage, the same rule
                // OpenDetail uses.
                if (itemList[i].isBlackMarket)
                {
                    if (itemList[i].price < 0)
                    {
                        itemControl.itemPrice.text = "已购买";
                    }
                    else if (itemList[i].cashPrice > 0)
                    {
                        itemControl.unitImage.gameObject.SetActive(false);
                        itemControl.itemPrice.text = itemList[i].cashPrice.ToString();
                    }
                    else if(itemList[i].goldPrice > 0)
                    {
                        LoaderImage.LoadItemPriceImage(itemControl.unitImage,true);
                        itemControl.itemPrice.text = itemList[i].goldPrice.ToString();
                    }
                    else
                    {
                        itemControl.itemPrice.text = itemList[i].price.ToString();
                    }
                }
                else if (itemList[i].type != 1 && UniversalClass.playerData.storageItemList.Contains(itemList[i]))
                {
                    itemControl.itemPrice.text = "已购买";
                }
                else if (itemList[i].cashPrice > 0)
                {
                    itemControl.unitImage.gameObject.SetActive(false);
                    itemControl.itemPrice.text = itemList[i].cashPrice.ToString();
                }
                else if (itemList[i].goldPrice > 0)
                {
                    LoaderImage.LoadItemPriceImage(itemControl.unitImage, true);
                    itemControl.itemPrice.text = itemList[i].goldPrice.ToString();

                }
                else
                {
                    itemControl.itemPrice.text = itemList[i].price.ToString();
                }


                // Passing false keeps the prefab's local position, rotation and scale instead of
                // preserving its world transform under the new parent.
                newItem.transform.SetParent(listContent, false);
                newItem.transform.localScale = Vector3.one; // Very important

                itemControl.itemNumber.text = "x" + itemList[i].number.ToString();

                // change color
                Color myColor = new Color();
                string choice = ColorPicker.getColorFromTier(itemControl.item.tier);
                ColorUtility.TryParseHtmlString(choice, out myColor);
                newItem.GetComponent<Image>().color = myColor;

                // load item image from full data
                string itemImagePath = LoaderImage.getItemImagePathByItem(itemControl.item);
                if (itemImagePath.Equals(string.Empty))
                {
                    itemImagePath = "ItemPrefabs/Book1";
                }


                GameObject itemImagePrefab = (GameObject)Resources.Load(itemImagePath, typeof(GameObject));
                GameObject itemImageObj = Instantiate(itemImagePrefab);
                itemImageObj.transform.SetParent(newItem.transform);
                itemImageObj.transform.localPosition = Vector3.zero;
                itemImageObj.transform.localScale = Vector3.one;

                // The image goes first and the two texts last, so the texts draw on top of the
                // image.
                itemImageObj.transform.SetAsFirstSibling();

                // keep text at most front
                itemControl.itemName.transform.SetAsLastSibling();
                itemControl.itemNumber.transform.SetAsLastSibling();
            }
        }

        // Turning the scroll view off and on again runs its children's disable and enable
        // callbacks after the rebuild.
        scrollViewPanel.SetActive(false);
        scrollViewPanel.SetActive(true);
    }

    public void DisplayFloatingText(string message)
    {
        StartCoroutine(AddPurcahseFloatingText(message));
    }

    /// <summary>
    /// Each message gets its own object. Over 40 steps 0.02 s apart (about 0.8 s) it moves from y
    /// 200 to y 395 and loses 0.025 alpha per step, so a fully opaque label ends near 0 alpha;
    /// fading stops once either the text or the image alpha reaches 0.
    /// </summary>
    public IEnumerator AddPurcahseFloatingText(string message)
    {
        GameObject floatingTextObject = Instantiate(floatingTextPrefab);
        Text floatingText = floatingTextObject.GetComponentInChildren<Text>();
        Image floatingImage = floatingTextObject.GetComponent<Image>();


        floatingText.text = message;
        floatingTextObject.transform.SetParent(shopPanel.transform);
        floatingTextObject.transform.localPosition = new Vector3(0, 200, 0);
        floatingTextObject.transform.localScale = Vector3.one;  // Very important

        /// Text Slide Up
        for (int i = 0; i < 40; i++)
        {
            floatingTextObject.transform.localPosition = new Vector3(0, i * 5 + 200, 0);

            if (floatingText.color.a > 0.0f)
            {
                if (floatingImage.color.a > 0.0f)
                {
                    floatingText.color = new Color(floatingText.color.r, floatingText.color.g, floatingText.color.b, floatingText.color.a - 0.025f);
                    floatingImage.color = new Color(floatingImage.color.r, floatingImage.color.g, floatingImage.color.b, floatingImage.color.a - 0.025f);
                }
            }

            yield return new WaitForSeconds(.02f);
        }

        // Unparented before Destroy so it leaves the panel's hierarchy at once, since Destroy
        // itself only takes effect at the end of the frame.
        floatingTextObject.transform.SetParent(null);
        Destroy(floatingTextObject);
    }

    /// <summary>
    /// Builds up to five slots from one seed, so the same seed always gives the same list. Slots
    /// are added in the order first, second, fourth, third, fifth. The first three slots set price
    /// to price times number halved with integer division, e.g. price 15 and number 3 give 22; the
    /// fourth and fifth load one item at its own price. A purchased flag of 1 replaces the price
    /// with the -1 sold marker.
    /// </summary>
    public void UpdateBlackMarket(long inputSeed)
    {

        Debug.Log("seed: " + inputSeed);
        // C# remainders keep the dividend's sign, so a negative seed would give negative values
        // below; it is made positive first.
        long seed = inputSeed < 0 ? inputSeed * -1 : inputSeed;
        // Worked example with seed 123456789: random10 = 8 and random100 = 7, both above 2, so
        // slots two and three show; random3000 = 41152 % 10 = 2 and random90 = 1371742 % 10 = 2,
        // both at most 4, so slots four and five stay hidden.
        int random10 = (int)(seed / 10 % 10);
        int random100 = (int)(seed / 100 % 10);
        int random3000 = (int)(seed / 3000 % 10);
        int random90 = (int)(seed / 90 % 10);
        Debug.Log("randon10: " + random10);

        bool firstItemShow = true; // is always true

        bool secondItemShow = false;

        // Values 3 to 9 show the slot, 7 of 10 outcomes; slots four and five need 5 to 9, 5 of 10.
        if (random10 > 2)
        {
            secondItemShow = true;
        }

        bool thirdItemShow = false;

        if (random100 > 2)
        {
            thirdItemShow = true;
        }

        bool forthItemShow = false;

        if (random3000 > 4)
        {
            forthItemShow = true;
        }

        bool fifthItemShow = false;

        if (random90 > 4)
        {
            fifthItemShow = true;
        }

        List<Item> blackMarketItemList = new List<Item>();

        if (firstItemShow)
        {
            // For seed 123456789: 1234567 % 6 = 1, so scale is 2 and the id is 29; 123456 % 5 = 1,
            // so number is 2.
            int scale = (int)(seed / 100 % 6 + 1);//1-6
            int number = (int)(seed / 1000 % 5 + 1);//1-5

            int itemId = 27 + scale; // 28 - 33 id
            Item marketItem = DatabaseItem.LoadItemFromIdNumber(itemId, number);
            marketItem.isBlackMarket = true;
            marketItem.price = (marketItem.price * number) / 2;

            if (PlayerPrefs.GetInt(black1PurchasedPref, 0) == 1)
            {
                marketItem.price = -1;
            }
            blackMarketItemList.Add(marketItem);
        }

        if (secondItemShow)
        {
            // For seed 123456789: middleSeed1 = 1763668 % 4 + 1 = 1 and middleSeed2 = 587889 % 4 +
            // 1 = 2, so the id is 106 + 4 + 1 = 111; number = 949667 % 5 + 1 = 3.
            int middleSeed1 = (int)(seed / 70 % 4 + 1);//1-4
            int middleSeed2 = (int)(seed / 210 % 4 + 1);//1-4
            int number = (int)(seed / 130 % 5 + 1);//1-5
            int itemId = 106 + (middleSeed2 - 1) * 4 + middleSeed1; // 107-122 id
            Item marketItem = DatabaseItem.LoadItemFromIdNumber(itemId, number);

            marketItem.isBlackMarket = true;
            marketItem.price = (marketItem.price * number) / 2;

            if (PlayerPrefs.GetInt(black2PurchasedPref, 0) == 1)
            {
                marketItem.price = -1;
            }
            blackMarketItemList.Add(marketItem);
        }

        if (forthItemShow)
        {
            // For seed 123456789, roll = 726216 % 9 = 6, giving id 307.
            int roll = (int)(seed / 170 % 9);

            int itemId = 301;
            // roll 0 to 7 gives ids 301 to 308. roll 8 draws from 308 to 311, so 308 can come from
            // either branch.
            if (roll < 6)//non equip
            {
                itemId += roll;
            }
            else if (roll < 8)//UL old book
            {
                itemId += roll;
            }
            else
            {
                int offset = (int)(seed / 230 % 4);
                itemId = 308 + offset; // 308 - 311 id
            }
            Item marketItem = DatabaseItem.LoadItemFromIdNumber(itemId, 1);

            marketItem.isBlackMarket = true;

            if (PlayerPrefs.GetInt(black3PurchasedPref, 0) == 1)
            {
                marketItem.price = -1;
            }
            blackMarketItemList.Add(marketItem);
        }

        if (thirdItemShow)
        {
            // For seed 123456789: groupIndex = 587889 % 9 = 0 and offsetInGroup = 274348 % 3 + 1 =
            // 2, giving id 2; number = 514403 % 5 + 1 = 4. seed / 210 also drives middleSeed2 in
            // slot two, so those two choices are linked.
            int groupIndex = (int)(seed / 210 % 9);
            int offsetInGroup = (int)(seed / 450 % 3 + 1);//1-3

            // groupIndex 0 to 8 and offsetInGroup 1 to 3 give ids 1 to 27.
            int itemId = groupIndex * 3 + offsetInGroup;
            int number = (int)(seed / 240 % 5 + 1);//1-5

            Item marketItem = DatabaseItem.LoadItemFromIdNumber(itemId, number);
            marketItem.price = (marketItem.price * number) / 2;

            marketItem.isBlackMarket = true;

            if (PlayerPrefs.GetInt(black4PurchasedPref, 0) == 1)
            {
                marketItem.price = -1;
            }
            blackMarketItemList.Add(marketItem);
        }

        if (fifthItemShow)
        {
            // For seed 123456789, roll = 242072 % 9 = 8 (super rare) and 608161 % 3 = 1 picks id
            // 53, although random90 of 2 keeps this slot hidden for that seed.
            int roll = (int)(seed / 510 % 9);

            int itemId = rareEquip[0];
            // roll runs 0 to 8: rare on 6 of 9 values, very rare on 2 and super rare on 1. The
            // same seed/203 digit picks the index within the chosen pool.
            if (roll < 6)
            {
                int poolIndex = (int)(seed / 203 % rareEquip.Length);
                itemId = rareEquip[poolIndex];
            }
            else if (roll < 8)
            {
                int poolIndex = (int)(seed / 203 % veryRareEquip.Length);
                itemId = veryRareEquip[poolIndex];
            }
            else
            {
                int poolIndex = (int)(seed / 203 % superRareEquip.Length);
                itemId = superRareEquip[poolIndex];
            }

            Item marketItem = DatabaseItem.LoadItemFromIdNumber(itemId, 1);

            marketItem.isBlackMarket = true;

            if (PlayerPrefs.GetInt(black5PurchasedPref, 0) == 1)
            {
                marketItem.price = -1;
            }
            blackMarketItemList.Add(marketItem);
        }
        UpdateShopList(blackMarketItemList);
    }

    public void LoadMainScene()
    {
        PreloadSceneSetup.LoadMainScene();
    }

    public void LoadStoryScene()
    {
        PreloadSceneSetup.LoadStoryScene();
    }

    /// <summary>
    /// Applies the day rollover and clears the purchased flags when the stored date is not today or
    /// the first-run flag is unset; the logic is the same as the page 4 branch of
    /// UpdateShopListWithPageIndex.
    /// </summary>
    public void UpdateBlackMarketPref()
    {
        string pref = PlayerPrefs.GetString(blackMarketPrefName);
        bool isFirstTime = (PlayerPrefs.GetInt(blackFirstTime) == 0);

        if (pref == null || pref.Equals(string.Empty))
        {
            // First load the game
            pref = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary().ToString();
            PlayerPrefs.SetInt(blackFirstTime, 1);
        }
        long last = Convert.ToInt64(pref);
        string now = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary().ToString();

        if (DateTime.FromBinary(last).Date != TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().Date || isFirstTime)
        {
            PlayerPrefs.SetString(blackMarketPrefName, now);
            PlayerPrefs.SetInt(black1PurchasedPref, 0);
            PlayerPrefs.SetInt(black2PurchasedPref, 0);
            PlayerPrefs.SetInt(black3PurchasedPref, 0);
            PlayerPrefs.SetInt(black4PurchasedPref, 0);
            PlayerPrefs.SetInt(black5PurchasedPref, 0);
        }
    }

    /// <summary>
    /// Only rebuilds when the market page is on screen; page 4 is exempt from the same-page guard,
    /// so the call re-runs the day check and shows the new day's list.
    /// </summary>
    public void UpdateBlackMarketAtMidnight()
    {
        if (this.currentPage == 4)
        {
            UpdateShopListWithPageIndex(4);
        }
    }

    /// <summary>
    /// On regaining focus, the open market page is rebuilt so a day change while the app was in the
    /// background takes effect.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus) { // 重新进入
            if (this.currentPage == 4)
            {
                UpdateShopListWithPageIndex(4);
            }
            
        }
    }


}
