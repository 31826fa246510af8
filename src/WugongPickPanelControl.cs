/*
 * Builds the picker list for one slot of the equip panel and writes the choice into
 * UniversalClass.playerData. updateListContent filters every owned wugong by slot type and makes
 * one button per match. Each button, and the clear button, calls equipWugong, then the caller's
 * callback, then hides the panel. equipWugong changes the neigong, qinggong or pad data, keeps
 * wugongPadEquipped, equippedWugongList and the equip panel's count in step, and ends with
 * updateEffects. updateEffects merges the static effects of equipped wugong and items into one map
 * keyed by effect id, draws it, and hands it to effectsLoader with the wugong that carry skill
 * effects.
 */
using LoadLocalhostImageLib;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WugongPickPanelControl : MonoBehaviour
{
    private int slotWugongType = 1;
    public LoaderAllEffects effectsLoader;
    public WugongEquipPanelControl wugongPanelControl;
    public Text effectList;

    public Button closeButton;
    public Button clearButton;
    public GameObject listScrollView;
    public GameObject listContent;
    public GameObject wugongButtonPrefab;
    public GameObject effectImagePrefab;
    public GameObject effectHolder;

    /// <summary>
    /// Equipped wugong with skill effects. It is created only in updateEffects and appended to by
    /// the Wugong overload of updateWugongEffectMap, so getStaticEffects needs updateEffects to
    /// have set it first.
    /// </summary>
    private List<Wugong> skillEffectWugongList;

    // Start is called before the first frame update
    void Start()
    {
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// The list is reset before the map is built because building appends to it. The same map then
    /// feeds both the panel's effect rows and effectsLoader.
    /// </summary>
    public void updateEffects()
    {
        PlayerData playerData = UniversalClass.playerData;
        skillEffectWugongList = new List<Wugong>();

        Dictionary<int, WugongEffect> staticEffects = getStaticEffects(playerData);
        UpdateEffectUI(staticEffects.Values.ToList<WugongEffect>());
        effectsLoader.updateEffectMap(staticEffects);
        effectsLoader.updateEffectList(skillEffectWugongList);
    }

    /// <summary>
    /// localSlotType 1 is the neigong slot, 2 the qinggong slot, and 3 and above are pad slots at
    /// index localSlotType - 3. callback receives the chosen wugong, or null from the clear button,
    /// after equipWugong has run.
    /// </summary>
    public void updateListContent(int localSlotType, System.Action<Wugong> callback)
    {
        // Destroy takes effect at the end of the frame. If playerData is null, the method returns
        // here and the list stays empty.
        foreach (Transform child in listContent.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        if (UniversalClass.playerData == null)
        {
            return;
        }

        // The clear button is rewired on each call so it clears the slot type this list was opened
        // for.
        clearButton.onClick.RemoveAllListeners();
        clearButton.onClick.AddListener(() =>
        {
            equipWugong(UniversalClass.playerData, localSlotType, null);
            callback.Invoke(null);
            this.gameObject.SetActive(false);

        });

        List<Wugong> allWugongList = new List<Wugong>();
        allWugongList.AddRange(UniversalClass.playerData.wugongList);
        allWugongList.AddRange(UniversalClass.playerData.neigongList);
        allWugongList.AddRange(UniversalClass.playerData.qinggongList);

        for (int i = 0; i < allWugongList.Count; i++)
        {
            // Slot 1 accepts only type 7 and slot 2 only type 8. Pad slots take types below 7 that
            // are not already in equippedWugongList.
            if (localSlotType == 1)
            {
                if (allWugongList[i].type != 7)
                {
                    continue;
                }

            }
            else if (localSlotType == 2)
            {
                if (allWugongList[i].type != 8)
                {
                    continue;
                }
            }
            else
            {
                if (allWugongList[i].type >= 7)
                {
                    continue;
                }
                if (isEquipped(UniversalClass.playerData, allWugongList[i]))
                {
                    continue;
                }
                // Each path owns three consecutive pad slot types, from (path + 1) * 3 up to but
                // not including (path + 1) * 3 + 3. Example: path 0 fits slot types 3 to 5, which
                // are pad entries 0 to 2, and path 1 fits 6 to 8. A path 1 wugong is therefore
                // skipped for slot type 4.
                if (localSlotType >= (allWugongList[i].path + 1) * 3 && localSlotType < (allWugongList[i].path + 1) * 3 + 3)
                {

                }
                else
                {
                    continue;
                }
            }
            GameObject wugongButtonObject = getWugongButton(allWugongList[i].type);
            Button targetWugongButton = wugongButtonObject.GetComponent<Button>();
            // Copied into a local because the for loop's i is one shared variable, and a lambda
            // reading allWugongList[i] would see i after the loop has finished.
            Wugong pickWugong = allWugongList[i];
            targetWugongButton.onClick.RemoveAllListeners();
            targetWugongButton.onClick.AddListener(() =>
            {
                equipWugong(UniversalClass.playerData, localSlotType, pickWugong);
                callback.Invoke(pickWugong);
                this.gameObject.SetActive(false);

            });
            wugongButtonObject.name = "WugongButton" + i;
            PickWugongItemControl wugongImageButtonControl = wugongButtonObject.GetComponent<PickWugongItemControl>();

            // Types below 7 show their MP cost after the equip panel's mpReduce, so that panel's
            // playerCaculatedStatus must already be built. Types 7 and 8 show no cost.
            wugongImageButtonControl.nameText.text = allWugongList[i].type < 7 ? allWugongList[i].GetAfterMpReduceMp(wugongPanelControl.playerCaculatedStatus .mpReduce).ToString() : string.Empty;  
            wugongImageButtonControl.nameText2.text = allWugongList[i].name;
            wugongImageButtonControl.tierText.text = WugongUtils.getLevelName(allWugongList[i].level);
            Color tierColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(allWugongList[i].tier), out tierColor);
            wugongImageButtonControl.borderImage.color = tierColor;
            LoaderImage.LoadWugongImage(wugongImageButtonControl.iconImage, allWugongList[i].id, allWugongList[i].type, allWugongList[i].tier);
            // The icon is tinted with the same tier colour as the border.
            wugongImageButtonControl.iconImage.color = tierColor;

            // SetParent with false keeps the prefab's local layout values under the list, and the
            // scale is then forced to one.
            wugongButtonObject.transform.SetParent(listContent.transform, false);
            wugongButtonObject.transform.localScale = Vector3.one;
        }
    }
    public GameObject getWugongButton(int type)
    {
        return Instantiate(wugongButtonPrefab);
    }
    /// <summary>
    /// Every path through here ends in updateEffects, so the effect view is rebuilt from the
    /// changed data.
    /// </summary>
    private void equipWugong(PlayerData playerData, int localSlotType, Wugong pickWugong)
    {
        if (pickWugong == null)
        {
            if (localSlotType == 1)
            {
                playerData.equippedNeigong = null;
                UniversalClass.UpdateLastNeigongExpTime();
            }
            else if (localSlotType == 2)
            {
                playerData.equippedQinggong = null;
                UniversalClass.UpdateLastNeigongExpTime();
            }
            else if (localSlotType > 2)
            {
                // Clearing a pad slot: if it held an id, that wugong leaves equippedWugongList and
                // the panel count drops by one, but not below 0. The entry is then set to 0 either
                // way.
                int originalWugongId = playerData.wugongPadEquipped[localSlotType - 3];
                if (originalWugongId != 0)
                {
                    if (playerData.equippedWugongList.Count > 0)
                    {
                        Wugong replacedWugong = playerData.equippedWugongList.Find(obj => obj.id == originalWugongId);
                        if (replacedWugong != null)
                        {
                            playerData.equippedWugongList.Remove(replacedWugong);
                        }
                    }
                    if (wugongPanelControl.equippedWugongNumber > 0)
                    {
                        wugongPanelControl.equippedWugongNumber = wugongPanelControl.equippedWugongNumber - 1;
                    }
                }



                playerData.wugongPadEquipped[localSlotType - 3] = 0;
            }
        }
        else
        {
            if (localSlotType == 1)
            {
                // UpdateLastNeigongExpTime runs only when the slot was empty or held a different
                // id, so picking the same wugong again does not call it.
                if (playerData.equippedNeigong == null || playerData.equippedNeigong.id != pickWugong.id)
                {
                    UniversalClass.UpdateLastNeigongExpTime();
                }
                playerData.equippedNeigong = pickWugong;
            }
            else if (localSlotType == 2)
            {
                if (playerData.equippedQinggong == null || playerData.equippedQinggong.id != pickWugong.id)
                {
                    UniversalClass.UpdateLastNeigongExpTime();
                }
                playerData.equippedQinggong = pickWugong;
            }
            else if (localSlotType > 2)
            {
                // Only filling an empty entry raises the count; a replacement keeps it. Example:
                // an empty entry with count 2 gives count 3, while an entry holding id 15 keeps
                // the count and the wugong with id 15 leaves the list before the new one is added.
                if (playerData.wugongPadEquipped[localSlotType - 3] == 0)
                {
                    wugongPanelControl.equippedWugongNumber = wugongPanelControl.equippedWugongNumber + 1;
                }
                if (playerData.equippedWugongList.Count > 0)
                {
                    Wugong replacedWugong = playerData.equippedWugongList.Find(obj => obj.id == playerData.wugongPadEquipped[localSlotType - 3]);
                    if (replacedWugong != null)
                    {
                        playerData.equippedWugongList.Remove(replacedWugong);
                    }
                }
                playerData.wugongPadEquipped[localSlotType - 3] = pickWugong.id;
                playerData.equippedWugongList.Add(pickWugong);
            }

        }
        updateEffects();
    }
    /// <summary>
    /// Linear scan by id over equippedWugongList, which equipWugong fills only with pad wugong. An
    /// empty list gives false.
    /// </summary>
    public bool isEquipped(PlayerData playerData, Wugong wugong)
    {
        bool isEquipped = false;
        for (int i = 0; i < playerData.equippedWugongList.Count; i++)
        {
            if (playerData.equippedWugongList[i].id == wugong.id)
            {
                isEquipped = true;
                break;
            }
        }
        return isEquipped;
    }
    /// <summary>
    /// Rebuilds the effect rows from scratch. Each row shows fullName with displayLevel appended,
    /// and the text and image both take the colour that GetEffectColorFromScale gives for
    /// displayLevel against maxLevel.
    /// </summary>
    public void UpdateEffectUI(List<WugongEffect> effects)
    {

        foreach (Transform child in effectHolder.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        for (int i = 0; i < effects.Count; i++)
        {
            GameObject newPrefab = Instantiate(effectImagePrefab, new Vector3(0, 0, 0), Quaternion.identity);
            EffectListImageControl newPrefabButtonControl = newPrefab.GetComponent<EffectListImageControl>();
            newPrefabButtonControl.nameText.text = effects[i].fullName + effects[i].displayLevel;
            Color effectColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.GetEffectColorFromScale(effects[i].displayLevel, effects[i].maxLevel), out effectColor);
            newPrefabButtonControl.nameText.color = effectColor;
            newPrefabButtonControl.image.color = effectColor;


            newPrefab.transform.SetParent(effectHolder.transform, false);
        }

    }

    /// <summary>
    /// The order decides which contribution creates each map entry: neigong, qinggong, pad wugong,
    /// weapon, the two armour items, then the special item. Each later contribution only adds
    /// levels, capped by its own maxLevel.
    /// </summary>
    public Dictionary<int, WugongEffect> getStaticEffects(PlayerData playerData)
    {
        Dictionary<int, WugongEffect> staticEffectMap = new Dictionary<int, WugongEffect>();

        updateWugongEffectMap(staticEffectMap, playerData.equippedNeigong);
        updateWugongEffectMap(staticEffectMap, playerData.equippedQinggong);
        for (int i = 0; i < playerData.equippedWugongList.Count; i++)
        {
            updateWugongEffectMap(staticEffectMap, playerData.equippedWugongList[i]);
        }

        updateWugongEffectMap(staticEffectMap, playerData.equippedWeaponItem);
        updateWugongEffectMap(staticEffectMap, playerData.equippedArmorItem1);
        updateWugongEffectMap(staticEffectMap, playerData.equippedArmorItem2);
        updateWugongEffectMap(staticEffectMap, playerData.equippedSpecialItem);

        return staticEffectMap;
    }

    /// <summary>
    /// Static effects count only once the wugong's level reaches the effect's getWugongLevel. A
    /// repeated effect id adds its displayLevel to the stored one, capped at the incoming maxLevel.
    /// Example: stored 3, added 2 and maxLevel 4 give 5, which is at least 4, so 4 is stored.
    /// </summary>
    public void updateWugongEffectMap(Dictionary<int, WugongEffect> map, Wugong wugong)
    {
        if (wugong != null && wugong.staticEffect.Count > 0)
        {
            for (int i = 0; i < wugong.staticEffect.Count; i++)
            {
                if (wugong.staticEffect[i].getWugongLevel <= wugong.level)
                {
                    if (map.ContainsKey(wugong.staticEffect[i].id))
                    {
                        int oldDisplayLevel = map[wugong.staticEffect[i].id].displayLevel;
                        int newAddedDisplayLevel = wugong.staticEffect[i].displayLevel;
                        int maxDisplayLevel = wugong.staticEffect[i].maxLevel;
                        map[wugong.staticEffect[i].id].displayLevel = oldDisplayLevel + newAddedDisplayLevel >= maxDisplayLevel ? maxDisplayLevel : oldDisplayLevel + newAddedDisplayLevel;
                    }
                    else
                    {
                        // A new WugongEffect is stored, so later additions change displayLevel on
                        // that new object rather than on the wugong's own entry.
                        WugongEffect newEffect = new WugongEffect(wugong.staticEffect[i]);
                        map[wugong.staticEffect[i].id] = newEffect;
                    }
                }
            }
        }
        // Skill effects are not merged; the whole wugong is listed for effectsLoader, whatever its
        // level.
        if (wugong != null && wugong.skillEffect.Count > 0)
        {
            skillEffectWugongList.Add(wugong);
        }
    }

    /// <summary>
    /// Item effects merge with the same capped sum but have no level gate, and items never join
    /// skillEffectWugongList.
    /// </summary>
    public void updateWugongEffectMap(Dictionary<int, WugongEffect> map, Item item)
    {
        if (item != null && item.effects.Count > 0)
        {
            for (int i = 0; i < item.effects.Count; i++)
            {
                if (map.ContainsKey(item.effects[i].id))
                {
                    int oldDisplayLevel = map[item.effects[i].id].displayLevel;
                    int newAddedDisplayLevel = item.effects[i].displayLevel;
                    int maxDisplayLevel = item.effects[i].maxLevel;
                    map[item.effects[i].id].displayLevel = oldDisplayLevel + newAddedDisplayLevel >= maxDisplayLevel ? maxDisplayLevel : oldDisplayLevel + newAddedDisplayLevel;
                }
                else
                {
                    WugongEffect newEffect = new WugongEffect(item.effects[i]);
                    map[item.effects[i].id] = newEffect;
                }
            }
        }
    }
}
