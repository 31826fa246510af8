/*
 * Builds the story screen's friends, sect, endings and tomb kings panels under the canvas that
 * StoryScene passes in. Loaders and panes are created by hand first, then Fill gives their scripts
 * placeholder objects. Under and Hide then move those placeholders into their panels and hide
 * them; this must come after Fill, because it reads the filled fields. Canvas buttons open each
 * panel. When a TutorialControl tagged tutorial_control exists, tutorial triggers and chained
 * steps are attached to those buttons and panels.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class SceneTable
{
	// Friends, sects, endings and the tomb kings sit on the story screen: its TutorialControl (scene
	// type 2) holds the friends and sect buttons, and tutorials 18 to 25 are theirs. Each opens from a
	// button of the canvas; the friends and sect buttons show from the first opening of the side stories.
	static partial void StorySceneSocial(GameObject canvas)
	{
		// GameEvents must already be a root object, which StoryScene creates before calling here.
		var gem = GameObject.Find("GameEvents").GetComponent<GameEventManager>();
		// Removes the placeholders filled for these two fields; the real loader and sect panel are
		// assigned back at 226 and 227.
		Clear(gem, "loaderNPC", "menpaiInsidePanelControl");

		// friends is the pane that holds everything else; bottom is its detail strip.
		GameObject friends = SocialPane(canvas, "friendsPanel"), bottom = SocialPane(friends, "npcBottomPanel");
		var npcs = Child<LoaderNPC>(SocialPane(friends, "scrollViewPanel"), "npcList");
		// The list's scroll view is the pane that the list sits in.
		npcs.scrollViewPanel = npcs.transform.parent.gameObject;
		npcs.npcBottomPanelObject = bottom;
		npcs.npcDetailPanelControl = Child<NPCDetailPanelControl>(friends, "npcDetailPanel");
		var friendGifts = Child<LoaderGift>(friends, "giftPanel");

		GameObject sects = SocialPane(canvas, "menpaiPanel"), pick = SocialPane(sects, "menpaiPickPanel");
		var sect = sects.AddComponent<MenpaiPanelControl>();
		var picker = Child<LoaderMenpai>(pick, "menpaiList");
		var inside = Child<MenpaiInsidePanelControl>(sects, "menpaiInsidePanel");
		sect.menpaiPickPanelObj = pick;
		sect.menpaiInsidePanelObj = inside.gameObject;
		inside.loaderGift = Child<LoaderGift>(inside.gameObject, "giftPanel");
		inside.giftPanel = inside.loaderGift.gameObject;
		// Eleven skill entries named menpaiWugongs0 to menpaiWugongs10, each made clickable; Array
		// also stores the array in the field through reflection.
		Array<WugongListItemControl>(inside, "menpaiWugongs", 11).ToList().ForEach(w => w.gameObject.AddComponent<Button>());
		Array<MenpaiNpcButtonControl>(inside, "npcButtonControls", 6).ToList().ForEach(n => n.button = n.gameObject.AddComponent<Button>());
		// Ten waypoint panes for the buttons and ten for the progress marks, each an Image child.
		inside.buttonWayPoints = Enumerable.Range(0, 10).Select(i => SocialPane(inside.gameObject, "buttonWayPoint" + i)).ToArray();
		inside.progressWayPoints = Enumerable.Range(0, 10).Select(i => SocialPane(inside.gameObject, "progressWayPoint" + i)).ToArray();
		// Each progress waypoint gets a name text and a reputation text.
		foreach (GameObject point in inside.progressWayPoints)
		{
			Child<Text>(point, "name");
			Child<Text>(point, "reput");
		}

		var endings = Child<LoaderEndings>(canvas, "endingsPanel");
		var kings = Child<LoaderDragonEnhanceText>(canvas, "kingsPanel");
		// The Under and Hide calls below read fields that only exist once these objects are
		// filled.
		Fill(friends, sects, endings.gameObject, kings.gameObject);
		gem.loaderNPC = npcs;
		gem.menpaiInsidePanelControl = inside;

		Under(npcs, "npcBottomPanelObject", "detailHeadImage", "detailNameText", "detailLikeImage", "detailLikeTierImage", "detailStrImage",
			"detailLikeText", "detailLikeTierText", "detailStrText", "supportWugongButton", "supportWugongFriendCreditText", "viewButton",
			"giftButton", "fightButton", "helpButton");
		Hide(npcs, "npcDetailPanelControl");
		// Only the sect's gift list belongs to a sect panel; plain assignment, unlike Clear,
		// leaves any placeholder object in the scene.
		friendGifts.menpaiInsidePanelControl = null;
		foreach (LoaderGift gifts in new[] { friendGifts, inside.loaderGift })
		{
			Under(gifts, "detailPanelObj", "detailItemName", "detailItemType", "detailItemDescription", "detailItemImageParent");
			Hide(gifts, "detailPanelObj");
			// Both gift lists stay hidden until something opens them; the friends' list opens from
			// giftButton at 241.
			gifts.gameObject.SetActive(false);
		}
		// This listener is added at run time only, unlike the persistent one that OpenButton adds.
		npcs.viewButton.onClick.AddListener(() => npcs.npcDetailPanelControl.gameObject.SetActive(true));
		OpenButton(npcs.giftButton, friendGifts.gameObject, friendGifts.updateListContent);

		// The sect list's panel is pick itself, which is not a field, so Under cannot be used
		// here.
		foreach (string f in new[] { "confirmJoinMenpaiPanelObj", "restText", "audioSource" }) Obj(picker, f).transform.SetParent(pick.transform, false);
		Under(picker, "confirmJoinMenpaiPanelObj", "confirmTextTitle", "confirmJoinButton");
		Hide(picker, "confirmJoinMenpaiPanelObj");
		// The skill indicator: a frame with the skill type's icon inside.
		GameObject indicator = Obj(picker, "wugongIndicatorPrefab");
		indicator.AddComponent<Image>();
		Child<Image>(indicator, "icon");
		Under(inside, "menpaiNpcActionWindow", "actionWindowHeadImage", "actionWindowBorderImage", "actionWindowNameText",
			"actionWindowHintText1", "actionWindowHintText2", "actionButton1", "actionButton2");
		Under(inside, "confirmBetrayPanel", "betrayText1", "betrayText1_0", "betrayText2", "betrayConfirmButton");
		Hide(inside, "menpaiNpcActionWindow", "confirmBetrayPanel");
		Under(endings, "detailPanel", "detailTitle", "detailContent", "detailImage");
		Hide(endings, "detailPanel");

		// The null-conditional lets scenes without a tagged TutorialControl skip the tutorial
		// wiring at 266.
		var guide = GameObject.FindWithTag("tutorial_control")?.GetComponent<TutorialControl>();
		Button[] buttons =
		{
			SocialOpener(canvas, "friends", "好友", friends, npcs.updateNPCList),
			SocialOpener(canvas, "menpai", "门派", sects, sect.InitMenpaiPanel),
			SocialOpener(canvas, "endings", "结局", endings.gameObject, endings.UpdateEndings),
			SocialOpener(canvas, "kings", "王陵", kings.gameObject, kings.UpdateContentList),
			npcs.giftButton,
		};
		if (guide == null) return;
		// The placeholders go before the fields point at the real friends and sect buttons.
		Clear(guide, "friendsButton", "menpaiButton");
		guide.friendsButton = buttons[0].gameObject;
		guide.menpaiButton = buttons[1].gameObject;
		// These ids pair with buttons 2 to 4: endings get 18, kings 22 and the gift button 20.
		int[] ids = { 18, 22, 20 };
		for (int i = 0; i < ids.Length; i++)
		{
			var step = buttons[i + 2].gameObject.AddComponent<MainTutorialTrigger>();
			step.tutorialId = ids[i];
			step.displayTutorial = true;
		}
		inside.gameObject.AddComponent<PageTutorialTrigger>().tutorialId = 24;
		inside.confirmBetrayPanel.AddComponent<PageTutorialTrigger>().tutorialId = 25;
		// The chain of the story screen goes on, one step a tap, each with the id that the button it
		// reveals hides on: the dungeons' button reveals friends, and friends the sect.
		TutorialStep(guide.duplicateButton.GetComponent<Button>(), 19, guide.friendsButton);
		TutorialStep(buttons[0], 23, guide.menpaiButton);
	}

	/// <summary>
	/// A pane is a child object carrying an Image.
	/// </summary>
	static GameObject SocialPane(GameObject parent, string name) => Child<Image>(parent, name).gameObject;

	// A labelled button of the canvas that shows a hidden panel and loads what it lists.
	static Button SocialOpener(GameObject canvas, string name, string label, GameObject panel, UnityAction load)
	{
		var button = Child<Button>(canvas, name + "Button");
		Child<Text>(button.gameObject, "label").text = label;
		// The panel starts hidden, so only the button at 293 shows it.
		panel.SetActive(false);
		OpenButton(button, panel, load);
		return button;
	}
}
