/*
 * Shows three leaderboards, keyed 1 for reputation, 2 for strength and 3 for money, together with
 * a row for the player. StartLoadingBoardService may first push the player's data to the server,
 * then uses a PlayerPrefs cache that is less than four hours old or else fetches the board through
 * BoardNetwork and caches it. LoadDataHelper estimates the player's rank, fills the self row
 * through LoadSelfData, and splices the player into the top ten when the estimate is below 10.
 * LoadBoardData then rebuilds the visible rows from the prefab. Timestamps are stored in
 * PlayerPrefs as DateTime.ToBinary values written as decimal strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardManager : MonoBehaviour
{
	public BoardNetwork boardNetwork;
	public LoginNetwork loginNetwork;
	/// <summary>
	/// Button i loads board boardIndices[i].
	/// </summary>
	public Button[] boardButtons;
	
	public Text loadingText;
	public GameObject loadingPanel;
	
	public GameObject listContent;
	public GameObject boardCharPrefab;
	public BoardCharControl selfControl;
	
	/// <summary>
	/// Found by tag in Start and used by LoadDataHelper to report task progress.
	/// </summary>
	TaskManager taskManager;
	
	/// <summary>
	/// Board order behind the buttons; the first entry, board 2, is also loaded when the scene
	/// starts.
	/// </summary>
	private static int[] boardIndices = new int[] {2, 1, 3};
	
	/// <summary>
	/// PlayerPrefs keys: the JSON of each board, then the time each board was cached and the time
	/// of the last successful server save.
	/// </summary>
	private static string BOARD_ONE_CACHE = "board1cache";
	private static string BOARD_TWO_CACHE = "board2cache";
	private static string BOARD_THREE_CACHE = "board3cache";
	private static string LAST_SAVE_DATE = "lastSaveDate";
	private static string BOARD1_LAST_SAVE_DATE = "lastSaveDateBoard1";
	private static string BOARD2_LAST_SAVE_DATE = "lastSaveDateBoard2";
	private static string BOARD3_LAST_SAVE_DATE = "lastSaveDateBoard3";

    // Start is called before the first frame update
    void Start()
    {
		// Needs an object tagged task_manager in the scene.
		taskManager = GameObject.FindWithTag("task_manager").GetComponent<TaskManager>();
		
		for(int i = 0; i < boardButtons.Length; i++)
		{
			// A copy of i, so each closure keeps its own button index instead of the loop variable
			// that all of them share.
			int index = i;
			boardButtons[i].onClick.RemoveAllListeners();
			boardButtons[i].onClick.AddListener(() => {
				Debug.Log("clicked button" + index);
				StartLoadingBoardService(boardIndices[index]);
			});
		}
		// 2 - strength, 1 - reputation, 3 - money
		StartLoadingBoardService(boardIndices[0]);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
	
	/// <summary>
	/// On the cached path the panel is hidden at once. On the network path LoadDataHelper hides it,
	/// and a null response only hides it, leaving the current list unchanged.
	/// </summary>
	public void StartLoadingBoardService(int index) {
		loadingText.text = "读取武林志...";
		loadingPanel.SetActive(true);
		
		// Runs on every board switch, but sends only when at least 120 s have passed since the
		// last successful save.
		SaveDataOnServer();
		
		// load cache first if has
		String boardJson = LoadBoardCache(index);
		if(!boardJson.Equals(String.Empty)) {
			BoardNetwork.BoardData boardData = JsonUtility.FromJson<BoardNetwork.BoardData>(boardJson);
			LoadDataHelper(index, boardData);
			loadingPanel.SetActive(false);
		} else {
			StartCoroutine(boardNetwork.GetBoard(index, (BoardNetwork.BoardData boardData) =>
				{
					if(boardData != null) {
						// The response is cached before it is shown, so another visit within four
						// hours skips the request.
						SaveCacheBoard(index, JsonUtility.ToJson(boardData));
						LoadDataHelper(index, boardData);
					} else {
						loadingPanel.SetActive(false);
					}
				}));
		}
	}
	
	/// <summary>
	/// Destroys every existing row and then creates one prefab row per rank. index picks the value
	/// shown: 1 is reputation, 2 is strength, and any other value is money.
	/// </summary>
	public void LoadBoardData(List<BoardCharJson> boardCharJsons, int index) {
        foreach (Transform child in listContent.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
		// Reads exactly ten entries, so boardCharJsons must hold at least ten.
		for(int i = 0; i < 10; i++) {
			
			BoardCharJson boardCharJson = boardCharJsons[i];
			GameObject boardRow = GameObject.Instantiate(boardCharPrefab);
			BoardCharControl boardCharControl = boardRow.GetComponent<BoardCharControl>();
			
			boardCharControl.charNameText.text = boardCharJson.name;
			
			string[] menpaiShortNames = DataBase.menpaiShortNames;
			string menpaiString = "散\n人";
			// Menpai 0 means no sect. Otherwise the first two characters of the 1-based short name
			// are stacked on two lines, so each short name needs at least two characters.
			if(boardCharJson.menpai != 0) {
				menpaiString = menpaiShortNames[boardCharJson.menpai-1].Substring(0, 1) + "\n" + menpaiShortNames[boardCharJson.menpai-1].Substring(1, 1);
			}
			boardCharControl.menpaiText.text = menpaiString;
			
			// A missing array, an array whose length is not three, or all zeros shows the no-title
			// text.
			if(boardCharJson.nickNames == null || boardCharJson.nickNames.Length != 3 || (boardCharJson.nickNames[0] == 0 && boardCharJson.nickNames[1] == 0 && boardCharJson.nickNames[2] == 0)) {
				boardCharControl.titleText.text = "无称号";
			} else {
				updateInfoTitleText(boardCharControl.titleText, DatabaseTitle.LoadTitleJson(boardCharJson.nickNames[0]), DatabaseTitle.LoadTitleJson(boardCharJson.nickNames[1]), DatabaseTitle.LoadTitleJson(boardCharJson.nickNames[2]));
			}
			
			Color color = new Color();
			string htmlString = string.Empty;
			
			// Without a stored headIndex, a default head cycles with the rank: male rows get 1–4
			// and female rows get 5–8. For example, a female row at i = 6 gets 6 % 4 + 5 = 7.
			int profileIndex = 1;
			if(boardCharJson.genderF) {
				profileIndex = i % 4 + 5;
				htmlString = ColorPicker.colorHeadSelectPickF;
			} else {
				profileIndex = i % 4 + 1;
				htmlString = ColorPicker.colorHeadSelectPickM;
			}
			// A non-zero headIndex overrides the default; the self row sets it to imageIndex, plus
			// 4 for female players.
			if(boardCharJson.headIndex!= 0) {
				profileIndex = boardCharJson.headIndex;
			}
			
			ColorUtility.TryParseHtmlString(htmlString, out color);
			boardCharControl.headImageBackground.color = color;
			
			// 三个数据指标
			LoaderImage.LoadUserHeadImage(boardCharControl.headImage, profileIndex);
			if(index == 1) {
				boardCharControl.valueText.text = DataBase.getReputationTitle(boardCharJson.reput, true);
			} else if(index == 2) {
				boardCharControl.valueText.text = GetBoardCharStrengthName(boardCharJson);
			} else {
				boardCharControl.valueText.text = DataBase.getMoneyTitle(boardCharJson.silver, true);
			}
			
			if(i < 3) {
				boardCharControl.top3obj.SetActive(true);
				boardCharControl.rankText.gameObject.SetActive(false);
				if(i == 0) {
					boardCharControl.top3Text1.text = "状";
					boardCharControl.top3Text2.text = "元";
				}
				else if(i == 1) {
					boardCharControl.top3Text1.text = "榜";
					boardCharControl.top3Text2.text = "眼";
				}
				else if(i == 2) {
					boardCharControl.top3Text1.text = "探";
					boardCharControl.top3Text2.text = "花";
				}
				color = new Color();
				// The index 2 − i + 4 gives 6, 5 and 4 for ranks 0, 1 and 2.
				string rankColorHex = ColorPicker.colorTitleTiers[2 - i + 4];
				ColorUtility.TryParseHtmlString(rankColorHex, out color);
				
				boardCharControl.top3Text1.color = color;
				boardCharControl.top3Text2.color = color;
				boardCharControl.top3Image.color = color;
			} else {
				boardCharControl.top3obj.SetActive(false);
				boardCharControl.rankText.gameObject.SetActive(true);
				if(i == 3) {
					boardCharControl.rankText.text = "四";
				} else if(i == 4) {
					boardCharControl.rankText.text = "五";
				} else if(i == 5) {
					boardCharControl.rankText.text = "六";
				} else if(i == 6) {
					boardCharControl.rankText.text = "七";
				} else if(i == 7) {
					boardCharControl.rankText.text = "八";
				} else if(i == 8) {
					boardCharControl.rankText.text = "九";
				} else if(i == 9) {
					boardCharControl.rankText.text = "十";
				} else {
					boardCharControl.rankText.text = "无";
				}
			}
			
			// Passing false keeps the prefab's local layout under the list; the scale is then
			// reset to one.
			boardRow.transform.SetParent(listContent.transform, false);
			boardRow.transform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Splits on the whole needle string and keeps empty pieces.
	/// </summary>
	public string[] SplitString(string needle, string haystack)
	{
		return haystack.Split(new[] { needle }, StringSplitOptions.None);
	}
	
	/// <summary>
	/// Turns the raw strength score into a tier and returns that tier's title wrapped in the tier's
	/// color as rich text.
	/// </summary>
	public string GetBoardCharStrengthName(BoardCharJson boardCharJson) {
		int tier = WugongUtils.getTierFromStrength(boardCharJson.strength);
		return ColorPicker.getRichTextWithColor(DataBase.powerTitle[tier], DataBase.powerTitleColors[tier]);
	}
	
	/// <summary>
	/// myRank is 0-based; from 10 on, the 1-based number is shown instead of a Chinese numeral.
	/// </summary>
	public void LoadSelfData(int myRank, int boardIndex) {
		// Fills the fixed self row the same way LoadBoardData fills a list row, but reads the
		// values from UniversalClass.playerData.
		string[] menpaiShortNames = DataBase.menpaiShortNames;
		string menpaiString = "散\n人";
		if(UniversalClass.playerData.menPaiIndex != 0) {
			menpaiString = menpaiShortNames[UniversalClass.playerData.menPaiIndex-1].Substring(0, 1) + "\n" + menpaiShortNames[UniversalClass.playerData.menPaiIndex-1].Substring(1, 1);
		}
		selfControl.menpaiText.text = menpaiString;

		if(UniversalClass.playerData.title1 == 0 && UniversalClass.playerData.title2 == 0 && UniversalClass.playerData.title3 == 0) {
			selfControl.titleText.text = "无称号";
		} else {
			updateInfoTitleText(selfControl.titleText, DatabaseTitle.LoadTitleJson(UniversalClass.playerData.title1), DatabaseTitle.LoadTitleJson(UniversalClass.playerData.title2), DatabaseTitle.LoadTitleJson(UniversalClass.playerData.title3));
		}
		
		Color color = new Color();
		string htmlString = string.Empty;
		
		int profileIndex = 1;
		if(UniversalClass.playerData.genderF) {
			// Uses the same head scheme as the inserted self row: imageIndex for male players and
			// imageIndex + 4 for female players.
			profileIndex = UniversalClass.playerData.imageIndex + 4;
			htmlString = ColorPicker.colorHeadSelectPickF;
		} else {
			profileIndex = UniversalClass.playerData.imageIndex;
			htmlString = ColorPicker.colorHeadSelectPickM;
		}
		
		ColorUtility.TryParseHtmlString(htmlString, out color);
		selfControl.headImageBackground.color = color;

		selfControl.charNameText.text = UniversalClass.playerData.name;

		LoaderImage.LoadUserHeadImage(selfControl.headImage, profileIndex);
		if(boardIndex == 1) {
			selfControl.valueText.text = DataBase.getReputationTitle(UniversalClass.playerData.reputation, true);
		} else if(boardIndex == 2) {
			selfControl.valueText.text = UtilsPlayer.getStrengthTierName(UniversalClass.playerData);
		} else {
			selfControl.valueText.text = DataBase.getMoneyTitle(UniversalClass.playerData.silver, true);
		}
		
		int index = myRank;
		if(index < 3) {
			selfControl.top3obj.SetActive(true);
			selfControl.rankText.gameObject.SetActive(false);
			if(index == 0) {
				selfControl.top3Text1.text = "状";
				selfControl.top3Text2.text = "元";
			}
			else if(index == 1) {
				selfControl.top3Text1.text = "榜";
				selfControl.top3Text2.text = "眼";
			}
			else if(index == 2) {
				selfControl.top3Text1.text = "探";
				selfControl.top3Text2.text = "花";
			}
			color = new Color();
			string rankColorHex = ColorPicker.colorTitleTiers[2 - index + 4];
			ColorUtility.TryParseHtmlString(rankColorHex, out color);
			
			selfControl.top3Text1.color = color;
			selfControl.top3Text2.color = color;
			selfControl.top3Image.color = color;
		} else {
			selfControl.top3obj.SetActive(false);
			selfControl.rankText.gameObject.SetActive(true);
			
			if(index < 10) {
				if(index == 3) {
					selfControl.rankText.text = "四";
				} else if(index == 4) {
					selfControl.rankText.text = "五";
				} else if(index == 5) {
					selfControl.rankText.text = "六";
				} else if(index == 6) {
					selfControl.rankText.text = "七";
				} else if(index == 7) {
					selfControl.rankText.text = "八";
				} else if(index == 8) {
					selfControl.rankText.text = "九";
				} else if(index == 9) {
					selfControl.rankText.text = "十";
				} else {
					selfControl.rankText.text = "无";
				}
			} else {
				// For example, a myRank of 14 shows 15.
				selfControl.rankText.text = (myRank + 1) + string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Joins up to three titles and skips any that are null. The first title is followed by "的"
	/// when its id is 24 or less, otherwise by a space. For example, title1 with id 10 and name A
	/// plus title2 B gives "A的B".
	/// </summary>
	public void updateInfoTitleText(Text titlesText, Title title1, Title title2, Title title3) {
		String content = string.Empty;
		if(title1 != null) {
			if(title1.id <= 24) {
				content = title1.name + "的";
			} else {
				content = title1.name + " ";
			}
		}
		if(title2 != null) {
			content += title2.name;
		}
		if(title3 != null) {
			content += title3.name;
		}
		titlesText.text = content;
	}
	
	public void SaveDataOnServer() {
		System.DateTime currentTime = System.DateTime.Now;
		String lastSaveOnServer = PlayerPrefs.GetString(LAST_SAVE_DATE);
		// A missing timestamp becomes DateTime.MinValue, so the elapsed time is huge and a first
		// run sends the data.
		if(lastSaveOnServer == null || lastSaveOnServer.Equals(String.Empty)) {
			lastSaveOnServer = System.DateTime.MinValue.ToBinary() + string.Empty;
		}
		// A stored value that is not a number makes Convert.ToInt64 throw.
		long lastSaveBinary = Convert.ToInt64(lastSaveOnServer);
		// 获取 timeData 的 DateTime格式
		System.DateTime cacheTime = DateTime.FromBinary(lastSaveBinary);
		// 获取两时间差
		TimeSpan diffTime = currentTime.Subtract(cacheTime);
		// A save is sent once 120 s have passed since the last successful one.
		double diffSeconds  = diffTime.TotalSeconds;
		if(diffSeconds >= 120) {
			StartCoroutine(loginNetwork.UpdateChar(UniversalClass.playerData, (statusCode)=>
			{
				Debug.Log("SAVE!!!! status " + statusCode);
				// The timestamp is updated only on status 200, so a failed save is tried again on
				// the next board switch.
				if(statusCode == 200){
					PlayerPrefs.SetString(LAST_SAVE_DATE, TimeCheatPrevention.GetDateTimeUTC().ToLocalTime().ToBinary() + string.Empty);
				}
			}));
		}
	}
	
	/// <summary>
	/// Returns the cached JSON for a board saved within the last four hours, otherwise an empty
	/// string. Any index other than 1 or 2 uses the board 3 keys.
	/// </summary>
	public string LoadBoardCache(int boardIndex) {
		System.DateTime currentTime = System.DateTime.Now;
		String boardCache = string.Empty;
		String boardDateKey = string.Empty;
		String returnBoardJson = string.Empty;
		if(boardIndex == 1) {
			boardCache = BOARD_ONE_CACHE;
			boardDateKey = BOARD1_LAST_SAVE_DATE;
		} else if(boardIndex == 2) {
			boardCache = BOARD_TWO_CACHE;
			boardDateKey = BOARD2_LAST_SAVE_DATE;
		} else {
			boardCache = BOARD_THREE_CACHE;
			boardDateKey = BOARD3_LAST_SAVE_DATE;
		}
		
		String lastBoardSave = PlayerPrefs.GetString(boardDateKey);
		if(lastBoardSave == null || lastBoardSave.Equals(String.Empty)) {
			lastBoardSave = System.DateTime.MinValue.ToBinary() + string.Empty;
		}
		long lastBoardSaveBinary = Convert.ToInt64(lastBoardSave);
		// 获取 timeData 的 DateTime格式
		System.DateTime cacheTime = DateTime.FromBinary(lastBoardSaveBinary);
		// 获取两时间差
		TimeSpan diffTime = currentTime.Subtract(cacheTime);
		double diffHour  = diffTime.TotalHours;  // 小时数
		// A cache saved 3.5 h ago is returned. One saved 4.5 h ago, or never saved, gives an empty
		// string and forces a fetch.
		if(diffHour <= 4) {
			returnBoardJson = PlayerPrefs.GetString(boardCache);
		}
		
		return returnBoardJson;
	}
	
	/// <summary>
	/// Writes the timestamp and the JSON under the same key pair that LoadBoardCache reads.
	/// </summary>
	public void SaveCacheBoard(int index, String boardDataString) {
		String boardCache = string.Empty;
		String boardDateKey = string.Empty;
		if(index == 1) {
			boardCache = BOARD_ONE_CACHE;
			boardDateKey = BOARD1_LAST_SAVE_DATE;
		} else if(index == 2) {
			boardCache = BOARD_TWO_CACHE;
			boardDateKey = BOARD2_LAST_SAVE_DATE;
		} else {
			boardCache = BOARD_THREE_CACHE;
			boardDateKey = BOARD3_LAST_SAVE_DATE;
		}
		PlayerPrefs.SetString(boardDateKey, DateTime.Now.ToBinary() + string.Empty);
		PlayerPrefs.SetString(boardCache, boardDataString);
	}
	
	public void LoadDataHelper(int index, BoardNetwork.BoardData boardData) {
		// Collects the player's value and the ten top values for the chosen board, then passes
		// them to ApiUtils.GetMyEstimateRank with rankRangeList and total to get a 0-based rank.
		int myCurrentNum = 0;
		int[] rankedList = new int[10];
		if(index == 1) {
			myCurrentNum = UniversalClass.playerData.reputation;
			// 1 - reputation,
			for(int i = 0; i < 10; i++) {
				rankedList[i] = boardData.topList[i].reput;
			}
		} else if(index == 2) {
			myCurrentNum = WugongUtils.GetStrengthScore(UniversalClass.playerData);
			// 2 - strength
			for(int i = 0; i < 10; i++) {
				rankedList[i] = boardData.topList[i].strength;
			}
		} else {
			// 3 - money,
			myCurrentNum = UniversalClass.playerData.silver;
			for(int i = 0; i < 10; i++) {
				rankedList[i] = boardData.topList[i].silver;
			}
		}
		// estimate my rank 
		int myEstimatedRank = ApiUtils.GetMyEstimateRank(myCurrentNum, boardData.rankRangeList, boardData.total, rankedList);
		// The player's own stored row is nobody to rank behind.
		int ownRow = Array.FindIndex(boardData.topList, c => c.name == UniversalClass.playerData.name);
		if(ownRow >= 0 && ownRow < myEstimatedRank) {
			myEstimatedRank--;
		}
		// 任务检查：
		if(myEstimatedRank < 10) {
			taskManager.UpdateTaskStatus("32,1"); // [达成条件ID，更改数值(+1或者指定值)]
		}
		
		// set self data
		LoadSelfData(myEstimatedRank, index);
		
		// load board data
		List<BoardCharJson> boardCharJsons = new List<BoardCharJson>();
		// Copies exactly ten rows, so topList must hold at least ten.
		for(int i = 0; i < 10; i++) {
			boardCharJsons.Add(boardData.topList[i]);
		}
		
		// remove repeated, only when the self row takes its place below, so ten rows remain
		for(int i = 0; i < boardCharJsons.Count; i++) {
			if(myEstimatedRank < 10 && boardCharJsons[i].name == UniversalClass.playerData.name && boardCharJsons[i].charId != "self") {
				boardCharJsons.Remove(boardCharJsons[i]);
				break;
			}
		}
		
		// add self into list if not already in the list
		if(myEstimatedRank < 10) {// top ten
			// The self row is built from playerData and inserted at the estimated rank, which
			// pushes lower rows down. With an estimate of 3 it goes to index 3 and is drawn with
			// the rank text for that index.
			BoardCharJson boardCharJsonSelf = new BoardCharJson();
			boardCharJsonSelf.headIndex = UniversalClass.playerData.imageIndex + (UniversalClass.playerData.genderF ? 4 : 0);
			boardCharJsonSelf.name = UniversalClass.playerData.name;
			boardCharJsonSelf.strength = WugongUtils.GetStrengthScore(UniversalClass.playerData);
			boardCharJsonSelf.silver = UniversalClass.playerData.silver;
			boardCharJsonSelf.reput = UniversalClass.playerData.reputation;
			boardCharJsonSelf.menpai = UniversalClass.playerData.menPaiIndex;
			// Titles left at 0 stay 0; LoadBoardData shows the no-title text when all three are 0.
			int[] nickNames = new int[] {0,0,0};
			if(UniversalClass.playerData.title1 != 0) {
				nickNames[0] = UniversalClass.playerData.title1;
			}
			if(UniversalClass.playerData.title2 != 0) {
				nickNames[1] = UniversalClass.playerData.title2;
			}
			if(UniversalClass.playerData.title3 != 0) {
				nickNames[2] = UniversalClass.playerData.title3;
			}
			boardCharJsonSelf.nickNames = nickNames;
			boardCharJsonSelf.genderF = UniversalClass.playerData.genderF;
			boardCharJsonSelf.charId = "self";
			boardCharJsons.Insert(myEstimatedRank, boardCharJsonSelf);
		}
		
		// When no stored row was removed, the list holds eleven rows and only the first ten are
		// drawn.
		LoadBoardData(boardCharJsons, index);
		
		loadingPanel.SetActive(false);
	}
}
