/*
 * Fills a scrolling list with book buttons the player can pick for a given wugong, and hands the
 * choice back through a callback. updateListContent rebuilds the list from
 * UniversalClass.playerData on each call. The close button only hides the panel. The clear button
 * and each book button first invoke the caller's callback, with null for clear, and then hide it.
 * Each row is a clone of itemPrefab with a tier color, an icon loaded from Resources, and text
 * kept above the icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class BookPickPanelControl : MonoBehaviour {

	public Button closeButton, clearButton;
	public GameObject listScrollView;
	public GameObject listContent;
	public GameObject itemPrefab;

	// Use this for initialization
	void Start () {
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(() => {
			
			gameObject.SetActive(false);
			
		});
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	
	
	/// <summary>
	/// Keeps only items of type 0 whose subType equals wugong.type or is 0; for wugong.type 3,
	/// subTypes 3 and 0 show and 2 is skipped. Destroy is deferred to the end of the frame, so old
	/// rows still exist while the new ones are added.
	/// </summary>
	public void updateListContent(Wugong wugong, Action<Item> callback){
		foreach (Transform childTransform in listContent.transform) {
			GameObject.Destroy(childTransform.gameObject);
		}
		
		// Returns after the old rows are destroyed but before the clear button is rewired, so the
		// panel is left empty.
		if(UniversalClass.playerData == null)
			return;

		clearButton.onClick.RemoveAllListeners();
		clearButton.onClick.AddListener(() =>
		                      {
			callback.Invoke(null);
			gameObject.SetActive(false);
		});
		
		//in place sorting
		List<Item> ordered = new List<Item> (UniversalClass.playerData.storageItemList);
		// The sort runs on a copy, so the stored list keeps its order; tiers come out highest
		// first, e.g. 5, 3, 1.
		ordered.Sort(delegate(Item p1, Item p2) {
			return p2.tier.CompareTo(p1.tier);
		});
		
		for (int i = 0; i < ordered.Count; i++) {
			if(ordered[i].type != 0)
				continue;

			if(wugong.type != ordered[i].subType && ordered[i].subType != 0)
				continue;

			GameObject _imageButton = getItemButton(ordered[i].type);
			Button button = _imageButton.GetComponent<Button>();

			//bg color
			Color tierColor = new Color();
			ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(ordered[i].tier),out tierColor);
			_imageButton.GetComponent<Image>().color = tierColor;

			//button click will equip the book
			Item pickItem = ordered[i];
			button.onClick.RemoveAllListeners();
			
			button.onClick.AddListener (() => {
				//equip
				callback.Invoke(pickItem);
				
				//off
				gameObject.SetActive(false);
			});

			//get the item control class
			ItemListItemControl itemControl = _imageButton.GetComponent<ItemListItemControl>();
			itemControl.item = ordered[i];

		    itemControl.itemName.text = ordered[i].name;
		    itemControl.itemNumber.text = ordered[i].number + string.Empty;
			
			string imagePath = LoaderImage.getItemImagePathByItem(ordered[i]);
			
			if(imagePath.Equals(string.Empty))
				imagePath = "ItemPrefabs/Book1";
			
			GameObject prefab = (GameObject)Resources.Load(imagePath, typeof(GameObject));
			GameObject imageItem =Instantiate(prefab);
			
			imageItem.transform.SetParent(_imageButton.transform);
			imageItem.transform.localPosition = Vector3.zero;
			imageItem.transform.localScale = Vector3.one;
			
			//move the text to the top
			itemControl.itemName.transform.SetAsLastSibling();
			itemControl.itemNumber.transform.SetAsLastSibling();
			
			_imageButton.transform.SetParent(listContent.transform, false);
			_imageButton.transform.localScale = Vector3.one;

			// i counts positions in the sorted list including skipped items, so names can have
			// gaps, e.g. ItemButton0 then ItemButton3.
			_imageButton.name = "ItemButton" + i;
		}
	}
	
	public GameObject getItemButton(int type) {
		return Instantiate(itemPrefab);
	}
	
	/// <summary>
	/// Slot numbers 1 to 6 map to distance, armor 1, armor 2, weapon, special and work, the same
	/// order as DeskControl's slotControl1 to slotControl6; any other number changes nothing.
	/// </summary>
	private void equipItem(PlayerData playerData, int localSlotType, Item pickItem){
		switch (localSlotType) {
		case 1:
			playerData.equippedDistanceItem = pickItem;
			break;
		case 2:
			playerData.equippedArmorItem1 = pickItem;
			break;
		case 3:
			playerData.equippedArmorItem2 = pickItem;
			break;
		case 4:
			playerData.equippedWeaponItem = pickItem;
			break;
		case 5:
			playerData.equippedSpecialItem = pickItem;
			break;
		case 6:
			playerData.equippedWorkItem = pickItem;
			break;
		}
	}
	
	private void reserveItem(PlayerData playerData, int localSlotType, Item pickItem){
		switch (localSlotType) {
		case 1:
			playerData.reservedDistanceItem = pickItem;
			break;
		case 2:
			playerData.reservedArmorItem1 = pickItem;
			break;
		case 3:
			playerData.reservedArmorItem2 = pickItem;
			break;
		case 4:
			playerData.reservedWeaponItem = pickItem;
			break;
		case 5:
			playerData.reservedSpecialItem = pickItem;
			break;
		case 6:
			playerData.reservedWorkItem = pickItem;
			break;
		}
	}
}
