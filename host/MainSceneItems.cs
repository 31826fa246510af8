using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class SceneTable
{
	// Storage with the item detail (opened by the home screen's storage button), the desk with its
	// silver scroll and the pocket, each with six slots that pick from storage, and the player info
	// panel (opened by its button) holding the name card and the title panel.
	static partial void MainSceneItems(GameObject canvas)
	{
		var main = canvas.GetComponent<MainSceneSystem>();
		var effects = canvas.GetComponentInChildren<LoaderAllEffects>(true);
		GameObject storage = Child<Image>(canvas, "StoragePanel").gameObject, info = main.playerInfoPanel;
		var detail = Child<ItemDetailPanelControl>(storage, "ItemDetail");
		var list = Child<LoaderStorageItem>(storage, "ItemList");
		list.itemDetailPanel = detail.gameObject;
		list.scrollViewPanel = storage;
		SharedEffects(list, effects);

		var desk = Child<DeskControl>(canvas, "Desk");
		var scroll = desk.gameObject.AddComponent<SilverScrollControl>();
		var pocket = Child<PocketControl>(canvas, "Pocket");
		var pick = Child<ItemPickPanelControl>(canvas, "ItemPickPanel");
		desk.slider = scroll.slider = Child<Slider>(desk.gameObject, "slider");
		desk.reservedMoneyText = scroll.silverText = Child<Text>(desk.gameObject, "reservedMoneyText");
		scroll.maxValue = 100;
		desk.pocketPanel = pocket.gameObject;
		pocket.deskPanel = desk.gameObject;
		PocketSlots(desk, 2, pick.gameObject);
		PocketSlots(pocket, 1, pick.gameObject);

		var player = info.AddComponent<PlayerInfoControl>();
		var card = Child<NameCardControl>(info, "NameCard");
		var titles = Child<ControlsTitlePanel>(info, "TitlePanel");
		titles.playerInfoTitleText = player.textTitles;
		SharedEffects(titles, effects);
		Text titleName = Child<Text>(titles.gameObject, "titleNameText"), status = Child<Text>(titles.gameObject, "statusText"),
			effect = Child<Text>(titles.gameObject, "effectText");
		for (int i = 1; i <= 3; i++)
		{
			var l = Child<LoaderTitleList>(titles.gameObject, "TitleList" + i);
			l.type = i;
			l.titleNameText = titleName;
			l.statusText = status;
			l.effectText = effect;
			typeof(ControlsTitlePanel).GetField("titleLoader" + i).SetValue(titles, l);
		}
		Fill(storage, desk.gameObject, pocket.gameObject, pick.gameObject, info);

		Child<Text>(Obj(list, "itemPrefab"), "ItemSingleName");
		OpenButton(GameObject.FindWithTag("tutorial_control").GetComponent<TutorialControl>().storageButton.GetComponent<Button>(),
			storage, () => list.updateListData(0));
		OpenButton(Child<Button>(canvas, "playerInfoButton"), info, player.updateStatus);
		// The Inspector's wiring inside the panels: storage's sorts by type, number and tier, the
		// desk's pocket button (the pocket redraws its out mask and coins), the pocket's desk button,
		// the name card's button, and a close button on storage and player info.
		string[] sorts = { "typeSortButton", "numberSortButton", "tierSortButton" };
		for (int i = 0; i < sorts.Length; i++)
		{
			int order = i + 1;
			Child<Button>(storage, sorts[i]).onClick.AddPersistentListener(() => list.updateListData(order));
		}
		Button pocketButton = Child<Button>(desk.gameObject, "pocketButton");
		pocketButton.onClick.AddPersistentListener(desk.OpenPocketPanel);
		pocketButton.onClick.AddPersistentListener(pocket.InitOutMask);
		Child<Button>(pocket.gameObject, "deskButton").onClick.AddPersistentListener(pocket.OpenPocketPanel);
		Child<Button>(info, "nameCardButton").onClick.AddPersistentListener(card.Init);
		foreach (GameObject panel in new[] { storage, info })
			Child<Button>(panel, "closeButton").onClick.AddPersistentListener(() => panel.SetActive(false));
		foreach (GameObject panel in new[] { storage, pocket.gameObject, pick.gameObject, info }) panel.SetActive(false);
	}

	// Six slots of the desk (panel type 2, reserve) or the pocket (1, equip), in slot order, each a
	// button that opens the picker.
	static void PocketSlots(Component owner, int panelType, GameObject pickPanel)
	{
		for (int i = 1; i <= 6; i++)
		{
			var slot = Child<PocketSlotControl>(owner.gameObject, "slotControl" + i);
			slot.gameObject.AddComponent<Image>();
			slot.gameObject.AddComponent<Button>().onClick.AddPersistentListener(slot.OpenItemPickPanel);
			slot.panelType = panelType;
			slot.slotType = i;
			slot.itemPickPanel = pickPanel;
			owner.GetType().GetField("slotControl" + i).SetValue(owner, slot);
		}
	}

	// The effects panel that storage and the title panel open, with its two lists.
	static void SharedEffects(Component owner, LoaderAllEffects effects)
	{
		foreach (var (field, value) in new (string, object)[] { ("effectsLoader", effects), ("effectsPanel", effects.gameObject),
			("listContentObject", effects.listContentObject), ("skillListContentObject", effects.skillListContentObject) })
			owner.GetType().GetField(field).SetValue(owner, value);
	}
}
