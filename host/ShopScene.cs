using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	// The shop: its four tabs, the list, the detail panel, the store and the task manager that
	// purchases report to.
	static void ShopScene()
	{
		GameObject root = Root("ShopSystem", typeof(ShopSceneSystem));
		var shop = root.GetComponent<ShopSceneSystem>();
		var detail = Child<ShopDetailControl>(root, "detailPanel");
		GameObject panel = Child<Image>(root, "shopPanel").gameObject;
		shop.shopPanel = panel;
		shop.detailPanel = detail.gameObject;
		shop.blackMarketTimerObj = Child<BlackMarketTimer>(panel, "blackMarketTimerObj").gameObject;
		// The shop panel and the detail panel share the same silver and gold Text objects.
		shop.silverDisplay = detail.silverDisplay = Child<Text>(panel, "silverDisplay");
		shop.goldDisplay = detail.goldDisplay = Child<Text>(panel, "goldDisplay");
		string[] tabs = { "兵器铺", "包打听", "集雅斋", "黑市" };
		shop.categoryTexts = new Text[tabs.Length];
		for (int i = 0; i < tabs.Length; i++)
		{
			// The page is copied on each pass so that each tab's listener keeps its own page.
			// Pages run from 1 to 4, so the fourth label (i = 3) opens page 4 through tab4.
			int page = i + 1;
			Button tab = Child<Button>(panel, "tab" + page);
			Child<Image>(tab.gameObject, "icon");
			(shop.categoryTexts[i] = Child<Text>(tab.gameObject, "Text")).text = tabs[i];
			tab.onClick.AddPersistentListener(() => shop.UpdateShopListWithPageIndex(page));
		}
		GameObject store = Root("Purchaser", typeof(Purchaser));
		GameObject tasks = Root("TaskManager", "task_manager", typeof(TaskManager));
		Fill(root, store, tasks);
		Clear(tasks.GetComponent<TaskManager>(), "gameEventManager", "detailControl", "taskRewardControl", "newUnlockedTasksDot");
		Under(shop, "shopPanel", "scrollViewPanel");
		Under(shop, "scrollViewPanel", "listContent");
		Child<Button>(detail.gameObject, "closeButton").onClick.AddPersistentListener(detail.Cancel);
		GameObject item = Obj(shop, "itemPrefab");
		// ShopItemTap is added last because its Awake looks up the Button and the ShopItemControl
		// on this object.
		item.AddComponent<Button>();
		item.AddComponent<ShopItemControl>();
		item.AddComponent<ShopItemTap>();
	}
}

// The item prefab's Inspector wiring: a tap on a listed item opens its detail.
public class ShopItemTap : MonoBehaviour
{
	void Awake() => GetComponent<Button>().onClick.AddPersistentListener(GetComponent<ShopItemControl>().OpenShopItemDetail);
}
