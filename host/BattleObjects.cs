using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	// The battle that a scene's GameEventManager opens: root "Battle" with BattleController, the
	// hidden battleCanvas with both fighters, the four lanes (player at the bottom, enemy at the top),
	// the skill pad and the result. Call after the GameEventManager's object is made.
	static BattleController BattleObjects()
	{
		GameObject root = Root("Battle", typeof(BattleController));
		var battle = root.GetComponent<BattleController>();
		GameObject canvas = Node(root, "battleCanvas");
		battle.battleCanvas = canvas;
		battle.playerMoveInAnimator = Child<Animator>(canvas, "playerMoveInAnimator");
		battle.enemyMoveInAnimator = Child<Animator>(canvas, "enemyMoveInAnimator");
		battle.playerManager = Child<BattleFightManManager>(battle.playerMoveInAnimator.gameObject, "playerManager");
		battle.enemyManager = Child<BattleFightManManager>(battle.enemyMoveInAnimator.gameObject, "enemyManager");
		battle.uiController = Child<UIController>(canvas, "uiController");
		string[] lanes = { "top", "center", "bottom", "outter" };
		for (int i = 0; i < 4; i++)
		{
			// Lanes 0-2 run straight up 150 apart (skills clash within 100); lane 3 leaves at the
			// bottom and comes back in at the top.
			var holder = Child<PathStopsHolder>(canvas, lanes[i] + "Paths");
			float x = i * 150 - 150;
			holder.pathStops = (i < 3 ? new[] { -400f, 400f } : new[] { -400f, -700f, 700f, 400f })
				.Select((y, n) => BattleNode(holder.gameObject, "stop" + n, x, y).transform).ToArray();
			typeof(BattleController).GetField(lanes[i] + "Paths").SetValue(battle, holder);
			typeof(BattleController).GetField(lanes[i] + "FlyingParent").SetValue(battle, Node(canvas, lanes[i] + "FlyingParent"));
		}
		battle.buttonHolders = Enumerable.Range(0, 9).Select(i => BattleNode(canvas, "pad" + i, 0, -500)).ToArray();
		battle.extraButtonHolder = BattleNode(canvas, "extraButtonHolder", 0, -500);
		Fill(root);

		Under(battle, "battleCanvas", "playerBuffHolder", "enemyBuffHolder", "closeBattleButton", "autoFightButton",
			"quitBattleButton", "cheateWinButton", "fxHolderGameObject", "battleTutorialPanel", "testButton");
		Under(battle, "autoFightButton", "autoFightButtonText");
		Under(battle, "battleTutorialPanel", "tutorialEndButton");
		battle.battleResultText.transform.SetParent(battle.uiController.resultCanvasImage.transform, false);
		Hide(battle, "battleCanvas", "battleTutorialPanel", "cheateWinButton");
		battle.closeBattleButton.onClick.AddPersistentListener(battle.BattleEndButtonFunction);

		// Each floating number prefab holds its own text; the pad button prefab's Button is the one on
		// its root; the skill prefabs clash, so they carry a collider (prefab ids as the wugong data
		// uses them).
		foreach (BattleFightManManager m in new[] { battle.playerManager, battle.enemyManager })
			foreach (string f in new[] { "floatingDamageParentPrefab", "floatingDamageEnemyParentPrefab", "floatingHealParentPrefab" })
				Obj(m, f).GetComponent<FloatingDamageContainer>();
		GameObject pad = Obj(battle, "wugongButtonPrefab");
		var fire = pad.GetComponent<WugongFireButton>();
		Clear(fire, "button");
		fire.button = pad.AddComponent<Button>();
		for (int id = 1; id <= 8; id++)
		{
			GameObject skill = WugongUtils.getFlyingWugongObject(id);
			if (skill.GetComponents<Collider2D>().Length == 0) skill.AddComponent<Collider2D>();
		}
		return battle;
	}

	static GameObject BattleNode(GameObject parent, string name, float x, float y)
	{
		GameObject go = Node(parent, name);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}
}
