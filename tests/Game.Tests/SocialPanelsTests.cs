using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// Friends, sects, endings and the tomb kings on the story screen, as a user reaches them: the
// friends and sect buttons show once the main and side story lists have been opened.
public class SocialPanelsTests
{
	const string Modal = "GameEvents/modalPanelObject";
	const string Friends = "StoryCanvas/friendsPanel/";
	const string Bottom = Friends + "npcBottomPanel/";
	const string Pick = "StoryCanvas/menpaiPanel/menpaiPickPanel/";
	const string Inside = "StoryCanvas/menpaiPanel/menpaiInsidePanel/";
	const string Action = Inside + "menpaiNpcActionWindow/";

	// A new player taps the story screen's chain: 主线, 支线, then, once the first dungeon fight is
	// open and the screen is entered again, 秘境 and 好友; each tap's tutorial text into seen.
	static PlayerData Enter(TestGame game, List<string> seen = null)
	{
		PlayerData player = game.EnterScene("StoryScene");
		// Waiting event 3001 opens the first dungeon fight. The dungeon entry only appears on the
		// next load of the scene, hence the reload.
		player.waitingFightEventIds.Add(3001);
		Tap(game, seen, "mainStoryButton", "bookStoryButton");
		EngineLoop.LoadScene("StoryScene");
		// The short wait lets the reloaded scene start before its buttons are clicked.
		game.Run("wait 0.1");
		Tap(game, seen, "dungeonEntry/dungeonButton", "friendsButton");
		return player;
	}

	static void Tap(TestGame game, List<string> seen, params string[] buttons)
	{
		foreach (string button in buttons)
		{
			game.Run("click StoryCanvas/" + button);
			// seen may be null. The tip is read before it is dismissed, and dismissing it lets the
			// next click reach its button.
			seen?.Add(Line(game, "TutorialControl/tutorialPanel/tutorialText"));
			game.Run("click TutorialControl/tutorialPanel/confirmButton");
		}
	}

	static NPC Friend(PlayerData player, int id, int level, int friendship, int credit, bool boss = false)
	{
		NPC npc = DatabaseNPC.LoadNPCFromId(id, level);
		npc.friendship = friendship;
		npc.friendCredit = credit;
		(boss ? player.knownBossList : player.knownNPCList).Add(npc);
		return npc;
	}

	// Taps through the dialog that opened (each page typed out, then its rewards) until it closes
	// or its battle starts; the lines it showed.
	static string Talk(TestGame game)
	{
		string seen = "";
		// The first page opens only after a delay.
		game.Run("wait 3");
		// The loop reads at most 20 pages, so a dialog that never closes still ends it. A started
		// battle also stops it.
		for (int i = 0; i < 20 && Active(game, Modal) && !Active(game, "Battle/battleCanvas"); i++)
		{
			// Eight seconds lets each page finish typing before its lines are read.
			game.Run("wait 8");
			seen += string.Join("\n", game.Show().Split('\n').Where(l => l.StartsWith(Modal))) + "\n";
			// A page with rewards must be closed through trophyPanel's own button.
			game.Run("click " + Modal + (Active(game, Modal + "/trophyPanel") ? "/trophyPanel/closeTrophyButton" : "/confirmButton"));
		}
		return seen;
	}

	/// <summary>
	/// This uses activeInHierarchy, so a path under a hidden parent counts as hidden.
	/// </summary>
	static bool Active(TestGame game, string path) => game.Host.Find(path).activeInHierarchy;

	// The battle fought on auto to its end, then its closing dialog.
	static string Fight(TestGame game)
	{
		// Sixty seconds lets the auto battle reach its end.
		game.Run("click Battle/battleCanvas/autoFightButton", "wait 60");
		string result = string.Join("\n", game.Show().Split('\n').Where(l => l.Contains("battleResultText") || l.Contains("hpText")));
		return result + "\n" + game.Run("click Battle/battleCanvas/closeBattleButton") + Talk(game);
	}

	/// <summary>
	/// Returns null when no line has the path, which is how absent text is asserted.
	/// </summary>
	static string Line(TestGame game, string path) => game.Show().Split('\n').FirstOrDefault(l => l.StartsWith(path + ": "))?.Substring(path.Length + 2);

	static void Join(TestGame game, PlayerData player, int sect)
	{
		// The sect must be discovered to be listed; it is then the first entry.
		player.discoveredMenpai.Add(sect);
		game.Run("click StoryCanvas/menpaiButton", "click " + Pick + "menpaiList/menpaiObj0", "click " + Pick + "confirmJoinMenpaiPanelObj/confirmJoinButton");
	}

	[Fact]
	public void FriendsListShowsKnownNpcsAndBossesWithTheirDetail()
	{
		using var game = new TestGame();
		var seen = new List<string>();
		PlayerData player = Enter(game, seen);
		// Each tap's tip introduces the button it unlocks: 主线 leads to 支线, 支线 to 秘境, 秘境 to
		// friends, and friends to 门派.
		Assert.Equal(new[] { "<color=#ff0000>支线</color>记载各路故事，不同选择通往不同结局。", "<color=#ff0000>秘境</color>可反复挑战，通关可得丰厚奖励。",
			"结交江湖人物，好感提升后可请其助战。", "加入已发现的<color=#ff0000>门派</color>，学习本门武功。" }, seen);
		// Once shown, the buttons stay when the screen is entered again, and no step shows twice.
		EngineLoop.LoadScene("StoryScene");
		game.Run("wait 0.1");
		game.Run("click StoryCanvas/mainStoryButton", "click StoryCanvas/bookStoryButton", "click StoryCanvas/dungeonEntry/dungeonButton",
			"click StoryCanvas/friendsButton");
		Assert.False(Active(game, "TutorialControl/tutorialPanel"));
		Assert.True(Active(game, "StoryCanvas/menpaiButton"));
		Friend(player, 1, 1, 457, 100);
		Friend(player, 2107, 25, 50, 50, true);
		game.Run("click StoryCanvas/friendsButton");
		Assert.Equal("王掌柜", Line(game, Friends + "scrollViewPanel/npcList/NPCButton0/npcName"));
		Assert.Equal("椒图", Line(game, Friends + "scrollViewPanel/npcList/NPCButton1/npcName"));
		// Shown as credit / friendship.
		Assert.Equal("100 / 457", Line(game, Bottom + "detailLikeText"));
		Assert.Equal(DataBase.friendShipTitles[4], Line(game, Bottom + "detailLikeTierText"));
		Assert.Equal("罗汉拳", Line(game, Bottom + "supportWugongButton/nameText2"));
		// This is the skill's cost of 20, halved because no sect has been joined.
		Assert.Equal("10", Line(game, Bottom + "supportWugongFriendCreditText"));
		game.Run("click " + Friends + "scrollViewPanel/npcList/NPCButton1", "click " + Bottom + "viewButton");
		Assert.Equal("椒图", Line(game, Bottom + "detailNameText"));
		Assert.Equal("50 / 50", Line(game, Bottom + "detailLikeText"));
		Assert.Equal("椒图", Line(game, Friends + "npcDetailPanel/npcNameText"));
		// The description holds escaped newlines, which are unescaped before the check.
		Assert.StartsWith("人物简介: \n", Line(game, Friends + "npcDetailPanel/npcDescriptionText").Replace("\\n", "\n"));
		Assert.Contains("气血:", Line(game, Friends + "npcDetailPanel/npcHpText"));
	}

	[Fact]
	public void AskingForSupportSpendsFriendCredit()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		NPC friend = Friend(player, 1, 1, 300, 200);
		game.Run("click StoryCanvas/friendsButton", "click " + Bottom + "helpButton");
		Assert.Contains("你既书信求援，我怎有不来之理。", Talk(game));
		Assert.Equal(1, player.supportNpc.id);
		Assert.Equal(2, player.supportWugong.id);
		// 200 less the halved cost of 10.
		Assert.Equal(190, friend.friendCredit);
		Assert.Equal("190 / 300", Line(game, Bottom + "detailLikeText"));
	}

	[Fact]
	public void FriendCreditRules()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		NPC poor = Friend(player, 1, 1, 300, 19);
		NPC smith = Friend(player, 3, 1, 300, 29);
		NPC king = Friend(player, 2107, 1, 50, 10, true);
		game.Run("click StoryCanvas/friendsButton");
		// Without a sect the skill's cost of 20 is halved, so credit 19 is enough; asking again costs nothing.
		game.Run("click " + Bottom + "helpButton");
		Assert.Contains("我怎有不来之理", Talk(game));
		Assert.Equal(9, poor.friendCredit);
		game.Run("click " + Bottom + "helpButton");
		// Asking the friend who already helps charges nothing.
		Assert.Contains("我既已答应帮你，无需多言。", Talk(game));
		Assert.Equal(9, poor.friendCredit);
		// A king whose skill costs 40 (20 halved) refuses on credit 10, in a king's words.
		game.Run("click " + Friends + "scrollViewPanel/npcList/NPCButton2", "click " + Bottom + "helpButton");
		Assert.Contains("休要再提", Talk(game));
		Assert.Equal(10, king.friendCredit);
		// Having betrayed a sect, the full cost (30) is due.
		player.betrayedMenpai.Add(3);
		game.Run("click " + Friends + "scrollViewPanel/npcList/NPCButton1", "click " + Bottom + "helpButton");
		Assert.Contains("我尚有要事在身，以后再说", Talk(game));
		Assert.Equal(29, smith.friendCredit);
		// The refused friend does not replace the current helper.
		Assert.Equal(1, player.supportNpc.id);
	}

	[Fact]
	public void SparringWithAFriendRaisesTheListedFriendshipAndLevel()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		NPC friend = Friend(player, 1, 1, 300, 200);
		player.betrayedMenpai.Add(3); // the reloaded skill's full cost shows
		foreach (Wugong w in player.wugongList.Take(4)) { w.level = 20; player.equippedWugongList.Add(w); }
		// The pad holds the ids of the equipped skills in the same order.
		for (int i = 0; i < 4; i++) player.wugongPadEquipped[i] = player.equippedWugongList[i].id;
		game.Run("click StoryCanvas/friendsButton", "click " + Bottom + "fightButton");
		Assert.Contains("请赐教", Talk(game));
		string end = Fight(game);
		Assert.Contains("胜", end);
		Assert.Contains("想不到你武功又有精进", end);
		// The win lifts the friend from level 1 to 6. Credit and friendship each rise by 10: 200
		// to 210, and 300 to 310.
		Assert.Equal(6, friend.level);
		Assert.Equal("210 / 310", Line(game, Bottom + "detailLikeText"));
		// The skill, reloaded at the new level, costs 21 in full.
		Assert.Equal("21", Line(game, Bottom + "supportWugongFriendCreditText"));
	}

	[Fact]
	public void GivingAFriendAGift()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		NPC friend = Friend(player, 1, 1, 300, 200);
		player.AddItem(DatabaseItem.LoadItemFromId(110), 2);
		player.AddItem(DatabaseItem.LoadItemFromId(28), 1);
		game.Run("click StoryCanvas/friendsButton", "click " + Bottom + "giftButton", "click " + Friends + "giftPanel/listContent/ItemButton0");
		// The panel lists only gifts, so item 28 is left out.
		Assert.Null(Line(game, Friends + "giftPanel/listContent/ItemButton1/itemName"));
		Assert.Equal("礼品", Line(game, Friends + "giftPanel/detailPanelObj/detailItemType"));
		game.Run("click " + Friends + "giftPanel/confirmButton");
		Assert.False(Active(game, Friends + "giftPanel"));
		Assert.Contains("礼物已收下，多谢。", Talk(game));
		// A gift adds 10 friendship and 20 credit, and uses up one of the two.
		Assert.Equal((310, 220), (friend.friendship, friend.friendCredit));
		Assert.Equal(1, player.storageItemList.Find(i => i.id == 110).number);
	}

	[Fact]
	public void PickingASectFollowsTheGenderRulesAndJoins()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		player.discoveredMenpai.AddRange(new[] { 2, 6 });
		game.Run("click StoryCanvas/menpaiButton");
		Assert.Equal("尚有 6 个门派未被发现", Line(game, Pick + "restText"));
		Assert.Equal("少林寺", Line(game, Pick + "menpaiList/menpaiObj0/menpaiName"));
		game.Run("click " + Pick + "menpaiList/menpaiObj0");
		// 少林寺 refuses the player as first entered. With genderF false, 古墓派 refuses instead and 少林寺
		// accepts.
		Assert.Equal("你与 少林寺 性别不和", Line(game, Pick + "confirmJoinMenpaiPanelObj/confirmTextTitle"));
		Assert.False(Active(game, Pick + "confirmJoinMenpaiPanelObj/confirmJoinButton"));
		player.genderF = false;
		game.Run("click " + Pick + "menpaiList/menpaiObj1");
		Assert.Equal("你与 古墓派 性别不和", Line(game, Pick + "confirmJoinMenpaiPanelObj/confirmTextTitle"));
		game.Run("click " + Pick + "menpaiList/menpaiObj0", "click " + Pick + "confirmJoinMenpaiPanelObj/confirmJoinButton");
		// Joining starts reputation at 0.
		Assert.Equal((2, "少林", 0), (player.menPaiIndex, player.menPaiName, player.menPaiRep));
		Assert.Equal("少林寺", Line(game, Inside + "menpaiNameText"));
		Assert.Equal("今日剩余切磋次数:5", Line(game, Inside + "menpaiFightLeftText"));
		Assert.Equal("少林长老", Line(game, Inside + "npcButtonControls1/nameText"));
	}

	[Fact]
	public void TheReputationBarMarksTheSkillWaypoints()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		Join(game, player, 1);
		player.menPaiRep = 3000;
		game.Run("click StoryCanvas/menpaiButton");
		var inside = game.Host.Find(Inside.TrimEnd('/')).GetComponent<MenpaiInsidePanelControl>();
		Assert.Equal("门派声望: 3000", Line(game, Inside + "menpaiReputText"));
		// At 3000 the bar is a quarter full. Waypoint 3 marks 3000 at x −320, and waypoint 0 sits
		// at −570.
		Assert.Equal(0.25f, inside.menpaiReputFillImage.fillAmount);
		Assert.Equal("3000", Line(game, Inside + "progressWayPoint3/reput"));
		Assert.Equal(-320f, inside.progressWayPoints[3].transform.localPosition.x);
		Assert.Equal(-570f, inside.progressWayPoints[0].transform.localPosition.x);
		// Waypoint 3, which has been reached, is colored apart from waypoint 4, which has not.
		Assert.NotEqual(inside.progressWayPoints[3].GetComponent<UnityEngine.UI.Image>().color, inside.progressWayPoints[4].GetComponent<UnityEngine.UI.Image>().color);
		Assert.Equal("华山剑法", Line(game, Inside + "menpaiWugongs0/wugongName"));
	}

	// One NPC's special action: its button, then the action window's second button.
	static string Act(TestGame game, int slot)
	{
		game.Run("click " + Inside + "npcButtonControls" + slot, "click " + Action + "actionButton2");
		return Talk(game);
	}

	[Fact]
	public void SectActionsKeepTheirDailyLimits()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		Join(game, player, 1);
		game.Run("click " + Inside + "npcButtonControls2");
		Assert.Equal("传功", Line(game, Action + "actionButton2"));
		Assert.Equal("学习门派新武功", Line(game, Action + "actionWindowHintText2"));
		// The first 传功 teaches the sect's first skill; the second is refused for aptitude.
		Assert.Contains("习得武功:<color=#31f033>华山剑法</color>", Act(game, 2));
		Assert.Contains("你资质尚浅", Act(game, 2));
		// Adding every other sect skill leaves the teacher nothing to give. Type 7 goes to
		// neigongList, type 8 to qinggongList, and the rest to wugongList.
		foreach (int id in player.currentMenpai.wugongIdList.Skip(1))
		{
			Wugong w = DatabaseWugong.LoadWugongFromId(id);
			(w.type == 7 ? player.neigongList : w.type == 8 ? player.qinggongList : player.wugongList).Add(w);
		}
		Assert.Contains("我已没什么可以教你的了", Act(game, 2));
		// Slot 3's lesson is given once a day.
		Assert.Contains("正好指点你几手", Act(game, 3));
		Assert.Contains("明日再来找我吧", Act(game, 3));
		Assert.Contains("小事一桩，交给我了！", Act(game, 5));
		int rep = player.menPaiRep;
		// The errand pays 50, 100 or 150 reputation, once a day.
		Assert.Contains(rep, new[] { 50, 100, 150 });
		Assert.Contains("如果明天你也有空那再说吧", Act(game, 5));
		Assert.Equal(rep, player.menPaiRep);
		Assert.Equal("门派声望: " + rep, Line(game, Inside + "menpaiReputText"));
		// The spar count: the last one of the day, then none.
		PlayerPrefs.SetInt("MENPAI_FIGHT_LEFT", 1);
		game.Run("click " + Inside + "npcButtonControls5", "click " + Action + "actionButton1");
		Assert.Equal("今日剩余挑战次数:0", Line(game, Inside + "menpaiFightLeftText"));
		Assert.Contains("这是要与我比划比划吗", Talk(game));
		Fight(game);
		game.Run("click " + Action + "actionButton1");
		Assert.Contains("若要再行比试，便明日再来吧", Talk(game));
		// A new day refills them all.
		string yesterday = DateTime.Now.AddDays(-1).ToBinary().ToString();
		// Fight counts and NPC actions keep their own date keys, and both go back a day.
		PlayerPrefs.SetString("MENPAI_LAST_DATE", yesterday);
		PlayerPrefs.SetString("menpai_action_date", yesterday);
		game.Run("click StoryCanvas/menpaiButton");
		Assert.Equal("今日剩余挑战次数:5", Line(game, Inside + "menpaiFightLeftText"));
		Assert.Contains("小事一桩", Act(game, 5));
	}

	[Fact]
	public void HandingTheSectAGiftOncePerDay()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		Join(game, player, 1);
		player.AddItem(DatabaseItem.LoadItemFromId(110), 2);
		game.Run("click " + Inside + "npcButtonControls4", "click " + Action + "actionButton2", "click " + Inside + "giftPanel/listContent/ItemButton0",
			"click " + Inside + "giftPanel/confirmButton");
		Assert.Contains("这礼物我就暂代师父收下了", Talk(game));
		// A gift raises reputation by 100 and uses one of the two items. A second gift the same
		// day is refused and keeps its item.
		Assert.Equal(100, player.menPaiRep);
		Assert.Equal(1, player.storageItemList.Find(i => i.id == 110).number);
		game.Run("click " + Action + "actionButton2", "click " + Inside + "giftPanel/listContent/ItemButton0", "click " + Inside + "giftPanel/confirmButton");
		Assert.Contains("改日再来吧", Talk(game));
		Assert.Equal(100, player.menPaiRep);
		Assert.Equal(1, player.storageItemList.Find(i => i.id == 110).number);
	}

	[Fact]
	public void LeavingASectLosesItsSkillsButBeatingTheMasterKeepsThem()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		Join(game, player, 1);
		Act(game, 2);
		Assert.Contains(player.wugongList, w => w.id == 41);
		// Betraying through slot 1 loses skill 41 and reopens the pick list.
		game.Run("click " + Inside + "npcButtonControls1", "click " + Action + "actionButton2", "click " + Inside + "confirmBetrayPanel/betrayConfirmButton");
		Assert.Null(player.currentMenpai);
		Assert.DoesNotContain(player.wugongList, w => w.id == 41);
		Assert.True(Active(game, Pick + "menpaiList/menpaiObj0"));

		game.Run("click " + Pick + "menpaiList/menpaiObj0", "click " + Pick + "confirmJoinMenpaiPanelObj/confirmJoinButton");
		Act(game, 2);
		game.Run("click " + Inside + "npcButtonControls0", "click " + Action + "actionButton2");
		// Here the master's action offers no betray confirm.
		Assert.False(Active(game, Inside + "confirmBetrayPanel/betrayConfirmButton"));
		// With reputation 10001, level-100 skills and high stats, the master offers the confirm
		// and a fight. Winning it leaves the sect, records it as betrayed and keeps skill 41.
		player.menPaiRep = 10001;
		foreach (Wugong w in player.wugongList.Take(4)) { w.level = 100; player.equippedWugongList.Add(w); }
		for (int i = 0; i < 4; i++) player.wugongPadEquipped[i] = player.equippedWugongList[i].id;
		player.bili = player.gengu = player.qili = 1000;
		player.quanzhang = player.zhitui = player.daofa = player.jianfa = 3000;
		game.Run("click " + Inside + "npcButtonControls0", "click " + Action + "actionButton2", "click " + Inside + "confirmBetrayPanel/betrayConfirmButton");
		Assert.Contains("你可得先过了为师这关", Talk(game));
		string end = Fight(game);
		Assert.True(end.Contains("胜"), end);
		Assert.Null(player.currentMenpai);
		Assert.Contains(1, player.betrayedMenpai);
		Assert.Contains(player.wugongList, w => w.id == 41);
		Assert.True(Active(game, Pick + "menpaiList/menpaiObj0"));
	}

	[Fact]
	public void EndingsGalleryShowsClearedEndingsAndTheirDetail()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		// Ending 208 is the second entry. Uncleared ones read 未知结局 plus a number counted from 1.
		player.clearedSpecialEventList.Add(208);
		game.Run("click StoryCanvas/endingsButton");
		Assert.Equal("未知结局1", Line(game, "StoryCanvas/endingsPanel/listContent/endingObj0/titleText"));
		Assert.Equal(DataBase.endingNames[1], Line(game, "StoryCanvas/endingsPanel/listContent/endingObj1/titleText"));
		Assert.Equal("未知结局16", Line(game, "StoryCanvas/endingsPanel/listContent/endingObj15/titleText"));
		game.Run("click StoryCanvas/endingsPanel/listContent/endingObj1/edButton");
		Assert.Equal(DataBase.endingNames[1], Line(game, "StoryCanvas/endingsPanel/detailPanel/detailTitle"));
		Assert.StartsWith("江湖笑", Line(game, "StoryCanvas/endingsPanel/detailPanel/detailContent"));
		game.Run("click StoryCanvas/endingsPanel/listContent/endingObj0/edButton");
		Assert.Equal("未知结局", Line(game, "StoryCanvas/endingsPanel/detailPanel/detailTitle"));
		// An uncleared ending shows no content line at all.
		Assert.Null(Line(game, "StoryCanvas/endingsPanel/detailPanel/detailContent"));
	}

	[Fact]
	public void TombKingsListOneLinePerClearedKing()
	{
		using var game = new TestGame();
		PlayerData player = Enter(game);
		// Kings 2107 and 2307 give dragonNames 0 and 2, one line each in that order. With two
		// cleared, difficulty reads 2.
		player.clearedKings.AddRange(new[] { 2107, 2307 });
		game.Run("click StoryCanvas/kingsButton");
		Assert.Equal("获取龙魂数量: 2", Line(game, "StoryCanvas/kingsPanel/dragonBallCountText"));
		Assert.Equal("当前王陵难度: 2", Line(game, "StoryCanvas/kingsPanel/dragonEnhanceLevelText"));
		string[] lines = game.Show().Split('\n').Where(l => l.StartsWith("StoryCanvas/kingsPanel/contentListTransform/")).ToArray();
		Assert.Equal(2, lines.Length);
		Assert.Contains("龙魂-" + DataBase.dragonNames[0], lines[0]);
		Assert.Contains("龙魂-" + DataBase.dragonNames[2], lines[1]);
	}
}
