using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	// The duel screen (论剑): the spinner, the round's scores, the reward boxes, the leaderboard
	// (武林志, open on entry with the strength board, whose cache the opponent pick reads), gift codes,
	// the event dialog and the battle canvas. Difficulty buttons, TryRedeemReward and Reborn are
	// wired in the scene file: reach them with `call PVPCanvas GetOpponent N` and the like.
	static void PVPScene()
	{
		GameObject canvas = Root("PVPCanvas", typeof(PVPSceneSystem), typeof(PVPNetwork));
		GameObject events = Root("GameEvents", typeof(GameEventManager));
		GameObject tasks = Root("TaskManager", "task_manager", typeof(TaskManager));
		GameObject battle = Root("Battle", typeof(BattleController));
		var pvp = canvas.GetComponent<PVPSceneSystem>();
		var reward = Child<PVPRewardControl>(canvas, "pvpRewardPanel");
		pvp.pvpRewardPanel = reward.rewardPanel = reward.gameObject;
		pvp.silverDisplay = reward.silverDisplay = Child<Text>(canvas, "silverDisplay");
		var board = Child<LeaderBoardManager>(canvas, "leaderBoard");
		board.gameObject.AddComponent<BoardNetwork>();
		board.gameObject.AddComponent<LoginNetwork>();
		Array<Button>(board, "boardButtons", 3);
		var gift = Child<GiftRedeemControl>(canvas, "giftRedeem");
		PVPBattle(battle.GetComponent<BattleController>());
		Fill(canvas, events, tasks, battle);

		var gem = events.GetComponent<GameEventManager>();
		Clear(gem, "menpaiInsidePanelControl", "loaderNPC", "loaderMainStoryButtons", "loaderBookStoryButtons", "loaderDungeonButtons");
		Under(gem, "modalPanelObject", "eventString", "confirmButton", "choicePanel", "trophyPanel", "imageLeft", "imageRight");
		Under(gem, "choicePanel", "leftButton", "rightButton", "leftChoiceText", "rightChoiceText");
		Under(gem, "trophyPanel", "trophyText", "closeTrophyButton");
		Under(gem, "locationPanel", "locationTypeText", "locationNameText", "locationAreaText");
		Hide(gem, "modalPanelObject", "locationPanel", "choicePanel", "trophyPanel");

		Under(pvp, "spinnerPanel", "spinnerNameParent", "spinnerHeadImage", "spinnerRankName", "spinnerStartFight", "playerStatusText", "enemyStatusText");
		Under(pvp, "spinnerNameParent", "spinnerName");
		Under(pvp, "resultPanel", "winText", "resultScoreText", "resultStreakObj", "resultSessionIndexText", "resultSumScoreText",
			"resultHighScoreIndicatorText", "resultConfirmButton");
		Under(pvp, "resultStreakObj", "resultStreakText");
		Hide(pvp, "spinnerPanel", "resultPanel");
		pvp.resultConfirmButton.onClick.AddListener(() => pvp.resultPanel.SetActive(false));
		Hide(reward, "shineObject");
		reward.gameObject.SetActive(false);

		Under(board, "loadingPanel", "loadingText");
		Under(gift, "loadingPanel", "loadingText");
		Hide(gift, "loadingPanel", "activateErrorText");
	}

	// The battle canvas as a scene holds it: both fighters, the skill pad and the four lanes (top,
	// center, bottom, outer) from the player's side to the enemy's.
	static void PVPBattle(BattleController bc)
	{
		GameObject Empty(Transform parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go;
		}
		GameObject canvas = bc.battleCanvas = Empty(bc.transform, "battleCanvas");
		bc.playerManager = Child<BattleFightManManager>(canvas, "playerManager");
		bc.enemyManager = Child<BattleFightManManager>(canvas, "enemyManager");
		bc.uiController = Child<UIController>(canvas, "uiController");
		string[] lanes = { "top", "center", "bottom", "outter" };
		for (int i = 0; i < 4; i++)
		{
			var holder = Child<PathStopsHolder>(canvas, lanes[i] + "Paths");
			holder.pathStops = new Transform[3];
			for (int s = 0; s < 3; s++)
			{
				holder.pathStops[s] = Empty(holder.transform, "stop" + s).transform;
				holder.pathStops[s].localPosition = new Vector3(400 * s - 400, 300 * i + 400 * s - 800, 0);
			}
			typeof(BattleController).GetField(lanes[i] + "Paths").SetValue(bc, holder);
			typeof(BattleController).GetField(lanes[i] + "FlyingParent").SetValue(bc, Empty(canvas.transform, lanes[i] + "FlyingParent"));
		}
		bc.buttonHolders = Enumerable.Range(0, 9).Select(i => Empty(canvas.transform, "buttonHolder" + i)).ToArray();
		Fill(bc.gameObject);
		Under(bc, "battleCanvas", "closeBattleButton", "autoFightButton", "quitBattleButton", "cheateWinButton", "battleResultText", "extraButtonHolder",
			"playerBuffHolder", "enemyBuffHolder", "playerMoveInAnimator", "enemyMoveInAnimator", "fxHolderGameObject", "battleTutorialPanel");
		Under(bc, "autoFightButton", "autoFightButtonText");
		Hide(bc, "battleCanvas", "cheateWinButton", "battleTutorialPanel");
		bc.closeBattleButton.onClick.AddListener(bc.BattleEndButtonFunction);
	}
}
