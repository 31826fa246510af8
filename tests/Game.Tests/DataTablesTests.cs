using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// The shipped data tables, read through the game's Database classes.
public class DataTablesTests : IDisposable
{
	/// <summary>
	/// The eight dragon-king events, eight ids apart from 7 to 63; every one must be a pre-event of
	/// event 69.
	/// </summary>
	static readonly int[] KingEvents = { 7, 15, 23, 31, 39, 47, 55, 63 };
	readonly PlayerData player = new PlayerData();

	/// <summary>
	/// Each test gets a fresh, initialised player, set as the shared one. The name "tester" is what
	/// a normal event's "yourname" turns into.
	/// </summary>
	public DataTablesTests()
	{
		player.init();
		player.name = "tester";
		UniversalClass.playerData = player;
	}

	public void Dispose()
	{
		// Resets the engine loop and clears the shared player so that no later test sees this
		// test's objects or player.
		EngineLoop.Reset();
		UniversalClass.playerData = null;
	}

	/// <summary>
	/// Expands an id list such as "148-150,118" into 148, 149, 150, 118. A lone number splits into
	/// one part, so it is both ends of its range. Order is kept and duplicates stay. A reversed
	/// range like "5-3" makes Range throw.
	/// </summary>
	static int[] Ids(string ids) => ids.Split(',').SelectMany(r =>
	{
		string[] p = r.Split('-');
		int a = int.Parse(p[0]), b = int.Parse(p[p.Length - 1]);
		return Enumerable.Range(a, b - a + 1);
	}).ToArray();

	[Fact]
	public void TheSpecialEventCheckPassesAsTheGameRunsIt()
	{
		// Anything the check writes to Console.Error is caught here. The empty-string assert below
		// is the pass condition.
		var err = new StringWriter();
		TextWriter old = Console.Error;
		Console.SetError(err);
		try
		{
			new GameObject("DataTest").AddComponent<DataTestManager>();
			EngineLoop.Tick();
		}
		finally { Console.SetError(old); }
		Assert.Equal("", err.ToString());
		Assert.NotEmpty(DatabaseEvent.getSpecialMap());
	}

	[Theory]
	[InlineData("wugong", "1,14,27,40,53,66,10,36,50,60,79,109,148-150,118")]
	[InlineData("effect", "101-115,20,39,44,46")]
	[InlineData("title", "1-145")]
	[InlineData("tutorial", "0-30")]
	[InlineData("location", "1-47")]
	[InlineData("sect", "1-8")]
	[InlineData("tips", "1-9")]
	[InlineData("ending", "1-8")]
	[InlineData("taskGroup", "1-5")]
	[InlineData("lootBox", "20-32")]
	[InlineData("item", "1-33,38-41,52,53,57-62,67,107-122,201,211-218,301-311")]
	[InlineData("npc", "28,2107,2207,2307,2407,2507,2607,2707,2807")]
	[InlineData("normalEvent", "2001-2026,2999")]
	[InlineData("specialEvent", "0,5,13,21,29,37,45,53,61,69,80,115,208,314,410,510,609,710,810,910,1010,1110,1210,1310,1410,1508,1606")]
	public void EachTableLoadsEveryIdTheCodeNames(string table, string ids)
	{
		var holder = new GameObject("tips");
		// The holder is inactive, so the tips control is not started; only GetTipsString is used.
		holder.SetActive(false);
		var tips = holder.AddComponent<LoadingTipsControl>();
		foreach (int id in Ids(ids))
		{
			object row = table switch
			{
				"wugong" => DatabaseWugong.LoadWugongFromIdLevel(id, 0),
				"effect" => DatabaseWugong.LoadWugongEffectFromId(id),
				"title" => DatabaseTitle.LoadTitleJson(id),
				"tutorial" => DatabaseTutorial.LoadTutorialbyId(id, player),
				"location" => DatabaseLocation.LoadLocationFromId(id),
				"sect" => DatabaseMenpai.getMenpaiById(id),
				"tips" => tips.GetTipsString(id) is { Length: > 0 } s ? s : null,
				"ending" => DatabaseLocation.LoadEngingStringFromId(id),
				"taskGroup" => DatabaseTask.LoadTaskGroupFromId(id),
				"lootBox" => DatabaseTask.LoadLootBoxFromId(id),
				"item" => DatabaseItem.LoadItemFromId(id),
				"npc" => DatabaseNPC.LoadNPCFromId(id, 1),
				"normalEvent" => DatabaseEvent.LoadNormalEventJson(id, player),
				_ => DatabaseEvent.getSpecialEventById(id, player),
			};
			// The message names the table and the id that failed.
			Assert.True(row != null, table + " " + id);
		}
	}

	[Fact]
	public void TasksShopsSectsAndStoryLinksNameOnlyRowsThatLoad()
	{
		// The tasks init saves, with their groups and reward boxes; the shop pages init fills.
		Assert.NotEmpty(player.savedTasks);
		foreach (TaskForSave saved in player.savedTasks)
		{
			Task task = DatabaseTask.LoadTaskFromId(saved.id);
			Assert.NotNull(DatabaseTask.LoadTaskGroupFromId(task.group));
			Assert.NotNull(DatabaseTask.LoadLootBoxFromId(task.rewards));
		}
		Assert.All(player.shopItemPage1.Concat(player.shopItemPage2).Concat(player.shopItemPage3), Assert.NotNull);
		// Each sect's place and wugong list.
		foreach (int sect in Ids("1-8"))
		{
			Menpai menpai = DatabaseMenpai.getMenpaiById(sect);
			Assert.NotNull(DatabaseLocation.LoadLocationFromId(menpai.locationId));
			Assert.Equal(11, menpai.wugongIdList.Count);
			Assert.All(menpai.wugongIdList, id => DatabaseWugong.LoadWugongFromId(id));
		}
		// Every story event's chain links, place and fight event.
		DatabaseEvent.initSpecialEventMap(player);
		foreach (int id in DatabaseEvent.getSpecialMap().Keys.ToList())
		{
			Event e = DatabaseEvent.getSpecialEventById(id, player);
			foreach (int link in e.preEventIds.Concat(e.postEventIds))
				Assert.True(DatabaseEvent.getSpecialEventById(link, player) != null, id + " -> " + link);
			Assert.NotNull(DatabaseLocation.LoadLocationFromId(e.locationId));
			// Follows a fight chain until an id of 0 or less. A chain that loops back on itself
			// would never end.
			for (int fight = e.openFightEventId; fight > 0; fight = DatabaseEvent.getFightEventById(fight, player).openFightEventId)
				Assert.True(DatabaseEvent.getFightEventById(fight, player) != null, id + " fight " + fight);
		}
	}

	[Fact]
	public void TheEightDragonKingsAreCountedAsTheyAreBeaten()
	{
		var tasks = new GameObject("TaskManager") { tag = "task_manager" };
		EngineLoop.FillFields(tasks.AddComponent<TaskManager>());
		Event final = DatabaseEvent.getSpecialEventById(69, player);
		for (int i = 0; i < KingEvents.Length; i++)
		{
			Event king = DatabaseEvent.getSpecialEventById(KingEvents[i], player);
			Assert.True(king._hasBattle);
			Assert.Contains(KingEvents[i], final.preEventIds);
			// Each king beaten raises the next king's level by 7.
			Assert.Equal(15 + 7 * i, king.fightNPClevelList[0]);
			// A new event panel for each, as ActivateTrophy works once per shown event.
			var manager = new GameObject("events").AddComponent<GameEventManager>();
			EngineLoop.FillFields(manager);
			EngineLoop.Tick();
			manager.ActivateTrophy(king.trophyList, player, king);
			// Each cleared king is stored as 2107, 2207, … 2807, the same ids the npc row loads.
			Assert.Equal(2007 + 100 * (i + 1), player.clearedKings[i]);
		}
		Assert.Equal(8, player.knownBossList.Count);
		// Task 37 counts the kings beaten, so it reaches 8.
		Assert.Equal(8, player.savedTasks.Find(t => t.id == 37).currentValue);
		Assert.Equal(60, player.knownBossList[7].level);
		Assert.Contains(69, player.possibleSpecialEventIds);
	}

	[Fact]
	public void AFriendEventRewardsFriendshipWithTheFriendItPicks()
	{
		player.knownNPCList.Add(DatabaseNPC.LoadNPCFromId(1, 1));
		Event e = DatabaseEvent.LoadNormalEventJson(2020, player);
		Assert.Contains(e.trophyList, t => t.type == Trophy.T_FRIENDSHIP && t.entryId == 1);
		Assert.Contains(e.trophyList, t => t.type == Trophy.T_BECOME_FRIEND && t.entryId == 1);
	}

	[Fact]
	public void ANormalEventKeepsItsLeftChoicesSuccessText()
	{
		var row = new DatabaseEvent.NormalEventJson { id = 1, displayString = "", conditionFailedDisplayString = "",
			leftChoice = "左", rightChoice = "右", leftSuccessString = "yourname赢了", rightSuccessString = "yourname输了" };
		Assert.Equal("&tester&赢了", DatabaseEvent.parseNormalJsonEventToEvent(row, player).leftSuccessString);
	}

	[Fact]
	public void ARandomPlaceCanBeTheLastOne()
	{
		// Two thousand draws are made so that 47, the highest location id the location row loads,
		// turns up at least once.
		Assert.Contains(Enumerable.Range(0, 2000).Select(i => DatabaseLocation.getRandomLocation().id), id => id == 47);
	}
}
