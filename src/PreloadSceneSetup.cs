/*
 * Loads and saves the shared player record, then at startup and each time the app regains focus
 * turns the real time that has passed into game progress. DealWithTimeDifference measures the
 * seconds since the time stored in PlayerPrefs and passes them to setUpBackHomeStatus. That method
 * counts down the stay-home or travel timer, queues random events and work summaries, and moves
 * the player between home and away through the SetupPlayerWhen methods. StaminaTimeDifference
 * refills stamina from its own timestamp. On losing focus the record is written to disk, the time
 * is stored, and notifications are scheduled; all of this works on UniversalClass.playerData.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class PreloadSceneSetup : MonoBehaviour {

	/*****************Write Char Attribute******************/
	private double timeDifference; //time difference between last time and now

	/// <summary>
	/// Base seconds per queued event at travelSpeed 10; setUpBackHomeStatus scales it as 900 * 10 /
	/// travelSpeed, so speed 20 gives 450 seconds.
	/// </summary>
	private static int AverageSingleEventInterval = 900;
	/// <summary>
	/// Bounds for UnityEngine.Random.Range with ints, so stay time is 300 to 899 seconds.
	/// </summary>
	private static int stayHomeMin = 300; 
	private static int stayHomeMax = 900;
	/// <summary>
	/// Travel bounds before speed scaling in GenerateNextTravelTime.
	/// </summary>
	private static int travelMin = 600;
	private static int travelMax = 1200; 
	/// <summary>
	/// Cap on seconds counted toward work income, so pay stops growing past this many seconds.
	/// </summary>
	private static long workTimeMax = 28800; 

	/// <summary>
	/// Most events of type 0 or 1 that may wait unchecked in the queue; new batches are trimmed to
	/// stay within it.
	/// </summary>
	private static long eventLimit = 7;
	/*****************Write Char Attribute******************/

	public PreloadManager preloadManager; 

	//UniversalClass is just for cross scenes use. NEVER store specific item or data if can be stored locally.
	//Only store by needed. DONT WASTE MEMORY.
	void Awake () {
		// Load must come first, because Init and both time methods read UniversalClass.playerData.
		Load ();
		Init ();
	}

	/// <summary>
	/// Applies elapsed time to travel state and stamina; it is run again from OnApplicationFocus
	/// when focus returns.
	/// </summary>
	public void Init() {
		if (!UniversalClass.playerData.firstInitFinished) {
			UniversalClass.playerData.firstInitFinished = true;
		}
		// Travel state is updated before stamina; the two use separate stored timestamps.
		DealWithTimeDifference ();
		StaminaTimeDifference ();
	}

	void Update() {
	}

	/// <summary>
	/// Writes the whole player record with BinaryFormatter, replacing any earlier save file; a
	/// default record is created first if none exists, so a file is always written.
	/// </summary>
	public void Save() {
		if (UniversalClass.playerData == null) {
			UniversalClass.playerData = new PlayerData ();
			UniversalClass.playerData.init ();
		}
		Debug.Log ("Save name " + UniversalClass.playerData.name);
		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = File.Create (Application.persistentDataPath + "/savedPlayerData.gd");
		bf.Serialize (file, UniversalClass.playerData);
		file.Close ();
	}

	/// <summary>
	/// Chooses the player record: an in-memory record whose name has not been given is kept as it
	/// is; otherwise the save file is read if present, and a fresh initialised record is made if
	/// not.
	/// </summary>
	public void Load() {
		if (UniversalClass.playerData != null && !UniversalClass.playerData.nameGiven) {
		} else if (File.Exists (Application.persistentDataPath + "/savedPlayerData.gd")) {
			BinaryFormatter bf = new BinaryFormatter ();
			FileStream file = File.Open (Application.persistentDataPath + "/savedPlayerData.gd", FileMode.Open);
			// The finally block closes the stream even when deserialization throws; the exception
			// still propagates to Awake.
			try {
				UniversalClass.playerData = (PlayerData)bf.Deserialize (file);
			} finally {
				file.Close ();
			}
		} else {
			UniversalClass.playerData = new PlayerData ();
			UniversalClass.playerData.init ();
		}

		// preloadManager is optional; the version calls run only when it is assigned in the scene.
		if (preloadManager != null) {
			preloadManager.UpdateClientVersion ();
			preloadManager.ConfirmVersion ();
		}
	}

	//Callback when focus status changed.
	//DEMO: this function used for saving the app data
	private void OnApplicationFocus(bool focusStatus) {
		// Losing focus saves progress, stores the current time for the next elapsed-time count,
		// and schedules notifications; gaining focus cancels them and applies the time spent away.
		if (focusStatus == false) {
			Save ();
			PlayerPrefs.SetString ("timeString", TimeCheatPrevention.GetDateTimeUTC ().ToLocalTime ().ToBinary ().ToString ());
			UniversalClass.UpdateLastStaminaUpTime ();
			// Earlier notifications are cancelled first so each focus loss leaves only the ones
			// scheduled below.
			NotificationManager.CancelAll ();
			if (UniversalClass.playerData != null && UniversalClass.playerData.name != string.Empty) {
				// At home the notice fires when stayTimeLeft runs out; away it fires when
				// travelTimeLeft runs out.
				if (UniversalClass.playerData.atHome) {
					NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(UniversalClass.playerData.stayTimeLeft), "旅行江湖", UniversalClass.playerData.name + "出门了~", new Color(0, 0.6f, 1), NotificationIcon.Heart);
				} else {
					NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(UniversalClass.playerData.travelTimeLeft), "旅行江湖", UniversalClass.playerData.name + "回来了~", new Color(0, 0.6f, 1), NotificationIcon.Heart);
				}
				if (UniversalClass.playerData.stamina < UniversalClass.playerData.staminaMax) {
					// Seconds until full stamina, one StaminaUpCircle per missing point plus one:
					// with staminaMax 10, stamina 7 and a circle of 300 this is (10 - 7 + 1) * 300
					// = 1200.
					int recoverTime = (UniversalClass.playerData.staminaMax - UniversalClass.playerData.stamina + 1) * UniversalClass.StaminaUpCircle;
					NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(recoverTime), "旅行江湖", "精力完全回复了~", new Color(0, 0.6f, 1), NotificationIcon.Heart);

				}
			}
		} else {
			NotificationManager.CancelAll ();
			// Elapsed time is applied again here, since the app may have been in the background
			// for a long time.
			DealWithTimeDifference ();
			StaminaTimeDifference ();
		}
	}

	//Change between scenes
	public static void LoadStoryScene() {
		// Each loader returns early when its scene is already active, so the scene is not
		// reloaded; Single mode unloads the other open scenes.
		if (SceneManager.GetActiveScene ().name.Equals ("StoryScene"))
			return;
		SceneManager.LoadScene ("StoryScene", LoadSceneMode.Single);
	}
	public static void LoadMainScene() { 
		if (SceneManager.GetActiveScene ().name.Equals ("MainScene"))
			return;
		SceneManager.LoadScene ("MainScene", LoadSceneMode.Single);
	}
	public static void LoadPVPScene() { 
		if (SceneManager.GetActiveScene ().name.Equals ("PVPScene"))
			return;
		SceneManager.LoadScene ("PVPScene", LoadSceneMode.Single);
	}
	public static void LoadShopScene() {
		if (SceneManager.GetActiveScene ().name.Equals ("ShopScene"))
			return;
		SceneManager.LoadScene ("ShopScene", LoadSceneMode.Single);
	}
	public static void LoadSettingScene() { 
		if (SceneManager.GetActiveScene ().name.Equals ("SettingScene"))
			return;
		SceneManager.LoadScene ("SettingScene", LoadSceneMode.Single);
	}
	public static void LoadPreloadScene() { 
		if (SceneManager.GetActiveScene ().name.Equals ("_PreloadScene"))
			return;
		SceneManager.LoadScene ("_PreloadScene", LoadSceneMode.Single);
	}


	/// <summary>
	/// Advances the travel state by dif seconds. When a timer runs out, the overshoot past zero
	/// decides the path: more than one event interval queues a batch of random events and then
	/// chooses home or away at random, while a shorter overshoot just switches to the other state.
	/// travelSpeed must be nonzero, because it divides the interval.
	/// </summary>
	public void   setUpBackHomeStatus(PlayerData playerData, double dif) {
		int singleIntervalAbsoluteTime = AverageSingleEventInterval * 10 / playerData.travelSpeed;
		if (playerData.atHome) {
			Debug.Log ("at home");
			// Before the first outing the stay timer is not reduced; only a travel time is
			// prepared.
			if (!playerData.firstOutAlready) {
				playerData.travelTimeLeft = GenerateNextTravelTime (playerData);
				return;
			}
			Debug.Log ("dif int64:" + Convert.ToInt64 (dif));
			Debug.Log ("stay left origin:" + playerData.stayTimeLeft);
			playerData.stayTimeLeft -= Convert.ToInt64 (dif);
			Debug.Log ("stay left:" + playerData.stayTimeLeft);
			// stayTimeLeft below zero holds the overshoot, which serves as the seconds worked.
			if (playerData.stayTimeLeft <= 0) {
				if (0 - playerData.stayTimeLeft > singleIntervalAbsoluteTime) {
					// One event per full interval of overshoot, capped at eventLimit: an overshoot
					// of 2000 with a 900-second interval gives 2.
					long elapsedIntervals = (0 - playerData.stayTimeLeft) / singleIntervalAbsoluteTime;
					if (elapsedIntervals > eventLimit)
						elapsedIntervals = eventLimit;
					int realEventNumber = GetRealEventNumber (playerData.unCheckedEvents);
					if (realEventNumber < eventLimit) {
						// Fills only the room left under the limit: with 6 real events queued and
						// 3 intervals elapsed, 6 + 3 > 7, so 7 - 6 = 1 event is added.
						long generateEventCount = realEventNumber + elapsedIntervals <= eventLimit ? elapsedIntervals : eventLimit - realEventNumber;
						for (int i = 0; i < generateEventCount; i++) {
							playerData.unCheckedEvents.Enqueue (RandomControl.getRandomEvent(playerData));
						}
					}
					// Random.value above 0.5 sends the player home, otherwise out again, with
					// roughly equal odds.
					playerData.atHome = UnityEngine.Random.value > 0.5f;
					if (playerData.atHome) {
						playerData.firstOutAlready = true;
						Event ev = new Event ();
						ev._eventId = -3;
						// Contains uses Event's own equality to compare against this probe with id
						// -3; a back-home summary is queued only when no match is found.
						if (!playerData.unCheckedEvents.Contains (ev)) {
							int[] result = getPowerUp (playerData);
							// Income here counts only the overshoot, since workTime is not
							// accumulated while at home.
							int income = getWorkIncome (playerData, 0 - playerData.stayTimeLeft);
							string resultString = getWorkResultString (playerData, income, result);
							// The power-up array is passed in reordered, as work subtype, stat
							// gain, then wu xing gain.
							playerData.unCheckedEvents.Enqueue (DatabaseEvent.MakeBackHomeEvent (resultString, income, result [2], result [0], result [1]));
						}
						playerData.travelTimeLeft = 0;
						// The new stay period starts fresh, and the overshoot beyond the last
						// interval is dropped.
						playerData.stayTimeLeft = UnityEngine.Random.Range (stayHomeMin, stayHomeMax);
						Debug.Log ("stay left after change:" + playerData.stayTimeLeft);
						SetupPlayerWhenBackHome ();
					} else {
						playerData.firstOutAlready = true;
						Event ev = new Event ();
						ev._eventId = -1;
						if (!playerData.unCheckedEvents.Contains (ev)) {
							int[] result = getPowerUp (playerData);
							int income = getWorkIncome (playerData, 0 - playerData.stayTimeLeft);
							string resultString = getWorkResultString (playerData, income, result);
							playerData.unCheckedEvents.Enqueue (DatabaseEvent.MakeBackOutHomeEvent (resultString, income, result [2], result [0], result [1]));
						}
						// Uses the -1 back-out event and SetupPlayerWhenBackOutHome, which
						// re-equips and restarts the travel timer at once.
						playerData.travelTimeLeft = GenerateNextTravelTime (playerData);
						playerData.stayTimeLeft = 0;
						Debug.Log ("stay left after change:" + playerData.stayTimeLeft);
						SetupPlayerWhenBackOutHome ();
					}
				} else {
					// A short overshoot means the player simply leaves home: the overshoot carries
					// over as workTime and no event is queued.
					playerData.firstOutAlready = true;
					playerData.atHome = false;
					Event ev = new Event ();
					ev._eventId = -2;
					playerData.workTime = 0 - playerData.stayTimeLeft;
					playerData.stayTimeLeft = 0;
					playerData.travelTimeLeft = GenerateNextTravelTime (playerData);
					Debug.Log ("stay left after change:" + playerData.stayTimeLeft);
					SetupPlayerWhenOutHome ();
				}
			}
		} else {
			Debug.Log ("outside");
			// While away, the travel timer counts down, and the time passed adds to workTime until
			// it runs out.
			playerData.travelTimeLeft -= Convert.ToInt64 (dif);
			Debug.Log ("travel left:" + playerData.travelTimeLeft);
			if (playerData.travelTimeLeft <= 0) {
				// Same batching rule as at home, but income below also counts workTime already
				// spent on the road.
				if (0 - playerData.travelTimeLeft > singleIntervalAbsoluteTime) {
					long elapsedIntervals = (0 - playerData.travelTimeLeft) / singleIntervalAbsoluteTime;
					if (elapsedIntervals > eventLimit)
						elapsedIntervals = eventLimit;
					Debug.Log ("number:" + elapsedIntervals);
					int realEventNumber = GetRealEventNumber (playerData.unCheckedEvents);
					if (realEventNumber < eventLimit) {
						long generateEventCount = realEventNumber + elapsedIntervals <= eventLimit ? elapsedIntervals : eventLimit - realEventNumber;
						for (int i = 0; i < generateEventCount; i++) {
							playerData.unCheckedEvents.Enqueue (RandomControl.getRandomEvent(playerData));
						}
					}
					playerData.atHome = UnityEngine.Random.value > 0.5f;
					if (playerData.atHome) {
						Event ev = new Event ();
						ev._eventId = -3;
						if (!playerData.unCheckedEvents.Contains (ev)) {
							int[] result = getPowerUp (playerData);
							// Work seconds are the overshoot plus workTime gathered on earlier
							// checks; getWorkIncome caps the total at workTimeMax.
							int income = getWorkIncome (playerData, 0 - playerData.travelTimeLeft + playerData.workTime);
							string resultString = getWorkResultString (playerData, income, result);
							playerData.unCheckedEvents.Enqueue (DatabaseEvent.MakeBackHomeEvent (resultString, income, result [2], result [0], result [1]));
						}
						playerData.travelTimeLeft = 0;
						playerData.stayTimeLeft = UnityEngine.Random.Range (stayHomeMin, stayHomeMax);
						SetupPlayerWhenBackHome ();
					} else {
						Event ev = new Event ();
						ev._eventId = -1;
						if (!playerData.unCheckedEvents.Contains (ev)) {
							int[] result = getPowerUp (playerData);
							int income = getWorkIncome (playerData, 0 - playerData.travelTimeLeft + playerData.workTime);
							string resultString = getWorkResultString (playerData, income, result);
							playerData.unCheckedEvents.Enqueue (DatabaseEvent.MakeBackOutHomeEvent (resultString, income, result [2], result [0], result [1]));
						}
						playerData.stayTimeLeft = 0;
						playerData.travelTimeLeft = GenerateNextTravelTime (playerData);
						SetupPlayerWhenBackOutHome ();
					}
				} else {
					// A short overshoot always brings the player home, with a summary and, if room
					// remains under eventLimit, one random event.
					playerData.atHome = true;
					Event ev = new Event ();
					ev._eventId = -3;
					if (!playerData.unCheckedEvents.Contains (ev)) {
						int[] result = getPowerUp (playerData);
						int income = getWorkIncome (playerData, 0 - playerData.travelTimeLeft + playerData.workTime);
						string resultString = getWorkResultString (playerData, income, result);
						playerData.unCheckedEvents.Enqueue (DatabaseEvent.MakeBackHomeEvent (resultString, income, result [2], result [0], result [1]));
					}
					if (GetRealEventNumber (playerData.unCheckedEvents) < eventLimit) 
						playerData.unCheckedEvents.Enqueue (RandomControl.getRandomEvent(playerData));
					playerData.stayTimeLeft = UnityEngine.Random.Range (stayHomeMin, stayHomeMax);
					playerData.travelTimeLeft = 0;
					SetupPlayerWhenBackHome ();
				}
			} else {
				// The trip is not over yet, so the seconds are stored as work time for the income
				// paid when it ends.
				playerData.workTime += Convert.ToInt64 (dif);
			}
		}
	}

	/// <summary>
	/// Equips the reserved gear when leaving home. The distance item is only filled when the slot
	/// is empty; other slots are replaced only by non-null reserved items, and the work item only
	/// when its type is 6.
	/// </summary>
	public void SetupPlayerWhenOutHome() {
		if (UniversalClass.playerData.equippedDistanceItem == null) 
			UniversalClass.playerData.equippedDistanceItem = UniversalClass.playerData.reservedDistanceItem;
		if (UniversalClass.playerData.reservedArmorItem1 != null)
			UniversalClass.playerData.equippedArmorItem1 = UniversalClass.playerData.reservedArmorItem1;
		if (UniversalClass.playerData.reservedArmorItem2 != null)
			UniversalClass.playerData.equippedArmorItem2 = UniversalClass.playerData.reservedArmorItem2;
		if (UniversalClass.playerData.reservedWeaponItem != null)
			UniversalClass.playerData.equippedWeaponItem = UniversalClass.playerData.reservedWeaponItem;
		if (UniversalClass.playerData.reservedSpecialItem != null)
			UniversalClass.playerData.equippedSpecialItem = UniversalClass.playerData.reservedSpecialItem;
		if (UniversalClass.playerData.reservedWorkItem != null && UniversalClass.playerData.reservedWorkItem.type == 6)
			UniversalClass.playerData.equippedWorkItem = UniversalClass.playerData.reservedWorkItem;

		// Takes the smaller of silver and reservedMoney: with 50 silver and 80 reserved, all 50
		// move to pocketMoney and silver drops to 0.
		int actualMoneyTaken = UniversalClass.playerData.silver >= UniversalClass.playerData.reservedMoney ? UniversalClass.playerData.reservedMoney : UniversalClass.playerData.silver;
		UniversalClass.playerData.silver = UniversalClass.playerData.silver - actualMoneyTaken;
		UniversalClass.playerData.pocketMoney = actualMoneyTaken;
	}

	/// <summary>
	/// Returns unspent pocket money to silver and clears the work time for the next trip.
	/// </summary>
	public void SetupPlayerWhenBackHome() {
		UniversalClass.playerData.workTime = 0;
		UniversalClass.playerData.silver = UniversalClass.playerData.silver + UniversalClass.playerData.pocketMoney;
		UniversalClass.playerData.pocketMoney = 0;
	}

	/// <summary>
	/// Going straight back out: the distance slot is always overwritten, even with null, and pocket
	/// money is returned before the new amount is taken, so the cap uses the full balance.
	/// </summary>
	public void SetupPlayerWhenBackOutHome() {
		UniversalClass.playerData.workTime = 0;
		UniversalClass.playerData.equippedDistanceItem = UniversalClass.playerData.reservedDistanceItem;
		if (UniversalClass.playerData.reservedArmorItem1 != null)
			UniversalClass.playerData.equippedArmorItem1 = UniversalClass.playerData.reservedArmorItem1;
		if (UniversalClass.playerData.reservedArmorItem2 != null)
			UniversalClass.playerData.equippedArmorItem2 = UniversalClass.playerData.reservedArmorItem2;
		if (UniversalClass.playerData.reservedWeaponItem != null)
			UniversalClass.playerData.equippedWeaponItem = UniversalClass.playerData.reservedWeaponItem;
		if (UniversalClass.playerData.reservedSpecialItem != null)
			UniversalClass.playerData.equippedSpecialItem = UniversalClass.playerData.reservedSpecialItem;
		if (UniversalClass.playerData.reservedWorkItem != null && UniversalClass.playerData.reservedWorkItem.type == 6)
			UniversalClass.playerData.equippedWorkItem = UniversalClass.playerData.reservedWorkItem;
		UniversalClass.playerData.silver = UniversalClass.playerData.silver + UniversalClass.playerData.pocketMoney;
		int actualMoneyTaken = UniversalClass.playerData.silver >= UniversalClass.playerData.reservedMoney ? UniversalClass.playerData.reservedMoney : UniversalClass.playerData.silver;
		UniversalClass.playerData.silver = UniversalClass.playerData.silver - actualMoneyTaken;
		UniversalClass.playerData.pocketMoney = actualMoneyTaken;
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound: at travelSpeed 10 this gives 600 to 1199
	/// seconds, and at 20 it gives 300 to 599.
	/// </summary>
	public static int GenerateNextTravelTime(PlayerData playerData) {
		int nextTravelTime = UnityEngine.Random.Range (travelMin * 10 / playerData.travelSpeed, travelMax * 10/ playerData.travelSpeed);

		return nextTravelTime;
	}

	/// <summary>
	/// Income is the tool's exp, or 5 without a tool, plus factor times capped seconds over 10000:
	/// with factor 100 and 3600 seconds this gives 5 + 36 = 41.
	/// </summary>
	public static int getWorkIncome(PlayerData playerData, long workTime) {
		int incomeFactor = getWorkIncomeFactor (playerData);
		int workItemExp = 5; //in case there is no tool ,still send a 5 silver reward
		if (playerData.equippedWorkItem != null)
			workItemExp = playerData.equippedWorkItem.exp;
		long actualWorkTime = workTime > workTimeMax ? workTimeMax : workTime;
		// actualWorkTime is a long, so the product is computed in 64 bits before dividing.
		int income = workItemExp + Convert.ToInt32(incomeFactor * actualWorkTime / 10000);
		return income;
	}

	/// <summary>
	/// The base factor is 100, raised by the tool's exp plus ten per tier of the matching work
	/// stat: exp 20 and tier 2 give 140. An unmatched subtype adds nothing.
	/// </summary>
	public static int getWorkIncomeFactor(PlayerData playerData) {
		int incomeFactor = 100;
		int workExp = 0;
		if (playerData.equippedWorkItem != null) {
			switch (playerData.equippedWorkItem.subType) {
			case UtilsPlayer.WORK_TYPE_WOOD:
				//木工，看勇 
				workExp = playerData.equippedWorkItem.exp + UtilsPlayer.getWorkTier (playerData.biliWorkExp) * 10;
				break;
			case UtilsPlayer.WORK_TYPE_WUSHU:
				//铁匠，看仁
				workExp = playerData.equippedWorkItem.exp +UtilsPlayer.getWorkTier (playerData.genguWorkExp) * 10;
				break;
			case UtilsPlayer.WORK_TYPE_DIAOYU:
				//街头艺人，看义 
				workExp = playerData.equippedWorkItem.exp + UtilsPlayer.getWorkTier (playerData.qiliWorkExp) * 10;
				break;
			case UtilsPlayer.WORK_TYPE_KUAIDI:
				//送货，看敏
				workExp = playerData.equippedWorkItem.exp + UtilsPlayer.getWorkTier (playerData.shenfaWorkExp) * 10;
				break;
			default:
				break;
			}
			incomeFactor = incomeFactor + workExp;
		}

		return incomeFactor;
	}

	//type 1 gain power
	//type 2 gain wu xing
	public static string getWorkResultString(PlayerData playerData, int income, int[] powerUps) {
		// Without a work item or with an unmatched subtype, the begging text is returned; the
		// switch replaces it for each known subtype.
		string resultString = "这一路沿街乞讨，讨得";
		int powerUp = powerUps [0];
		int wuXingUp = powerUps [1];
		resultString += " " + income + " 文铜钱";
		if (playerData.equippedWorkItem != null) {
			switch (playerData.equippedWorkItem.subType) {
			case UtilsPlayer.WORK_TYPE_WOOD:
				resultString = "树林中伐木，贩卖木材，挣得 " + income + " 文铜钱。";
				if (powerUp != 0) {
					resultString += "感觉手臂更加粗壮了！ 勇 +" + powerUp + "。";
				}
				if (wuXingUp != 0) {
					resultString += "在伐木的过程中似乎想通了什么！ 智 +" + wuXingUp + "。";
				}
				break;
			case UtilsPlayer.WORK_TYPE_WUSHU:
				resultString = "沿途卖艺，表演胸口碎大石，挣得 " + income + " 文铜钱。";
				if (powerUp != 0) {
					resultString += "感觉胸肌更加发达了！ 仁 +" + powerUp + "。";
				}
				if (wuXingUp != 0) {
					resultString += "铁锤砸下一瞬间犹如醍醐灌顶！ 智 +" + wuXingUp + "。";
				}
				break;
			case UtilsPlayer.WORK_TYPE_DIAOYU:
				resultString = "路过水边时，钓鱼贩卖，挣得 " + income + " 文铜钱。";
				if (powerUp != 0) {
					resultString += "感觉气息更加沉稳了！ 义 +" + powerUp + "。";
				}
				if (wuXingUp != 0) {
					resultString += "钓鱼过程中进入冥想状态，似乎领悟了什么！ 智 +" + wuXingUp + "。";
				}
				break;
			case UtilsPlayer.WORK_TYPE_KUAIDI:
				resultString = "经过驿站时，顺路送货，挣得 " + income + " 文铜钱。";
				if (powerUp != 0) {
					resultString += "感觉双腿更加灵活了！ 敏 +" + powerUp + "。";
				}
				if (wuXingUp != 0) {
					resultString += "送货接触到形形色色的人，阅历大增！ 智 +" + wuXingUp + "。";
				}
				break;
			default:
				resultString = "这一路沿街乞讨，讨得 " + income + " 文铜钱";
				break;
			}
		} 

		return resultString;
	}

	/// <summary>
	/// Returns the stat gain, wu xing gain and work subtype, in that order; with no work item all
	/// three stay 0. Each branch rolls once in 0 up to 50 + (stat + exp) / 2, exclusive. The stat
	/// gain is 3 for a roll of 0 to 5, 2 for 6 to 15 and 1 for 16 to 30, while the roll mod 5 gives
	/// wu xing 1 for 0 and 2 for 1. For example, stat 10 and exp 20 give a roll range of 0 to 64,
	/// and a roll of 10 yields a stat gain of 2 and wu xing 1.
	/// </summary>
	public static int[] getPowerUp(PlayerData playerData) {
		int[] result = new int[3];
		int powerUpThres1 = 5;
		int powerUpThres2 = powerUpThres1 + 10;
		int powerUpThres3 = powerUpThres2 + 15;
		int wuXingUpDivisor = 5;
		if (playerData.equippedWorkItem == null)
			return result;
		int wuXingThreshold = 30;
		result[2] = playerData.equippedWorkItem.subType;
		switch (playerData.equippedWorkItem.subType) {
		case UtilsPlayer.WORK_TYPE_WOOD: //砍柴球勇智
			int randomSeedBili = UnityEngine.Random.Range (0, 50 + (playerData.biliWork + playerData.equippedWorkItem.exp) / 2);
			// Gains stop once the work stat reaches 30.
			if (playerData.biliWork < wuXingThreshold) {
				if (randomSeedBili <= powerUpThres1)
					result [0] = 3;
				else if (randomSeedBili <= powerUpThres2)
					result [0] = 2;
				else if (randomSeedBili <= powerUpThres3)
					result [0] = 1;
			}
			if (playerData.wuxingWork < wuXingThreshold) {
				if (randomSeedBili % wuXingUpDivisor == 0)
					result [1] = 1;
				else if (randomSeedBili % wuXingUpDivisor == 1)
					result [1] = 2;
			}
			break;
		case UtilsPlayer.WORK_TYPE_WUSHU:  //砸石头球仁智
			int randomSeedGengu = UnityEngine.Random.Range (0, 50 + (playerData.genguWork + playerData.equippedWorkItem.exp) / 2);
			if (playerData.genguWork < wuXingThreshold) {
				if (randomSeedGengu <= powerUpThres1)
					result [0] = 3;
				else if (randomSeedGengu <= powerUpThres2)
					result [0] = 2;
				else if (randomSeedGengu <= powerUpThres3)
					result [0] = 1;
			}
			if (playerData.wuxingWork < wuXingThreshold) {
				if (randomSeedGengu % wuXingUpDivisor == 0)
					result [1] = 1;
				else if (randomSeedGengu % wuXingUpDivisor == 1)
					result [1] = 2;
			}
			break;
		case UtilsPlayer.WORK_TYPE_DIAOYU: //钓鱼义智
			int randomSeedQili = UnityEngine.Random.Range (0, 50 + (playerData.qiliWork + playerData.equippedWorkItem.exp) / 2);
			if (playerData.qiliWork < wuXingThreshold) {
				if (randomSeedQili <= powerUpThres1)
					result [0] = 3;
				else if (randomSeedQili <= powerUpThres2)
					result [0] = 2;
				else if (randomSeedQili <= powerUpThres3)
					result [0] = 1;
			}
			if (playerData.wuxingWork < wuXingThreshold) {
				if (randomSeedQili % wuXingUpDivisor == 0)
					result [1] = 1;
				else if (randomSeedQili % wuXingUpDivisor == 1)
					result [1] = 2;
			}
			break;
		case UtilsPlayer.WORK_TYPE_KUAIDI: //送货敏智
			int randomSeedShenfa = UnityEngine.Random.Range (0, 50 + (playerData.shenfaWork + playerData.equippedWorkItem.exp) / 2);
			if (playerData.shenfaWork < wuXingThreshold) {
				if (randomSeedShenfa <= powerUpThres1)
					result [0] = 3;
				else if (randomSeedShenfa <= powerUpThres2)
					result [0] = 2;
				else if (randomSeedShenfa <= powerUpThres3)
					result [0] = 1;
			}
			if (playerData.wuxingWork < wuXingThreshold) {
				if (randomSeedShenfa % wuXingUpDivisor == 0)
					result [1] = 1;
				else if (randomSeedShenfa % wuXingUpDivisor == 1)
					result [1] = 2;
			}
			break;
		default:
			break;
		}
		return result;
	}

	/// <summary>
	/// If no time was stored yet, now is used as the old time, so the difference is about zero and
	/// nothing advances.
	/// </summary>
	public void  DealWithTimeDifference() {
		UniversalClass.currentDate = TimeCheatPrevention.GetDateTimeUTC ().ToLocalTime();
		string tempoldDateString = PlayerPrefs.GetString ("timeString");
		if (tempoldDateString == null || tempoldDateString.Equals (string.Empty))
			tempoldDateString = TimeCheatPrevention.GetDateTimeUTC ().ToLocalTime ().ToBinary ().ToString ();
		Debug.Log ("correct:" + tempoldDateString);
		long temp = Convert.ToInt64 (tempoldDateString);
		UniversalClass.oldDate = DateTime.FromBinary (temp);
		TimeSpan calculateValue = UniversalClass.currentDate.Subtract (UniversalClass.oldDate);
		timeDifference = calculateValue.TotalSeconds;
		Debug.Log ("dif:" + timeDifference);
		// The time away is applied once: the next count starts from now, not from the stored time.
		PlayerPrefs.SetString ("timeString", UniversalClass.currentDate.ToBinary ().ToString ());

		// The difference in seconds may be negative if the clock moved back; setUpBackHomeStatus
		// then adds time to the timer.
		setUpBackHomeStatus (UniversalClass.playerData, timeDifference);
	}

	/// <summary>
	/// The timestamp is reset before applying the gain. Past the seconds left in the current step,
	/// each cycle of StaminaUpCircle * 100 / staminaRegSpeed seconds adds one point. With cycle
	/// 300, 100 seconds left and 1000 elapsed, num is 900, stamina grows by 3 and 300 seconds
	/// remain for the next point.
	/// </summary>
	public void   StaminaTimeDifference() {
		DateTime oldStaminaDate = UniversalClass.GetLastStaminaUpTime();
		TimeSpan calculateValue = TimeCheatPrevention.GetDateTimeUTC ().ToLocalTime ().Subtract (oldStaminaDate);
		UniversalClass.UpdateLastStaminaUpTime ();
		if (calculateValue.TotalSeconds > UniversalClass.StaminaUpSecondLeft) {
			double num = calculateValue.TotalSeconds - UniversalClass.StaminaUpSecondLeft;
			int cycle = UniversalClass.StaminaUpCircle * 100 / UniversalClass.playerData.staminaRegSpeed;
			// staminaAdded may be fractional; the cast below truncates it, and the remainder is
			// kept in StaminaUpSecondLeft.
			double staminaAdded = num / cycle;
			if (staminaAdded + UniversalClass.playerData.stamina > UniversalClass.playerData.staminaMax) {
				UniversalClass.playerData.stamina = UniversalClass.playerData.staminaMax;
			} else {
				UniversalClass.playerData.stamina = (int)(staminaAdded + UniversalClass.playerData.stamina);
			}
			UniversalClass.StaminaUpSecondLeft = (int)(cycle - num % cycle);
		} else {
			UniversalClass.StaminaUpSecondLeft -= (int)calculateValue.TotalSeconds;
		}
	}


	/// <summary>
	/// Counts queued events of type 0 or 1, which are the ones counted against eventLimit; it works
	/// on a copy, so the queue is unchanged.
	/// </summary>
	private int GetRealEventNumber(Queue<Event> queue) {
		int count = 0;
		foreach(Event ev in queue.ToArray()) {
			if(ev.type == 0 || ev.type == 1 || ev.type == 1) {
				count++;
			}
		}
		return count;
	}
}
