using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	// The duel screen (论剑): the spinner, the round's scores, the reward boxes, the leaderboard
	// (武林志, open on entry with the strength board, whose cache the opponent pick reads), gift codes,
	// the event dialog and the battle canvas, and the buttons the scene file wires to PVPSceneSystem:
	// one a difficulty (GetOpponent 0..3), the reward redemption and the rebirth.
	static void PVPScene()
	{
		GameObject canvas = Root("PVPCanvas", typeof(PVPSceneSystem), typeof(PVPNetwork));
		GameObject events = Root("GameEvents", typeof(GameEventManager));
		GameObject tasks = Root("TaskManager", "task_manager", typeof(TaskManager));
		BattleObjects();
		var pvp = canvas.GetComponent<PVPSceneSystem>();
		var reward = Child<PVPRewardControl>(canvas, "pvpRewardPanel");
		pvp.pvpRewardPanel = reward.rewardPanel = reward.gameObject;
		pvp.silverDisplay = reward.silverDisplay = Child<Text>(canvas, "silverDisplay");
		var board = Child<LeaderBoardManager>(canvas, "leaderBoard");
		board.gameObject.AddComponent<BoardNetwork>();
		board.gameObject.AddComponent<LoginNetwork>();
		Array<Button>(board, "boardButtons", 3);
		var gift = Child<GiftRedeemControl>(canvas, "giftRedeem");
		Fill(canvas, events, tasks);

		var gem = events.GetComponent<GameEventManager>();
		Clear(gem, "menpaiInsidePanelControl", "loaderNPC", "loaderMainStoryButtons", "loaderBookStoryButtons", "loaderDungeonButtons");
		EventDialog(gem);

		Under(pvp, "spinnerPanel", "spinnerNameParent", "spinnerHeadImage", "spinnerRankName", "spinnerStartFight", "playerStatusText", "enemyStatusText");
		Under(pvp, "spinnerNameParent", "spinnerName");
		Under(pvp, "resultPanel", "winText", "resultScoreText", "resultStreakObj", "resultSessionIndexText", "resultSumScoreText",
			"resultHighScoreIndicatorText", "resultConfirmButton");
		Under(pvp, "resultStreakObj", "resultStreakText");
		Hide(pvp, "spinnerPanel", "resultPanel");
		pvp.resultConfirmButton.onClick.AddPersistentListener(() => pvp.resultPanel.SetActive(false));
		for (int i = 0; i < 4; i++)
		{
			int difficulty = i;
			Child<Button>(canvas, "difficultyButton" + i).onClick.AddPersistentListener(() => pvp.GetOpponent(difficulty));
		}
		Child<Button>(canvas, "redeemRewardButton").onClick.AddPersistentListener(pvp.TryRedeemReward);
		Child<Button>(canvas, "rebornButton").onClick.AddPersistentListener(pvp.Reborn);
		Hide(reward, "shineObject");
		reward.gameObject.SetActive(false);

		Under(board, "loadingPanel", "loadingText");
		Under(gift, "loadingPanel", "loadingText");
		Hide(gift, "loadingPanel", "activateErrorText");
	}
}
