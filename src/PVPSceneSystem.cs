 /*
  * Runs the PVP scene: it draws an opponent through PVPNetwork while a coroutine spins random
  * heads, titles and status texts, then builds a battle Event from the returned character JSON and
  * hands it to GameEventManager. After a fight, UpdatePVPResult scores it from difficulty and both
  * strengths, advances the five-session round and saves totals in PlayerPrefs, and
  * AnimatePVPResult, which must come after it, counts the score up on the result panel.
  * TryRedeemReward compares stored dates with the current time to grant daily and weekly loot
  * boxes and reset the daily state. Fields such as mGameChar, currentDifficult,
  * currentEnemyStrength and the win flags carry state between these steps.
  */
 using UnityEngine;
 using System.Collections;
 using System.Collections.Generic;
 using System;
 using UnityEngine.UI;
 
 public class PVPSceneSystem : MonoBehaviour
 {
     // Attributes
     private static string currentSeasonScoreName = "SEASON_SCORE";
     /// <summary>
     /// PlayerPrefs keys for the running total of the current five-session round, the session index
     /// (a stored 0 is read as a fresh round), the day's best total and the binary date used by the
     /// weekly check.
     /// </summary>
     private static string currentSumScoreName = "SUM_SCORE";
     private static string currentSessionIndexName = "SESSION_INDEX";
     private static string todayHighScoreName = "HIGH_SCORE";
     private static string scoreLastDateName = "SCORE_DATE";
     private static string lastSeasonName = "SEASON_NUMBER";
 
     /// <summary>
     /// Reward keys: the date of the last reward check and the best daily total waiting to be
     /// redeemed; TryRedeemReward reads and clears them.
     /// </summary>
     private static string pvpRewardDatePrefName = "PVP_REWARD_DATE";
     private static string pvpRewardScorePrefName = "PVP_REWARD_SCORE";
     private static string pvpLastSeasonRewardDate = "PVP_LAST_SEASON_REWARD_DATE";
     private static string pvpLastSeasonRewardScore = "PVP_LAST_SEASON_REWARD_SCORE";
     /// <summary>
     /// Win flags of the previous and latest fight, stored as 1 or 0 and used for the streak bonus.
     /// </summary>
     private static string lastFightWinPref = "LAST_FIGHT_WIN";
     private static string currentFightWinPref = "CURRENT_FIGHT_WIN";
 
     /// <summary>
     /// Written by Reborn: a flag and a playthrough counter that is read as 1 when unset.
     /// </summary>
     private static string rebornPrefName = "IN_REBORN";
     private static string gamePlusNumber = "GAME_PLUS_NUMBER";
 
     /// <summary>
     /// Indexed by enemyRandomStatus: entry 0 is neutral and each later entry describes a penalty
     /// 10 percent larger, from -10% up to -40%.
     /// </summary>
     private static string[] enemyStatusStrings = {
         "<color=#ffffff>对手正常发挥，状态毫无波动</color>",
         "对手昨晚熬夜练功，今日有黑眼圈\n全属性及武功等级 -10%",
         "对手昨晚吃坏肚子，双腿发麻\n全属性及武功等级 -20%",
         "对手被你强大的气场压制\n全属性及武功等级 -30%",
         "对手被你的实力吓得瑟瑟发抖\n全属性及武功等级 -40%"
     };
 
     /// <summary>
     /// Indexed by playerRandomStatus: entry 0 is neutral and later entries describe bonuses rising
     /// by 5 percent, up to +20%.
     /// </summary>
     private static string[] playerStatusStrings = {
         "<color=#ffffff>你正常发挥，状态毫无波动</color>",
         "你昨晚睡得香\n全属性及武功等级 +5%",
         "你按时吃了早饭状态奇佳\n全属性及武功等级 +10%",
         "你遇强则强，愈战愈勇\n全属性及武功等级 + 15%",
         "你勘破生死，决心舍身一战\n全属性及武功等级 +20%"
     };
 
     // Public Game Objects
     public GameEventManager gameEventManager;
     public BattleController battleController;
     public PVPNetwork pvpNetwork;
     public Text silverDisplay;
     public GameObject spinnerPanel;
     public GameObject spinnerNameParent;
     public Text spinnerName;
     public Text spinnerRankName;
     public Image spinnerHeadImage;
     public Button spinnerStartFight;
     public Text highScoreText;
     public Text currentScoreText;
     public Text currentSeasonScoreText;
     public Text seasonDayLeftText;
     public Text currentSessionIndexText;
     public Text winText;
     // Result UI
     public GameObject resultPanel;
     public Text resultScoreText;
     public GameObject resultStreakObj;
     public Text resultStreakText;
     public Text resultSessionIndexText;
     public Text resultSumScoreText;
     public Text resultHighScoreIndicatorText;
     public Button resultConfirmButton;
     // Sound Audio
     public AudioSource rollingLoopAudioSource;
     public AudioSource singleAudioSource;
     // PVPRewardControl
     public PVPRewardControl pVPRewardControl;
     public GameObject pvpRewardPanel;
 
     //Floating Text
     public GameObject floatingTextPrefab;
 
     //Glow
     public GameObject pvpMainPanel;
 
     // status text
      public Text playerStatusText;
      public Text enemyStatusText;
 
 
     /// <summary>
     /// isLastWin holds the result before isCurrentWin; both are loaded in Start and written back
     /// in UpdatePVPResult.
     /// </summary>
     public bool isLastWin = false;
     public bool isCurrentWin = false;
     public int currentSumScore = 0;
     /// <summary>
     /// Runs from 1 to 5; a value of 5 means the round is finished, so the next result starts a new
     /// round at 1.
     /// </summary>
     public int currentSessionIndex = 0;
     public int todayHighScore = 0;
     /// <summary>
     /// Set when a draw starts and when the opponent arrives; getResultScore reads these to score
     /// the fight.
     /// </summary>
     private int currentEnemyStrength = 0;
     private int currentDifficult = 0;
     /// <summary>
     /// Indices into the two status arrays, chosen in GetOpponentService and passed to the battle
     /// when the start button is clicked.
     /// </summary>
     private int playerRandomStatus = 0;
     private int enemyRandomStatus = 0;
 
     private int currentMyStrength = 0;
 
     /// <summary>
     /// Sum of earlier days' best totals this week; the shown season score adds todayHighScore to
     /// it.
     /// </summary>
     public int seasonSumScore = 0;
     public int currentMatchScore;
     /// <summary>
     /// Base score of the last match, or the halved value after a loss; the result animation counts
     /// up to it.
     /// </summary>
     private int scoreBeforeStreak = 0;
     private bool isNewHighScore = false;
 
     /// <summary>
     /// JSON of the drawn opponent, read by the start-button listener at click time; empty until a
     /// draw completes.
     /// </summary>
     private string mGameChar = "";
     /// <summary>
     /// Loop flag for SpinEnemy; the network callback clears it to end the spin.
     /// </summary>
     private bool spinning = true;
 
     private TaskManager taskManager;
 
     /// <summary>
     /// Head image index of the drawn opponent, reused as the NPC id of the battle event.
     /// </summary>
     private int enemyHeadIndex = 1;
 
     // Unity Methods
     void Start()
     {
         // Needs an object tagged task_manager carrying a TaskManager in the scene.
         taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
         silverDisplay.text = "" + UniversalClass.playerData.silver;
 
         currentSumScore = PlayerPrefs.GetInt(currentSumScoreName);
         todayHighScore = PlayerPrefs.GetInt(todayHighScoreName);
         int storedSessionIndex = PlayerPrefs.GetInt(currentSessionIndexName);
         // A stored 0 is read as 5 so the first result of the day wraps to session 1 in
         // UpdatePVPResult, while the label below still shows 1 / 5.
         currentSessionIndex = storedSessionIndex == 0 ? 5 : storedSessionIndex;
         seasonSumScore = PlayerPrefs.GetInt(currentSeasonScoreName);
         isLastWin = PlayerPrefs.GetInt(lastFightWinPref) == 1;
         isCurrentWin = PlayerPrefs.GetInt(currentFightWinPref) == 1;
 
         currentSessionIndexText.text = (storedSessionIndex == 0) ? "1 / 5" : (currentSessionIndex + " / 5");
         currentScoreText.text = currentSumScore.ToString();
         highScoreText.text = todayHighScore.ToString();
         // Today's best is added for display because it is only folded into seasonSumScore later,
         // by TryRedeemReward.
         currentSeasonScoreText.text = (seasonSumScore + todayHighScore) + "";
 
         // Listeners are cleared before adding so handlers don't stack; the lambda reads mGameChar
         // and the status fields when clicked, not now.
         spinnerStartFight.onClick.RemoveAllListeners();
         spinnerStartFight.onClick.AddListener(() => TriggerPVPEvent(mGameChar, playerRandomStatus, enemyRandomStatus));
 
         // DayOfWeek counts Sunday as 0 and Saturday as 6, so on Wednesday (3) the label says 4
         // days remain, and Saturday gets its own text.
         int currentDay = (int)(TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().DayOfWeek);
 
         if (currentDay == 6)
         {
             seasonDayLeftText.text = "(今日凌晨结束)";
         }
         else
         {
             seasonDayLeftText.text = "(还有" + (7 - currentDay) + "天结束)";
         }
     }
 
     void Update()
     {
 
     }
     #region FSM Operation
     public void LoadMainScene()
     {
         PreloadSceneSetup.LoadMainScene();
     }
 
     public void LoadStoryScene()
     {
         PreloadSceneSetup.LoadStoryScene();
     }
 
     public void LoadPVPScene()
     {
         PreloadSceneSetup.LoadPVPScene();
     }
 
     public void LoadShopScene()
     {
         PreloadSceneSetup.LoadShopScene();
     }
     #endregion
 
     public void GetOpponent(int difficulty)
     {
         GetOpponentService(difficulty);
     }
 
     public void GetOpponentService(int difficulty)
     {
         // The start button stays hidden until the opponent callback shows it together with the
         // new mGameChar.
         spinnerPanel.SetActive(true);
         spinnerStartFight.gameObject.SetActive(false);
 
         spinnerName.text = "";
         spinnerNameParent.SetActive(false);
 
         // Started by name so the callbacks can stop it with StopCoroutine using the same name.
         StartCoroutine("SpinEnemy");
 
         currentDifficult = difficulty;
         playerRandomStatus = 0;
         enemyRandomStatus = 0;
 
         // At difficulty 2 or more the player's bonus can reach the difficulty (2 gives 0 to 2)
         // and the enemy gets 0 or 1; below that the roles swap and the enemy penalty range widens
         // as difficulty falls, so 0 gives 0 to 4 and 1 gives 0 to 3.
         if (difficulty >= 2)
         {
             playerRandomStatus = UnityEngine.Random.Range(0, difficulty + 1);
             enemyRandomStatus = UnityEngine.Random.Range(0, 2);
         }
         else
         {
             enemyRandomStatus = UnityEngine.Random.Range(0, 5 - difficulty);
             playerRandomStatus = UnityEngine.Random.Range(0, 2);
         }
 
         // With a cached board an opponent index is computed from it; an empty cache falls to the
         // branch that sends -1.
         string cacheJson = pvpNetwork.LoadStrengthBoardCache();
         if (cacheJson != string.Empty)
         {
             BoardNetwork.BoardData boardData = JsonUtility.FromJson<BoardNetwork.BoardData>(cacheJson);
             int currentStrengthScore = WugongUtils.GetStrengthScore(UniversalClass.playerData);
             currentMyStrength = currentStrengthScore;
             // Fixed at ten slots; slots past the board's listed entries stay 0.
             int[] topListScore = new int[10];
             for (int i = 0; i < boardData.topList.Length; i++)
             {
                 topListScore[i] = boardData.topList[i].strength;
             }
             // ApiUtils picks the board position from the player's strength, the rank ranges, the
             // board total, the top scores and the difficulty.
             int index = ApiUtils.GetPVPOpponentIndex(currentStrengthScore, boardData.rankRangeList, boardData.total, topListScore, difficulty);
             StartCoroutine(pvpNetwork.GetPVPOpponent(currentStrengthScore, difficulty, index, (statusCode, gameCharacterJson, gameCharString) =>
             {
                 // Clears the loop flag; the StopCoroutine call below stops the spin at once
                 // instead of after its next 0.2-second wait.
                 spinning = false;
                 // A missing or nameless character is replaced by one from
                 // UtilsPlayer.createUserGameChar, and its JSON is rebuilt to match.
                 if (gameCharacterJson == null || gameCharacterJson.charName == null || gameCharacterJson.charName.Equals(string.Empty))
                 {
                     gameCharacterJson = UtilsPlayer.createUserGameChar();
                     gameCharString = JsonUtility.ToJson(gameCharacterJson);
                 }
 
                 mGameChar = gameCharString;
                 StopCoroutine("SpinEnemy");
                 rollingLoopAudioSource.Stop();
                 AudioClip audioClip = LoaderSound.LoadRollingEnd();
                 singleAudioSource.PlayOneShot(audioClip);
                 spinnerStartFight.gameObject.SetActive(true);
                 // Stored for getResultScore whatever the status code.
                 currentEnemyStrength = gameCharacterJson.strength;
                 
 
                 // On any status other than 200 the panel closes, though mGameChar, the button and
                 // the strength were already updated above.
                 if (statusCode == 200)
                 {
                     // A character carrying the player's own name is shown under a fixed alias
                     // with a random head from 1 to 8.
                     if (gameCharacterJson.charName.Equals(UniversalClass.playerData.name))
                     {
                         gameCharacterJson.charName = "神秘人";
                         enemyHeadIndex = UnityEngine.Random.Range(1, 9);
                     }
                     else
                     {
                         enemyHeadIndex = gameCharacterJson.headIndex;
                     }
 
                     LoaderImage.LoadUserHeadImage(spinnerHeadImage, enemyHeadIndex);
 
 
                     // Character
                     int tier = WugongUtils.getTierFromStrength(gameCharacterJson.strength);
                     // The tier from the opponent's strength indexes both the title array and its
                     // colour array.
                     spinnerNameParent.SetActive(true);
                     spinnerName.text = gameCharacterJson.charName;
                     spinnerRankName.text = ColorPicker.getRichTextWithColor(DataBase.powerTitle[tier], DataBase.powerTitleColors[tier]);
 
                     // Status Text
                     playerStatusText.text = playerStatusStrings[playerRandomStatus];
                     enemyStatusText.text = enemyStatusStrings[enemyRandomStatus];
                 }
                 else
                 {
                     spinnerPanel.SetActive(false);
                 }
             }
             ));
         }
         else
         {
             // Without a cached board the request passes -1 as the index; the callback does the
             // same work as the cached branch.
             int currentStrengthScore = WugongUtils.GetStrengthScore(UniversalClass.playerData);
             currentMyStrength = currentStrengthScore;
             StartCoroutine(pvpNetwork.GetPVPOpponent(currentStrengthScore, difficulty, -1, (statusCode, gameCharacterJson, gameCharString) =>
             {
                 spinning = false;
                 if (gameCharacterJson == null || gameCharacterJson.charName == null || gameCharacterJson.charName.Equals(string.Empty))
                 {
                     gameCharacterJson = UtilsPlayer.createUserGameChar();
                     gameCharString = JsonUtility.ToJson(gameCharacterJson);
                 }
 
                 StopCoroutine("SpinEnemy");
                 rollingLoopAudioSource.Stop();
                 AudioClip audioClip = LoaderSound.LoadRollingEnd();
                 singleAudioSource.PlayOneShot(audioClip);
                 mGameChar = gameCharString;
                 spinnerStartFight.gameObject.SetActive(true);
                 currentEnemyStrength = gameCharacterJson.strength;
 
                 Debug.Log("pvp id code " + statusCode);
                 if (statusCode == 200)
                 {
                     if (gameCharacterJson.charName.Equals(UniversalClass.playerData.name))
                     {
                         gameCharacterJson.charName = "神秘人";
                         enemyHeadIndex = UnityEngine.Random.Range(1, 9);
                     }
                     else
                     {
                         enemyHeadIndex = gameCharacterJson.headIndex;
                     }
 
                     LoaderImage.LoadUserHeadImage(spinnerHeadImage, enemyHeadIndex);
 
                     // Character
                     int tier = WugongUtils.getTierFromStrength(gameCharacterJson.strength);
 
                     spinnerNameParent.SetActive(true);
                     spinnerName.text = gameCharacterJson.charName;
                     spinnerRankName.text = ColorPicker.getRichTextWithColor(DataBase.powerTitle[tier], DataBase.powerTitleColors[tier]);
 
                     playerStatusText.text = playerStatusStrings[playerRandomStatus];
                     enemyStatusText.text = enemyStatusStrings[enemyRandomStatus];
 
                 }
                 else
                 {
                     spinnerPanel.SetActive(false);
                 }
             }
             ));
         }
     }
 
     IEnumerator SpinEnemy()
     {
         // Shows neutral statuses first, then every 0.2 seconds swaps in random status texts, a
         // random head from 1 to 7 and a random title until spinning turns false.
         spinning = true;
         rollingLoopAudioSource.Play();
         playerStatusText.text = playerStatusStrings[0];
         enemyStatusText.text = enemyStatusStrings[0];
         yield return new WaitForSeconds(0.2f);
         while(spinning)
         {
             playerStatusText.text = playerStatusStrings[UnityEngine.Random.Range(0,5)];
             enemyStatusText.text = enemyStatusStrings[UnityEngine.Random.Range(0,5)];
             int head = UnityEngine.Random.Range(1, 8);
             int tier = UnityEngine.Random.Range(0, DataBase.powerTitle.Length);
             LoaderImage.LoadUserHeadImage(spinnerHeadImage, head);
             spinnerRankName.text = ColorPicker.getRichTextWithColor(DataBase.powerTitle[tier], DataBase.powerTitleColors[tier]);
             yield return new WaitForSeconds(0.2f);
         }
         // Reached only if the loop ends by itself; when the callback stops the coroutine this
         // line is skipped, so the callback stops the audio too.
         rollingLoopAudioSource.Stop();
     }
 
 
     public Event GeneratePVPEvent(string gameCharacterString, int sessionIndex)
     {
         // The opponent JSON is parsed for the name and also kept whole in
         // conditionFailedDisplayString.
         Event pvpEvent = new Event();
 
         GameCharacterJson gameCharacterJson = JsonUtility.FromJson<GameCharacterJson>(gameCharacterString);
 
         // event variables
         pvpEvent.type = (int)Event.Type.PVP;
         pvpEvent._eventName = "论剑";
         // Uses the given index as the location; TriggerPVPEvent passes 24.
         pvpEvent.locationId = sessionIndex;
         // The alias rule is applied again here because the JSON still holds the original name.
         if (gameCharacterJson.charName.Equals(UniversalClass.playerData.name))
         {
             gameCharacterJson.charName = "神秘人";
             
         }
         pvpEvent.shortName = gameCharacterJson.charName;
         pvpEvent._eventDisplayString = 9999 + "::在下 &" + gameCharacterJson.charName + "&。请赐教！=0::擂台比武，点到即止，请！";
         pvpEvent.conditionFailedDisplayString = gameCharacterString;
 
         pvpEvent._hasBattle = true;
         // enemyHeadIndex from the latest draw becomes the fight's NPC id.
         pvpEvent.fightNPCIdList.Add(enemyHeadIndex);
 
         pvpEvent.postEventStringSuccess = 9999 + "::阁下武功高强，在下心服口服。=0::承让。";
         pvpEvent.postEventStringFailure = 0 + "::在下技不如人，告辞！";
 
         // Each PVP event carries one trophy with zero entry id and zero delta.
         Trophy newTrophy = new Trophy();
         newTrophy.type = (int)Trophy.Type.PVP;
         newTrophy.entryId = 0;
         newTrophy.deltaValue = 0;
         newTrophy.displayString = "论剑获胜";
         pvpEvent.trophyList.Add(newTrophy);
         return pvpEvent;
     }
 
     /// <summary>
     /// Called by the start-button listener with the opponent JSON and the statuses drawn in
     /// GetOpponentService.
     /// </summary>
     public void TriggerPVPEvent(string gameCharacterString, int playerStatus, int enemyStatus)
     {
         Event battleEvent = GeneratePVPEvent(gameCharacterString, 24);
         battleEvent.playerStatus = playerStatus;
         battleEvent.enemyStatus = enemyStatus;
         Queue<Event> events = new Queue<Event>();
         events.Enqueue(battleEvent);
         gameEventManager.EventTrigger(events, UniversalClass.playerData);
 
         // Advances saved task 21 by one, capped at 5, so a stored 5 stays 5.
         int pvpTaskProgress = UniversalClass.playerData.savedTasks.Find(obj => obj.id == 21).currentValue + 1;
         if (pvpTaskProgress > 5)
         {
             pvpTaskProgress = 5;
         }
         taskManager.UpdateTaskStatus("21," + pvpTaskProgress);
     }
 
     /// <summary>
     /// Must follow UpdatePVPResult, whose scoreBeforeStreak and currentSumScore it animates.
     /// </summary>
     public void AnimatePVPResult(bool win)
     {
         resultScoreText.text = "";
         resultStreakObj.SetActive(false);
         resultSumScoreText.text = "";
         winText.text = (win) ? "胜 利" : "战 败";
         resultPanel.SetActive(true);
         StartCoroutine(PVPResultCoroutine(win, scoreBeforeStreak, currentSumScore));
     }
 
     /// <summary>
     /// Order matters: the previous result moves into isLastWin before the new one is stored, and
     /// the base score is read before the session index changes.
     /// </summary>
     public void UpdatePVPResult(bool win)
     {
         resultHighScoreIndicatorText.gameObject.SetActive(false);
         resultStreakObj.SetActive(false);
         resultConfirmButton.gameObject.SetActive(false);
 
 
         // A win keeps the base score, a loss halves it, and a win after a win inside a round
         // raises it by 20 percent.
         float multiplier = 1f;
         int score = 60;
         if (!win)
         {
             multiplier = 0.5f;
         }
         isLastWin = isCurrentWin;
         isCurrentWin = win;
 
         scoreBeforeStreak = getResultScore();
         // 连胜
         if (isLastWin && isCurrentWin && currentSessionIndex < 5)
         {
             // No streak bonus when the index is 5, because that result opens a new round.
             multiplier = 1.2f;
         }
         // Index 5 means the previous round is over: the total resets and this result becomes
         // session 1 with no streak.
         if (currentSessionIndex >= 5)
         {
             currentSumScore = 0;
             currentSessionIndex = 1;
             isLastWin = false;
         }
         else
         {
             currentSessionIndex++;
         }
         // For example a base of 200 gives 200 on a win, 240 on a streak win and 100 on a loss;
         // after a loss scoreBeforeStreak takes the halved value so the animation counts to it.
         score = (int)(scoreBeforeStreak * multiplier);
         if (!win)
         {
             scoreBeforeStreak = (int)(scoreBeforeStreak * multiplier);
         }
         currentSumScore += score;
         // Checked before raising todayHighScore, so it marks whether this result beat the day's
         // best.
         isNewHighScore = currentSumScore > todayHighScore;
         todayHighScore = (currentSumScore > todayHighScore) ? currentSumScore : todayHighScore;
         currentMatchScore = score;
         PlayerPrefs.SetInt(currentSumScoreName, currentSumScore);
         PlayerPrefs.SetInt(currentSessionIndexName, currentSessionIndex);
         PlayerPrefs.SetInt(todayHighScoreName, todayHighScore);
 
         // The reward pref only rises here, so it keeps the best total since the last redeem.
         int dailyHigh = PlayerPrefs.GetInt(pvpRewardScorePrefName, 0);
         if (dailyHigh < todayHighScore)
         {
             PlayerPrefs.SetInt(pvpRewardScorePrefName, todayHighScore);
         }
 
 
         currentSessionIndexText.text = currentSessionIndex + " / 5";
         currentScoreText.text = currentSumScore.ToString();
         highScoreText.text = todayHighScore.ToString();
         currentSeasonScoreText.text = (seasonSumScore + todayHighScore) + "";
         PlayerPrefs.SetInt(lastFightWinPref, isLastWin ? 1 : 0);
         PlayerPrefs.SetInt(currentFightWinPref, isCurrentWin ? 1 : 0);
     }
 
     public IEnumerator PVPResultCoroutine(bool win, int score, int sumScore)
     {
         // Counts up in 20 steps of score/20 over about a second, then sets the exact value
         // because integer division can fall short: 250 rises by 12 to 240, then shows 250.
         int shownScore = 0; 
         resultScoreText.text = "+" + shownScore;
         for (int i = 0; i < 20; i++)
         {
             shownScore += (score/20);
             resultScoreText.text = "+" + shownScore;
             yield return new WaitForSeconds(0.05f);
         }
         resultScoreText.text = "+" + score;
 
         // Streak animation adds shownScore/50 ten times, then sets the final currentMatchScore.
         if (isLastWin && win)
         {
             resultStreakObj.SetActive(true);
             yield return new WaitForSeconds(0.5f);
             for (int i = 0; i < 10; i++)
             {
                 shownScore += (shownScore / 50);
                 resultScoreText.text = "+" + shownScore;
                 yield return new WaitForSeconds(0.05f);
             }
             resultScoreText.text = "+" + currentMatchScore;
         }
         else
         {
             resultStreakObj.SetActive(false);
         }
         resultSumScoreText.text = currentSumScore.ToString();
         resultSessionIndexText.text = currentSessionIndex + " / 5";
         yield return new WaitForSeconds(0.5f);
         if (isNewHighScore)
         {
             resultHighScoreIndicatorText.gameObject.SetActive(true);
         }
         // The confirm button appears last, after the totals and the high-score marker.
         resultConfirmButton.gameObject.SetActive(true);
     }
 
     /// <summary>
     /// Compares week-of-year numbers of now and the stored season date; with no stored date it
     /// uses now, so the answer is false.
     /// </summary>
     public bool isNewWeek()
     {
         DateTime now = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime();
         string lastTime = PlayerPrefs.GetString(lastSeasonName);
         if (lastTime == null || lastTime.Equals(string.Empty))
         {
             lastTime = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary() + "";
         }
         long lastTimeVal = System.Convert.ToInt64(lastTime);
         DateTime oldDate = DateTime.FromBinary(lastTimeVal);
 
         // en-US uses Sunday as the first day of the week, so the week number changes on Sunday.
         System.Globalization.CultureInfo cul = new System.Globalization.CultureInfo("en-US");
         System.Globalization.Calendar cal = cul.Calendar;
         System.Globalization.CalendarWeekRule rule = cul.DateTimeFormat.CalendarWeekRule;
         System.DayOfWeek firstDay = cul.DateTimeFormat.FirstDayOfWeek;
 
         int nowWeek = cal.GetWeekOfYear(TimeCheatPrevention.GetDateTimeUTC().ToLocalTime(), rule, firstDay);
         Debug.Log("week " + nowWeek);
         int oldWeek = cal.GetWeekOfYear(oldDate, rule, firstDay);
 
         return (nowWeek == oldWeek) ? false : true;
     }
 
 
 
     /// <summary>
     /// Base is 120 plus 40 per difficulty; the bonus window runs from strength-100+40d to
     /// strength-60+40d, each floored at 0: enemies below it add 0, above it 60, inside it 3 per 2
     /// points over the bottom. Strength 500, difficulty 1: window 440 to 480, enemy 460 adds
     /// (20/2)*3 = 30, total 160+30 = 190.
     /// </summary>
     public int getResultScore()
     {
         int baseScore = 120 + (currentDifficult * 40);
         int topScore = currentMyStrength - 60 + ((currentDifficult * 40));
         if (topScore < 0)
         {
             topScore = 0;
         }
         int bottomScore = currentMyStrength - 100 + ((currentDifficult * 40));
         if (bottomScore < 0)
         {
             bottomScore = 0;
         }
         int extraScore = 0;
         if (currentEnemyStrength < bottomScore)
         {
             extraScore = 0;
         }
         else if (currentEnemyStrength > topScore)
         {
             extraScore = 60;
         }
         else
         {
             extraScore = ((currentEnemyStrength - bottomScore) / 2) * 3;
         }
         return (baseScore + extraScore);
     }
 
 
 
     #region FloatingText
     /// <summary>
     /// Shows a message that rises and fades under the event manager's transform after the given
     /// delay.
     /// </summary>
     public void DisplayFloatingText(string message, float delaySeconds)
     {
         StartCoroutine(AddPurcahseFloatingText(message, delaySeconds));
     }
 
     public IEnumerator AddPurcahseFloatingText(string message, float delaySeconds)
     {
         // Delays of 0.5 seconds or less are ignored and the text appears at once.
         if (delaySeconds > 0.5f)
         {
             yield return new WaitForSeconds(delaySeconds);
         }
         GameObject floatingTextObject = Instantiate(floatingTextPrefab);
         Text floatingText = floatingTextObject.GetComponentInChildren<Text>();
         Image floatingImage = floatingTextObject.GetComponent<Image>();
         floatingText.text = message;
         floatingTextObject.transform.SetParent(gameEventManager.transform);
         floatingTextObject.transform.localPosition = new Vector3(0, 200, -10);
         floatingTextObject.transform.localScale = Vector3.one;
         // Moves up one unit per step for 200 steps while text and image alpha drop 0.005 each, a
         // full fade from opaque, then detaches and destroys the object.
         for (int i = 0; i < 200; i++)
         {
             floatingTextObject.transform.localPosition = new Vector3(0, i + 200, -10);
             if (floatingText.color.a > 0)
                 if (floatingImage.color.a > 0)
                 {
                     floatingText.color = new Color(floatingText.color.r, floatingText.color.g, floatingText.color.b, floatingText.color.a - 0.005f);
                     floatingImage.color = new Color(floatingImage.color.r, floatingImage.color.g, floatingImage.color.b, floatingImage.color.a - 0.005f);
                 }
             yield return new WaitForSeconds(0.004f);
         }
         floatingTextObject.transform.SetParent(null);
         Destroy(floatingTextObject);
     }
     #endregion
 
     public LootBox getSeasonLootBox(int id)
     {
         return DatabaseTask.LoadLootBoxFromId(id);
     }
 
     public bool isTwoDayTheSame(DateTime date1, DateTime date2)
     {
         return date1.DayOfYear == date2.DayOfYear;
     }
 
     /// <summary>
     /// With no stored date now counts as the last check, so a first run only stores the date; on a
     /// new day it shows the daily box for the saved best, plus a weekly box when isNewWeek is
     /// true, then resets the day's round.
     /// </summary>
     public void TryRedeemReward()
     {
         DateTime now = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime();
         string lastTime = PlayerPrefs.GetString(pvpRewardDatePrefName);
         if (lastTime == null || lastTime.Equals(string.Empty))
         {
             lastTime = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary() + "";
         }
         long lastTimeVal = System.Convert.ToInt64(lastTime);
         DateTime oldDate = DateTime.FromBinary(lastTimeVal);
 
         if (isTwoDayTheSame(now, oldDate))
         {
             // Same day: only the stored date is refreshed and nothing is granted.
             PlayerPrefs.SetString(pvpRewardDatePrefName, now.ToBinary() + "");
         }
         else
         {
             bool isWeekly = isNewWeek();
             int todayScore = PlayerPrefs.GetInt(pvpRewardScorePrefName, 0);
             pVPRewardControl.rewardScore.text = todayScore.ToString();
             int todayLootboxid = pVPRewardControl.GetLootboxIdFromDailyScore(todayScore);
             // A zero daily score gives no daily box; the weekly panel can still open with a null
             // daily box.
             LootBox todayLootbox = (todayScore > 0) ? DatabaseTask.LoadLootBoxFromId(todayLootboxid) : null;
             if (isWeekly)
             {
                 pvpRewardPanel.SetActive(true);
                 // Adds the stored day's best, which is not yet folded into seasonSumScore.
                 int weeklyScore = seasonSumScore + todayHighScore;
                 pVPRewardControl.weekRewardScore.text = weeklyScore.ToString();
                 int weeklyLootboxId = pVPRewardControl.GetLootboxIdFromSeasonScore(weeklyScore);
                 LootBox weeklyLootbox = DatabaseTask.LoadLootBoxFromId(weeklyLootboxId);
                 pVPRewardControl.StartLoot(todayLootbox, weeklyLootbox);
             } else if (todayLootbox != null)
             {
                 pvpRewardPanel.SetActive(true);
                 pVPRewardControl.StartLoot(todayLootbox, null);
             }
             // A new week clears the season total; otherwise the stored day's best is added to it
             // and saved.
             if (isWeekly)
             {
                 PlayerPrefs.SetInt(currentSeasonScoreName, 0);
                 PlayerPrefs.SetInt(pvpLastSeasonRewardScore, 0);
                 PlayerPrefs.SetString(pvpLastSeasonRewardDate, now.ToBinary() + "");
                 PlayerPrefs.SetString(lastSeasonName, now.ToBinary() + "");
                 seasonSumScore = 0;
                 currentSeasonScoreText.text = "0";
             }
             else
             {
                 PlayerPrefs.SetInt(currentSeasonScoreName, (seasonSumScore += todayHighScore));
                 currentSeasonScoreText.text = seasonSumScore + "";
             }
             // Resets the daily round to the state Start reads as fresh: index 5, zero totals and
             // no streak.
             PlayerPrefs.SetInt(pvpRewardScorePrefName, 0);
             PlayerPrefs.SetString(scoreLastDateName, now.ToBinary() + "");
             PlayerPrefs.SetString(pvpRewardDatePrefName, now.ToBinary() + "");
             PlayerPrefs.SetInt(currentSumScoreName, 0);
             PlayerPrefs.SetInt(currentSessionIndexName, 5);
             PlayerPrefs.SetInt(todayHighScoreName, 0);
             PlayerPrefs.SetInt(lastFightWinPref, 0);
             PlayerPrefs.SetInt(currentFightWinPref, 0);
             PlayerPrefs.SetString(lastSeasonName, now.ToBinary() + "");
             isLastWin = false;
             isCurrentWin = false;
             scoreBeforeStreak = 0;
             currentMatchScore = 0;
             todayHighScore = 0;
             currentScoreText.text = "0";
             highScoreText.text = "0";
             currentSessionIndex = 5;
             currentSessionIndexText.text = "5 / 5";
             resultSessionIndexText.text = "5 / 5";
             currentSumScore = 0;
             // Same weekday label as in Start.
             int currentDay = (int)(TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().DayOfWeek);
 
             if (currentDay == 6)
             {
                 seasonDayLeftText.text = "(今日凌晨结束)";
             }
             else
             {
                 seasonDayLeftText.text = "(还有" + (7 - currentDay) + "天结束)";
             }
         }
     }
 
     /// <summary>
     /// Sets the reborn flag and increments the playthrough counter, reading an unset counter as 1
     /// so the first call stores 2; Save writes PlayerPrefs to disk at once.
     /// </summary>
     public void Reborn()
     {
         PlayerPrefs.SetInt(rebornPrefName, 1);
         int playthroughCount = PlayerPrefs.GetInt(gamePlusNumber, 1);
         PlayerPrefs.SetInt(gamePlusNumber, playthroughCount + 1);
         PlayerPrefs.Save();
     }
 }
