/*
 * Drives the friends panel. It merges the player's known NPCs and bosses into one list, builds a
 * button row for each, and shows details for the selected NPC, preselecting the first.
 * updateNPCList caches UniversalClass.playerData and must run before the help, fight, gift and
 * support-cost code, all of which read that cache and selectedNPC. The help and fight buttons, and
 * FireFriendEvent, turn the choice into Event objects queued through GameEventManager.
 * previousSupportObj and currentSupportObj track which row's supporting marker to hide and which
 * to show when support changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoaderNPC : MonoBehaviour
{
	public GameObject npcButtonPrefab;
	public GameObject scrollViewPanel;
	public GameObject npcBottomPanelObject;
	public NPCDetailPanelControl npcDetailPanelControl;
	public Image detailHeadImage;
	public Text detailNameText;
	public Image detailLikeImage;
	public Image detailLikeTierImage;
	public Image detailStrImage;
	public Text detailLikeText;
	public Text detailLikeTierText;
	public Text detailStrText;
	public Button supportWugongButton;
	public Text supportWugongFriendCreditText;
	public Button viewButton;
	public Button giftButton;
	public Button fightButton;
	public Button helpButton;
	

	public GameEventManager gameEventManager;
	
	/// <summary>
	/// Rebuilt by each updateNPCList call; row i shows element i.
	/// </summary>
	private List<NPC> allKnownNPC = new List<NPC>();
	private NPC selectedNPC;
	private PlayerData playerData;

	/// <summary>
	/// The marker of the row whose NPC currently supports the player; it is hidden when support
	/// moves.
	/// </summary>
	private GameObject previousSupportObj;
	/// <summary>
	/// The marker of the selected row, shown when the player gains that NPC's support.
	/// </summary>
	private GameObject currentSupportObj;

	private TaskManager taskManager;

	// Use this for initialization
	void Start () 
	{
		// The TaskManager is looked up by tag once; the help handler calls it on every click.
		taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public void updateNPCList()
	{
		playerData = UniversalClass.playerData;

		//merge list
		allKnownNPC = new List<NPC>();
		// Regular NPCs come before bosses, so when any NPC is known it is the one preselected.
		allKnownNPC.AddRange(playerData.knownNPCList);
		allKnownNPC.AddRange(playerData.knownBossList);

		// Listeners are cleared before adding, so repeated rebuilds keep one handler per button.
		helpButton.onClick.RemoveAllListeners();
		helpButton.onClick.AddListener(() =>
		{
			if (selectedNPC != null)
			{
				// There are three outcomes, checked in this order. If the NPC already supports the
				// player, it costs nothing. If credit is below the cost, only a refusal is queued.
				// Otherwise support switches to this NPC and the cost is paid from friendCredit.
				int supportCost = GetSupportCost(selectedNPC.supportWugong);
				Queue<Event> eventQueue = new Queue<Event>();
				// if already frinended, support once
				if (playerData.supportNpc != null && playerData.supportNpc.id == selectedNPC.id)
				{
					eventQueue.Enqueue(GenerateSupportEvent(false, true));
				}
				else if (selectedNPC.friendCredit < supportCost)
				{
					eventQueue.Enqueue(GenerateSupportEvent(false, false));
				}
				else
				{
					playerData.supportNpc = selectedNPC;
					playerData.supportWugong = selectedNPC.supportWugong;
					eventQueue.Enqueue(GenerateSupportEvent(true, false));
					// Example: credit 150 and cost 100 leave 50; with friendship 200 the bar fills
					// to 0.25 and reads "50 / 200".
					selectedNPC.friendCredit -= supportCost;
					int theTier = selectedNPC.friendship / 100 > 9 ? 9 : selectedNPC.friendship / 100;
					detailLikeImage.fillAmount = selectedNPC.friendCredit >= selectedNPC.friendship
						? 1
						: selectedNPC.friendCredit / (float) selectedNPC.friendship;
					detailLikeText.text = string.Empty + selectedNPC.friendCredit + " / " + selectedNPC.friendship;
					
					// This moves the "supporting" marker from the old row to the selected row: the row
					// clicked last, or the first row after the list is rebuilt.
					if (previousSupportObj != null)
					{
						previousSupportObj.SetActive(false);
					}

					if (currentSupportObj != null)
					{
						currentSupportObj.SetActive(true);
						previousSupportObj = currentSupportObj;
					}
				}
				// The task update and the event trigger run for every outcome, refusals included.
				taskManager.UpdateTaskStatus("17,1");
				gameEventManager.EventTrigger(eventQueue, playerData);
			}
		});

		fightButton.onClick.RemoveAllListeners();
		fightButton.onClick.AddListener(() =>
		{
			if (selectedNPC != null)
			{
				Queue<Event> eventQueue = new Queue<Event>();
				eventQueue.Enqueue(GenerateFriendFightEvent());
				gameEventManager.EventTrigger(eventQueue, playerData);
			}
		});

		// remove existing button
		if (playerData == null)
		{
			return;
		}
		foreach (Transform child in gameObject.transform)
		{
			GameObject.Destroy(child.gameObject);
		}

		if (playerData == null)
		{
			return;
		}
		// generate supporting wugong
		if (allKnownNPC.Count > 0)
		{
			supportWugongButton.gameObject.SetActive(true);

			detailNameText.text = allKnownNPC[0].name;
			// The tier is friendship / 100 capped at 9, so 450 gives 4 and 1200 gives 9. It
			// indexes friendShipTitles.
			int theTier = allKnownNPC[0].friendship / 100 > 9 ? 9 : allKnownNPC[0].friendship / 100;

			selectedNPC = allKnownNPC[0];
			
			// The friendship bar tops out at 1000 and the strength bar at 900, so 500 friendship
			// fills half the bar.
			detailLikeTierImage.fillAmount = allKnownNPC[0].friendship > 1000
				? 1
				: allKnownNPC[0].friendship / 1000f;

			int strScore = WugongUtils.GetStrengthScore(allKnownNPC[0], allKnownNPC[0].level);
			detailStrImage.fillAmount = strScore > 900
				? 1
				: strScore / 900f;
			
			detailLikeText.text = string.Empty + allKnownNPC[0].friendCredit + " / " + allKnownNPC[0].friendship;
			detailLikeTierText.text = string.Empty + DataBase.friendShipTitles[theTier];
			// Credit equal to or above friendship shows a full bar, so 0 / 0 never reaches the
			// division.
			detailLikeImage.fillAmount = allKnownNPC[0].friendCredit >= allKnownNPC[0].friendship
				? 1
				: allKnownNPC[0].friendCredit / (float) allKnownNPC[0].friendship;
			
			int strenthScore = WugongUtils.GetStrengthScore(allKnownNPC[0], allKnownNPC[0].level);
			int strength = WugongUtils.getTierFromStrength(strenthScore);
			detailStrText.text = ColorPicker.getRichTextWithColor(DataBase.powerTitle[strength], DataBase.powerTitleColors[strength]);
			LoaderImage.LoadHeadImage(detailHeadImage, allKnownNPC[0].id);
			
			Wugong theWugong = selectedNPC.supportWugong;
			
			PickWugongItemControl controller = supportWugongButton.GetComponent<PickWugongItemControl>();
			// Types below 7 show their current MP in the first name text; other types leave it
			// blank.
			controller.nameText.text = theWugong.type < 7 ? theWugong.GetCurrentMp().ToString() : string.Empty;
			controller.nameText2.text = theWugong.name;
			controller.tierText.text = WugongUtils.getLevelName(theWugong.level);
			
			controller.pathText.gameObject.SetActive(true);
			controller.pathText.text = WugongUtils.getWugongPath(theWugong.path);

			Color tierColor = new Color();
			ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(theWugong.tier), out tierColor);
			controller.borderImage.color = tierColor;

			LoaderImage.LoadWugongImage(controller.iconImage, theWugong.id, theWugong.type, theWugong.tier);

			// The shown cost goes through GetSupportCost, so it matches what the help button
			// charges.
			supportWugongFriendCreditText.text = string.Empty + GetSupportCost(theWugong);
			
			npcDetailPanelControl.Init(allKnownNPC[0]);
		}
		else
		{
			supportWugongButton.gameObject.SetActive(false);
		}

		//generate NPC buttons
		for (int i = 0; i < allKnownNPC.Count; i++)
		{
			GameObject lineObj = Instantiate(npcButtonPrefab);
			lineObj.name = "NPCButton" + i;
			NPCListItemControl controller = lineObj.GetComponent<NPCListItemControl>();
			controller.npc = allKnownNPC[i];
			// The first row belongs to the preselected NPC, so its marker is the one the help
			// button would show.
			if (i == 0)
			{
				currentSupportObj = controller.supportObject;
			}
			controller.npcName.text = allKnownNPC[i].name;
			controller.friendshipFillRing.fillAmount = controller.npc.friendship > 1000
				? 1
				: controller.npc.friendship / 1000f;
			// The row of the NPC that already supports the player shows its marker and becomes
			// previousSupportObj, ready to be hidden when support moves.
			if (playerData.supportNpc != null && playerData.supportNpc.id == controller.npc.id)
			{
				controller.supportObject.SetActive(true);
				previousSupportObj = controller.supportObject;
			}
			else
			{
				controller.supportObject.SetActive(false);
			}
			LoaderImage.LoadHeadImage(controller.npcHeadImage, allKnownNPC[i].id);
			controller.npcHeadImage.color = new Color32(255, 255, 255, 255);
			lineObj.transform.SetParent(gameObject.transform, false);
			lineObj.transform.localScale = Vector3.one;

			Button npcButton = lineObj.GetComponent<Button>();
			npcButton.onClick.RemoveAllListeners();
			// controller is declared inside the loop, so each handler refers to its own row. A
			// click selects that NPC and makes its marker current. It then redraws the detail and
			// support wugong panels by the same rules used for the preselected entry.
			npcButton.onClick.AddListener(() =>
			{
				LoaderImage.LoadHeadImage(detailHeadImage, controller.npc.id);
				selectedNPC = controller.npc;
				currentSupportObj = controller.supportObject;

				detailNameText.text = controller.npc.name;
				int theTier = controller.npc.friendship / 100 > 9 ? 9 : controller.npc.friendship / 100;

				detailLikeTierImage.fillAmount = controller.npc.friendship > 1000
					? 1
					: controller.npc.friendship / 1000f;


				int strScore = WugongUtils.GetStrengthScore(controller.npc, controller.npc.level);
				detailStrImage.fillAmount = strScore > 900
					? 1
					: strScore / 900f;

				detailLikeText.text = string.Empty + controller.npc.friendCredit + " / " + controller.npc.friendship;
				detailLikeTierText.text = string.Empty + DataBase.friendShipTitles[theTier];
				detailLikeImage.fillAmount = controller.npc.friendCredit >= controller.npc.friendship
					? 1
					: controller.npc.friendCredit / (float) controller.npc.friendship;
				
				int strenthScore = WugongUtils.GetStrengthScore(controller.npc, controller.npc.level);
				int strength = WugongUtils.getTierFromStrength(strenthScore);
				detailStrText.text = ColorPicker.getRichTextWithColor(DataBase.powerTitle[strength], DataBase.powerTitleColors[strength]);
				
				LoaderImage.LoadHeadImage(detailHeadImage, controller.npc.id);

				Wugong theWugong = controller.npc.supportWugong;
			
				PickWugongItemControl supportWugongControl = supportWugongButton.GetComponent<PickWugongItemControl>();
				supportWugongControl.nameText.text = theWugong.type < 7 ? theWugong.GetCurrentMp().ToString() : string.Empty;
				supportWugongControl.nameText2.text = theWugong.name;
				supportWugongControl.tierText.text = WugongUtils.getLevelName(theWugong.level);
			
				supportWugongControl.pathText.gameObject.SetActive(true);
				supportWugongControl.pathText.text = WugongUtils.getWugongPath(theWugong.path);

				Color tierColor = new Color();
				ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(theWugong.tier), out tierColor);
				supportWugongControl.borderImage.color = tierColor;

				LoaderImage.LoadWugongImage(supportWugongControl.iconImage, theWugong.id, theWugong.type, theWugong.tier);

				supportWugongFriendCreditText.text = string.Empty + GetSupportCost(theWugong);
				
				npcDetailPanelControl.Init(controller.npc);
			});
		}
		
		// Switching the panel off and on runs OnDisable and OnEnable on its components after the
		// rows are added.
		scrollViewPanel.SetActive(false);
		scrollViewPanel.SetActive(true);
	}

	/// <summary>
	/// Every friend event uses type 5. The display string is the NPC id, "::", then the line, and
	/// NPC ids above 1000 get their own set of lines. The duplicate flag is checked first, so it
	/// takes precedence over isCreditEnough.
	/// </summary>
	private Event GenerateSupportEvent(bool isCreditEnough, bool isDulicateHelp)
	{
		Event supportEvent = new Event();
		supportEvent.type = 5;
		supportEvent._eventName = "好友来信";

		if (isDulicateHelp)
		{
			if (selectedNPC.id > 1000)
			{
				supportEvent._eventDisplayString = selectedNPC.id + "::吾等随时待命，无需多言。";
			}
			else
			{
				supportEvent._eventDisplayString = selectedNPC.id + "::我既已答应帮你，无需多言。";
			}
		}
		else if (isCreditEnough)
		{
			if (selectedNPC.id > 1000)
			{
				supportEvent._eventDisplayString = selectedNPC.id + "::小友需要吾等相助？只需在交战之时心中默念吾名，吾便会成为你的助力。";
			}
			else
			{
				supportEvent._eventDisplayString = selectedNPC.id + "::你既书信求援，我怎有不来之理。";
			}
		}
		else
		{
			if (selectedNPC.id > 1000)
			{
				supportEvent._eventDisplayString = selectedNPC.id + "::吾等虽是咱寄小友识海之内，但身前也算帝王之身，怎容得后辈如此呼来唤去，休要再提。";
			}
			else
			{
				supportEvent._eventDisplayString = selectedNPC.id + "::我尚有要事在身，以后再说";
			}
		}

		return supportEvent;
	}
	
	private Event GenerateFriendFightEvent()
	{
		Event fightEvent = new Event();
		fightEvent.type = 5;
		fightEvent._eventName = "切磋";
		fightEvent.locationId = 37;
		fightEvent._eventDisplayString = selectedNPC.id + "::请赐教";
		
		
		fightEvent._hasBattle = true;
		//for battle event
		fightEvent.fightNPCIdList.Add(selectedNPC.id);
		fightEvent.fightNPClevelList.Add(selectedNPC.level);
		fightEvent.postEventStringSuccess = selectedNPC.id + "::想不到你武功又有精进。与君一战，颇有裨益, 谢过.";
		fightEvent.postEventStringFailure = selectedNPC.id + "::我还没用力，你就倒下了，今日到此为止, 回去再练过吧。";
		
		//trophy
		Trophy levelTrophy = new Trophy();
		levelTrophy.type = 13;
		levelTrophy.entryId = selectedNPC.id;
		// The type-13 trophy's delta falls with level: 5 below 40, 3 below 80, otherwise 2.
		if (selectedNPC.level < 40)
		{
			levelTrophy.deltaValue = 5;
		}
		else if (selectedNPC.level < 80)
		{
			levelTrophy.deltaValue = 3;
		}
		else
		{
			levelTrophy.deltaValue = 2;
		}
		
		// Below level 100 a fight also adds 10 friendship, listed before the level trophy. Level
		// 50 gives +10 friendship and 3; level 120 gives only 2.
		if (selectedNPC.level < 100)
		{
			Trophy friendshipTrophy = new Trophy();
			friendshipTrophy.type = Trophy.T_FRIENDSHIP;
			friendshipTrophy.entryId = selectedNPC.id;
			friendshipTrophy.deltaValue = 10;
			fightEvent.trophyList.Add(friendshipTrophy);
		}

		fightEvent.trophyList.Add(levelTrophy);

		return fightEvent;
	}
	
	/// <summary>
	/// Uses the gift item's exp as the delta for both the T_FRIENDSHIP and the T_BECOME_FRIEND
	/// trophy, so an item with exp 30 adds 30 to each. It reads selectedNPC, which updateNPCList or
	/// a row click sets.
	/// </summary>
	public Event GenerateFriendGiftEvent(Item pickedGiftItem)
	{
		Event chatEvent = new Event();
		chatEvent.type = 5;
		chatEvent._eventName = "好友回信";
		chatEvent.locationId = 37;
		chatEvent._eventDisplayString = selectedNPC.id + "::礼物已收下，多谢。";
		chatEvent._hasBattle = false;
		
		Trophy friendshipTrophy = new Trophy();
		friendshipTrophy.type = Trophy.T_FRIENDSHIP;
		friendshipTrophy.deltaValue = pickedGiftItem.exp;
		friendshipTrophy.entryId = selectedNPC.id;
		chatEvent.trophyList.Add(friendshipTrophy);

		Trophy creditTrophy = new Trophy();
		creditTrophy.type = Trophy.T_BECOME_FRIEND;
		creditTrophy.deltaValue = pickedGiftItem.exp;
		creditTrophy.entryId = selectedNPC.id;
		chatEvent.trophyList.Add(creditTrophy);

		return chatEvent;
	}

	/// <summary>
	/// Redraws the detail bars and titles for selectedNPC from its current stats. It then reloads
	/// the NPC from the database at its current level to refresh its support wugong.
	/// </summary>
	public void UpdateAfterBattle()
	{
		if (selectedNPC == null)
		{
			return;
		}
		int theTier = selectedNPC.friendship / 100 > 9 ? 9 : selectedNPC.friendship / 100;

		detailLikeTierImage.fillAmount = selectedNPC.friendship > 1000
			? 1
			: selectedNPC.friendship / 1000f;

		int strScore = WugongUtils.GetStrengthScore(selectedNPC, selectedNPC.level);
		detailStrImage.fillAmount = strScore > 900
			? 1
			: strScore / 900f;

		detailLikeText.text = string.Empty + selectedNPC.friendCredit + " / " + selectedNPC.friendship;
		detailLikeTierText.text = string.Empty + DataBase.friendShipTitles[theTier];
		detailLikeImage.fillAmount = selectedNPC.friendCredit >= selectedNPC.friendship
			? 1
			: selectedNPC.friendCredit / (float) selectedNPC.friendship;

		int strenthScore = WugongUtils.GetStrengthScore(selectedNPC, selectedNPC.level);
		int strength = WugongUtils.getTierFromStrength(strenthScore);
		detailStrText.text = ColorPicker.getRichTextWithColor(DataBase.powerTitle[strength], DataBase.powerTitleColors[strength]);
		
		// If the reloaded NPC has no support wugong, the support panel keeps showing the previous
		// one.
		NPC updatedNPC = DatabaseNPC.LoadNPCFromId(selectedNPC.id, selectedNPC.level);
		selectedNPC.supportWugong = updatedNPC.supportWugong;

		if (selectedNPC.supportWugong == null)
		{
			return;
		}
			
		PickWugongItemControl supportWugongControl = supportWugongButton.GetComponent<PickWugongItemControl>();
		supportWugongControl.nameText.text = selectedNPC.supportWugong.type < 7 ? selectedNPC.supportWugong.GetCurrentMp().ToString() : string.Empty;
		supportWugongControl.nameText2.text = selectedNPC.supportWugong.name;
		supportWugongControl.tierText.text = WugongUtils.getLevelName(selectedNPC.supportWugong.level);
			
		supportWugongControl.pathText.gameObject.SetActive(true);
		supportWugongControl.pathText.text = WugongUtils.getWugongPath(selectedNPC.supportWugong.path);

		Color tierColor = new Color();
		ColorUtility.TryParseHtmlString(ColorPicker.getColorFromTier(selectedNPC.supportWugong.tier), out tierColor);
		supportWugongControl.borderImage.color = tierColor;

		LoaderImage.LoadWugongImage(supportWugongControl.iconImage, selectedNPC.supportWugong.id, selectedNPC.supportWugong.type, selectedNPC.supportWugong.tier);

		supportWugongFriendCreditText.text = string.Empty + GetSupportCost(selectedNPC.supportWugong);
	}

	/// <summary>
	/// Halves the cost with integer division when the player has no current menpai and has betrayed
	/// none, so 75 becomes 37.
	/// </summary>
	int GetSupportCost(Wugong wugong)
	{
		int cost = WugongUtils.GetWugongSupportCost(wugong);
		return playerData.currentMenpai == null && playerData.betrayedMenpai.Count == 0 ? cost / 2 : cost;
	}

	/// <summary>
	/// Wraps a single prepared event, such as one from GenerateFriendGiftEvent, in a queue for
	/// GameEventManager.
	/// </summary>
	public void FireFriendEvent(Event generatedEvent)
	{
		Queue<Event> eventQueue = new Queue<Event>();
		eventQueue.Enqueue(generatedEvent);
		gameEventManager.EventTrigger(eventQueue, playerData);
	}
}
