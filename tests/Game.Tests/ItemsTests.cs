using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Storage, the desk with its silver scroll, the pocket, and what an outing takes along.
public class ItemsTests
{
	// A player past the tutorials with this setup arrives at MainScene.
	internal static PlayerData Arrive(TestGame game, Action<PlayerData> setup)
	{
		// Clearing tutorialLeft keeps any tutorial from starting. The scene is loaded again after
		// setup so that it is built from the player as set up.
		PlayerData p = game.EnterScene("MainScene");
		p.tutorialLeft.Clear();
		setup(p);
		EngineLoop.LoadScene("MainScene");
		EngineLoop.Tick();
		return p;
	}

	internal static Item It(int id, int number = 1) => DatabaseItem.LoadItemFromIdNumber(id, number);

	/// <summary>
	/// The full hierarchy path, in the form Run and Show use.
	/// </summary>
	internal static string PathOf(GameObject g) =>
		g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

	// The item names a list shows, in order.
	static string[] Names(string show, string list) =>
		Regex.Matches(show, Regex.Escape(list) + @"/ItemButton\d+/itemName: (.+)").Select(m => m.Groups[1].Value).ToArray();

	const string List = "MainCanvas/StoragePanel/ItemList";
	// A tap on the home screen's storage button, wherever the scene puts it.
	static string OpenStorage => "click " + PathOf(GameObject.FindWithTag("tutorial_control").GetComponent<TutorialControl>().storageButton);

	// 精钢剑 type 2 tier 3 ×1, 初级拳掌心得 type 0 tier 1 ×3, 《白虹掌》 type 5 tier 4 ×2, 皮甲 type 3 tier 2 ×5.
	static PlayerData Storage(TestGame game) => Arrive(game, p =>
	{
		foreach (Item i in new[] { It(38), It(4, 3), It(307, 2), It(77, 5) }) p.AddItem(i, i.number);
	});

	[Fact]
	public void StorageSortsByTypeNumberAndTierEachClickTurningTheDirection()
	{
		using var game = new TestGame();
		PlayerData p = Storage(game);
		game.Run(OpenStorage);
		Assert.Equal(new[] { "精钢剑", "初级拳掌心得", "《白虹掌》", "皮甲" }, Names(game.Show(), List));
		string Sorted(string by) { game.Run("click MainCanvas/StoragePanel/" + by + "SortButton"); return string.Join(",", Names(game.Show(), List)); }
		// Each click flips the direction. Type goes 5,3,2,0 and then 0,2,3,5; number goes 5,3,2,1
		// and then back; tier goes 4,3,2,1.
		Assert.Equal("《白虹掌》,皮甲,精钢剑,初级拳掌心得", Sorted("type"));
		Assert.Equal("初级拳掌心得,精钢剑,皮甲,《白虹掌》", Sorted("type"));
		Assert.Equal("皮甲,初级拳掌心得,《白虹掌》,精钢剑", Sorted("number"));
		Assert.Equal("精钢剑,《白虹掌》,初级拳掌心得,皮甲", Sorted("number"));
		Assert.Equal("《白虹掌》,精钢剑,皮甲,初级拳掌心得", Sorted("tier"));
		// Sorting only changes the shown list; storage keeps the order the items were added in.
		Assert.Equal(new[] { 38, 4, 307, 77 }, p.storageItemList.Select(i => i.id));
		// The first item fills the detail panel; a book shows its one-character kind.
		Assert.Contains("MainCanvas/StoragePanel/ItemDetail/nameText: 《白虹掌》", game.Show());
		Assert.Contains(List + "/ItemButton3/ItemSingleName: 拳", game.Show());
		game.Run("click MainCanvas/StoragePanel/closeButton");
		Assert.DoesNotContain("StoragePanel", game.Show());
	}

	[Fact]
	public void TheDetailPanelAndTheEffectsPanelShowTheItemTapped()
	{
		using var game = new TestGame();
		Storage(game);
		game.Run(OpenStorage,
			"click " + List + "/ItemButton0/button", "click MainCanvas/StoragePanel/ItemDetail/effectsButton");
		string shown = game.Show();
		Assert.Contains("ItemDetail/nameText: 精钢剑", shown);
		Assert.Contains("ItemDetail/typeText: 武器", shown);
		Assert.Contains("ItemDetail/effectText: <color=#89fdf9>刚猛2</color>", shown);
		// A weapon has no active use button.
		Assert.Contains("is not active", game.Run("click MainCanvas/StoragePanel/ItemDetail/useButton"));
		Assert.Contains("刚猛(等级2)</color>", shown);
		// The effects panel lists all three steps and highlights the item's own level, 2.
		Assert.Contains("全部伤害+2%/<color=#b7bcfa>4%</color>/6%", shown);
	}

	[Fact]
	public void TheEffectsButtonOfAnItemWithoutEffectsOpensNoEarlierItemsEffects()
	{
		using var game = new TestGame();
		Storage(game);
		game.Run(OpenStorage, "click " + List + "/ItemButton0/button", "click " + List + "/ItemButton1/button",
			"click MainCanvas/StoragePanel/ItemDetail/effectsButton");
		// After a tap on the item without effects, the sword's effects must not show.
		Assert.DoesNotContain("刚猛(等级2)", game.Show());
	}

	[Fact]
	public void UsingAManualLearnsItsWugongKeepsTheOrderAndRespectsGender()
	{
		using var game = new TestGame();
		PlayerData p = Arrive(game, p =>
		{
			foreach (Item i in new[] { It(307, 2), It(38), It(301), It(302) }) p.AddItem(i, i.number);
		});
		game.Run(OpenStorage,
			"click MainCanvas/StoragePanel/tierSortButton", "click " + List + "/ItemButton2/button", "click MainCanvas/StoragePanel/ItemDetail/useButton");
		string shown = game.Show();
		Assert.Contains("领悟 <color=#b7bcfa>白虹掌</color>", shown);
		Assert.Contains(p.wugongList, w => w.id == 13);
		Assert.Equal(new[] { "《纯阳功》", "《太阴功》", "《白虹掌》", "精钢剑" }, Names(shown, List));
		Assert.Contains(List + "/ItemButton2/itemNumber: 1", shown);
		// The heroine cannot learn 纯阳功 (148) and keeps the manual; 太阴功 (149) is hers.
		game.Run("click " + List + "/ItemButton0/button", "click MainCanvas/StoragePanel/ItemDetail/useButton");
		Assert.Contains("未达修行条件", game.Show());
		Assert.Contains(p.storageItemList, i => i.id == 301);
		game.Run("click " + List + "/ItemButton1/button", "click MainCanvas/StoragePanel/ItemDetail/useButton");
		Assert.Contains(p.neigongList, w => w.id == 149);
		Assert.DoesNotContain(p.storageItemList, i => i.id == 302);
	}

	[Fact]
	public void TheDeskReservesMoneyAndItemsAndTheNextOutingTakesThem()
	{
		using var game = new TestGame();
		PlayerData p = Arrive(game, p =>
		{
			foreach (Item i in new[] { It(38), It(77), It(28, 3), It(34) }) p.AddItem(i, i.number);
		});
		game.Run("set MainCanvas/Desk/slider 0.6");
		Assert.Contains("MainCanvas/Desk/reservedMoneyText: 60  文", game.Show());
		Assert.Contains("MainCanvas/Desk/pocketSilverText: 携带盘缠:  60  文", game.Show());
		// The picker lists storage by tier, each slot only its kind: 精钢剑 0, 皮甲 1, 粗面馒头 2, 柴刀 3.
		game.Run("click MainCanvas/Desk/slotControl4");
		Assert.Equal(new[] { "精钢剑" }, Names(game.Show(), "MainCanvas/ItemPickPanel/listContent"));
		game.Run("click MainCanvas/ItemPickPanel/listContent/ItemButton0",
			"click MainCanvas/Desk/slotControl2", "click MainCanvas/ItemPickPanel/listContent/ItemButton1",
			"click MainCanvas/Desk/slotControl1", "click MainCanvas/ItemPickPanel/listContent/ItemButton2",
			"click MainCanvas/Desk/slotControl6", "click MainCanvas/ItemPickPanel/listContent/ItemButton3");
		string desk = game.Show();
		foreach (string s in new[] { "slotControl1/itemText: 粗面馒头", "slotControl2/itemText: 皮甲", "slotControl3/itemText: 空", "slotControl4/itemText: 精钢剑", "slotControl6/itemText: 柴刀" })
			Assert.Contains("MainCanvas/Desk/" + s, desk);
		// Picking an item closes the picker.
		Assert.DoesNotContain("ItemPickPanel", desk);
		game.Run("click MainCanvas/Desk/pocketButton");
		Assert.Contains("MainCanvas/Pocket/pocketMoneyText: 携带铜钱:  60文", game.Show());
		// The pocket is still empty: the desk's reservations only take effect when the hero sets
		// out.
		Assert.Contains("MainCanvas/Pocket/slotControl4/itemText: 空", game.Show());

		// The stay at home is over: back from the background, the hero sets out with the desk's things.
		p.firstOutAlready = true;
		p.stayTimeLeft = 0;
		// With the stay over and the first outing done, a pause and resume starts the outing.
		game.Run("pause", "resume");
		Assert.False(p.atHome);
		// The slots map to items as 1 distance, 2 armor 1, 4 weapon and 6 work. Slot 3 was left
		// empty, so armor 2 stays null.
		Assert.Equal(new[] { 28, 77, 38, 34 }, new[] { p.equippedDistanceItem, p.equippedArmorItem1, p.equippedWeaponItem, p.equippedWorkItem }.Select(i => i.id));
		Assert.Null(p.equippedArmorItem2);
		// The 60 reserved 文 move from silver to the pocket, leaving 140.
		Assert.Equal((140, 60), (p.silver, p.pocketMoney));
		// Back to the desk and into the pocket again: it now wears its out mask.
		game.Run("click MainCanvas/Pocket/deskButton", "click MainCanvas/Desk/pocketButton");
		Assert.True(game.Host.Find("MainCanvas/Pocket/outMaskPanel").activeSelf);
	}

	[Fact]
	public void AnOutingTakesTheReservedMoneyUpToTheSilverAndKeepsWhatNoReserveReplaces()
	{
		using var game = new TestGame();
		PlayerData p = Arrive(game, p =>
		{
			p.silver = 30;
			p.reservedMoney = 60;
			p.equippedDistanceItem = It(28);
			p.reservedDistanceItem = It(29);
			p.equippedWeaponItem = It(38);
			p.reservedArmorItem2 = It(77);
			p.reservedWorkItem = It(70);
		});
		game.Run("call GameSetup SetupPlayerWhenOutHome");
		// With 30 silver against a 60 reserve, the pocket takes all 30 and silver drops to 0.
		Assert.Equal((0, 30), (p.silver, p.pocketMoney));
		// The reserved 29 did not displace the carried 28. Weapon 38 stays and the empty armor-2
		// slot takes its reserve.
		Assert.Equal((28, 38, 77), (p.equippedDistanceItem.id, p.equippedWeaponItem.id, p.equippedArmorItem2.id));
		Assert.Null(p.equippedWorkItem);
		p.equippedDistanceItem = null;
		p.silver = 100;
		game.Run("call GameSetup SetupPlayerWhenOutHome");
		// Once the distance slot is empty the reserve fills it, and 60 of the 100 silver goes to
		// the pocket.
		Assert.Equal((29, 40, 60), (p.equippedDistanceItem.id, p.silver, p.pocketMoney));
	}
}
