/*
 * Shows and edits the player's three equipped titles, one per slot type 1, 2 and 3.
 * UpdateTitleList loads the saved ids from UniversalClass.playerData and paints each slot through
 * updateTitle. It also wires the confirm, remove and effects buttons to act on selectedItem.
 * Confirm and remove write the new id into playerData and rebuild the combined name line through
 * updateInfoTitleText. For slot 1 they also set speed and staminaRegSpeed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ControlsTitlePanel : MonoBehaviour {
	
	public Text titleText1;
	public Text titleText2;
	public Text titleText3;
	
	public Image titleBkg1;
	public Image titleBkg2;
	public Image titleBkg3;
	
	public Button confirmButton;
	public Button removeButton;
	
	public Text playerInfoTitleText;
	
	/// <summary>
	/// The title that the confirm, remove and effects buttons act on; this class reads it but never
	/// assigns it.
	/// </summary>
	public Title selectedItem;
	
	public Button effectsButton;
	public GameObject effectsPanel;
	public LoaderAllEffects effectsLoader;
	
	public GameObject listContentObject;
	public GameObject skillListContentObject;
	
	public LoaderTitleList titleLoader1;
	public LoaderTitleList titleLoader2;
	public LoaderTitleList titleLoader3;
	
	private TaskManager taskManager;
	
	// Use this for initialization
	void Start () {
		// Found before UpdateTitleList runs, since updateTitle can report a task through it.
		taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
		UpdateTitleList();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Types 1 and 2 have their own text and background; any other value falls to slot 3. A null
	/// title shows the placeholder text with the tier 0 colour.
	/// </summary>
	public void updateTitle(int type, Title title) {
		if (title == null) {
			Color color = new Color();
			string colorString = ColorPicker.colorTitleTiers[0];
            ColorUtility.TryParseHtmlString(colorString, out color);
			if (type == 1) {
				titleText1.text = "无";
				titleBkg1.color = color;
			} else if (type == 2) {
				titleText2.text = "无";				
				titleBkg2.color = color;
			} else {
				titleText3.text = "无";				
				titleBkg3.color = color;
			}
		} else {
			Color color = new Color();
			// The title's tier is halved to pick a colour: tier 7 gives index 3 and 12 gives 6,
			// and anything above 12 is also capped at 6.
			int colorTier = title.colorTier > 12 ? 6 : title.colorTier / 2;
			string colorString = ColorPicker.colorTitleTiers[colorTier];
            ColorUtility.TryParseHtmlString(colorString, out color);
			if (type == 1) {
				titleText1.text = title.name;
				titleBkg1.color = color;
				// The task is reported only when the shown title differs from the saved id, so
				// repainting stored titles reports nothing. The confirm handler relies on calling
				// this before it saves the new id.
				if (UniversalClass.playerData.title1 != title.id) {
					taskManager.UpdateTaskStatus("6,1");
				}
			} else if (type == 2) {			
				titleText2.text = title.name;
				titleBkg2.color = color;
				if (UniversalClass.playerData.title2 != title.id) {
					taskManager.UpdateTaskStatus("6,1");
				}
			} else {			
				titleText3.text = title.name;
				titleBkg3.color = color;
				if (UniversalClass.playerData.title3 != title.id) {
					taskManager.UpdateTaskStatus("6,1");
				}
			}
		}
	}
	
	/// <summary>
	/// Ids up to 24 join title1 with "的", higher ids with a space, and a missing title3 ends the
	/// line with "少侠". Example: title1 id 5 named A, title2 named B and no title3 give "A的B少侠".
	/// </summary>
	public void updateInfoTitleText(Title title1, Title title2, Title title3) {
		string titleLine = string.Empty;
		if (title1 != null) {
			if (title1.id <= 24) {
				titleLine = title1.name + "的";
			} else {
				titleLine = title1.name + " ";
			}
		}
		if (title2 != null) {
			titleLine += title2.name;
		}
		if (title3 != null) {
			titleLine += title3.name;
		} else {
			titleLine += "少侠";
		}		
		playerInfoTitleText.text = titleLine;
	}
	
	public void UpdateTitleList() {		
		PlayerData playerData = UniversalClass.playerData;		
		titleLoader1.updateListTitles();
		titleLoader2.updateListTitles();
		titleLoader3.updateListTitles();
		
		Title t1 = DatabaseTitle.LoadTitleJson(playerData.title1);
		Title t2 = DatabaseTitle.LoadTitleJson(playerData.title2);
		Title t3 = DatabaseTitle.LoadTitleJson(playerData.title3);
		
		updateTitle(1, t1);
		updateTitle(2, t2);
		updateTitle(3, t3);
		
		// Clearing first stops repeated UpdateTitleList calls from stacking handlers.
		confirmButton.onClick.RemoveAllListeners();
		confirmButton.onClick.AddListener(() => {
			if (selectedItem != null && !selectedItem.name.Equals(string.Empty)) {		
				updateTitle(selectedItem.type, selectedItem);
				if (selectedItem.type == 1) {
					playerData.title1 = selectedItem.id;
					// Only slot-1 titles change movement stats, and only from the first effect.
					// Both stats start from 100, and an unlisted effect id resets them to 100.
					WugongEffect effect = selectedItem.effectList[0];
					switch (effect.id) {
						case 101:
							playerData.staminaRegSpeed = 100 + effect.getValue();
							playerData.speed = 100 + effect.getValue();
							break;
						case 102:
							playerData.staminaRegSpeed = 100;
							playerData.speed = 100 + effect.getValue();
							break;
						case 103:
							playerData.staminaRegSpeed = 100 + effect.getValue();
							playerData.speed = 100;
							break;
						case 104:
							playerData.staminaRegSpeed = 100 + effect.getValue();
							playerData.speed = 100;
							break;
						default:
							playerData.staminaRegSpeed = 100;
							playerData.speed = 100;
							break;
					}
				} else if (selectedItem.type == 2) {					
					playerData.title2 = selectedItem.id;
				} else {					
					playerData.title3 = selectedItem.id;
				}
				updateInfoTitleText(DatabaseTitle.LoadTitleJson(playerData.title1), DatabaseTitle.LoadTitleJson(playerData.title2), DatabaseTitle.LoadTitleJson(playerData.title3));
			}			
		});
		
		removeButton.onClick.RemoveAllListeners();
		removeButton.onClick.AddListener(() => {
			if (selectedItem == null) return;
			updateTitle(selectedItem.type, null);
			if (selectedItem.type == 1) {
				// Removing a slot-1 title puts both stats back to 100.
				playerData.title1 = 0;
				playerData.speed = 100;
				playerData.staminaRegSpeed = 100;
			} else if (selectedItem.type == 2) {
				playerData.title2 = 0;
			} else {
				playerData.title3 = 0;
			}
			updateInfoTitleText(DatabaseTitle.LoadTitleJson(playerData.title1), DatabaseTitle.LoadTitleJson(playerData.title2), DatabaseTitle.LoadTitleJson(playerData.title3));			
		});
		
		effectsButton.onClick.RemoveAllListeners();
		effectsButton.onClick.AddListener(() => {
			effectsPanel.SetActive(true);
			
			// Old entries are destroyed before the loader refills both lists for selectedItem.
			foreach (Transform child in listContentObject.transform) {
                GameObject.Destroy(child.gameObject);
            }
			foreach (Transform child in skillListContentObject.transform) {
                GameObject.Destroy(child.gameObject);
            }
			
			effectsLoader.updateEntryWugongData(null, selectedItem);
		});
	}
}
