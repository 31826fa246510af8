using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopSceneTests
{
	const string Panel = "ShopSystem/shopPanel/", List = Panel + "scrollViewPanel/listContent/", Detail = "ShopSystem/detailPanel/";

	// Opens the listed item's detail and buys it.
	static string Buy(TestGame game, int index) => game.Run("click " + List + "ItemButton" + index, "click " + Detail + "buyButton", "show");

	static Item Listed(TestGame game, int index) => game.Host.Find(List + "ItemButton" + index).GetComponent<ShopItemControl>().item;

	[Fact]
	public void TabsDetailAndBuyingWithSilver()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("ShopScene");
		Assert.Contains(List + "ItemButton0/itemName: 粗面馒头", game.Show());
		string shown = game.Run("click " + Panel + "tab2", "click " + List + "ItemButton0", "show");
		Assert.Contains(Detail + "itemName: 柴刀", shown);
		Assert.Contains(Detail + "itemPrice: 100", shown);
		// The player starts with 200 silver, so the 100-silver 柴刀 leaves 100.
		shown = game.Run("click " + Detail + "buyButton", "show");
		Assert.Contains(Panel + "silverDisplay: 100", shown);
		// A bought item reads 已购买, and its detail no longer offers buyButton.
		Assert.Contains(List + "ItemButton0/itemPrice: 已购买", shown);
		Assert.Contains("柴刀 + 1", shown);
		Assert.Equal(100, p.silver);
		Assert.Contains(p.storageItemList, i => i.id == 34);
		game.Run("click " + List + "ItemButton0");
		Assert.False(game.Host.Find(Detail + "buyButton").activeSelf);
		game.Run("click " + Detail + "closeButton", "click " + Panel + "tab3");
		Assert.Equal("平安符", Listed(game, 3).name);
		// With 100 silver left the charm is refused. Silver and storage stay as they were.
		shown = Buy(game, 3);
		Assert.Contains("铜钱不足", shown);
		Assert.Contains(Panel + "silverDisplay: 100", shown);
		Assert.DoesNotContain(p.storageItemList, i => i.id == 72);
	}

	[Fact]
	public void BuyingWithGold()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("ShopScene");
		p.gold = 40;
		// Item 6 trades 10 gold for 1000 silver: gold goes from 40 to 30 and silver from 200 to
		// 1200. It stays on sale at 10.
		string shown = Buy(game, 6);
		Assert.Contains("获得铜钱 1000文", shown);
		Assert.Contains(Panel + "goldDisplay: 30", shown);
		Assert.Equal(1200, p.silver);
		Assert.Contains(List + "ItemButton6/itemPrice: 10", shown);
		game.Run("click " + Panel + "tab3");
		Assert.Equal("金蟾", Listed(game, 5).name);
		// 金蟾 takes the remaining 30 gold. With 0 gold left, item 7 of tab1 is refused.
		shown = Buy(game, 5);
		Assert.Equal(0, p.gold);
		Assert.Contains(List + "ItemButton5/itemPrice: 已购买", shown);
		Assert.Contains(p.storageItemList, i => i.id == 74);
		shown = game.Run("click " + Panel + "tab1", "click " + List + "ItemButton7", "click " + Detail + "buyButton", "show");
		Assert.Contains("元宝不足", shown);
		Assert.Equal(0, p.gold);
		Assert.Equal(1200, p.silver);
	}

	[Fact]
	public void CashItemComesBackUnpaidAndOnlyAPaidOneGivesGold()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("ShopScene");
		Assert.Contains(List + "ItemButton8/itemName: 一百元宝", game.Show());
		// Starting the purchase alone grants nothing. Gold arrives only when StandInStore
		// completes it.
		Buy(game, 8);
		Assert.Equal(0, p.gold);
		Assert.Equal(200, p.silver);
		Assert.DoesNotContain(p.storageItemList, i => i.id == 403);
		StandInStore.CompletePurchaseForTest("product_gold_100");
		Assert.Equal(100, p.gold);
	}

	// The black market: half price for the stack, each slot bought once a day, a new day (not the
	// same date a year on) lets it be bought again.
	[Fact]
	public void BlackMarketSellsEachSlotOnceADay()
	{
		using var game = new TestGame();
		PlayerData p = game.EnterScene("ShopScene");
		p.silver = 100000;
		game.Run("click " + Panel + "tab4");
		Item ration = Listed(game, 0);
		Assert.Equal(1, ration.type);
		// The price is half the item's price times the stack, with integer division. A base price
		// of 10 on a stack of 6 sells for 30.
		Assert.Equal(DatabaseItem.LoadItemFromId(ration.id).price * ration.number / 2, ration.price);
		int price = ration.price, number = ration.number;
		Assert.Contains(List + "ItemButton0/itemPrice: 已购买", Buy(game, 0));
		Assert.Equal(100000 - price, p.silver);
		Assert.Equal(number, p.storageItemList.Find(i => i.id == ration.id).number);
		// One black-market purchase advances task 23 by one.
		Assert.Equal(1, p.savedTasks.Find(t => t.id == 23).currentValue);
		Assert.Contains(List + "ItemButton0/itemPrice: 已购买", game.Run("click " + Panel + "tab4", "show"));
		PlayerPrefs.SetString("BLACK_MARKET_LAST_TIME", DateTime.Now.AddYears(-1).ToBinary().ToString());
		Assert.DoesNotContain(List + "ItemButton0/itemPrice: 已购买", game.Run("click " + Panel + "tab4", "show"));
	}

	// At midnight the countdown fires the refresh: the new day's list, kept when the tab is
	// reopened, and the countdown to the next midnight.
	[Fact]
	public void BlackMarketCountsDownToMidnightAndRefreshes()
	{
		using var game = new TestGame();
		game.EnterScene("ShopScene");
		string label = Panel + "blackMarketTimerObj/text: ";
		string shown = game.Run("click " + Panel + "tab4", "show");
		double left = (DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
		string text = shown.Split('\n').First(l => l.StartsWith(label)).Substring(label.Length).Replace("分钟", "");
		string[] hm = text.Contains("小时") ? text.Split("小时") : new[] { "0", text };
		// The label drops the seconds, so it can read up to a minute short. The window allows two
		// minutes short and one second over.
		Assert.InRange(int.Parse(hm[0]) * 3600 + int.Parse(hm[1]) * 60, left - 120, left + 1);
		PlayerPrefs.SetString("BLACK_MARKET_LAST_TIME", DateTime.Now.AddDays(-1).AddSeconds(-4321).ToBinary().ToString());
		PlayerPrefs.SetInt("BLACK_1_PURCHASED", 1);
		var timer = game.Host.Find(Panel + "blackMarketTimerObj").GetComponent<BlackMarketTimer>();
		// timeLeft is private and set by reflection. If the field is renamed, GetField returns
		// null and this line throws. At 1 second left, the wait of 2 carries it past zero.
		typeof(BlackMarketTimer).GetField("timeLeft", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(timer, 1f);
		shown = game.Run("wait 2", "show");
		// After firing, the countdown restarts from a whole day, not from the real time left to
		// midnight.
		Assert.Contains(label + "23小时59分钟", shown);
		Assert.DoesNotContain("已购买", shown);
		string Items(string s) => string.Join("\n", s.Split('\n').Where(l => l.StartsWith(List)));
		// Reopening the tab keeps the refreshed list instead of drawing another.
		Assert.Equal(Items(shown), Items(game.Run("click " + Panel + "tab4", "show")));
	}
}
