/*
 * Runs the main scene: music and notification setup, the stamina-gated button that opens events,
 * floating messages, scene switching, and offline exp for equipped skills. Events wait in
 * UniversalClass.playerData.unCheckedEvents and are handed to gameEventManager.EventTrigger. Start
 * and each resume run UpdateEventStack and UpdateExp. UpdateExp grants exp for the time since the
 * stored neigong exp time and shows the result in the offline reward panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainSceneSystem:MonoBehaviour{
	/// <summary>
	/// Stamina spent per opened event unless skipStamina is true.
	/// </summary>
	private static int eventStaminaCost = 5;
	public GameEventManager gameEventManager;
	public GameObject mainScenePanel;
	public GameObject dialogPanelContainer;
	public GameObject offlineRewardPanel;
	public Text offlineRewardText;
	public Text silverDisplay;
	public Text staminaDisplay;

	public GameObject floatingTextPrefab;
	
	public GameObject playerInfoPanel;

	public GameObject eventsStackRadioObject;
	public Text eventsStackRadioText;
	public Text neigongLevelText;
	public Text qinggongLevelText;
	public Image neigongExpBar;
	public Image qinggongExpBar;

	public GameObject loadingImage;

	public NeiController neigongController;
	public NeiController qinggongController;

	private TaskManager taskManager;

	void Start()
	{
		// Needs an object tagged music_ddol with a BGMController. Main music starts only if it is
		// not already playing.
		GameObject musicDDol = GameObject.FindWithTag("music_ddol");
		BGMController bgmController = musicDDol.GetComponent<BGMController> ();
		if(!bgmController.isPlayingMain) {
			bgmController.PlayMainMusic ();
		}

		taskManager = GameObject.FindWithTag ("task_manager").GetComponent<TaskManager> ();
		IOSNotificationManager.RegisterForNotif ();

		if(UniversalClass.playerData != null && silverDisplay != null) {
			silverDisplay.text = "" + UniversalClass.playerData.silver;
		}

		UpdateEventStack ();
		UpdateExp ();
	}

	void Update()
	{
	}

	void Awake()
	{
	}
	
	/// <summary>
	/// An empty pending queue shows a floating notice. Otherwise the queue goes to the event
	/// manager.
	/// </summary>
	public void TriggerFirstEvent()
	{
		if(UniversalClass.playerData.unCheckedEvents != null && UniversalClass.playerData.unCheckedEvents.Count == 0) {
			StopCoroutine("AddPurcahseFloatingText");
			DisplayFloatingText("尚未遇到任何事件", 0.1f);
		}
		else {
			gameEventManager.EventTrigger(UniversalClass.playerData.unCheckedEvents, UniversalClass.playerData);
		}
	}

	/// <summary>
	/// Uses a separate one-event queue, so pending events stay untouched. firstOutAlready is set
	/// only after EventTrigger returns.
	/// </summary>
	public void TriggerNewPlayerEvent() {
		Queue<Event> events = new Queue<Event>();
		events.Enqueue (DatabaseEvent.MakeFirstGameEvent());
		gameEventManager.EventTrigger (events, UniversalClass.playerData);

		UniversalClass.playerData.firstOutAlready = true;
	}

	IEnumerator autoTick() {
		while(true) {
			yield return new WaitForSeconds(5f);
		}
	}
	
	/// <summary>
	/// Stamina below the cost blocks the click unless skipStamina is true. Example: stamina 12 with
	/// cost 5 becomes 7, and the label shows 7 / staminaMax.
	/// </summary>
	public void ClickOpenButton(Boolean skipStamina)
	{
		if(UniversalClass.playerData.stamina < eventStaminaCost && skipStamina == false) {
			DisplayFloatingText("体力不足", 0.1f);
			return;
		}

		// The first outing always plays the new-player event instead of a random one.
		if (!UniversalClass.playerData.firstOutAlready) {
			TriggerNewPlayerEvent ();
			if(skipStamina == false) {
				UniversalClass.playerData.stamina -= eventStaminaCost;
			}
			staminaDisplay.text = UniversalClass.playerData.stamina + " / " + UniversalClass.playerData.staminaMax;
			return;
		} else {
			// The random event joins any pending events, and the whole queue is triggered below.
			Event eventRandom = RandomControl.getRandomEvent (UniversalClass.playerData);
			UniversalClass.playerData.unCheckedEvents.Enqueue (eventRandom);
		}

		if(skipStamina == false) {
			UniversalClass.playerData.stamina -= eventStaminaCost;
		}

		staminaDisplay.text = UniversalClass.playerData.stamina + " / " + UniversalClass.playerData.staminaMax;

		gameEventManager.EventTrigger (UniversalClass.playerData.unCheckedEvents, UniversalClass.playerData);
	}
	
	public void DisplayFloatingText(String message, float delaySeconds) {
		StartCoroutine(AddPurcahseFloatingText(message, delaySeconds));
	}
	
	/// <summary>
	/// Waits only for delays above 0.5 s, so this class's 0.1 s calls show at once. Over 200 steps
	/// the text rises from y 200 to 399, and both alphas drop 0.005 per step, taking 1 down to 0.
	/// WaitForSeconds resumes no earlier than the next frame, so this lasts at least 200 frames.
	/// </summary>
	public IEnumerator AddPurcahseFloatingText(String message, float delaySeconds) {
		if(delaySeconds > 0.5f) {
			yield return new WaitForSeconds(delaySeconds);
		}
		
		GameObject floatingTextObject = Instantiate (floatingTextPrefab);
		Text floatingText = floatingTextObject.GetComponentInChildren<Text>();
		Image floatingImage = floatingTextObject.GetComponent<Image>();
		floatingText.text = message;
		floatingTextObject.transform.SetParent(gameEventManager.transform);
		floatingTextObject.transform.localPosition = new Vector3 (0, 200, -10);
		floatingTextObject.transform.localScale = new Vector3 (1, 1, 1);
		
		for(int i = 0; i < 200; i ++) {
			floatingTextObject.transform.localPosition = new Vector3 (0, i + 200, -10);
			float newAlpha;
			if(floatingText.color.a > 0) {
				if(floatingImage.color.a > 0) {
					newAlpha = floatingText.color.a - 0.005f;
					floatingText.color = new Color(floatingText.color.r, floatingText.color.g, floatingText.color.b, newAlpha);
					newAlpha = floatingImage.color.a - 0.005f;
					floatingImage.color = new Color(floatingImage.color.r, floatingImage.color.g, floatingImage.color.b, newAlpha);
				}
			}
			yield return new WaitForSeconds(0.004f);
		}
		
		// Detaching takes the object out of the event manager's children at once, since Destroy
		// completes at the end of the frame.
		floatingTextObject.transform.SetParent(null);
		Destroy(floatingTextObject);
	}
	
	public void LoadMainScene() {
		PreloadSceneSetup.LoadMainScene();
	}

	public void LoadStoryScene() {
		PreloadSceneSetup.LoadStoryScene();
	}

	public void LoadPVPScene() {
		PreloadSceneSetup.LoadPVPScene();
	}

	public void LoadShopScene() {
		PreloadSceneSetup.LoadShopScene();
	}

	/// <summary>
	/// The badge shows the pending count and is hidden for an empty or null queue. A head event
	/// with _eventId -4 is triggered at once, without a click.
	/// </summary>
	public void UpdateEventStack() {
		if (UniversalClass.playerData != null) {
			if (UniversalClass.playerData.unCheckedEvents != null && UniversalClass.playerData.unCheckedEvents.Count > 0) {
				eventsStackRadioObject.SetActive (true);
				eventsStackRadioText.text = "" + UniversalClass.playerData.unCheckedEvents.Count;
				if(UniversalClass.playerData.unCheckedEvents.Peek()._eventId == -4) {
					gameEventManager.EventTrigger(UniversalClass.playerData.unCheckedEvents, UniversalClass.playerData);
				}
			}
			else {
				eventsStackRadioObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// pauseStatus false means the app is resuming.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus == false) {
			UpdateEventStack();
			UpdateExp();
		}
	}

	public void UpdateExp() {
		DateTime neigongGetExpTime = UniversalClass.GetLastNeigongExpTime ();
		// A default DateTime means no time is stored yet. The time is set and nothing is granted.
		if (neigongGetExpTime == new DateTime ()) {
			UniversalClass.UpdateLastNeigongExpTime ();
			return;
		}
		String reward = string.Empty;

		DateTime currentDateTime = TimeCheatPrevention.GetDateTimeUTC();

		// The UTC time is converted to local before subtracting.
		double timeDiffSeconds = currentDateTime.ToLocalTime ().Subtract (neigongGetExpTime).TotalSeconds;
		// Below the minimum the stored time stays, so elapsed time keeps accruing. Example: 3600 s
		// at speed 100 gives 3600 * 100 / 400 = 900 exp for neigong and qinggong, and 450 for each
		// pad skill.
		if (timeDiffSeconds > UniversalClass.minNeigongGetExpTimeDifference) {
			int timeDiff = timeDiffSeconds > UniversalClass.maxNeigongGetExpTimeDifference ? UniversalClass.maxNeigongGetExpTimeDifference : (int)timeDiffSeconds;
			int speed = UniversalClass.playerData.speed;
			int exp = timeDiff * speed / 400;

			if (UniversalClass.playerData.equippedNeigong != null) {
				reward += UpdateNeiQingExp (UniversalClass.playerData.equippedNeigong, exp, 0, ColorPicker.tierTextColor [UniversalClass.playerData.equippedNeigong.tier], true);
			}

			if (UniversalClass.playerData.equippedQinggong != null) {
				reward += UpdateNeiQingExp (UniversalClass.playerData.equippedQinggong, exp, 1.5f, ColorPicker.tierTextColor [UniversalClass.playerData.equippedQinggong.tier], false);
			}

			if (UniversalClass.playerData.equippedWugongList.Count > 0) {
				reward += UpdateWugongExp (exp / 2);
			}

			// The panel is shown even when no skill earned a line.
			UniversalClass.UpdateLastNeigongExpTime ();
			DisplayOfflineReward (reward);
		}
	}

	/// <summary>
	/// Returns one line and updates the matching exp bar and, on a level rise, the level label. The
	/// float cast avoids integer division. A level rise is reported ahead of the limited state.
	/// </summary>
	public string UpdateNeiQingExp(Wugong wugong, int exp, float delaySeconds, string colorString, bool isNei) {
		int levelPrevious = wugong.level;
		string reward = string.Empty;
		WugongUtils.levelUpWugong (wugong, exp, UniversalClass.playerData);
		string text = string.Empty;
		(isNei ? neigongExpBar : qinggongExpBar).fillAmount = (float)wugong.exp / WugongUtils.getWugongLevelExp(wugong);
		
		if (levelPrevious < wugong.level) {
			string newLevelName = WugongUtils.getLevelName(wugong.level);
			if(isNei) {
				neigongLevelText.text = newLevelName;
			}
			else {
				qinggongLevelText.text = newLevelName;
			}

			text = ColorPicker.getRichTextWithColor(wugong.name, colorString) + " 修炼至 " + ColorPicker.getRichTextWithColor(newLevelName, ColorPicker.colorLightBlue);
		} else if (wugong.limited) {
			text = ColorPicker.getRichTextWithColor(wugong.name, colorString) + ColorPicker.getRichTextWithColor(" 需突破！", ColorPicker.colorButtonHighlightText);
		} else {
			text = ColorPicker.getRichTextWithColor(wugong.name, colorString) + " 经验提升 " + ColorPicker.getRichTextWithColor(exp.ToString(), ColorPicker.colorQiYellow);
		}
		reward = text + "\n";

		return reward;
	}

	/// <summary>
	/// Every pad skill gets the same exp. Limited is checked first here, so a skill that rose a
	/// level and became limited reports the limit.
	/// </summary>
	public string UpdateWugongExp(int exp) {
		string reward = string.Empty;
		foreach (Wugong wugong in UniversalClass.playerData.equippedWugongList) {
			int levelPrevious = wugong.level;
			WugongUtils.levelUpWugong (wugong, exp, UniversalClass.playerData);
			
			if (wugong.limited) {
				reward += ColorPicker.getRichTextWithColor(wugong.name, ColorPicker.tierTextColor[wugong.tier]) + ColorPicker.getRichTextWithColor(" 需突破！", ColorPicker.colorButtonHighlightText) + "\n";
			} else if (levelPrevious < wugong.level) {
				string nameOfCurrentLevel = WugongUtils.getLevelName(wugong.level);
				reward += ColorPicker.getRichTextWithColor(wugong.name, ColorPicker.tierTextColor[wugong.tier]) + " 修炼至 " + ColorPicker.getRichTextWithColor(nameOfCurrentLevel, ColorPicker.colorLightBlue) + "\n";
			} else {
				reward += ColorPicker.getRichTextWithColor(wugong.name, ColorPicker.tierTextColor[wugong.tier]) + " 经验提升 " + ColorPicker.getRichTextWithColor(exp.ToString(), ColorPicker.colorQiYellow) + "\n";
			}
		}
		
		return reward;
	}

	public void DisplayOfflineReward(string rewardString) {
		string title = "\n";

		// An empty reward becomes a red hint. The text always starts with a blank line.
		if (rewardString == string.Empty) {
			rewardString = ColorPicker.getRichTextWithColor("请在运功界面运行武功，方可离线修炼。", ColorPicker.colorDamageRed);
		}

		title += rewardString;
		offlineRewardText.text = title;
		offlineRewardPanel.SetActive (true);
	}
}
