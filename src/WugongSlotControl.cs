/*
 * Manages one skill slot in the UI. When opened, it shows the pick panel and asks the loader for a
 * list type worked out from the slot type. A callback then redraws the slot with the chosen entry,
 * or clears it when null, and reports progress to the TaskManager found by tag in Start.
 * OpenItemPickPanel serves the numbered slots and also shows the MP cost after the player's
 * reduction. OpenNeiQingPickPanel serves list types 7 and 8 and reports whether equippedQinggong
 * or equippedNeigong is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class WugongSlotControl : MonoBehaviour
{
	public GameObject wugongPickPanel;
	public WugongPickPanelControl wugongPickPanelControl;
	public LoaderWugong wugongLoader;

	public GameObject wugongTextObject; // 气耗Object
	public GameObject wugongTextObject2;
	public GameObject wugongIconImageObject;
	public GameObject wugongBorderImageObject;
	public Text wugongNameText1;
	public Text wugongNameText2;
	public Text levelText;

	/// <summary>
	/// Slot types 1 and 2 select list types 7 and 8; any other value is mapped by (slotType - 3) /
	/// 3.
	/// </summary>
	public int slotType = 1;
	public int slotIndex;

	private TaskManager taskManager;
	// Use this for initialization
	void Start ()
	{
		taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public void OpenItemPickPanel(PlayerCaculatedStatus playerCaculatedStatus){
		wugongPickPanel.SetActive (true);
		
		int type = 0;
		if (slotType == 1) {
			type = 7;
		} else if (slotType == 2) {
			type = 8;
		} else {
			// Integer division groups slots in threes: slot types 3 to 5 give 0, 6 to 8 give 1,
			// and 9 gives 2.
			type = (slotType - 3) / 3;
		}

		wugongLoader.updateListData (0,type,slotType,delegate (Wugong wugong) {
			// A null choice clears the texts, resets the border to the tier-0 color and makes the
			// icon fully transparent with no sprite.
			if(wugong == null){
				wugongTextObject.GetComponent<Text>().text = string.Empty;
				wugongTextObject2.GetComponent<Text>().text = string.Empty;
				levelText.text = string.Empty;
				Color color = new Color();
				string tierColor = ColorPicker.getColorFromTier(0);
				ColorUtility.TryParseHtmlString(tierColor, out color);
				wugongBorderImageObject.GetComponent<Image>().color = color;
				wugongIconImageObject.GetComponent<Image>().sprite = null;
				wugongIconImageObject.GetComponent<Image>().color = new Color32(0x00,0x00,0x00,0x00);
			}else{
				Color color = new Color();
				string tierColor = ColorPicker.getColorFromTier(wugong.tier);
				ColorUtility.TryParseHtmlString(tierColor, out color);
				wugongBorderImageObject.GetComponent<Image>().color = color;
				wugongIconImageObject.GetComponent<Image>().color = color;
				wugongTextObject2.GetComponent<Text>().text = wugong.name;
				levelText.text = WugongUtils.getLevelName(wugong.level);

				if (wugong.type == 7) {
					wugongTextObject2.GetComponent<Text>().text = wugong.name;
					LoaderImage.LoadWugongImage(wugongIconImageObject.GetComponent<Image>(), wugong.id, wugong.type, wugong.tier);
				} else if (wugong.type == 8) {
					wugongTextObject2.GetComponent<Text>().text = wugong.name;
					LoaderImage.LoadWugongImage(wugongIconImageObject.GetComponent<Image>(), wugong.id, wugong.type, wugong.tier);
				} else if (wugong.type > 0) {
					// For types other than 7 and 8, the MP-cost text shows the cost after the
					// player's mpReduce is applied.
					wugongTextObject.GetComponent<Text>().text = wugong.GetAfterMpReduceMp(playerCaculatedStatus.mpReduce).ToString();
					wugongTextObject2.GetComponent<Text>().text = wugong.name;
					wugongIconImageObject.GetComponent<Image>().color = color;
					LoaderImage.LoadWugongImage(wugongIconImageObject.GetComponent<Image>(), wugong.id, wugong.type, wugong.tier);		
					
					// Reports progress as "4," plus the number of equipped pad entries, for
					// example "4,2".
					taskManager.UpdateTaskStatus( "4," + GetEquippedWugongNumber());
				}
			}
		});
	}

	/// <summary>
	/// The slotType parameter hides the field of the same name, so the slot type passed in is used
	/// rather than this component's own.
	/// </summary>
	public void OpenNeiQingPickPanel(int slotType){
		wugongPickPanel.SetActive (true);
		
		int type = 0;
		if (slotType == 1) {
			type = 7;
		} else if (slotType == 2) {
			type = 8;
		} else {
			type = (slotType - 3) / 3;
		}
		
		wugongLoader.updateListData (0,type,slotType,delegate (Wugong wugong) {
			if(wugong == null){
				wugongTextObject.GetComponent<Text>().text = string.Empty;
				wugongTextObject2.GetComponent<Text>().text = string.Empty;
				levelText.text = string.Empty;
				Color color = new Color();
				string tierColor = ColorPicker.getColorFromTier(0);
				ColorUtility.TryParseHtmlString(tierColor, out color);
				wugongBorderImageObject.GetComponent<Image>().color = color;
				wugongIconImageObject.GetComponent<Image>().sprite = null;
				wugongIconImageObject.GetComponent<Image>().color = new Color32(0x00,0x00,0x00,0x00);
			}else{
				Color color = new Color();
				string tierColor = ColorPicker.getColorFromTier(wugong.tier);
				ColorUtility.TryParseHtmlString(tierColor, out color);
				wugongBorderImageObject.GetComponent<Image>().color = color;
				wugongIconImageObject.GetComponent<Image>().color = color;
				wugongTextObject2.GetComponent<Text>().text = wugong.name;
				levelText.text = WugongUtils.getLevelName(wugong.level);
				
				if (wugong.type == 7) {
					wugongTextObject2.GetComponent<Text>().text = wugong.name;
					LoaderImage.LoadWugongImage(wugongIconImageObject.GetComponent<Image>(), wugong.id, wugong.type, wugong.tier);
					// Reports "3,2" when equippedQinggong is set and "3,1" otherwise; the type-8
					// branch below checks equippedNeigong the same way.
					if(UniversalClass.playerData.equippedQinggong != null){
						taskManager.UpdateTaskStatus( "3,2");
					}else{
						taskManager.UpdateTaskStatus( "3,1");
					}
				} else if (wugong.type == 8) {
					wugongTextObject2.GetComponent<Text>().text = wugong.name;				
					LoaderImage.LoadWugongImage(wugongIconImageObject.GetComponent<Image>(), wugong.id, wugong.type, wugong.tier);
					if(UniversalClass.playerData.equippedNeigong != null){
						taskManager.UpdateTaskStatus( "3,2");
					}else{
						taskManager.UpdateTaskStatus( "3,1");
					}
				}
			}			
		});
	}

	/// <summary>
	/// Counts entries greater than zero in wugongPadEquipped; for example, [5, 0, 3] gives 2.
	/// Player data must already be loaded.
	/// </summary>
	public int GetEquippedWugongNumber(){
		int wugongNumber = 0;
		for(int i=0;i<UniversalClass.playerData.wugongPadEquipped.Length;i++){
			if(UniversalClass.playerData.wugongPadEquipped[i] > 0){
				wugongNumber ++;
			}
		}
		return wugongNumber;
	}
}
