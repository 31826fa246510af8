/*
 * Shows the player's reserved money and six reserved item slots on a desk panel, and can swap to
 * the pocket panel. Start reads UniversalClass.playerData once and passes each reserved item to
 * InitSlotObj, which redraws one PocketSlotControl. Filled slots get the item's name, tier color
 * and icon; empty ones get the tier-1 color and placeholder text. Without player data, Start
 * leaves the slider, text and slots as placed in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeskControl : MonoBehaviour {

	public Slider slider;
	public Text reservedMoneyText;
	public GameObject pocketPanel;
	public PocketSlotControl slotControl1;
	public PocketSlotControl slotControl2;
	public PocketSlotControl slotControl3;
	public PocketSlotControl slotControl4;
	public PocketSlotControl slotControl5;
	public PocketSlotControl slotControl6;
	// Use this for initialization
	void Start () {
		
		if(UniversalClass.playerData == null)
			return;
		
		// Divides by 100, so 250 reserved money sets 2.5; the slider then clamps this to its own
		// minimum and maximum.
		slider.value = UniversalClass.playerData.reservedMoney/100.0f;
		reservedMoneyText.text = UniversalClass.playerData.reservedMoney + "文";
		
		InitSlotObj(slotControl1,UniversalClass.playerData.reservedDistanceItem);
		InitSlotObj(slotControl2,UniversalClass.playerData.reservedArmorItem1);
		InitSlotObj(slotControl3,UniversalClass.playerData.reservedArmorItem2);
		InitSlotObj(slotControl4,UniversalClass.playerData.reservedWeaponItem);
		InitSlotObj(slotControl5,UniversalClass.playerData.reservedSpecialItem);
		InitSlotObj(slotControl6,UniversalClass.playerData.reservedWorkItem);

		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	
	public void OpenPocketPanel(){
		gameObject.SetActive(false);
		pocketPanel.SetActive(true);
	}

	/// <summary>
	/// A null item is the empty case. Both branches clear imageHolder first, but Destroy is
	/// deferred, so the old icon lingers until the frame ends alongside the new one.
	/// </summary>
	public void InitSlotObj(PocketSlotControl slotControl,Item currentItem){
		if(currentItem != null){

			//clear holder children
			foreach (Transform childTransform in slotControl.imageHolder.transform) {
				Destroy(childTransform.gameObject);
			}

			//set text
			slotControl.itemText.text = currentItem.name;

			//set bg color
			Color slotColor = new Color();
			string colorString = ColorPicker.getColorFromTier(currentItem.tier);
			ColorUtility.TryParseHtmlString(colorString,out slotColor);
			slotControl.gameObject.GetComponent<Image>().color = slotColor;
				
			//generate icon image
			string imagePath = LoaderImage.getItemImagePathByItem(currentItem);
			
			// An empty path falls back to a fixed book prefab, so every filled slot still gets an
			// icon.
			if(imagePath.Equals(string.Empty))
				imagePath = "ItemPrefabs/Book1";
			
			GameObject prefab = (GameObject)Resources.Load(imagePath, typeof(GameObject));
			GameObject imageItem =Instantiate(prefab);
			
			imageItem.transform.SetParent(slotControl.imageHolder.transform);
			imageItem.transform.localPosition = Vector3.zero;
			imageItem.transform.localScale = Vector3.one;
		}
		else{

			//clear holder children
			foreach (Transform childTransform in slotControl.imageHolder.transform) {
				Destroy(childTransform.gameObject);
			}
			
			//set bg color
			Color slotColor = new Color();
			string colorString = ColorPicker.getColorFromTier(1);
			ColorUtility.TryParseHtmlString(colorString,out slotColor);
			slotControl.gameObject.GetComponent<Image>().color = slotColor;

			//set text
			slotControl.itemText.text = "空";
		}
	}
}
