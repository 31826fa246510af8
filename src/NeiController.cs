/*
 * Shows one skill slot chosen by controllerType, 7 for the internal slot and any other value for
 * movement. UpdateSlotInfo wires the pick button to the selection panel and shows whatever the
 * player has equipped in that slot, while equipWugong redraws the slot for a given skill or for an
 * empty one. Every redraw clears the effects under fxParent, recolours the frame by tier, updates
 * level text and exp bar, and ends by refreshing the top bar's strength title.
 */
using UnityEngine;
using UnityEngine.UI;

public class NeiController : MonoBehaviour
{
    public Text wugongName;
    public Image wugongExpBar;
    public Image wugongBorder;
    public Image wugongIcon;
    public Image wugongBkg;
    public Text emptyHintText;
    public Text expStr;
    public GameObject wugongAnimationObj;
    public Button pickButton;
    public int controllerType = 0;
    public GameObject wugongPickPanel;
    public WugongPickPanelControl pickPanelControl;
    public GameObject fxParent;
    public TopInfoLoader topInfoLoader;
    public LoaderWugong wugongLoader;
    public AudioSource audioSource;
    public TaskManager taskManager;

    void Start()
    {
        taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
        UpdateSlotInfo();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void UpdateSlotInfo()
    {
        int slotType = controllerType == 7 ? 1 : 2; // 1内功, 2轻功
        // Removing listeners first keeps repeated calls from stacking click handlers. The handler
        // asks the loader for candidate skills of this slot and equips whichever one the panel
        // returns.
        pickButton.onClick.RemoveAllListeners();
        pickButton.onClick.AddListener(() =>
        {
            audioSource.PlayOneShot(LoaderSound.LoadButtonSound(false));
            wugongPickPanel.SetActive(true);
            wugongLoader.updateListData(0, controllerType, slotType, (wugong) =>
            {
                equipWugong(wugong);
            });
        });

        // The button is wired even with no player data; only the display step is skipped.
        if (UniversalClass.playerData == null)
            return;
        if (slotType == 1)
        {
            if (UniversalClass.playerData.equippedNeigong != null)
            {
                equipWugong(UniversalClass.playerData.equippedNeigong);
                // Fill is current exp over the exp needed for the level, e.g. 150 of 600 gives
                // 0.25.
                float fillAmount = (float)UniversalClass.playerData.equippedNeigong.exp / (float)WugongUtils.getWugongLevelExp(UniversalClass.playerData.equippedNeigong);
                wugongExpBar.fillAmount = fillAmount;
            }
        }
        else
        {
            if (UniversalClass.playerData.equippedQinggong != null)
            {
                equipWugong(UniversalClass.playerData.equippedQinggong);
                float fillAmount = (float)UniversalClass.playerData.equippedQinggong.exp / (float)WugongUtils.getWugongLevelExp(UniversalClass.playerData.equippedQinggong);
                wugongExpBar.fillAmount = fillAmount;
            }
        }
    }

    public void equipWugong(Wugong wugong)
    {
        // A null skill resets the slot: effects removed, placeholder name and slot label, tier 0
        // colours, and a transparent icon with no sprite.
        if (wugong == null)
        {
            foreach (Transform child in fxParent.transform)
            {
                Destroy(child.gameObject);
            }

            wugongName.text = ("无");
            emptyHintText.text = (controllerType == 7 ? "内功" : "轻功");

            Color emptyColor = new Color();
            ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(0), out emptyColor);

            wugongBorder.color = emptyColor;
            wugongBkg.color = emptyColor;

            wugongIcon.sprite = null;
            wugongIcon.color = new Color32(0, 0, 0, 0);
            expStr.text = ("无");
            wugongExpBar.fillAmount = 0;
            topInfoLoader.updateStrengthTierName();
            return;
        }

        foreach (Transform child in fxParent.transform)
        {
            Destroy(child.gameObject);
        }

        emptyHintText.text = string.Empty;

        Color borderColor = new Color();
        ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(wugong.tier), out borderColor);

        wugongBorder.color = borderColor;
        wugongBkg.color = borderColor;

        wugongIcon.color = new Color32(255, 255, 255, 255);
        expStr.text = (WugongUtils.getLevelName(wugong.level));
        float fillAmount = (float)wugong.exp / (float)WugongUtils.getWugongLevelExp(wugong);
        wugongExpBar.fillAmount = fillAmount;

        // Name and icon are set only for types 7 and 8; type 7 reports task key 3,1 when no
        // movement skill is equipped and type 8 when no internal skill is, 3,2 otherwise, using
        // player data as it stands at this call.
        if (wugong.type == 7)
        {
            wugongName.text = (wugong.name);
            LoaderImage.LoadWugongImage(wugongIcon, wugong.id, wugong.type, wugong.tier);

            if (UniversalClass.playerData.equippedQinggong == null)
            {
                taskManager.UpdateTaskStatus("3,1");

            }
            else
            {
                taskManager.UpdateTaskStatus("3,2");
            }
        }
        else if (wugong.type == 8)
        {
            wugongName.text = (wugong.name);
            LoaderImage.LoadWugongImage(wugongIcon, wugong.id, wugong.type, wugong.tier);

            if (UniversalClass.playerData.equippedNeigong == null)
            {
                taskManager.UpdateTaskStatus("3,1");

            }
            else
            {
                taskManager.UpdateTaskStatus("3,2");
            }
        }


        // A fresh effect instance is parented under fxParent and reset to zero local position and
        // unit scale so it sits on the slot whatever the prefab's own transform.
        var FX = LoaderImage.GetFXPrefab(wugong);
        GameObject fxObject = Instantiate(FX);
        fxObject.transform.SetParent(fxParent.transform);
        fxObject.transform.localPosition = new Vector3(0, 0, 0);
        fxObject.transform.localScale = new Vector3(1, 1, 1);



        topInfoLoader.updateStrengthTierName();
    }
}
