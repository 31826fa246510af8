/*
 * Runs the reward roll for a claimed task. StartLoot parses the loot box's possible rewards into a
 * shared list, wires the confirm and cancel buttons and starts StartRoll, which cycles the rewards
 * on screen until confirm. Confirm draws one reward by weight, grants it, shows it and marks the
 * saved task as claimed (4). Only then is cancel enabled; it stops the roll, has TaskManager
 * rebuild its list and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskRewardControl : MonoBehaviour
{

    public Text rewardText;
    public Button confirmButton;
    public Button cancelButton;
    public Outline outline;

    public GameObject rewardPanel;
    public GameObject imageHolder;
    public GameObject selectedBackground;

    public TaskManager taskManager;

    public AudioSource rollingLoopAudioSource;
    public AudioSource singleAudioSource;

    public Text silverDisplay;

    /// <summary>
    /// Filled by StartLoot and read by StartRoll and GetRandomTrophy.
    /// </summary>
    List<Trophy> possibleTrophys;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnDisable() {
        // Stopping by name works because StartLoot starts the roll by the same name.
        StopCoroutine("StartRoll");
    }

    public void StartLoot(LootBox lootBox, TaskForSave taskForSave) {
        possibleTrophys = new List<Trophy>();
        // Stops a roll left over from an earlier claim before a new one starts.
        StopCoroutine("StartRoll");
        confirmButton.interactable = true;
        cancelButton.interactable = false;

        // Entries are comma-separated, each in the form "type/delta/entryId/display/possibility".
        // An entry with fewer than five parts throws, and a number that fails to parse becomes 0.
        string possibleTrophyString = lootBox.possibleTrophys;
        if (possibleTrophyString != null && possibleTrophyString.Length > 0) {
            string[] parts = possibleTrophyString.Split(',');
            for (int i = 0; i < parts.Length; i++) {

                Trophy newTrophy = new Trophy();

                string[] propertyValues = parts[i].Split('/');

                // For type 16 and T_S, delta and entryId are the lowest and highest amounts. For
                // other types they are the count and the item id passed to LoadItemFromIdNumber.
                int.TryParse(propertyValues[0], out newTrophy.type);

                int.TryParse(propertyValues[1], out newTrophy.deltaValue);

                int.TryParse(propertyValues[2], out newTrophy.entryId);

                newTrophy.displayString = propertyValues[3];

                int.TryParse(propertyValues[4], out newTrophy.possibility);

                possibleTrophys.Add(newTrophy);
            }
        }

        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(() => {
            StopCoroutine("StartRoll");
            confirmButton.interactable = false;
            Trophy selectedTrophy = GetRandomTrophy();
            int randomValue = 0;
            string rewardString = string.Empty;
            if (selectedTrophy.type == 16 || selectedTrophy.type == Trophy.T_S) {
                // Integer Random.Range excludes its upper bound, so adding one makes the maximum
                // reachable: 50 and 200 give any amount from 50 to 200.
                randomValue = Random.Range(selectedTrophy.deltaValue, selectedTrophy.entryId + 1);
                if (selectedTrophy.type == 16) {
                    rewardString = "获得 " + ColorPicker.getRichTextWithColor("元宝 x " + randomValue, ColorPicker.getColorFromTier(5));
                }
                else {
                    rewardString = "获得 " + ColorPicker.getRichTextWithColor("铜钱 x " + randomValue, ColorPicker.getColorFromTier(1));
                }
            }
            else {
                Item rewardItem = DatabaseItem.LoadItemFromIdNumber(selectedTrophy.entryId, selectedTrophy.deltaValue);
                rewardString = "获得 " + ColorPicker.getRichTextWithColor(rewardItem.name + " x " + rewardItem.number, ColorPicker.getColorFromTier(rewardItem.tier));
            }
            // The amount granted matches the one in the message and in UpdateRollUI, since all
            // three use randomValue.
            RedeemTrophy(selectedTrophy, randomValue);
            rollingLoopAudioSource.Stop();
            // Restores the full volume that StartRoll lowered to 0.5.
            rollingLoopAudioSource.volume = 1;
            AudioClip audioClip = LoaderSound.LoadRollingEnd();
            singleAudioSource.PlayOneShot(audioClip);
            taskManager.DisplayFloatingText(rewardString, 0.1f);
            UpdateRollUI(selectedTrophy, randomValue);
            cancelButton.interactable = true;
            // Marking the task claimed here means the list rebuilt on cancel shows it as claimed,
            // and the badge stops counting it.
            taskForSave.progress = 4;
            taskManager.UpdateIndicator();
        });
        cancelButton.onClick.RemoveAllListeners();
        cancelButton.onClick.AddListener(() => {
            StopCoroutine("StartRoll");
            taskManager.UpdateLocalHightlightList();
            rewardPanel.SetActive(false);
        });
        StartCoroutine("StartRoll");
    }

    /// <summary>
    /// Shows one entry every 0.25 seconds in list order, wrapping to the start, with a fresh random
    /// amount for currency entries. It runs until stopped. With an empty list it waits half a
    /// second and ends.
    /// </summary>
    public IEnumerator StartRoll() {
        int index = 0;
        rollingLoopAudioSource.volume = 0.5f;
        rollingLoopAudioSource.Play();
        if (possibleTrophys.Count == 0) yield return new WaitForSeconds(0.5f);
        else {
            while (true) {
                if (index == possibleTrophys.Count) index = 0;
                int randomValue = 0;
                if (possibleTrophys[index].type == 16 || possibleTrophys[index].type == Trophy.T_S) {
                    randomValue = Random.Range(possibleTrophys[index].deltaValue, possibleTrophys[index].entryId + 1);
                }
                UpdateRollUI(possibleTrophys[index], randomValue);
                yield return new WaitForSeconds(0.25f);
                index++;
            }
        }
    }

    /// <summary>
    /// Replaces the holder's image with one for the reward and tints the holder by tier. Items use
    /// their own tier and image; type 16 is tier 5 and T_S is tier 1, each with a prefab chosen by
    /// deltaValue. Other types keep tier 1, fall back to the book image and leave the previous
    /// reward text.
    /// </summary>
    public void UpdateRollUI(Trophy trophy, int randomValue) {
        foreach (Transform child in imageHolder.transform) {
            Destroy(child.gameObject);
        }
        Color newColor = new Color();
        int tier = 1;
        string imagePath = string.Empty;
        if (trophy.type == Trophy.T_ITEM) {
            Item rewardItem = DatabaseItem.LoadItemFromIdNumber(trophy.entryId, trophy.deltaValue);
            tier = rewardItem.tier;
            imagePath = LoaderImage.getItemImagePathByItem(rewardItem);

            rewardText.text = ColorPicker.getRichTextWithColor(rewardItem.name + " x " + rewardItem.number, ColorPicker.getColorFromTier(tier));
        }
        else if (trophy.type == 16) {
            tier = 5;
            imagePath = "ItemPrefabs/Product4";
            // Thresholds on the lower amount: below 6 gives Product4, 6 to 20 gives Product5 and
            // 21 to 50 gives Product6. At 51 or more the default Product4 stays.
            if (trophy.deltaValue < 6) {
                tier = 5;
                imagePath = "ItemPrefabs/Product4";
            }
            else if (trophy.deltaValue < 21) {
                tier = 5;
                imagePath = "ItemPrefabs/Product5";
            }
            else if (trophy.deltaValue < 51) {
                tier = 5;
                imagePath = "ItemPrefabs/Product6";
            }
            rewardText.text = ColorPicker.getRichTextWithColor("元宝 x " + randomValue, ColorPicker.getColorFromTier(tier));
        }
        else if (trophy.type == Trophy.T_S) {
            tier = 1;
            imagePath = "ItemPrefabs/Product1";
            // Below 51 gives Product1, 51 to 150 gives Product2 (100 lands here) and 151 to 300
            // gives Product3. Above 300 the default Product1 stays.
            if (trophy.deltaValue < 51) {
                tier = 1;
                imagePath = "ItemPrefabs/Product1";
            }
            else if (trophy.deltaValue < 151) {
                tier = 1;
                imagePath = "ItemPrefabs/Product2";
            }
            else if (trophy.deltaValue < 301) {
                tier = 1;
                imagePath = "ItemPrefabs/Product3";
            }
            rewardText.text = ColorPicker.getRichTextWithColor("铜钱 x " + randomValue, ColorPicker.getColorFromTier(tier));
        }
        string colorString = ColorPicker.getColorFromTier(tier);
        ColorUtility.TryParseHtmlString(colorString, out newColor);
        imageHolder.GetComponent<Image>().color = newColor;

        if (imagePath.Equals(string.Empty)) imagePath = "ItemPrefabs/Book1";
        GameObject imagePrefab = (GameObject)Resources.Load(imagePath, typeof(GameObject));
        GameObject newImage = Instantiate(imagePrefab);
        newImage.transform.SetParent(imageHolder.transform);
        newImage.transform.localPosition = Vector3.zero;
        newImage.transform.localScale = Vector3.one;
        newImage.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Weighted pick: running sums of chance, e.g. 10,30,60 become 10,40,100. A draw from 0 to 99
    /// then picks the first sum above that draw. An empty list throws.
    /// </summary>
    public Trophy GetRandomTrophy() {
        int[] chancesArray = new int[possibleTrophys.Count];
        for (int i = 0; i < possibleTrophys.Count; i++) {
            if (i == 0) {
                chancesArray[i] = possibleTrophys[i].possibility;
            } else {
                chancesArray[i] = possibleTrophys[i].possibility + chancesArray[i - 1];
            }
        }
        // Integer Random.Range excludes the total, so the draw is 0 to total - 1 and the target is
        // 1 to total. The chances must sum to more than zero.
        int randomNumber = Random.Range(0, chancesArray[chancesArray.Length - 1]);
        int chosenIndex = searchInsert(chancesArray, randomNumber + 1);
        return possibleTrophys[chosenIndex];
    }

    /// <summary>
    /// On a non-decreasing array, returns the first index whose value is at least target, or the
    /// length when target is above the last value, which GetRandomTrophy's target never is. Trace
    /// with sums 10, 40, 100 and target 41: low 0, high 2, mid 1; 41 &gt; 40 moves low to 2, so the
    /// result is 2.
    /// </summary>
    public int searchInsert(int[] nums, int target) {
        if (target > nums[nums.Length - 1]) {
            return nums.Length;
        }
        int low = 0;
        int high = nums.Length - 1;
        while (low < high) {
            int mid = low + (high - low) / 2;
            // A target equal to a running sum goes to that entry; GetRandomTrophy passes its draw
            // plus one, so an entry of chance 0 is never picked.
            if (target > nums[mid]) {
                low = mid + 1;
            } else {
                high = mid;
            }
        }
        return low;
    }

    public void RedeemTrophy(Trophy trophy, int randomValue) {
        // Every type but 16 and 0 is an item, as the confirm handler shows it.
        if (trophy.type != 16 && trophy.type != Trophy.T_S) {
            Item item = DatabaseItem.LoadItemFromIdNumber(trophy.entryId, trophy.deltaValue);
            // The quantity added is the loaded item's number, not deltaValue itself.
            UniversalClass.playerData.AddItem(item, item.number);
        }
        else if (trophy.type == 16) {
            UniversalClass.playerData.gold += randomValue;
        }
        else if (trophy.type == Trophy.T_S) {
            UniversalClass.playerData.silver += randomValue;
            // The silver text is optional and is refreshed only when assigned.
            if (silverDisplay != null) silverDisplay.text = UniversalClass.playerData.silver.ToString();
        }
    }
}
