/*
 * Builds the scrollable list of the player's skills, shows details for the chosen one, and equips
 * or unequips skills into the equippedNeigong and equippedQinggong slots and the numbered pad
 * slots. updateListData rebuilds the list from UniversalClass.playerData, filtered by type and
 * optionally by path. It stores the path, slot type and callback in fields that the top filter
 * buttons and the equip buttons read later. equipWugong changes the equipped state and then calls
 * updateEffects, which sums static effects from every equipped skill and item and passes the
 * result to effectsLoader.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class LoaderWugong : MonoBehaviour {
	public GameObject wugongButtonPrefab;
	
	public GameObject wugongPanel;
	public GameObject scrollViewPanel;
	
	public WugongDetailPanelControl detailController;
	
	public Button[] typeButtons;

	/// <summary>
	/// Path and slot type from the last updateListData call, where -1 means no path filter. The
	/// filter-button and equip-button listeners read these at click time.
	/// </summary>
	private int localPath = -1;
	private int buttonSlotType = 1;
	
	public WugongEquipPanelControl wugongPanelControl;
	
	public Text effectList;
	
	public LoaderAllEffects effectsLoader;
	
	private Action<Wugong> localCallback;

	/// <summary>
	/// Filled while effects are summed, because updateWugongEffectMap appends to it. It must be
	/// created first, as updateEffects does, or the append throws on null.
	/// </summary>
	private List<Wugong> skillEffectWugongList;
	
	void Awake() {
	}
	
	// Use this for initialization
	void Start() {
	}
	
	// Update is called once per frame
	void Update() {

	}
	
	/// <summary>
	/// Resets the filter labels, highlights the first one and lists type 1 with no path and slot
	/// type 0, a value none of equipWugong's branches match.
	/// </summary>
	public void Init() {
		foreach(Button b in typeButtons) {
			b.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
		}
		
		Color buttonTextHighlightColor = new Color();
		string buttonTextHighlightHex = ColorPicker.colorButtonHighlightText;
		ColorUtility.TryParseHtmlString(buttonTextHighlightHex, out buttonTextHighlightColor);
		typeButtons[0].GetComponentInChildren<Text>().color = buttonTextHighlightColor;
		updateListData(1, -1, 0, null);
	}
	
	public void CleanTopButtonHighlight() {
		foreach(Button b in typeButtons) {
			b.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
		}
	}
	
	/// <summary>
	/// Button i filters type i + 1. fType and currentButton are copied per iteration because a
	/// lambda capturing the for-loop variable would see its final value on every button.
	/// </summary>
	public void InitTopButtons() {
		for(int i = 0; i < typeButtons.Length; i++) {
			Button currentButton = typeButtons[i];
			int fType = i + 1;
			currentButton.onClick.RemoveAllListeners();
			currentButton.onClick.AddListener(() => {
				foreach(Button b in typeButtons) {
					b.GetComponentInChildren<Text>().color = new Color32(255, 255, 255, 255);
				}
				
				Color buttonTextHighlightColor = new Color();
				string buttonTextHighlightHex = ColorPicker.colorButtonHighlightText;
				ColorUtility.TryParseHtmlString(buttonTextHighlightHex, out buttonTextHighlightColor);
				currentButton.GetComponentInChildren<Text>().color = buttonTextHighlightColor;
				updateListData(fType, localPath, buttonSlotType, localCallback);
			});
		}	
	}
	
	public GameObject getWugongButton() {
		GameObject wugongButton = Instantiate (wugongButtonPrefab);
		return wugongButton;
	}
	
	/// <summary>
	/// filterType 0 shows all types, and any other value shows only that type. The first button
	/// shown fills the detail panel, and each button's click fills it again with its own skill.
	/// </summary>
	public void updateListData(int filterType, int path, int slotType, Action<Wugong> callback) {
		foreach (Transform t in gameObject.transform) {
			Destroy (t.gameObject);
		}

		// Returns after clearing, so a missing player leaves an empty list and the stored fields
		// unchanged.
		if (UniversalClass.playerData == null) {
			return;
		}

		PlayerCaculatedStatus playerCaculatedStatus = new PlayerCaculatedStatus(UniversalClass.playerData);

		localPath = path;
		localCallback = callback;
		buttonSlotType = slotType;
		InitTopButtons();
		// The three lists are merged into a new list, so sorting and filtering do not reorder the
		// player's own lists.
		List<Wugong> sortedList = new List<Wugong>(UniversalClass.playerData.wugongList);
		sortedList.AddRange (UniversalClass.playerData.neigongList);
		sortedList.AddRange (UniversalClass.playerData.qinggongList);
		// Comparing p2 to p1 sorts from the highest tier to the lowest. List.Sort is not stable,
		// so the order within a tier is not fixed.
		sortedList.Sort (delegate(Wugong p1, Wugong p2) {
			return p2.tier.CompareTo(p1.tier);
		});
		
		sortedList = FilterWugong(sortedList, path, slotType);
		
		int buttonIndex = 0;
		
		// With no type filter and nothing left, the detail panel gets nulls and is then hidden
		// below, because no button was made.
		if(filterType == 0) {
			if(sortedList == null || sortedList.Count == 0) {
				detailController.SetupWugong(null, UniversalClass.playerData, playerCaculatedStatus, null, null);
			}
		}
		
		for (int i = 0; i < sortedList.Count; i++) {			
			if(filterType != 0 && sortedList[i].type != filterType) {
				continue;
			}
			// Counts only the shown items. The button name uses i, the position in the sorted
			// list.
			buttonIndex += 1;
			
			GameObject wugongButton = getWugongButton();
			wugongButton.name = "WugongButton" + i;
			WugongListItemControl controller = wugongButton.GetComponent<WugongListItemControl> ();
			
			controller.wugong = sortedList [i];
			
			// Type 7 is checked against equippedNeigong, type 8 against equippedQinggong, and any
			// other type against equippedWugongList by id.
			if(controller.wugong.type == 7) {
				if(UniversalClass.playerData.equippedNeigong != null && UniversalClass.playerData.equippedNeigong.id == controller.wugong.id) {
					controller.isWugongEquippedImage.gameObject.SetActive(true);
				}
				else {
					controller.isWugongEquippedImage.gameObject.SetActive(false);
				}
			}
			else if(controller.wugong.type == 8) {
				if(UniversalClass.playerData.equippedQinggong != null && UniversalClass.playerData.equippedQinggong.id == controller.wugong.id) {
					controller.isWugongEquippedImage.gameObject.SetActive(true);
				}
				else {
					controller.isWugongEquippedImage.gameObject.SetActive(false);
				}
			}
			else {
				Wugong found = UniversalClass.playerData.equippedWugongList.Find(delegate(Wugong obj) {
					return obj.id == controller.wugong.id;
				});
				if(found != null) {
					controller.isWugongEquippedImage.gameObject.SetActive(true);
				}
				else {
					controller.isWugongEquippedImage.gameObject.SetActive(false);
				}
			}
			if(buttonIndex == 1) {
				detailController.SetupWugong(sortedList[i], UniversalClass.playerData, playerCaculatedStatus, controller, callback);
			}
			
			// Names of 2, 3 and 4 characters get line spacing 4, 2 and 1.35. Every other length
			// gets 1.
			if(sortedList[i].name.Length == 2) {
				controller.wugongName.lineSpacing = 4f;
			}
			else if(sortedList[i].name.Length == 3) {
				controller.wugongName.lineSpacing = 2f;
			}
			else if(sortedList[i].name.Length == 4) {
				controller.wugongName.lineSpacing = 1.35f;
			}
			else if(sortedList[i].name.Length == 5) {
				controller.wugongName.lineSpacing = 1f;
			}
			else {
				controller.wugongName.lineSpacing = 1f;
			}
			controller.wugongName.text = sortedList [i].name;
			LoaderImage.LoadWugongTypeImage(controller.wugongTypeImage, sortedList[i].type);
			Color borderColor = new Color();
			// tier indexes the colour arrays directly, so it must be within their range.
			string borderHex = ColorPicker.borderColorTiers[sortedList [i].tier];
			ColorUtility.TryParseHtmlString(borderHex, out borderColor);
			controller.wugongLevelBorderImage.color = borderColor;
			Color borderOutlineColor = new Color();
			string borderOutlineHex = ColorPicker.borderOutlineColorTiers[sortedList [i].tier];
			ColorUtility.TryParseHtmlString(borderOutlineHex, out borderOutlineColor);
			controller.wugongLevelBorderOutline.effectColor = borderOutlineColor;
			controller.wugongLevel.text = WugongUtils.getTwoLinesWugongLevel(sortedList[i].level);
			// A limited skill shows the first two characters of its level text plus a fixed suffix
			// in red. Substring needs at least two characters.
			if(sortedList[i].limited) {
				string levelText = WugongUtils.getTwoLinesWugongLevel(sortedList[i].level).Substring(0, 2) + "瓶颈";
				controller.wugongLevel.text = ColorPicker.getRichTextWithColor(levelText, ColorPicker.colorDamageRed);
			}
			else {
				controller.wugongLevel.text = WugongUtils.getTwoLinesWugongLevel(sortedList[i].level);
			}

			wugongButton.transform.SetParent (gameObject.transform, false);
			wugongButton.transform.localScale = new Vector3 (1f, 1f, 1f);
			
			Button listButton = wugongButton.GetComponent<Button>();
			listButton.onClick.RemoveAllListeners();
            listButton.onClick.AddListener(() => {
				detailController.SetupWugong(controller.wugong, UniversalClass.playerData, playerCaculatedStatus, controller, callback);
			});
		}
		
		// The equip button is enabled only when the list was opened for a path and at least one
		// item is shown.
		detailController.UpdateYungongButton(path >= 0 && buttonIndex > 0);
		if(buttonIndex == 0) {
			detailController.gameObject.SetActive(false);
		}
		else {
			detailController.gameObject.SetActive(true);
		}
		
		//hack for ipad. click on QiValue then go to update wugong. the list doesnt refresh, with 0 height.
		scrollViewPanel.SetActive (false);
		scrollViewPanel.SetActive (true);
	}
	
	/// <summary>
	/// With a path of 0 or more, keeps skills of that path, drops those equipped in another pad
	/// slot, and puts those in the current slot first. A negative path returns the input list
	/// itself. Example: with slotType 3 and pad entry 12, the equipped skill with id 12 is kept
	/// first, while an equipped skill with id 20 is dropped.
	/// </summary>
	public List<Wugong> FilterWugong(List<Wugong> wugongList, int path, int slotType) {
		List<Wugong> filteredList = new List<Wugong> ();
		if (path >= 0) {
			foreach(Wugong wugong in wugongList) {
				if(isEquippedAtOtherSlot(UniversalClass.playerData, wugong, slotType)) {
					continue;
				}
				
				if(wugong.path == path) {
					if(isEquippedAtSameSlot(UniversalClass.playerData, wugong, slotType)) {
						filteredList.Insert(0, wugong);
					}
					else {
						filteredList.Add(wugong);
					}
				}
			}
		}
		else { // != permGongChoose slot
			return wugongList;
		}
		return filteredList;
	}
	
	/// <summary>
	/// Slot type 1 is equippedNeigong, 2 is equippedQinggong, and 3 or more is
	/// wugongPadEquipped[localSlotType - 3], where 0 marks an empty pad. A null pick clears the
	/// slot, and any other pick fills it.
	/// </summary>
	public void equipWugong(PlayerData playerData, int localSlotType, Wugong pickWugong) {
		if(pickWugong == null) {
			if(localSlotType == 1) {
				playerData.equippedNeigong = null;
				wugongPanelControl.UnEquipNeigong();
				// Neigong and qinggong slot changes call UpdateLastNeigongExpTime, the same call
				// MainSceneSystem.UpdateExp makes after granting offline exp.
				UniversalClass.UpdateLastNeigongExpTime();
			}
			else if(localSlotType == 2) {
				playerData.equippedQinggong = null;
				wugongPanelControl.UnEquipQinggong();
				UniversalClass.UpdateLastNeigongExpTime();
			}
			else if(localSlotType > 2) {
				// Example: localSlotType 4 reads pad index 1. Only a non-zero entry removes a
				// skill and lowers the count, which never goes below 0.
				int equippedWugongId = playerData.wugongPadEquipped[localSlotType - 3];
				if(equippedWugongId != 0) {
					if(playerData.equippedWugongList.Count > 0) {
						Wugong removingWugong = playerData.equippedWugongList.Find(delegate(Wugong obj) {
							return obj.id == equippedWugongId;
						});
						if(removingWugong != null) {
							playerData.equippedWugongList.Remove(removingWugong);
						}
					}
					if(wugongPanelControl.equippedWugongNumber > 0) {
						wugongPanelControl.equippedWugongNumber -= 1;
					}
				}
				
				playerData.wugongPadEquipped[localSlotType - 3] = 0;
			}
		}
		else {
			if(localSlotType == 1) {
				// A pick of another type leaves the slot unchanged. The exp time is reset only
				// when a different skill takes the slot.
				if(pickWugong.type == 7) {
					if(playerData.equippedNeigong == null || playerData.equippedNeigong.id != pickWugong.id) {
						UniversalClass.UpdateLastNeigongExpTime();
					}
					playerData.equippedNeigong = pickWugong;
					
				}
			}
			else if(localSlotType == 2) {
				if(pickWugong.type == 8) {
					if(playerData.equippedQinggong == null || playerData.equippedQinggong.id != pickWugong.id) {
						UniversalClass.UpdateLastNeigongExpTime();
					}
					playerData.equippedQinggong = pickWugong;
				}
			}
			else if(localSlotType > 2) {
				// The count rises only for an empty pad, so replacing an occupant keeps it the
				// same.
				if(playerData.wugongPadEquipped[localSlotType - 3] == 0) {
					wugongPanelControl.equippedWugongNumber += 1;
				}
				
				// The old occupant is found by the id still in the pad, so it is removed before
				// the pad is overwritten.
				if(playerData.equippedWugongList.Count > 0) {
					Wugong removingWugong = playerData.equippedWugongList.Find(delegate(Wugong obj) {
						return obj.id == playerData.wugongPadEquipped[localSlotType - 3];
					});
					if(removingWugong != null) {
						playerData.equippedWugongList.Remove(removingWugong);
					}
				}

				playerData.wugongPadEquipped[localSlotType - 3] = pickWugong.id;
				playerData.equippedWugongList.Add(pickWugong);
			}
		}
		
		updateEffects();
	}
	
	/// <summary>
	/// True only for slotType above 2 when the skill is in equippedWugongList but is not the id in
	/// this pad. The pad test does not depend on i.
	/// </summary>
	public bool isEquippedAtOtherSlot(PlayerData playerData, Wugong wugong, int slotType) {
		bool isEquipped = false;
		for(int i = 0; i < playerData.equippedWugongList.Count; i++) {
			if(slotType > 2 && playerData.wugongPadEquipped[slotType - 3] != wugong.id && playerData.equippedWugongList[i].id == wugong.id) {
				isEquipped = true;
				break;
			}
		}
		
		return isEquipped;
	}
	
	/// <summary>
	/// Slot types other than 1 and 2 match any entry of equippedWugongList, not only the current
	/// pad.
	/// </summary>
	public bool isEquippedAtSameSlot(PlayerData playerData, Wugong wugong, int slotType) {
		if(slotType == 1) {
			if(playerData.equippedNeigong != null && playerData.equippedNeigong.id == wugong.id) {
				return true;
			}
		}
		else if(slotType == 2) {
			if(playerData.equippedQinggong != null && playerData.equippedQinggong.id == wugong.id) {
				return true;
			}
		}
		else { // != permGongChoose slot
			Wugong found = playerData.equippedWugongList.Find(delegate(Wugong obj) {
				return obj.id == wugong.id;
			});
			if(found != null) {
				return true;
			}
		}
		return false;
	}
	
	public void UpdateEffectUI(List<WugongEffect> effects) {
		String effectString = string.Empty;
		for(int i = 0; i < effects.Count; i++) {
			effectString += effects[i].name + effects[i].displayLevel + " ";
		}
		effectList.text = effectString;
	}
	
	/// <summary>
	/// Order: neigong, qinggong, each pad skill, then the weapon, two armour items and the special
	/// item. Null entries are skipped.
	/// </summary>
	public Dictionary<int, WugongEffect> getStaticEffects(PlayerData playerData) {
		Dictionary<int, WugongEffect> effectMap = new Dictionary<int, WugongEffect>();
		updateWugongEffectMap(effectMap, playerData.equippedNeigong);
		updateWugongEffectMap(effectMap, playerData.equippedQinggong);
		for(int i = 0; i < playerData.equippedWugongList.Count; i++) {
			updateWugongEffectMap(effectMap, playerData.equippedWugongList[i]);
		}
		updateWugongEffectMap(effectMap, playerData.equippedWeaponItem);
		updateWugongEffectMap(effectMap, playerData.equippedArmorItem1);
		updateWugongEffectMap(effectMap, playerData.equippedArmorItem2);
		updateWugongEffectMap(effectMap, playerData.equippedSpecialItem);
		return effectMap;
	}
	
	/// <summary>
	/// Only effects with getWugongLevel at most the skill's level count. A repeated id sums
	/// displayLevel, capped at the incoming maxLevel. Example: a stored 2 and an incoming 3 give 4
	/// with maxLevel 4, and 5 with maxLevel 6.
	/// </summary>
	public void updateWugongEffectMap(Dictionary<int, WugongEffect> map, Wugong wugong) {
		if(wugong != null && wugong.staticEffect.Count > 0) {
			for(int i = 0; i < wugong.staticEffect.Count; i ++) {
				if(wugong.staticEffect[i].getWugongLevel <= wugong.level) {
					if(map.ContainsKey(wugong.staticEffect[i].id) == true) {
						int levelBefore = map[wugong.staticEffect[i].id].displayLevel;
						int levelCurrentWugong = wugong.staticEffect[i].displayLevel;
						int maxLevel = wugong.staticEffect[i].maxLevel;
						map[wugong.staticEffect[i].id].displayLevel = (levelBefore + levelCurrentWugong >= maxLevel ? maxLevel : levelBefore + levelCurrentWugong);
					}
					else {
						WugongEffect copy = new WugongEffect(wugong.staticEffect[i]);
						map[wugong.staticEffect[i].id] = copy;
					}
				}
			}
		}	

		if(wugong != null && wugong.skillEffect.Count > 0) {
			skillEffectWugongList.Add(wugong);
		}
	}

	/// <summary>
	/// Uses the same merge with no level gate and no skill-effect collection.
	/// </summary>
	public void updateWugongEffectMap(Dictionary<int, WugongEffect> map, Item item) {
		if(item != null && item.effects.Count > 0) {
			for(int i = 0; i < item.effects.Count; i ++) {
				if(map.ContainsKey(item.effects[i].id) == true) {
					int levelBefore = map[item.effects[i].id].displayLevel;
					int levelCurrentWugong = item.effects[i].displayLevel;
					int maxLevel = item.effects[i].maxLevel;
					map[item.effects[i].id].displayLevel = (levelBefore + levelCurrentWugong >= maxLevel ? maxLevel : levelBefore + levelCurrentWugong);
				}
				else {
					WugongEffect copy = new WugongEffect(item.effects[i]);
					map[item.effects[i].id] = copy;
				}
			}
		}	
	}

	/// <summary>
	/// Recreates the skill list before summing so it reflects only the current equipment.
	/// </summary>
	public void updateEffects() {
		PlayerData playerData = UniversalClass.playerData;
		skillEffectWugongList = new List<Wugong>();
		Dictionary<int, WugongEffect> effectMap = getStaticEffects(playerData);
		UpdateEffectUI(new List<WugongEffect>(effectMap.Values));
		effectsLoader.updateEffectMap(effectMap);
		effectsLoader.updateEffectList (skillEffectWugongList);
	}
	
	/// <summary>
	/// Both buttons use buttonSlotType and localCallback as they are at click time. Each clears the
	/// filter highlights and closes the panel.
	/// </summary>
	public void UpdateEquipButton(Button yungongButton, Button unEquipButton, Wugong wugong) {
		yungongButton.onClick.RemoveAllListeners();
		yungongButton.onClick.AddListener(() => {
			equipWugong(UniversalClass.playerData, buttonSlotType, wugong);
			localCallback(wugong);
			CleanTopButtonHighlight();
			wugongPanel.SetActive(false);
		});
		
		unEquipButton.onClick.RemoveAllListeners();
		unEquipButton.onClick.AddListener(() => {
			equipWugong(UniversalClass.playerData, buttonSlotType, null);
			localCallback(null);
			CleanTopButtonHighlight();
			wugongPanel.SetActive(false);
		});
	}
}
