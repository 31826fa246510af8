/*
 * Fills the pocket panel from the shared static player data, showing the carried money and the six
 * equipped items. Start and InitOutMask both branch on atHome: at home the mask is hidden and
 * reservedMoney is shown, and away the mask is shown with pocketMoney. InitSlotObj redraws one
 * slot, either with the item's name, tier color and model, or with the tier-1 color and an empty
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PocketControl : MonoBehaviour
{
    public Text pocketMoneyText;
    public GameObject deskPanel;
    public GameObject outMaskPanel;
    public PocketSlotControl slotControl1;
    public PocketSlotControl slotControl2;
    public PocketSlotControl slotControl3;
    public PocketSlotControl slotControl4;
    public PocketSlotControl slotControl5;
    public PocketSlotControl slotControl6;

    // Start is called before the first frame update
    void Start()
    {
        //不拿值直接取playerdata
        if (UniversalClass.playerData == null)
        {
            return;
        }

        // atHome decides both whether the mask is visible and which money field is displayed.
        if (UniversalClass.playerData.atHome)
        {
            this.outMaskPanel.SetActive(false);
            this.pocketMoneyText.text = "携带铜钱:  " + UniversalClass.playerData.reservedMoney + "文";

        }
        else
        {
            this.outMaskPanel.SetActive(true);
            this.pocketMoneyText.text = "携带铜钱:  " + UniversalClass.playerData.pocketMoney + "文";
        }
        // Slots 1 to 6 show the fields that equipItem writes for slot numbers 1 to 6. Only the
        // equipped fields are read here, never the reserved ones.
        InitSlotObj(this.slotControl1, UniversalClass.playerData.equippedDistanceItem);
        InitSlotObj(this.slotControl2, UniversalClass.playerData.equippedArmorItem1);
        InitSlotObj(this.slotControl3, UniversalClass.playerData.equippedArmorItem2);
        InitSlotObj(this.slotControl4, UniversalClass.playerData.equippedWeaponItem);
        InitSlotObj(this.slotControl5, UniversalClass.playerData.equippedSpecialItem);
        InitSlotObj(this.slotControl6, UniversalClass.playerData.equippedWorkItem);

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OpenPocketPanel()
    {
        // Hides this panel and shows deskPanel in its place.
        this.gameObject.SetActive(false);
        deskPanel.SetActive(true);
    }

    public void InitOutMask()
    {
        // Repeats Start's mask and money logic without the null check, so player data must already
        // exist when this is called.
        if (UniversalClass.playerData.atHome)
        {
            this.outMaskPanel.SetActive(false);
            this.pocketMoneyText.text = "携带铜钱:  " + UniversalClass.playerData.reservedMoney + "文";

        }
        else
        {
            this.outMaskPanel.SetActive(true);
            this.pocketMoneyText.text = "携带铜钱:  " + UniversalClass.playerData.pocketMoney + "文";
        }
    }

    /// <summary>
    /// Both branches first clear imageHolder, so redrawing a slot never stacks two models.
    /// </summary>
    public void InitSlotObj(PocketSlotControl slotControl, Item currentItem)
    {
        if (currentItem != null)
        {
            // 销毁原有对象
            foreach (Transform childTransform in slotControl.imageHolder.transform)
            {
                Destroy(childTransform.gameObject);
            }
            slotControl.itemText.text = currentItem.name;

            // set the icon color
            Color slotColor = new Color();
            string tierColor = ColorPicker.getColorFromTier(currentItem.tier);
            // A parse failure leaves slotColor at all zeros, which is transparent.
            ColorUtility.TryParseHtmlString(tierColor, out slotColor);
            slotControl.gameObject.GetComponent<Image>().color = slotColor;

            // instantiate new obj
            string itemPath = LoaderImage.getItemImagePathByItem(currentItem);
            // Same fallback prefab as the pick list uses when the image path is empty.
            if (itemPath.Equals(string.Empty))
            {
                itemPath = "ItemPrefabs/Book1";
            }
            GameObject newItemToShowResource = (GameObject)Resources.Load(itemPath, typeof(GameObject));
            GameObject newInstantiatedItemToShow = Instantiate(newItemToShowResource);
            newInstantiatedItemToShow.transform.SetParent(slotControl.imageHolder.transform);
            newInstantiatedItemToShow.transform.localPosition = Vector3.zero;
            newInstantiatedItemToShow.transform.localScale = Vector3.one;
        } else
        {
            // 销毁原有对象
            foreach (Transform childTransform in slotControl.imageHolder.transform)
            {
                Destroy(childTransform.gameObject);
            }

            Color slotColor = new Color();
            // An empty slot uses the tier-1 color, the same as a slot cleared from the pick panel.
            string tierColor = ColorPicker.getColorFromTier(1);
            ColorUtility.TryParseHtmlString(tierColor, out slotColor);
            slotControl.gameObject.GetComponent<Image>().color = slotColor;

            slotControl.itemText.text = "空";
        }
    }
}
