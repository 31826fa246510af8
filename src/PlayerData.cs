/*
 * Holds the whole player state as one serializable object: stats, currencies, martial arts,
 * titles, items, shop stock, equipped and reserved gear, and event progress. Field initializers
 * give a new instance its starting numbers, but every list and queue stays null until init() runs.
 * init must therefore be called once on a new save before AddItem, MinusItem or AddTitle. init
 * fills the starting content from the Database loaders, and the item and title helpers then keep
 * storageItemList and the three title lists up to date.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using OPS.AntiCheat.Field;
using OPS.AntiCheat.Detector;
using OPS.AntiCheat.Attribute;


[Serializable]
public class PlayerData{
	public string name = String.Empty;
	public bool genderF = true;
	public int age = 16;
	public int[] nameCardEventId = new int[3];
	public string nickName = "no";
	[ProtectField]
	public int silver = 200;
	public int distance = 200;
	public string userId;
	public string token;
	public string userPassword;
	public bool atHome = true;
	[ProtectField]
	public int gold;
	public int currentHomeId;
	public int imageIndex;
	public List<int> tutorialLeft;
	public List<TaskForSave> savedTasks;
	/// <summary>
	/// Gift ids returned by the server; PVPNetwork.RedeemGift checks this list to report 201 for a
	/// repeat.
	/// </summary>
	public List<string> redeemedGiftIds;
	public int pocketMoney;
	public int reservedMoney;

	[ProtectField]
	public int hp = 200;
	[ProtectField]
	public int mp = 200;
	public int travelSpeed = 10;
	public long lastOpenTime;
	public long currentOpenTime;
	public long travelTimeLeft;
	public long stayTimeLeft;
	[ProtectField]
	public int stamina = 100; 
	[ProtectField]
	public int staminaMax = 100; 
	public int speed = 100; 
	public int staminaRegSpeed = 100; 
	public bool nameGiven;
	public bool firstOutAlready;
	public bool firstInitFinished;

	public long workTime;
	[ProtectField]
	public int reputation;
	[ProtectField]
	public int bonusStamina;
	public int menPaiIndex;
	[ProtectField]
	public int menPaiRep;
	public int menPaiLevel;
	public string menPaiName = "无";
	public Menpai currentMenpai;
	public List<int> betrayedMenpai;
	public List<int> discoveredMenpai;
	public int mpGen;
	
	/// <summary>
	/// Three entries each, all starting at 0.
	/// </summary>
	public float[] defRates = new float[3];
	public float[] dodgeRates = new float[3];
	public int biliWork;
	public int genguWork;
	public int qiliWork;
	public int wuxingWork;
	public int shenfaWork;
	public int biliWorkExp;
	public int genguWorkExp;
	public int qiliWorkExp;
	public int shenfaWorkExp;
	
	[ProtectField]
	public int bili = 1;
	[ProtectField]
	public int gengu = 1;
	[ProtectField]
	public int qili= 1;
	[ProtectField]
	public int wuxing= 1;
	[ProtectField]
	public int shenfa= 1;
	public int[] bornExtremStatus = new int[6];
	[ProtectField]
	public int quanzhang = 1;
	[ProtectField]
	public int zhitui = 1;
	[ProtectField]
	public int daofa = 1;
	[ProtectField]
	public int jianfa = 1;
	[ProtectField]
	public int qimen = 1;
	[ProtectField]
	public int anqi = 1;
	
	public List<Wugong> wugongList;
	public List<Wugong> neigongList;
	public List<Wugong> qinggongList;
	public List<int> firstTitles;
	public List<int> secondTitles;
	public List<int> thirdTitles;
	
	public int title1;
	public int title2;
	public int title3;

	public List<Item> storageItemList;
	public List<Item> shopItemPage1; //兵器铺
	public List<Item> shopItemPage2; //包打听
	public List<Item> shopItemPage3; //集雅斋

	public List<int> clearedKings;
	public List<int> clearedDuplicates;

	public NPC supportNpc;
	/// <summary>
	/// BookPickPanelControl.equipItem writes these by slot number 1 to 6.
	/// </summary>
	public Item equippedDistanceItem; 
	public Item equippedArmorItem1;
	public Item equippedArmorItem2;
	public Item equippedWeaponItem;
	public Item equippedSpecialItem;
	public Item equippedWorkItem;

	/// <summary>
	/// Reserved slots mirror the equipped ones; DeskControl displays them in this order as its
	/// slots 1 to 6.
	/// </summary>
	public Item reservedDistanceItem; 
	public Item reservedArmorItem1;
	public Item reservedArmorItem2;
	public Item reservedWeaponItem;
	public Item reservedSpecialItem;
	public Item reservedWorkItem;
	public List<NPC> knownNPCList;
	public List<NPC> knownBossList;
	public Wugong supportWugong;
	
	public Wugong equippedNeigong;
	public Wugong equippedQinggong;
	public List<Wugong> equippedWugongList;
	public int[] wugongPadEquipped;
	
	
	public Queue<Event> unCheckedEvents;
	public List<int> clearedSpecialEventList;
	public List<int> clearedSpecialEventOptions;
	public List<int> possibleSpecialEventIds;
	public List<int> waitingSpecialEventIds;
	public List<int> waitingFightEventIds;
	public List<int> blockedEventIds;

	/// <summary>
	/// Replaces every list with a new one, so calling it on a loaded save discards the stored
	/// progress.
	/// </summary>
	public void init(){
		unCheckedEvents = new Queue<Event>();
		wugongList = new List<Wugong>();
		neigongList = new List<Wugong>();
		qinggongList = new List<Wugong>();
		tutorialLeft = new List<int>();
		savedTasks = new List<TaskForSave>();
		redeemedGiftIds = new List<string>();

		// Tries task ids 1 through 99. Ids the database does not return are skipped, and each kept
		// entry starts with the database's progress value.
		for(int i = 1;i <= 99; i ++){
			TaskForSave savedTask = new TaskForSave();
			savedTask.id = i;
			Task dbTask = DatabaseTask.LoadTaskFromId(savedTask.id);

			if (dbTask == null) {
				continue;
			}

			savedTask.progress = dbTask.progress;
			savedTasks.Add(savedTask);
		}

		//add tutorial stuffs
		for(int i = 0;i < 31; i ++){
			// Queues tutorial steps 0 through 30, 31 entries in all.
			tutorialLeft.Add(i);
		}

		//add default martial arts
		wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(1, 0));
		// With the line above, adds six starting wugong at level 0, ids 1, 14, 27, 40, 53 and 66,
		// each 13 apart.
		wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(14, 0));
		wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(27, 0));
		wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(40, 0));
		wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(53, 0));
		wugongList.Add(DatabaseWugong.LoadWugongFromIdLevel(66, 0));
	
		// Nine pad slots, each starting at 0.
		wugongPadEquipped = new int[9];

		//no need to load equippedWugongList from Database
		equippedWugongList = new List<Wugong>();
		
		betrayedMenpai = new List<int>();
		discoveredMenpai = new List<int>();
		clearedKings = new List<int>();
		clearedDuplicates = new List<int>();
		
		firstTitles = new List<int>();
		secondTitles = new List<int>();
		thirdTitles = new List<int>();
		
		
		// Id 133 is at least 109, so it lands in thirdTitles. The next line reads thirdTitles[0], so
		// this call must stay first and the id must stay at 109 or above, or the index throws.
		AddTitle(133);
		title3 = thirdTitles[0];
		
		storageItemList = new List<Item>();
		shopItemPage1 = new List<Item>();

		// Each shop page starts with a fixed set of item ids loaded from DatabaseItem.
		shopItemPage1.Add(DatabaseItem.LoadItemFromId(28));
		shopItemPage1.Add(DatabaseItem.LoadItemFromId(29));
		shopItemPage1.Add(DatabaseItem.LoadItemFromId(30));
		shopItemPage1.Add(DatabaseItem.LoadItemFromId(31));
		shopItemPage1.Add(DatabaseItem.LoadItemFromId(32));
		shopItemPage1.Add(DatabaseItem.LoadItemFromId(33));   
		shopItemPage1.Add(DatabaseItem.LoadItemFromId(401));
		shopItemPage1.Add(DatabaseItem.LoadItemFromId(402));   
		shopItemPage1.Add(DatabaseItem.LoadItemFromId(403));
		
		shopItemPage2 = new List<Item>();

		shopItemPage2.Add(DatabaseItem.LoadItemFromId(34));
		shopItemPage2.Add(DatabaseItem.LoadItemFromId(35));
		shopItemPage2.Add(DatabaseItem.LoadItemFromId(36));
		shopItemPage2.Add(DatabaseItem.LoadItemFromId(37));
		shopItemPage2.Add(DatabaseItem.LoadItemFromId(54));
		shopItemPage2.Add(DatabaseItem.LoadItemFromId(55));
		shopItemPage2.Add(DatabaseItem.LoadItemFromId(56));
		
		shopItemPage3 = new List<Item>();
		
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(69));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(70));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(71));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(72));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(73));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(74));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(75));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(76));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(77));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(78));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(79));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(80));  
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(82));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(87));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(92));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(97));   
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(102)); 
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(85)); 
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(86));
		shopItemPage3.Add(DatabaseItem.LoadItemFromId(83));
		
		
		currentHomeId = 1;

		knownNPCList = new List<NPC>();
		knownBossList = new List<NPC>();
		
		clearedSpecialEventList = new List<int>();
		clearedSpecialEventOptions = new List<int>();
		possibleSpecialEventIds = new List<int>();
		waitingSpecialEventIds = new List<int>();
		waitingFightEventIds = new List<int>();
		blockedEventIds = new List<int>();

		// The special-event pool starts with id 0 as its only entry.
		possibleSpecialEventIds.Add (0);
	}
	
	/// <summary>
	/// Contains decides by Item's equality test. On a match, the entry with the same id gets count
	/// added, e.g. 3 stored plus 2 gives 5. Otherwise a copy is loaded by id, with count as its
	/// number, and stored instead of the argument.
	/// </summary>
	public void AddItem(Item item, int count){
		if(storageItemList.Contains(item)){
			Item storedItem = storageItemList.Find(delegate(Item x){return x.id == item.id; });
			storedItem.number = storedItem.number + count;
		}
		else{
			storageItemList.Add(DatabaseItem.LoadItemFromIdNumber(item.id, count));
		}
	}
	/// <summary>
	/// Ignores a null item, a count of zero or less, and items not found in storage. Stock may drop
	/// below zero before removal: 2 minus 5 gives -3, and the entry is removed.
	/// </summary>
	public void MinusItem(Item item, int count){
		if(item == null || count <= 0){
			return;
		}
		if(storageItemList.Contains(item)){
			Item storedItem = storageItemList.Find(delegate(Item x){return x.id == item.id; });
			storedItem.number = storedItem.number - count;
			if(storedItem.number <= 0)
				storageItemList.Remove(storedItem);
			
		}
	}

	/// <summary>
	/// Puts an id into one list by range: 88 and below, including 0 and negatives, go to
	/// firstTitles; 89 to 108 go to secondTitles; 109 and up go to thirdTitles. Duplicates are not
	/// checked, so adding an id twice lists it twice.
	/// </summary>
	public void AddTitle(int id){
		if(id <= 88){
			firstTitles.Add(id);
		}
		else if(id >= 89 && id <= 108){
			secondTitles.Add(id);
		}
		else if(id >= 109){
			thirdTitles.Add(id);
		}
	}
}
