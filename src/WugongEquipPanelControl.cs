/*
 * Keeps the wugong equip panel in step with UniversalClass.playerData: one neigong slot, one
 * qinggong slot, and a row of pad slots whose entries in wugongPadEquipped are wugong ids, with 0
 * meaning empty. Start, and UpdateAllSlots when it is called after another panel closes while this
 * one is active, recount the filled pad entries and rebuild playerCaculatedStatus. They then
 * redraw the slots from the player data and rewire each pad button to open its picker unless four
 * pad slots are already filled. UpdateSlots redraws only the neigong and qinggong slots.
 * WugongPickPanelControl moves equippedWugongNumber by one when it fills or clears a pad slot, so
 * the cap check sees the change before the next recount.
 */
using LoadLocalhostImageLib;
using UnityEngine;
using UnityEngine.UI;

public class WugongEquipPanelControl : MonoBehaviour
{
    public Text slotText1;
    public Text slotText2;
    public MainSceneSystem mainSceneSystem;

    /// <summary>
    /// Number of pad entries above zero, compared with 4 when a pad button is clicked. Start and
    /// UpdateAllSlots recount it, and WugongPickPanelControl.equipWugong raises or lowers it by one
    /// in between.
    /// </summary>
    public int equippedWugongNumber = 0;

    public WugongSlotControl neigongController;
    public WugongSlotControl qinggongController;

    /// <summary>
    /// Pad slot controllers, indexed like wugongPadEquipped: the drawing loops use pad index i
    /// directly, and each button maps its slotType to index slotType - 3, so slot type 3 is pad
    /// entry 0. The drawing loops need this array to be at least as long as wugongPadEquipped.
    /// </summary>
    public WugongSlotControl[] slotControllers;
    public Button effectsButton;

    public LoaderAllEffects effectsLoader;

    /// <summary>
    /// Stats rebuilt from the player data by Start, UpdateSlots and UpdateAllSlots. Its mpReduce
    /// sets the MP cost printed on pad slots, and the pick panel reads it for the costs in its
    /// list.
    /// </summary>
    public PlayerCaculatedStatus playerCaculatedStatus;

    public NeiController mainNeiControl;
    public NeiController mainQingControl;
    /// <summary>
    /// Initial draw. It has no branch that blanks an empty neigong or qinggong slot, so when
    /// nothing is equipped those slots show what the scene already had.
    /// </summary>
    void Start()
    {
        equippedWugongNumber = 0;

        playerCaculatedStatus = new PlayerCaculatedStatus(UniversalClass.playerData);

        // Counts filled pad entries; any value of 0 or below counts as empty.
        for (int i = 0; i < UniversalClass.playerData.wugongPadEquipped.Length; i++)
        {
            if (UniversalClass.playerData.wugongPadEquipped[i] > 0)
            {
                equippedWugongNumber++;
            }
        }
        //slot 內功

        if (UniversalClass.playerData.equippedNeigong != null)
        {
            slotText1.text = UniversalClass.playerData.equippedNeigong.name;
            Color borderColor = new Color();
            // If the tier colour string does not parse, TryParseHtmlString returns false and the
            // border is painted with whatever borderColor holds after the call.
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(UniversalClass.playerData.equippedNeigong.tier), out borderColor);
            neigongController.wugongBorderImageObject.GetComponent<Image>().color = borderColor;
            neigongController.levelText.text = WugongUtils.getLevelName(UniversalClass.playerData.equippedNeigong.level);
            LoaderImage.LoadWugongImage(neigongController.wugongIconImageObject.GetComponent<Image>(), UniversalClass.playerData.equippedNeigong.id, UniversalClass.playerData.equippedNeigong.type, UniversalClass.playerData.equippedNeigong.tier);
        }
        if (UniversalClass.playerData.equippedQinggong != null)
        {
            slotText2.text = UniversalClass.playerData.equippedQinggong.name;
            Color borderColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(UniversalClass.playerData.equippedQinggong.tier), out borderColor);
            qinggongController.wugongBorderImageObject.GetComponent<Image>().color = borderColor;
            qinggongController.levelText.text = WugongUtils.getLevelName(UniversalClass.playerData.equippedQinggong.level);
            LoaderImage.LoadWugongImage(qinggongController.wugongIconImageObject.GetComponent<Image>(), UniversalClass.playerData.equippedQinggong.id, UniversalClass.playerData.equippedQinggong.type, UniversalClass.playerData.equippedQinggong.tier);
        }

        // Draws each filled pad slot. The lookup needs every nonzero id in wugongPadEquipped to
        // also be in equippedWugongList, and WugongPickPanelControl.equipWugong updates both
        // together. An id missing from the list leaves slotWugong null.
        for (int i = 0; i < UniversalClass.playerData.wugongPadEquipped.Length; i++)
        {
            if (UniversalClass.playerData.wugongPadEquipped[i] > 0)
            {
                Wugong slotWugong = UniversalClass.playerData.equippedWugongList.Find(obj => obj.id == UniversalClass.playerData.wugongPadEquipped[i]);
                // The first text is the MP cost after mpReduce, which is why playerCaculatedStatus
                // is rebuilt before drawing.
                slotControllers[i].wugongNameText1.text = slotWugong.GetAfterMpReduceMp(playerCaculatedStatus.mpReduce).ToString();
                slotControllers[i].wugongNameText2.text = slotWugong.name;
                slotControllers[i].levelText.text = WugongUtils.getLevelName(slotWugong.level);
                Color borderColor = new Color();
                ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(slotWugong.tier), out borderColor);
                slotControllers[i].wugongBorderImageObject.GetComponent<Image>().color = borderColor;
                LoaderImage.LoadWugongImage(slotControllers[i].wugongIconImageObject.GetComponent<Image>(), slotWugong.id, slotWugong.type, slotWugong.tier);

            }
        }
        // slotType is copied into a local so each lambda keeps its own slot's value rather than
        // the loop variable i, which all iterations share.
        for (int i = 0; i < slotControllers.Length; i++)
        {
            int localSlotType = slotControllers[i].slotType;
            int localSlotIndex = slotControllers[i].slotIndex;
            Button slotButton = slotControllers[i].gameObject.GetComponent<Button>();
            // Clearing before adding means repeated wiring, as UpdateAllSlots does, leaves one
            // click handler per button.
            slotButton.onClick.RemoveAllListeners();
            slotButton.onClick.AddListener(() =>
            {
                // A filled slot can always be reopened, because replacing its wugong keeps the
                // count unchanged. An empty slot opens only while fewer than 4 pad slots are
                // filled. Example: with 4 filled, clicking an empty slot shows the floating limit
                // text, while clicking a filled one opens the picker. The count and
                // playerCaculatedStatus are read at click time, not when the handler is wired.
                if (UniversalClass.playerData.wugongPadEquipped[localSlotType - 3] != 0 || equippedWugongNumber < 4)
                {
                    slotControllers[localSlotType - 3].OpenItemPickPanel(playerCaculatedStatus);
                }
                else
                {
                    mainSceneSystem.DisplayFloatingText("已达可运功数量上限", 0.1f);
                }
            });
        }

        // The effects button only shows effectsLoader; its content comes from
        // WugongPickPanelControl.updateEffects.
        effectsButton.onClick.RemoveAllListeners();
        effectsButton.onClick.AddListener(() =>
        {
            effectsLoader.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Refreshes only the neigong and qinggong slots and leaves the pad slots and
    /// equippedWugongNumber alone. It still rebuilds playerCaculatedStatus, so later pad clicks
    /// open the picker with current stats.
    /// </summary>
    public void UpdateSlots()
    {
        playerCaculatedStatus = new PlayerCaculatedStatus(UniversalClass.playerData);
        if (UniversalClass.playerData.equippedNeigong != null)
        {
            slotText1.text = UniversalClass.playerData.equippedNeigong.name;
            Color borderColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(UniversalClass.playerData.equippedNeigong.tier), out borderColor);
            neigongController.wugongBorderImageObject.GetComponent<Image>().color = borderColor;
            neigongController.levelText.text = WugongUtils.getLevelName(UniversalClass.playerData.equippedNeigong.level);
            LoaderImage.LoadWugongImage(neigongController.wugongIconImageObject.GetComponent<Image>(), UniversalClass.playerData.equippedNeigong.id, UniversalClass.playerData.equippedNeigong.type, UniversalClass.playerData.equippedNeigong.tier);
        }
        else
        {
            // Empty slot: the texts are cleared, the border takes the tier 0 colour, and the
            // sprite is removed. The icon is made fully transparent so no old image stays visible.
            neigongController.wugongTextObject.GetComponent<Text>().text = string.Empty;
            neigongController.wugongTextObject2.GetComponent<Text>().text = string.Empty;
            neigongController.levelText.text = string.Empty;
            Color borderColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(0), out borderColor);
            neigongController.wugongBorderImageObject.GetComponent<Image>().color = borderColor;
            neigongController.wugongIconImageObject.GetComponent<Image>().sprite = null;
            neigongController.wugongIconImageObject.GetComponent<Image>().color = new Color32(0, 0, 0, 0);
        }
        if (UniversalClass.playerData.equippedQinggong != null)
        {
            slotText2.text = UniversalClass.playerData.equippedQinggong.name;
            Color borderColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(UniversalClass.playerData.equippedQinggong.tier), out borderColor);
            qinggongController.wugongBorderImageObject.GetComponent<Image>().color = borderColor;
            qinggongController.levelText.text = WugongUtils.getLevelName(UniversalClass.playerData.equippedQinggong.level);
            LoaderImage.LoadWugongImage(qinggongController.wugongIconImageObject.GetComponent<Image>(), UniversalClass.playerData.equippedQinggong.id, UniversalClass.playerData.equippedQinggong.type, UniversalClass.playerData.equippedQinggong.tier);
        }
        else
        {
            qinggongController.wugongTextObject.GetComponent<Text>().text = string.Empty;
            qinggongController.wugongTextObject2.GetComponent<Text>().text = string.Empty;
            qinggongController.levelText.text = string.Empty;
            Color borderColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(0), out borderColor);
            qinggongController.wugongBorderImageObject.GetComponent<Image>().color = borderColor;
            qinggongController.wugongIconImageObject.GetComponent<Image>().sprite = null;
            qinggongController.wugongIconImageObject.GetComponent<Image>().color = new Color32(0, 0, 0, 0);
        }
    }
    /// <summary>
    /// Always rebuilds playerCaculatedStatus, but redraws and rewires only when
    /// isAfterCloseOtherPanel is true and this GameObject is active itself. Otherwise only the
    /// stats are refreshed and the UI stays as it is.
    /// </summary>
    public void UpdateAllSlots(bool isAfterCloseOtherPanel)
    {
        playerCaculatedStatus = new PlayerCaculatedStatus(UniversalClass.playerData);

        if (!isAfterCloseOtherPanel || !gameObject.activeSelf)
        {
            return;
        }
        // The recount replaces whatever the pick panel's increments and decrements left, so the
        // count matches wugongPadEquipped again.
        equippedWugongNumber = 0;
        for (int i = 0; i < UniversalClass.playerData.wugongPadEquipped.Length; i++)
        {
            if (UniversalClass.playerData.wugongPadEquipped[i] > 0)
            {
                equippedWugongNumber++;
            }
        }
        //slot 內功
        if (UniversalClass.playerData.equippedNeigong != null)
        {
            slotText1.text = UniversalClass.playerData.equippedNeigong.name;
            Color borderColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(UniversalClass.playerData.equippedNeigong.tier), out borderColor);
            neigongController.wugongBorderImageObject.GetComponent<Image>().color = borderColor;
            neigongController.levelText.text = WugongUtils.getLevelName(UniversalClass.playerData.equippedNeigong.level);
            LoaderImage.LoadWugongImage(neigongController.wugongIconImageObject.GetComponent<Image>(), UniversalClass.playerData.equippedNeigong.id, UniversalClass.playerData.equippedNeigong.type, UniversalClass.playerData.equippedNeigong.tier);
        }
        else
        {
            neigongController.wugongTextObject.GetComponent<Text>().text = string.Empty;
            neigongController.wugongTextObject2.GetComponent<Text>().text = string.Empty;
            neigongController.levelText.text = string.Empty;
            Color borderColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(0), out borderColor);
            neigongController.wugongBorderImageObject.GetComponent<Image>().color = borderColor;
            neigongController.wugongIconImageObject.GetComponent<Image>().sprite = null;
            neigongController.wugongIconImageObject.GetComponent<Image>().color = new Color32(0, 0, 0, 0);
        }
        //slot 輕功
        if (UniversalClass.playerData.equippedQinggong != null)
        {
            slotText2.text = UniversalClass.playerData.equippedQinggong.name;
            Color borderColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(UniversalClass.playerData.equippedQinggong.tier), out borderColor);
            qinggongController.wugongBorderImageObject.GetComponent<Image>().color = borderColor;
            qinggongController.levelText.text = WugongUtils.getLevelName(UniversalClass.playerData.equippedQinggong.level);
            LoaderImage.LoadWugongImage(qinggongController.wugongIconImageObject.GetComponent<Image>(), UniversalClass.playerData.equippedQinggong.id, UniversalClass.playerData.equippedQinggong.type, UniversalClass.playerData.equippedQinggong.tier);
        }
        else
        {
            qinggongController.wugongTextObject.GetComponent<Text>().text = string.Empty;
            qinggongController.wugongTextObject2.GetComponent<Text>().text = string.Empty;
            qinggongController.levelText.text = string.Empty;
            Color borderColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(0), out borderColor);
            qinggongController.wugongBorderImageObject.GetComponent<Image>().color = borderColor;
            qinggongController.wugongIconImageObject.GetComponent<Image>().sprite = null;
            qinggongController.wugongIconImageObject.GetComponent<Image>().color = new Color32(0, 0, 0, 0);
        }
        //slot 運功
        for (int i = 0; i < UniversalClass.playerData.wugongPadEquipped.Length; i++)
        {
            // Only entries above zero are redrawn, and the same rule as in Start holds: each
            // nonzero id must be present in equippedWugongList.
            if (UniversalClass.playerData.wugongPadEquipped[i] > 0)
            {
                Wugong slotWugong = UniversalClass.playerData.equippedWugongList.Find(obj => obj.id == UniversalClass.playerData.wugongPadEquipped[i]);
                slotControllers[i].wugongNameText1.text = slotWugong.GetAfterMpReduceMp(playerCaculatedStatus.mpReduce).ToString();
                slotControllers[i].wugongNameText2.text = slotWugong.name;
                slotControllers[i].levelText.text = WugongUtils.getLevelName(slotWugong.level);
                Color borderColor = new Color();
                ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(slotWugong.tier), out borderColor);
                slotControllers[i].wugongBorderImageObject.GetComponent<Image>().color = borderColor;
                LoaderImage.LoadWugongImage(slotControllers[i].wugongIconImageObject.GetComponent<Image>(), slotWugong.id, slotWugong.type, slotWugong.tier);

            }
        }
        for (int i = 0; i < slotControllers.Length; i++)
        {
            int localSlotType = slotControllers[i].slotType;
            int localSlotIndex = slotControllers[i].slotIndex;
            Button slotButton = slotControllers[i].gameObject.GetComponent<Button>();
            slotButton.onClick.RemoveAllListeners();
            slotButton.onClick.AddListener(() =>
            {
                // Same cap rule as in Start. Because the lambda reads the field when clicked, it
                // checks the count recomputed above or any later change made by the pick panel.
                if (UniversalClass.playerData.wugongPadEquipped[localSlotType - 3] != 0 || equippedWugongNumber < 4)
                {
                    slotControllers[localSlotType - 3].OpenItemPickPanel(playerCaculatedStatus);
                }
                else
                {
                    mainSceneSystem.DisplayFloatingText("已达可运功数量上限", 0.1f);
                }

            });
        }

        effectsButton.onClick.RemoveAllListeners();
        effectsButton.onClick.AddListener(() =>
        {
            effectsLoader.gameObject.SetActive(true);
        });
    }
    /// <summary>
    /// Passes null to mainNeiControl.equipWugong. The neigong slot on this panel is redrawn by
    /// UpdateSlots or UpdateAllSlots.
    /// </summary>
    public void UnEquipNeigong()
    {
        mainNeiControl.equipWugong(null);

    }
    /// <summary>
    /// Same as UnEquipNeigong, for the qinggong slot through mainQingControl.
    /// </summary>
    public void UnEquipQinggong()
    {
        mainQingControl.equipWugong(null);
    }


}
