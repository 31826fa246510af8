/*
 * Loads event definitions lazily from three JSON text assets into static dictionaries keyed by id,
 * then turns one record into an Event for a given player. The conversion splits delimited strings
 * into enemy, trophy, condition and linked-event lists, substitutes placeholder tokens such as the
 * player name, and makes random picks and rolls. Special events come through LoadEventJson, normal
 * events through LoadNormalEventJson or MakeEvent, and fight events through LoadFightEventJson.
 * isAllConditionsMeet and isConditionMeet test parsed Conditions against PlayerData, and
 * GetConditionFailString supplies the text for a failed one. The remaining Make methods build
 * events directly in code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DatabaseEvent
{

	/// <summary>
	/// Stays null until initSpecialEventMap runs; LoadEventJson treats null as "not loaded yet" and
	/// triggers the load.
	/// </summary>
	private static Dictionary<int, EventJson> specialEventMap;
	private static Dictionary<int, NormalEventJson> normalEventMap;
	private static Dictionary<int, FightEventJson> fightEventMap;

	public DatabaseEvent ()
	{

	}

	public static Dictionary<int, EventJson> getSpecialMap(){
		return specialEventMap;
	}

	/// <summary>
	/// Each call replaces the whole map, so calling it again reloads the asset and drops the
	/// previous contents.
	/// </summary>
	public static void initSpecialEventMap(PlayerData playerData)
	{
		specialEventMap = new Dictionary<int,EventJson>();
		//reads JSON stored in string
		TextAsset textAsset = Resources.Load<TextAsset>("eventsData");
		// The asset text must be a top-level JSON array of records, which getJsonArray wraps
		// before parsing.
		string jsonText = textAsset.text;
		EventJson[] events = JsonHelper.getJsonArray<EventJson> (jsonText);
		for (int i = 0; i < events.Length; i++) {
			// Uses indexer assignment rather than Add, so a duplicate id in the data keeps the
			// later record instead of throwing.
			specialEventMap [events [i].id] = events [i];
		}
	}

	/// <summary>
	/// Works like initSpecialEventMap, but for NormalEventJson records read from the
	/// "normalEventsData" asset.
	/// </summary>
	public static void initNormalEventMap(PlayerData playerData)
	{
		normalEventMap = new Dictionary<int,NormalEventJson>();
		//reads JSON stored in string
		TextAsset textAsset = Resources.Load<TextAsset>("normalEventsData");
		string jsonText = textAsset.text;
		NormalEventJson[] events = JsonHelper.getJsonArray<NormalEventJson> (jsonText);
		for (int i = 0; i < events.Length; i++) {
			normalEventMap [events [i].id] = events [i];
		}
	}

	/// <summary>
	/// Holds fight ids in file order. It is filled in the same loop as fightEventMap, so a
	/// duplicate id in the data appears twice here but only once in the map.
	/// </summary>
	public static List<int> fightEventIds = new List<int> ();
	public static void initFightEventMap(PlayerData playerData)
	{
		// Skips reloading once the map holds at least one entry; a null or empty map is loaded
		// again, so this list is appended to only on loads that read records.
		if (fightEventMap != null && fightEventMap.Count > 0) {
			return;
		}
		fightEventMap = new Dictionary<int,FightEventJson>();
		//reads JSON stored in string
		TextAsset textAsset = Resources.Load<TextAsset>("fightEventsData");
		string jsonText = textAsset.text;
		FightEventJson[] events = JsonHelper.getJsonArray<FightEventJson> (jsonText);
		for (int i = 0; i < events.Length; i++) {
			fightEventMap [events [i].id] = events [i];
			fightEventIds.Add (events [i].id);
		}
	}

	/// <summary>
	/// Unity's JsonUtility cannot parse a top-level array, so the array text is embedded as a field
	/// of a wrapper object. For example, "[{...},{...}]" becomes "{ \"array\": [{...},{...}]}" and
	/// is returned as a two-element array.
	/// </summary>
	public class JsonHelper
	{
		public static T[] getJsonArray<T>(string json)
		{
			string newJson = "{ \"array\": " + json + "}";
			Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>> (newJson);
			return wrapper.array;
		}

		/// <summary>
		/// JsonUtility only fills [Serializable] types, and the field name "array" must match the
		/// key written in getJsonArray.
		/// </summary>
		[Serializable]
		private class Wrapper<T>
		{
			public T[] array;
		}
	}

	/// <summary>
	/// JsonUtility fills these public fields by matching JSON keys to field names, so renaming a
	/// field breaks loading for that key. Most string fields are delimited lists that
	/// parseJsonEventToEvent splits.
	/// </summary>
	[Serializable]
	public class EventJson{
		public int id;
		public string name;
		public int type;
		public string displayString;
		public string shortName;
		public string preEvents;
		public string postEvents;
		public string blockEvents;
		public string nameCardString;
		public string trophys;
		public bool hasBattle;
		/// <summary>
		/// Parsed as comma-separated entries of "id" or "id-level"; a missing level defaults to 1.
		/// </summary>
		public string enemies;//int id, int level, int id, int level
		public string postEventStringSuccess;
		public string postEventStringFailure;
		public int openFightEventId;
		/// <summary>
		/// parseJsonEventToEvent splits this on ';' between conditions and on ',' within each one,
		/// reading the parts in the order type, attrType, requireBigger, value.
		/// </summary>
		public string conditions; //CONDITION_TYPE, attrType for attrs, value, RequireBigger, 
		public bool needConfirmation;
		public int location; //0是所有地方
		public string conditionFailedDisplayString;


		/// <summary>
		/// The left and right fields describe a two-way choice; each side gets its own text,
		/// conditions, enemies and trophies on the built Event.
		/// </summary>
		public string leftChoice;
		public string rightChoice;
		public string leftEnemies;
		public string rightEnemies;
		public string leftSuccessString;
		public string rightSuccessString;
		public string leftFailString;
		public string rightFailString;
		public string leftConditions;
		public string rightConditions;
		public string leftConditionSuccessString;
		public string rightConditionSuccessString;
		public string leftConditionFailString;
		public string rightConditionFailString;
		public string leftTrophys;
		public string rightTrophys;
	}

	//normal event stands for random events, generated events
	[Serializable]
	public class NormalEventJson{
		/// <summary>
		/// Several fields hold ';'-separated groups, and the group is chosen by the randomly picked
		/// subName index: locations, trophys, leftTrophys and possibleTrophys. Inside a group,
		/// entries are ','-separated and their parts are '/'-separated.
		/// </summary>
		public int id;
		public string name;
		public int type;
		/// <summary>
		/// For example, "3,4;7" holds two groups; the group at the subName index is taken, and one
		/// id inside it is picked at random.
		/// </summary>
		public string locations;
		/// <summary>
		/// Comma-separated ids. Which entry parseNormalJsonEventToEvent reads depends on the event
		/// id.
		/// </summary>
		public string npcIds;
		public string displayString;
		public string trophys;
		/// <summary>
		/// Each entry is "type/delta/entryId/name/chance", where chance is a percentage rolled
		/// against when the event is built.
		/// </summary>
		public string possibleTrophys;
		/// <summary>
		/// ';'-separated alternatives. One is picked at random and replaces the token "subName" in
		/// the display and condition texts.
		/// </summary>
		public string subNames;
		/// <summary>
		/// Here conditions are ','-separated with '/' between parts, and requireBigger must be the
		/// uppercase text "TRUE".
		/// </summary>
		public string conditions; //CONDITION_TYPE, attrType for attrs, value, RequireBigger,
		public bool hasBattle;
		public string conditionFailedDisplayString;
		public string postEventStringFailure;
		public string postEventStringSuccess;

		public string leftChoice;
		public string rightChoice; 
		public string leftSuccessString;
		public string rightSuccessString;
		public string leftFailString;
		public string rightFailString;
		public string leftConditions;
		public string rightConditions;
		public string leftConditionSuccessString;
		public string rightConditionSuccessString;
		public string leftConditionFailString;
		public string rightConditionFailString;
		public string leftTrophys;
		public string rightTrophys;
	}

	/// <summary>
	/// Unlike EventJson, trophys here uses ',' between entries and '/' between parts.
	/// possibleTrophys uses the same layout plus a fifth chance part.
	/// </summary>
	[Serializable]
	public class FightEventJson{
		public int id;
		public string name;
		public int type;
		public string displayString;
		public string shortName;
		public string preEvents;
		public string postEvents;
		public string trophys;
		public string possibleTrophys;
		public bool hasBattle;
		public string enemies;//int id, int level, int id, int level
		public string postEventStringSuccess;
		public string postEventStringFailure;
		public int openFightEventId; //与这个事件相关联的另一个事件
		public string conditions; //CONDITION_TYPE, attrType for attrs, value, RequireBigger
		/// <summary>
		/// Copied into Event.staminaCost.
		/// </summary>
		public int stamina;
	}

	//获取crack中的金钱
	public static int getLuckyMoney(int reputation){
		// Unity's integer Random.Range excludes its upper bound. With reputation 250, 250/100 = 2,
		// giving Range(1, 22), which yields 1 to 21.
		return UnityEngine.Random.Range(1, 20 + reputation / 100);
	}

	public static int getLuckyReputation(){
		// Yields 1 to 5, because the upper bound is excluded.
		return UnityEngine.Random.Range (1, 6);	
	}

	/// <summary>
	/// Loads the map on first use. An id that is not present returns null, so callers must handle
	/// null.
	/// </summary>
	public static Event LoadEventJson(int eventId, PlayerData playerData){
		if (specialEventMap == null) {
			initSpecialEventMap (playerData);
		}

		if (!specialEventMap.ContainsKey (eventId)) {
			return null;
		}
		return parseJsonEventToEvent(specialEventMap [eventId], playerData);
	}

	/// <summary>
	/// There is no ContainsKey check here, so the id must exist in normalEventsData or the
	/// dictionary indexer throws KeyNotFoundException.
	/// </summary>
	public static Event LoadNormalEventJson(int eventId, PlayerData playerData){
		if (normalEventMap == null) {
			initNormalEventMap (playerData);
		}
		return parseNormalJsonEventToEvent(normalEventMap [eventId], playerData);
	}

	/// <summary>
	/// Loads on first use through initFightEventMap, which also reloads a map that is still empty.
	/// An unknown id returns null.
	/// </summary>
	public static Event LoadFightEventJson(int eventId, PlayerData playerData){
		if (fightEventMap == null) {
			initFightEventMap (playerData);
		}

		if (!fightEventMap.ContainsKey (eventId)) {
			return null;
		}
		return parseFightJsonEventToEvent(fightEventMap [eventId], playerData);
	}



	//对于战斗事件，忽略掉地点
	public static Event parseFightJsonEventToEvent(FightEventJson eventJsonObject, PlayerData playerData)
	{
		// Each parsed list is appended to collections on the new Event. For the id and level
		// lists, every handled enemy entry adds one value to each, so the two lists stay the same
		// length.
		Event newEvent = new Event();

		//基础数据
		newEvent._eventId = eventJsonObject.id;
		newEvent._eventDisplayString = eventJsonObject.displayString;
		newEvent.shortName = eventJsonObject.shortName;
		newEvent.type = eventJsonObject.type;
		newEvent._eventName = eventJsonObject.name;
		newEvent.openFightEventId = eventJsonObject.openFightEventId; //打完之后跳转什么事件
		newEvent.staminaCost = eventJsonObject.stamina;

		//battle
		if (eventJsonObject.hasBattle == true) {
			newEvent._hasBattle = true;
			//get NPC ID
			string enemies = eventJsonObject.enemies;
			// For example, "12-3,15" gives ids [12,15] and levels [3,1]. An entry containing two
			// or more '-' characters matches neither branch and is skipped.
			string[] enemyParts = enemies.Split (',');
			for (int i = 0; i < enemyParts.Length; i++) {
				string[] eachPart = enemyParts[i].Split ('-');
				if (eachPart.Length == 1) {
					int npcId = 0;
					int.TryParse (eachPart [0], out npcId);
					newEvent.fightNPCIdList.Add (npcId);
					newEvent.fightNPClevelList.Add (1);
				} else if (eachPart.Length == 2) {
					int npcId = 0;
					int.TryParse (eachPart [0], out npcId);
					newEvent.fightNPCIdList.Add (npcId);
					int npcLevel = 1;
					// int.TryParse writes 0 to its out argument on failure, so a non-numeric level
					// becomes 0 rather than keeping the 1 assigned above.
					int.TryParse (eachPart [1], out npcLevel);
					newEvent.fightNPClevelList.Add (npcLevel);
				}

			}
		}

		//for link events
		string preEvents = eventJsonObject.preEvents;
		if (preEvents != null && preEvents.Length > 0) {
			// Ids are comma-separated; an entry that is not a number is added as 0.
			string[] events = preEvents.Split (',');
			for (int i = 0; i < events.Length; i++) {
				int eventId = 0;
				int.TryParse (events [i], out eventId);
				newEvent.preEventIds.Add (eventId);
			}
		}

		string postEvents = eventJsonObject.postEvents;
		if (postEvents != null && postEvents.Length > 0) {
			string[] events = postEvents.Split (',');
			for (int i = 0; i < events.Length; i++) {
				int eventId = 0;
				int.TryParse (events [i], out eventId);
				newEvent.postEventIds.Add (eventId);
			}
		}

		//固定奖励
		string trophysString = eventJsonObject.trophys;
		if (trophysString != null && trophysString.Length > 0) {
			// Each entry is "type/delta/entryId/name" and needs all four parts. For example,
			// "3/50/7/abc" becomes Trophy(3, 50, 7, "abc").
			string[] trophys = trophysString.Split (',');
			for (int i = 0; i < trophys.Length; i++) {
				string[] eachParts = trophys [i].Split ('/');
				int type = 0, deltaValue = 0, entryId = 0;
				int.TryParse (eachParts [0], out type);
				int.TryParse (eachParts [1], out deltaValue);
				int.TryParse (eachParts [2], out entryId);
				string nameString = eachParts [3];
				Trophy newTrophy = new Trophy (type, deltaValue, entryId, nameString);
				newEvent.trophyList.Add (newTrophy);
			}
		}

		//随机战利品	
		if (eventJsonObject.possibleTrophys != null && eventJsonObject.possibleTrophys.Length > 0) {
			// Unlike the normal-event parser, every possible trophy is added here. The chance and
			// a fresh roll are stored on the Trophy instead of being compared at build time.
			string possibleTrophysString = eventJsonObject.possibleTrophys;
			string[] possibleTrophyEntries = possibleTrophysString.Split (',');
			for (int i = 0; i < possibleTrophyEntries.Length; i++) {
				string[] eachParts = possibleTrophyEntries [i].Split ('/');
				if (eachParts.Length > 0) {
					int possibility = 0;
					// The fifth part is the chance, so each entry needs five '/'-separated parts.
					int.TryParse (eachParts [4], out possibility);
					Trophy newTrophy = new Trophy ();

					int type = 0;
					int.TryParse (eachParts [0], out type);
					newTrophy.type = type;

					int deltaValue = 0;
					int.TryParse (eachParts [1], out deltaValue);
					newTrophy.deltaValue = deltaValue;

					int entryId = 0;
					int.TryParse (eachParts [2], out entryId);
					newTrophy.entryId = entryId;

					newTrophy.displayString = eachParts [3];

					// add more possibility for having special item
					if (playerData.equippedSpecialItem != null
					    && playerData.equippedSpecialItem.id > 69
					    && playerData.equippedSpecialItem.id < 76) {
						// An equipped special item with an id from 70 to 75 adds its exp to the
						// chance. For example, a chance of 20 with item exp 15 becomes 35.
						possibility += playerData.equippedSpecialItem.exp;
					}

					newTrophy.possibility = possibility;

					// Stores a roll from 0 to 99, since the upper bound of 100 is excluded.
					newTrophy.randomedPosibility = UnityEngine.Random.Range(0,100);

					newEvent.trophyList.Add (newTrophy);

				}
			}
		}

		newEvent.postEventStringSuccess = eventJsonObject.postEventStringSuccess;
		newEvent.postEventStringFailure = eventJsonObject.postEventStringFailure;

		string conditionString = eventJsonObject.conditions;
		if (conditionString != null && conditionString.Length > 0) {
			// Parts are read as "type,attrType,requireBigger,value". Only the lowercase text
			// "true" sets requireBigger; for example, "2,0,true,100" becomes Condition(2, 0, true,
			// 100).
			string[] conditons = conditionString.Split (';');
			for (int i = 0; i < conditons.Length; i++) {
				string[] eachParts = conditons [i].Split (',');
				int type = 0, attrType = 0, attrValue = 0;
				int.TryParse (eachParts [0], out type);
				int.TryParse (eachParts [1], out attrType);
				string requireBigger = eachParts [2];
				int.TryParse (eachParts [3], out attrValue);
				Condition newCondition = new Condition (type, attrType, requireBigger.Equals ("true"), attrValue);
				newEvent.conditions.Add (newCondition);
			}
		}


		return newEvent;
	}


	//choices
	public static Event parseNormalJsonEventToEvent(NormalEventJson eventJsonObject, PlayerData playerData)
	{
		// Builds a randomised event. The steps run in this order: pick a subName alternative, pick
		// a location and an NPC from that choice, substitute tokens, parse the choices and
		// conditions, and collect trophies, rolling possible trophies immediately. The order
		// matters because subIndex and location are both used by later steps.
		Location location = null;

		Event newEvent = new Event();


		newEvent._eventId = eventJsonObject.id;
		newEvent.type = eventJsonObject.type;
		newEvent._eventName = eventJsonObject.name;
		newEvent._hasBattle = eventJsonObject.hasBattle;
		newEvent.postEventStringSuccess = eventJsonObject.postEventStringSuccess;
		newEvent.postEventStringFailure = eventJsonObject.postEventStringFailure;

		// When there are no subNames, subIndex stays 0, so every group-indexed field uses its
		// first group.
		int subIndex = 0;
		string displayString = eventJsonObject.displayString;

		string leftConditionSuccessString = eventJsonObject.leftConditionSuccessString;
		string leftConditionFailString = eventJsonObject.leftConditionFailString;
		string rightConditionSuccessString = eventJsonObject.rightConditionSuccessString;
		string rightConditionFailString = eventJsonObject.rightConditionFailString;

		if (eventJsonObject.subNames != null && eventJsonObject.subNames.Length > 0) {
			string[] subNames = eventJsonObject.subNames.Split (';');
			// For example, with subNames "a;b;c" the index is 0 to 2. Index 1 replaces "subName"
			// with "b" in the display text and in the four condition strings.
			subIndex = UnityEngine.Random.Range (0, subNames.Length);
			string pickedSubName = subNames [subIndex];
			displayString = eventJsonObject.displayString.Replace("subName",pickedSubName);
			leftConditionSuccessString = eventJsonObject.leftConditionSuccessString.Replace("subName",pickedSubName);
			leftConditionFailString = eventJsonObject.leftConditionFailString.Replace("subName",pickedSubName);
			rightConditionSuccessString = eventJsonObject.rightConditionSuccessString.Replace("subName",pickedSubName);
			rightConditionFailString = eventJsonObject.rightConditionFailString.Replace("subName",pickedSubName);
		}
		Debug.Log ("subindex:" + subIndex);
		// Location id 1 is used when the locations field is empty.
		int locationRaw = 1;
		if (eventJsonObject.locations != null && eventJsonObject.locations.Length > 0) {
			string[] locationsArray = eventJsonObject.locations.Split (';');
			// Unlike the trophy fields, there is no fallback to group 0 here, so locations must
			// hold a group for every subName index.
			string[] subLocationsArray = locationsArray [subIndex].Split (',');
			int pickedIndex = UnityEngine.Random.Range (0, subLocationsArray.Length);
			int.TryParse (subLocationsArray [pickedIndex], out locationRaw);
		}
		// The location is loaded so its name can replace the "location" token below.
		location = DatabaseLocation.LoadLocationFromId (locationRaw);

		newEvent.locationId = locationRaw;

		//根据不同事件，显示不同NPC
		int npcIdRaw = 2011;
		// npcIdRaw stays at its initial value when npcIds is empty, and no fight entry is added in
		// that case.
		if (eventJsonObject.npcIds != null && eventJsonObject.npcIds.Length > 0) {
			string[] npcIdsArray = eventJsonObject.npcIds.Split (',');
			if (eventJsonObject.id == 2013
			    || eventJsonObject.id == 2014 || eventJsonObject.id == 2016) {
				// The strength score divided by 100, capped at 8, selects the npcIds entry, so
				// npcIds needs enough entries for that index. For example, score 530 gives 5, and
				// the fight level is 50 plus 0 to 15. Score 1200 gives 12, capped to 8, for a
				// level of 80 to 95.
				int yourPower = WugongUtils.GetStrengthScore (playerData) / 100;
				int powerLevelDisplay = yourPower > 8 ? 8 : yourPower;
				int.TryParse(npcIdsArray[powerLevelDisplay], out npcIdRaw);
                int fightLevel = powerLevelDisplay * 10 + UnityEngine.Random.Range(0, 16);
                newEvent.fightNPCIdList.Add(npcIdRaw);
				newEvent.fightNPClevelList.Add(fightLevel);
			} else if (eventJsonObject.id <= 2012 && eventJsonObject.id >= 2007) {
                // The NPC is chosen by subIndex. The level is (score/100)/10, capped at 100; for
                // example, score 4500 gives 45, then 4.
                int yourPower = WugongUtils.GetStrengthScore(playerData) / 100;
                int.TryParse(npcIdsArray[subIndex], out npcIdRaw);
                int fightLevel = (yourPower / 10) > 100 ? 100 : yourPower / 10;
                newEvent.fightNPCIdList.Add(npcIdRaw);
                newEvent.fightNPClevelList.Add(fightLevel);
            }else{
				// For any other id, the first listed NPC is only displayed and no fight entry is
				// added.
				int.TryParse(npcIdsArray[0], out npcIdRaw);
			}
		}
		// The player name is wrapped in '&' markers. The "[npcId]" token receives the numeric id,
		// not a name.
		newEvent._eventDisplayString = displayString
			.Replace("yourname", "&"+playerData.name+"&")
			.Replace("location", location.name)
			.Replace ("[npcId]", npcIdRaw.ToString ());
		newEvent.conditionFailedDisplayString = eventJsonObject.conditionFailedDisplayString
			.Replace ("yourname", "&" + playerData.name + "&")
			.Replace ("location", location.name)
			.Replace ("[npcId]", npcIdRaw.ToString ());
		// Supplies default text when the data leaves the condition-failure string empty.
		if (newEvent.conditionFailedDisplayString == null
			|| newEvent.conditionFailedDisplayString.Equals (String.Empty)) {
			newEvent.conditionFailedDisplayString = "未达成事件条件";
		}

		newEvent.leftChoice = eventJsonObject.leftChoice;
		newEvent.rightChoice = eventJsonObject.rightChoice;

		// A missing success string becomes an empty string instead of null.
		newEvent.leftSuccessString = eventJsonObject.leftSuccessString != null ? eventJsonObject.leftSuccessString
			.Replace("yourname", "&"+playerData.name+"&"):String.Empty;
		newEvent.rightSuccessString = eventJsonObject.rightSuccessString != null ? eventJsonObject.rightSuccessString
			.Replace("yourname", "&"+playerData.name+"&"):String.Empty;
		// Unlike the condition strings, the fail strings are copied without name substitution.
		newEvent.leftFailString = eventJsonObject.leftFailString;
		newEvent.rightFailString = eventJsonObject.rightFailString;
		// The null test reads the raw field, but the value substituted is the local copy that
		// already had "subName" replaced.
		newEvent.leftConditionSuccessString = eventJsonObject.leftConditionSuccessString != null ? leftConditionSuccessString
			.Replace ("yourname", "&"+playerData.name+"&") : String.Empty;
		newEvent.rightConditionSuccessString = eventJsonObject.rightConditionSuccessString != null ? rightConditionSuccessString
			.Replace ("yourname", "&"+playerData.name+"&") : String.Empty;
		newEvent.leftConditionFailString = eventJsonObject.leftConditionFailString != null ? leftConditionFailString
			.Replace ("yourname", "&"+playerData.name+"&") : String.Empty;
		newEvent.rightConditionFailString = eventJsonObject.rightConditionFailString != null ? rightConditionFailString
			.Replace ("yourname", "&"+playerData.name+"&") : String.Empty;

		string leftConditionString = eventJsonObject.leftConditions;
		if (leftConditionString != null && leftConditionString.Length > 0) {
			// Entries are ','-separated with parts "type/attrType/requireBigger/value". Only the
			// uppercase text "TRUE" sets requireBigger, unlike the special-event parser, which
			// matches lowercase "true".
			string[] leftConditons = leftConditionString.Split (',');
			for (int i = 0; i < leftConditons.Length; i++) {
				string[] eachParts = leftConditons [i].Split ('/');
				int type = 0, attrType = 0, attrValue = 0;
				int.TryParse (eachParts [0], out type);
				int.TryParse (eachParts [1], out attrType);
				string requireBigger = eachParts [2];
				int.TryParse (eachParts [3], out attrValue);
				Condition newCondition = new Condition (type, attrType, requireBigger.Equals ("TRUE"), attrValue);
				newEvent.leftConditions.Add (newCondition);
			}
		}
		string rightConditionString = eventJsonObject.rightConditions;
		if (rightConditionString != null && rightConditionString.Length > 0) {
			string[] rightConditons = rightConditionString.Split (',');
			for (int i = 0; i < rightConditons.Length; i++) {
				string[] eachParts = rightConditons [i].Split ('/');
				int type = 0, attrType = 0, attrValue = 0;
				int.TryParse (eachParts [0], out type);
				int.TryParse (eachParts [1], out attrType);
				string requireBigger = eachParts [2];
				int.TryParse (eachParts [3], out attrValue);
				Condition newCondition = new Condition (type, attrType, requireBigger.Equals ("TRUE"), attrValue);
				newEvent.rightConditions.Add (newCondition);
			}
		}

		// Fixed, left and possible trophies are all collected into this one list, which replaces
		// newEvent.trophyList at the end. Left trophies therefore do not go into a separate
		// left-side list here.
		List<Trophy> trophylist = new List<Trophy> ();

		if (eventJsonObject.trophys != null && eventJsonObject.trophys.Length > 0) {
			string[] trophyGroups = eventJsonObject.trophys.Split (';');
			string trophyGroup = string.Empty;
			// When subIndex is beyond the number of groups, the first group is used. For example,
			// "a;b" with subIndex 2 uses "a".
			if (subIndex >= trophyGroups.Length) {
				trophyGroup = trophyGroups [0];
			} else {
				trophyGroup = trophyGroups[subIndex];
			}
			string[] trophyEntries = trophyGroup.Split (',');
			for (int i = 0; i < trophyEntries.Length; i++) {
				Trophy newTrophy = new Trophy ();
				string[] eachParts = trophyEntries [i].Split ('/');
				if (eachParts.Length > 0) {
					int type = 0;
					int.TryParse (eachParts [0], out type);
					newTrophy.type = type;

					int deltaValue = 0;
					int.TryParse (eachParts [1], out deltaValue);
					newTrophy.deltaValue = deltaValue;

					int entryId = 0;
					int.TryParse (eachParts [2], out entryId);
					newTrophy.entryId = entryId;

					newTrophy.displayString = eachParts [3];
					trophylist.Add (newTrophy);

				}
			}
		}

		if (eventJsonObject.leftTrophys != null && eventJsonObject.leftTrophys.Length > 0) {
			string[] trophyGroups = eventJsonObject.leftTrophys.Split (';');
			string trophyGroup = string.Empty;
			if (subIndex >= trophyGroups.Length) {
				trophyGroup = trophyGroups [0];
			} else {
				trophyGroup = trophyGroups[subIndex];
			}
			string[] trophyEntries = trophyGroup.Split (',');
			for (int i = 0; i < trophyEntries.Length; i++) {
				Trophy newTrophy = new Trophy ();
				string[] eachParts = trophyEntries [i].Split ('/');
				if (eachParts.Length > 0) {
					int type = 0;
					int.TryParse (eachParts [0], out type);
					newTrophy.type = type;

					int deltaValue = 0;
					int.TryParse (eachParts [1], out deltaValue);
					newTrophy.deltaValue = deltaValue;

					int entryId = 0;
					int.TryParse (eachParts [2], out entryId);
					newTrophy.entryId = entryId;

					newTrophy.displayString = eachParts [3];

					trophylist.Add (newTrophy);

				}
			}
		}

		// Possible trophies are rolled now and kept only when a roll from 0 to 99 is below the
		// chance. A chance of 30 wins 30 of the 100 outcomes, 100 or more always wins, and 0 or
		// less never wins.
		if (eventJsonObject.possibleTrophys != null && eventJsonObject.possibleTrophys.Length > 0) {
			string[] trophyGroups = eventJsonObject.possibleTrophys.Split (';');
			string trophyGroup = string.Empty;
			if (subIndex >= trophyGroups.Length) {
				trophyGroup = trophyGroups [0];
			} else {
				trophyGroup = trophyGroups[subIndex];
			}
			string[] trophyEntries = trophyGroup.Split (',');
			for (int i = 0; i < trophyEntries.Length; i++) {
				string[] eachParts = trophyEntries [i].Split ('/');
				if (eachParts.Length > 0) {
					int possibility = 0;
					int.TryParse (eachParts [4], out possibility);

					// add more possibility for having special item
					if (playerData.equippedSpecialItem != null
					    && playerData.equippedSpecialItem.id > 69
					    && playerData.equippedSpecialItem.id < 76) {
						possibility += playerData.equippedSpecialItem.exp;
					}

					bool isLuck = UnityEngine.Random.Range (0, 100) < possibility;
					if (isLuck) {
						Trophy newTrophy = new Trophy ();
						int type = 0;
						int.TryParse (eachParts [0], out type);
						newTrophy.type = type;

						int deltaValue = 0;
						int.TryParse (eachParts [1], out deltaValue);
						newTrophy.deltaValue = deltaValue;

						int entryId = 0;
						int.TryParse (eachParts [2], out entryId);
						newTrophy.entryId = entryId;
						newTrophy.displayString = eachParts [3];
						trophylist.Add (newTrophy);
					}
				}
			}
		}

		// Conditions are ','-separated with '/'-separated parts, read in the same order as the
		// left and right conditions above.
		if (eventJsonObject.conditions != null && eventJsonObject.conditions.Length > 0) {
			string[] conditions = eventJsonObject.conditions.Split (',');
			for (int i = 0; i < conditions.Length; i++) {
				string[] eachParts = conditions [i].Split ('/');
				if (eachParts.Length > 0) {
					Condition condition = new Condition ();
					int type = 0;
					int.TryParse (eachParts [0], out type);
					condition.type = type;

					int attrType = 0;
					int.TryParse (eachParts [1], out attrType);
					condition.attrType = attrType;

					string requireBigger = eachParts [2];
					if (requireBigger.Equals ("TRUE")) {
						condition.requireBigger = true;
					} else {
						condition.requireBigger = false;
					}

					int comparaValue = 0;
					int.TryParse (eachParts [3], out comparaValue);
					condition.attrValue = comparaValue;

					// A friend condition picks a random known NPC. That NPC becomes the opponent
					// when the event has a battle, receives friendship and become-friend trophies
					// of 10 each, and fills the friend tokens in the display text.
					if (type == Condition.C_FRIEND) {
						bool conditionMeet = playerData.knownNPCList.Count > 0;
						if (conditionMeet) {
							NPC npc = playerData.knownNPCList [UnityEngine.Random.Range (0, playerData.knownNPCList.Count)];
							if (eventJsonObject.hasBattle) {
								newEvent._hasBattle = true;
								newEvent.fightNPCIdList.Add (npc.id);
								newEvent.fightNPClevelList.Add (npc.level);
							}

							Trophy newTrophy = new Trophy ();
							newTrophy.type = Trophy.T_FRIENDSHIP;
							newTrophy.deltaValue = 10;
							newTrophy.entryId = npc.id;
							trophylist.Add (newTrophy);

							Trophy friendTrophy = new Trophy ();
							friendTrophy.type = Trophy.T_BECOME_FRIEND;
							friendTrophy.deltaValue = 10;
							friendTrophy.entryId = npc.id;
							trophylist.Add (friendTrophy);

							// This runs after the earlier substitutions, so the "friendName" and
							// "[friendId]" tokens survive until now.
							newEvent._eventDisplayString = newEvent._eventDisplayString
								.Replace ("friendName", npc.name)
								.Replace ("[friendId]", npc.id.ToString ());

						}
						// requireBigger is overwritten with whether any known NPC exists;
						// isConditionMeet tests C_FRIEND by list count rather than by this flag.
						condition.requireBigger = conditionMeet;
					}
					newEvent.conditions.Add (condition);

				}
			}
		}
		Debug.Log("display:" + newEvent._eventDisplayString);
		// Assigns the collected list, replacing whatever list the Event held.
		newEvent.trophyList = trophylist;

		return newEvent;
	}

	public static Event parseJsonEventToEvent(EventJson eventJsonObject, PlayerData playerData)
	{
		// Four forms of address are chosen by playerData.genderF and substituted for the tokens
		// name1 to name4 in the texts below.
		string youngerName = playerData.genderF?"小妹":"小弟";
		string gtitleName = playerData.genderF?"贤妹":"贤弟";
		string gfriendName = playerData.genderF?"姑娘":"兄台";
		string biggerName = playerData.genderF?"阿姐":"大哥";


		Event newEvent = new Event();

		//基础数据
		newEvent._eventId = eventJsonObject.id;
		// Special events always cost 5 stamina, regardless of the data.
		newEvent.staminaCost = 5;
		newEvent.nameCardString = eventJsonObject.nameCardString;
		newEvent._eventDisplayString = eventJsonObject.displayString
			.Replace("yourname", "&"+playerData.name+"&")
			.Replace("name1",youngerName)
			.Replace("name2",gtitleName)
			.Replace("name3",gfriendName)
			.Replace("name4",biggerName);
		newEvent.shortName = eventJsonObject.shortName;
		newEvent.type = eventJsonObject.type;
		newEvent._eventName = eventJsonObject.name;
		newEvent.openFightEventId = eventJsonObject.openFightEventId; //打完之后跳转什么事件
		newEvent.conditionFailedDisplayString = eventJsonObject.conditionFailedDisplayString;
		if (newEvent.conditionFailedDisplayString == null
		    || newEvent.conditionFailedDisplayString.Equals (String.Empty)) {
			newEvent.conditionFailedDisplayString = "未达成事件条件";
		}


		newEvent.locationId = eventJsonObject.location;
		newEvent.leftChoice = eventJsonObject.leftChoice;
		newEvent.rightChoice = eventJsonObject.rightChoice;
		// The success texts get the same name and address substitutions, while the fail texts
		// below are copied unchanged.
		newEvent.leftSuccessString = eventJsonObject.leftSuccessString
			.Replace("yourname", "&"+playerData.name+"&")
			.Replace("name1",youngerName)
			.Replace("name2",gtitleName)
			.Replace("name3",gfriendName)
			.Replace("name4",biggerName);
		newEvent.rightSuccessString = eventJsonObject.rightSuccessString
			.Replace("yourname", "&"+playerData.name+"&")
			.Replace("name1",youngerName)
			.Replace("name2",gtitleName)
			.Replace("name3",gfriendName)
			.Replace("name4",biggerName);
		newEvent.leftFailString = eventJsonObject.leftFailString;
		newEvent.rightFailString = eventJsonObject.rightFailString;
		newEvent.leftConditionSuccessString = eventJsonObject.leftConditionSuccessString
			.Replace("yourname", "&"+playerData.name+"&")
			.Replace("name1",youngerName)
			.Replace("name2",gtitleName)
			.Replace("name3",gfriendName)
			.Replace("name4",biggerName);
		newEvent.rightConditionSuccessString = eventJsonObject.rightConditionSuccessString
			.Replace("yourname", "&"+playerData.name+"&")
			.Replace("name1",youngerName)
			.Replace("name2",gtitleName)
			.Replace("name3",gfriendName)
			.Replace("name4",biggerName);
		newEvent.leftConditionFailString = eventJsonObject.leftConditionFailString;
		newEvent.rightConditionFailString = eventJsonObject.rightConditionFailString;

		//battle
		if (eventJsonObject.hasBattle == true) {
			newEvent._hasBattle = true;
			//get NPC ID
			string enemies = eventJsonObject.enemies;
			// Blank entries are skipped, so a trailing comma such as "5-2," still yields a single
			// enemy.
			string[] enemyParts = enemies.Split (',');

			for (int i = 0; i < enemyParts.Length; i++) {
				if (enemyParts[i]==null||enemyParts[i].Trim().Length==0) {
					continue;
				}
				string[] eachPart = enemyParts[i].Split ('-');
				int level = 1;
				if (eachPart.Length == 2) {
					int.TryParse (eachPart [1], out level);
				}
				int npcId = 0;
				int.TryParse (eachPart [0], out npcId);

				// For event ids 5 to 68, each entry in clearedKings adds 7 levels. For example,
				// base level 3 with two entries gives 17.
				if (newEvent._eventId > 4 && newEvent._eventId < 69) {
					level += playerData.clearedKings.Count * 7;
				}

				newEvent.fightNPCIdList.Add(npcId);
				newEvent.fightNPClevelList.Add(level);
			}
		}

		//for link events
		string preEvents = eventJsonObject.preEvents;
		if (preEvents != null && preEvents.Length > 0) {
			string[] events = preEvents.Split (',');
			for (int i = 0; i < events.Length; i++) {
				int eventId = 0;
				int.TryParse (events [i], out eventId);
				newEvent.preEventIds.Add (eventId);
			}
		}

		string postEvents = eventJsonObject.postEvents;
		if (postEvents != null && postEvents.Length > 0) {
			string[] events = postEvents.Split (',');
			for (int i = 0; i < events.Length; i++) {
				int eventId = 0;
				int.TryParse (events [i], out eventId);
				newEvent.postEventIds.Add (eventId);
			}
		}

		// Block ids are parsed like the pre and post ids: comma-separated, with a non-numeric
		// entry added as 0.
		string blockEvents = eventJsonObject.blockEvents;
		if (blockEvents != null && blockEvents.Length > 0) {
			string[] events = blockEvents.Split (',');
			for (int i = 0; i < events.Length; i++) {
				int eventId = 0;
				int.TryParse (events [i], out eventId);
				newEvent.blockEventIds.Add (eventId);
			}
		}

		//固定奖励
		string trophysString = eventJsonObject.trophys;
		if (trophysString != null && trophysString.Length > 0) {
			// Entries are ';'-separated with ','-separated parts, and an entry with fewer than
			// four parts is skipped. For example, "1,2,3" is ignored.
			string[] trophys = trophysString.Split (';');
			for (int i = 0; i < trophys.Length; i++) {
				string[] eachParts = trophys [i].Split (',');
				if(eachParts.Length<4){
					continue;
				}
				int type = 0, deltaValue = 0, entryId = 0;
				int.TryParse (eachParts [0], out type);
				int.TryParse (eachParts [1], out deltaValue);
				int.TryParse (eachParts [2], out entryId);
				string nameString = eachParts [3];
				Trophy newTrophy = new Trophy (type, deltaValue, entryId, nameString);
				newEvent.trophyList.Add (newTrophy);
			}
		}

		// Only the success text gets substitutions; the failure text is copied as stored.
		newEvent.postEventStringSuccess = eventJsonObject.postEventStringSuccess
			.Replace("yourname", "&"+playerData.name+"&")
			.Replace("name1",youngerName)
			.Replace("name2",gtitleName)
			.Replace("name3",gfriendName)
			.Replace("name4",biggerName);
		newEvent.postEventStringFailure = eventJsonObject.postEventStringFailure;

		string conditionString = eventJsonObject.conditions;
		if (conditionString != null && conditionString.Length > 0) {
			// Parts are read as "type,attrType,requireBigger,value", and only the lowercase text
			// "true" sets requireBigger.
			string[] conditons = conditionString.Split (';');
			for (int i = 0; i < conditons.Length; i++) {
				string[] eachParts = conditons [i].Split (',');
				int type = 0, attrType = 0, attrValue = 0;
				int.TryParse (eachParts [0], out type);
				int.TryParse (eachParts [1], out attrType);
				string requireBigger = eachParts [2];
				int.TryParse (eachParts [3], out attrValue);
				Condition newCondition = new Condition (type, attrType, requireBigger.Equals ("true"), attrValue);
				newEvent.conditions.Add (newCondition);
			}
		}

		string leftConditionString = eventJsonObject.leftConditions;
		if (leftConditionString != null && leftConditionString.Length > 0) {
			string[] leftConditons = leftConditionString.Split (';');
			for (int i = 0; i < leftConditons.Length; i++) {
				string[] eachParts = leftConditons [i].Split (',');
				int type = 0, attrType = 0, attrValue = 0;
				int.TryParse (eachParts [0], out type);
				int.TryParse (eachParts [1], out attrType);
				string requireBigger = eachParts [2];
				int.TryParse (eachParts [3], out attrValue);
				Condition newCondition = new Condition (type, attrType, requireBigger.Equals ("true"), attrValue);
				newEvent.leftConditions.Add (newCondition);
			}
		}
		string rightConditionString = eventJsonObject.rightConditions;
		if (rightConditionString != null && rightConditionString.Length > 0) {
			string[] rightConditons = rightConditionString.Split (';');
			for (int i = 0; i < rightConditons.Length; i++) {
				string[] eachParts = rightConditons [i].Split (',');
				int type = 0, attrType = 0, attrValue = 0;
				int.TryParse (eachParts [0], out type);
				int.TryParse (eachParts [1], out attrType);
				string requireBigger = eachParts [2];
				int.TryParse (eachParts [3], out attrValue);
				Condition newCondition = new Condition (type, attrType, requireBigger.Equals ("true"), attrValue);
				newEvent.rightConditions.Add (newCondition);
			}
		}

		// Unlike the normal-event parser, the left and right trophies go into their own lists on
		// the Event, not into trophyList. These loops have no four-part check.
		string leftTrophysString = eventJsonObject.leftTrophys;
		if (leftTrophysString != null && leftTrophysString.Length > 0) {
			string[] trophys = leftTrophysString.Split (';');
			for (int i = 0; i < trophys.Length; i++) {
				string[] eachParts = trophys [i].Split (',');
				int type = 0, deltaValue = 0, entryId = 0;
				int.TryParse (eachParts [0], out type);
				int.TryParse (eachParts [1], out deltaValue);
				int.TryParse (eachParts [2], out entryId);
				string nameString = eachParts [3];
				Trophy newTrophy = new Trophy (type, deltaValue, entryId, nameString);
				newEvent.leftTrophys.Add (newTrophy);
			}
		}

		string rightTrophysString = eventJsonObject.rightTrophys;
		if (rightTrophysString != null && rightTrophysString.Length > 0) {
			string[] trophys = rightTrophysString.Split (';');
			for (int i = 0; i < trophys.Length; i++) {
				string[] eachParts = trophys [i].Split (',');
				int type = 0, deltaValue = 0, entryId = 0;
				int.TryParse (eachParts [0], out type);
				int.TryParse (eachParts [1], out deltaValue);
				int.TryParse (eachParts [2], out entryId);
				string nameString = eachParts [3];
				Trophy newTrophy = new Trophy (type, deltaValue, entryId, nameString);
				newEvent.rightTrophys.Add (newTrophy);
			}
		}

		//battle
		if (eventJsonObject.leftEnemies != null && !eventJsonObject.leftEnemies.Equals(String.Empty)) {
			// Entries whose id is 0 or below, including non-numeric ones, are dropped together
			// with their level, which keeps the id and level lists the same length.
			string enemies = eventJsonObject.leftEnemies;
			string[] enemyParts = enemies.Split (',');
			for (int i = 0; i < enemyParts.Length; i++) {
				string[] eachPart = enemyParts[i].Split ('-');
				int level = 1;
				if (eachPart.Length == 2) {
					int.TryParse (eachPart [1], out level);
				}
				int npcId = 0;
				int.TryParse (eachPart [0], out npcId);
				if (npcId > 0) {
					newEvent.leftEnemies.Add (npcId);
					newEvent.leftEnemiesLevels.Add (level);
				}
			}
		}
		//battle
		if (eventJsonObject.rightEnemies != null && !eventJsonObject.rightEnemies.Equals(String.Empty)) {
			string enemies = eventJsonObject.rightEnemies;
			string[] enemyParts = enemies.Split (',');
			for (int i = 0; i < enemyParts.Length; i++) {
				string[] eachPart = enemyParts[i].Split ('-');
				int level = 1;
				if (eachPart.Length == 2) {
					int.TryParse (eachPart [1], out level);
				}
				int npcId = 0;
				int.TryParse (eachPart [0], out npcId);
				if (npcId > 0) {
					newEvent.rightEnemies.Add (npcId);
					newEvent.rightEnemiesLevels.Add (level);
				}
			}
		}



		return newEvent;
	}

	/// <summary>
	/// Dispatches on condition.type and then on attrType. An unknown type, or an attrType with no
	/// case, reaches the final return false.
	/// </summary>
	public static bool isConditionMeet(PlayerCaculatedStatus playerStatus, PlayerData playerData, Condition condition)
	{
		switch (condition.type) {
		case Condition.C_S: 
			//money
			if (playerData.atHome) {
				return CheckCondition (playerData.silver, condition.attrValue, condition.requireBigger);
			} else {
				return CheckCondition (playerData.pocketMoney, condition.attrValue, condition.requireBigger);
			}
		case Condition.C_R: 
			//reputation
			Debug.Log ("check condition:" + CheckCondition (playerData.reputation, condition.attrValue, condition.requireBigger));
			return CheckCondition (playerData.reputation, condition.attrValue, condition.requireBigger);
		case Condition.C_AS: 
			//abilities 
			switch (condition.attrType) {
			case Condition.CA_B: 
				return CheckCondition (playerStatus.bili, condition.attrValue, condition.requireBigger);
			case Condition.CA_G: 
				return CheckCondition (playerStatus.gengu, condition.attrValue, condition.requireBigger);
			case Condition.CA_I: 
				return CheckCondition (playerStatus.qili, condition.attrValue, condition.requireBigger);
			case Condition.CA_W: 
				return CheckCondition (playerStatus.wuxing, condition.attrValue, condition.requireBigger);
			case Condition.CA_S: 
				return CheckCondition (playerStatus.shenfa, condition.attrValue, condition.requireBigger);
			case Condition.CA_HP: 
				return CheckCondition (playerStatus.hp, condition.attrValue, condition.requireBigger);
			case Condition.CA_MP: 
				return CheckCondition (playerStatus.mp, condition.attrValue, condition.requireBigger);
			}
			break;
		case Condition.C_AP: 
			//powers
			switch (condition.attrType) {
			case Condition.CAP_Q: 
				return CheckCondition (playerStatus.quanzhang, condition.attrValue, condition.requireBigger);
			case Condition.CAP_Z: 
				return CheckCondition (playerStatus.zhitui, condition.attrValue, condition.requireBigger);
			case Condition.CAP_D: 
				return CheckCondition (playerStatus.daofa, condition.attrValue, condition.requireBigger);
			case Condition.CAP_J: 
				return CheckCondition (playerStatus.jianfa, condition.attrValue, condition.requireBigger);
			case Condition.CAP_Qi: 
				return CheckCondition (playerStatus.qimen, condition.attrValue, condition.requireBigger);
			case Condition.CAP_A: 
				return CheckCondition (playerStatus.anqi, condition.attrValue, condition.requireBigger);
			}
			break;
		case Condition.C_AF: 
			// For this type, attrType holds an NPC id and attrValue the friendship threshold.
			// List.Contains compares with NPC.Equals, while the Find below matches on id.
			NPC conditionNPC = new NPC ();
			conditionNPC.id = condition.attrType;
			if (!playerData.knownNPCList.Contains (conditionNPC)) {
				Debug.Log ("不认识啊");
				return false;
			} 
			Debug.Log ("师弟啊");
			return CheckCondition (playerData.knownNPCList.Find (x => x.id == conditionNPC.id).friendship, condition.attrValue, condition.requireBigger);

		case Condition.C_MEN: 
			// This ignores the condition's values and passes only when menPaiIndex is strictly
			// below MEN_SHAO_LIN_INDEX.
			return CheckCondition (playerData.menPaiIndex, MenpaiHandler.MEN_SHAO_LIN_INDEX, false);

		case Condition.C_CLOSE: 
			// Passes while the event id held in attrValue is not among the player's blocked event
			// ids.
			return playerData.blockedEventIds.Contains (condition.attrValue) == false;

		case Condition.C_FRIEND: 
			return playerData.knownNPCList.Count > 0;

		case Condition.C_ITEM: 
			// Passes only when the equipped special item's id equals attrType.
			return playerData.equippedSpecialItem != null && playerData.equippedSpecialItem.id == condition.attrType;

		case Condition.C_STORAGE: 
			return playerData.storageItemList.Find (item => item.id == condition.attrType) != null;

		case Condition.C_HIDDEN: 
			// attrType 1 requires menPaiIndex 0 and no betrayals; any other value requires
			// menPaiIndex 0 and at least seven betrayals.
			if (condition.attrType == 1) {
				return playerData.menPaiIndex == 0 && playerData.betrayedMenpai.Count == 0;
			} else {
				return playerData.menPaiIndex == 0 && playerData.betrayedMenpai.Count >= 7;
			}

		}

		return false;
	}

	/// <summary>
	/// Returns Unity rich-text strings. The C_AS cases for HP and MP have no entry, so they fall
	/// through to the generic text at the end.
	/// </summary>
	public static string GetConditionFailString(Condition condition){
		switch (condition.type) {
		case Condition.C_S: 
			return "<color=#ff6280>囊中羞涩</color>";
		case Condition.C_R: 
			return "<color=#ff6280>名声不足</color>";
		case Condition.C_AS: 
			switch(condition.attrType)
			{
			case Condition.CA_B: 
				return "<color=#ff6280>勇</color>不足";
			case Condition.CA_G: 
				return "<color=#ff6280>仁</color>不足";
			case Condition.CA_I: 
				return "<color=#ff6280>义</color>不足";
			case Condition.CA_W: 
				return "<color=#ff6280>智</color>不足";
			case Condition.CA_S: 
				return "<color=#ff6280>敏</color>不足";
			}
			break;
		case Condition.C_AP: 
			//powers
			switch (condition.attrType) {
			case Condition.CAP_Q: 
				return "<color=#ff6280>拳掌</color>经验不足";
			case Condition.CAP_Z: 
				return "<color=#ff6280>指腿</color>经验不足";
			case Condition.CAP_D: 
				return "<color=#ff6280>刀法</color>经验不足";
			case Condition.CAP_J: 
				return "<color=#ff6280>剑法</color>经验不足";
			case Condition.CAP_Qi: 
				return "<color=#ff6280>枪棍</color>经验不足";
			case Condition.CAP_A: 
				return "<color=#ff6280>暗器</color>经验不足";
			}
			break;
		case Condition.C_AF: 
			NPC conditionNPC = new NPC ();
			conditionNPC.id = condition.attrType;
			// Looks up the NPC by the id in attrType to show its name, wrapped in ColorPicker's
			// colour tags.
			return ColorPicker.getNPCColorPrefix()+DatabaseNPC.LoadNPCFromId(conditionNPC.id,1).name+ColorPicker.getColorEnd()+"好感不足";
		case Condition.C_MEN: 
			return "入派失败，已加入其他门派。";
		case Condition.C_CLOSE: 
			return "事件已关闭";
		case Condition.C_FRIEND: 
			return "此处并无好友居住";
		case Condition.C_ITEM: 
			return "未携带特殊道具";
		case Condition.C_STORAGE: 
			return "未获得必须道具";
		case Condition.C_HIDDEN: 
			return "未达到隐藏条件";
		}


		return "未达到一定条件。（自身属性，武功经验，好友好感度等）";
	}

	//checking condition whether it's met with condition given. -1 is ok
	public static int isAllConditionsMeet(PlayerData playerData, List<Condition> conditions){
		// Returns the index of the first condition that fails, or -1 when all pass or the list is
		// empty. For example, if the second of three conditions fails, the result is 1. The status
		// object is computed once and shared by every check.
		int returnValue = -1;
		PlayerCaculatedStatus playerStatus = new PlayerCaculatedStatus 	(playerData);

		for (int i = 0; i < conditions.Count; i++) {
			Debug.Log ("condition type:" + conditions[i].type);
			Debug.Log ("condition a type:" + conditions[i].attrType);
			Debug.Log ("condition bigger?:" + conditions[i].requireBigger);
			Debug.Log ("condition value:" + conditions[i].attrValue);
			if (!isConditionMeet (playerStatus,playerData, conditions [i])) {
				returnValue = i;
				break;
			}
		}
		return returnValue;
	}

	/// <summary>
	/// requireBigger passes on equal or greater, while the other mode passes only when strictly
	/// below. For a value of 100 against 100, the first returns true and the second false.
	/// </summary>
	public static bool CheckCondition(int playerValue, int conditionValue, bool requireBigger){
		if (requireBigger) {
			return playerValue >= conditionValue;
		} else {
			return playerValue < conditionValue;
		}
	}

	public static Event MakeEvent(int eventType, int secondType, PlayerData playerData){

		// Picks an id from 2001 to 2026, since the upper bound is excluded.
		int eventId = UnityEngine.Random.Range (2001, 2027);
		//下限
		if (eventId < 2013 && eventId >= 2007) {
			int lvl = 5;
			int rep = playerData.reputation;
			// lvl is the index of the first of five reputation thresholds that the reputation
			// falls below, or 5 when it reaches all of them.
			for (int i = 0; i < 5; i++) {
				if (rep < UtilsPlayer.repToEventExpMap [i]) {
					lvl = i;
					break;
				}
			}
			// lvl 0 always gives index 0; otherwise Range picks lvl-1 or lvl. For example, lvl 2
			// yields event 2008 or 2009, and lvl 5 yields 2011 or 2012.
			int pickupIndex = lvl == 0 ? 0 : UnityEngine.Random.Range (lvl - 1, lvl + 1);
			eventId = 2007 + pickupIndex;
		}

		// Ids outside 2007 to 2012 pass through unchanged, including the strength-scaled ids 2013,
		// 2014 and 2016.
		return LoadNormalEventJson (eventId, playerData);
	}

	public static Event MakeFirstGameEvent(){
		// Uses a fixed event id and reads player data from the shared UniversalClass.playerData
		// instead of taking it as a parameter.
		return LoadNormalEventJson (2999, UniversalClass.playerData);
	}

	public static Event MakeBackHomeEvent(string display, int income, int powerType, int powerUp, int wuxingUp){
		// Marked with event id -3. An income trophy is always added, even for 0; the other
		// trophies depend on their arguments.
		Event newEvent = new Event ();
		newEvent._eventId = -3;
		newEvent.type = GameEvent.E_BACK_HOME;
		newEvent._eventDisplayString = display;

		Trophy incomeTrophy = new Trophy ();
		incomeTrophy.type = Trophy.T_S;
		incomeTrophy.deltaValue = income;
		newEvent.trophyList.Add (incomeTrophy);

		if (powerUp > 0) {
			Trophy powerTrophy = new Trophy ();
			powerTrophy.type = Trophy.T_POWER;
			powerTrophy.entryId = powerType;
			powerTrophy.deltaValue = powerUp;
			newEvent.trophyList.Add (powerTrophy);
		}

		if (wuxingUp > 0) {
			Trophy wuxingTrophy = new Trophy ();
			wuxingTrophy.type = Trophy.T_POWER;
			// The wuxing gain uses the same T_POWER trophy type as the power gain, told apart by
			// entryId Item.I_AS4.
			wuxingTrophy.entryId = Item.I_AS4;
			wuxingTrophy.deltaValue = wuxingUp;
			newEvent.trophyList.Add (wuxingTrophy);
		}

		if (powerType != GameItem.S_NULL) {
			Trophy expTrophy = new Trophy ();
			expTrophy.type = Trophy.T_EXP;
			expTrophy.entryId = powerType;
			// Adds 5 to 10 experience, since the upper bound 11 is excluded.
			expTrophy.deltaValue = UnityEngine.Random.Range (5, 11);
			newEvent.trophyList.Add (expTrophy);
		}

		return newEvent;
	}

	public static Event MakeOutHomeEvent(){
		// Marked with event id -2 and carries only display text, with no trophies.
		Event newEvent = new Event ();
		newEvent._eventId = -2;
		newEvent.type = GameEvent.E_OUT_HOME;
		newEvent._eventDisplayString = "闯江湖去也！！！";
		return newEvent;
	}

	public static Event MakeBackOutHomeEvent(string display, int income, int powerType, int powerUp, int wuxingUp){
		// Builds the same trophies as MakeBackHomeEvent but uses event id -1.
		Event newEvent = new Event ();
		newEvent._eventId = -1;
		newEvent.type = GameEvent.E_BACK_HOME;
		newEvent._eventDisplayString = display;

		Trophy incomeTrophy = new Trophy ();
		incomeTrophy.type = Trophy.T_S;
		incomeTrophy.deltaValue = income;
		newEvent.trophyList.Add (incomeTrophy);

		if (powerUp > 0) {
			Trophy powerTrophy = new Trophy ();
			powerTrophy.type = Trophy.T_POWER;
			powerTrophy.entryId = powerType;
			powerTrophy.deltaValue = powerUp;
			newEvent.trophyList.Add (powerTrophy);
		}

		if (wuxingUp > 0) {
			Trophy wuxingTrophy = new Trophy ();
			wuxingTrophy.type = Trophy.T_POWER;
			wuxingTrophy.entryId = Item.I_AS4;
			wuxingTrophy.deltaValue = wuxingUp;
			newEvent.trophyList.Add (wuxingTrophy);
		}

		if (powerType != GameItem.S_NULL) {
			Trophy expTrophy = new Trophy ();
			expTrophy.type = Trophy.T_EXP;
			expTrophy.entryId = powerType;
			expTrophy.deltaValue = UnityEngine.Random.Range (5, 11);
			newEvent.trophyList.Add (expTrophy);
		}

		return newEvent;
	}

	public static Event MakeWorkPromotionEvent(PlayerData playerData, int workType, int newTier){
		Event newEvent = new Event ();
		newEvent.type = GameEvent.E_TEXT;
		// An unmatched workType leaves the display string unset, though the reward trophy is still
		// built.
		switch(workType){
		case UtilsPlayer.WORK_TYPE_WOOD:
			newEvent._eventDisplayString = "伐木级别提升了。\n 获得新斧头。";
			break;
		case UtilsPlayer.WORK_TYPE_WUSHU:
			newEvent._eventDisplayString = "卖艺级别提升了。\n 获得新石板。";
			break;
		case UtilsPlayer.WORK_TYPE_DIAOYU:
			newEvent._eventDisplayString = "钓鱼级别提升了。\n 获得新钓竿。";
			break;
		case UtilsPlayer.WORK_TYPE_KUAIDI:
			newEvent._eventDisplayString = "送货级别提升了。\n 获得新载具。";
			break;
		}

		Trophy newTrophy = new Trophy();
		newTrophy.type = Trophy.T_ITEM;
		// The table is indexed from workType 1 and newTier 2. For example, workType 1 promoted to
		// tier 2 reads entry [0][0].
		newTrophy.entryId = UtilsPlayer.workTierRewardItem [workType - 1][newTier - 2];
		Item newItem = DatabaseItem.LoadItemFromId (newTrophy.entryId);
		newTrophy.deltaValue = 1;
		newTrophy.displayString = newItem.name;

		newEvent.trophyList.Add (newTrophy);
		return newEvent;
	}

	//从已经搜集好的事件中，挑选一个未见过的事件；如果已经选完了，则进行crack
	public static Event MakeSpecialEvent(PlayerData playerData){
		// Works on a copy of the candidate ids and drops any id already waiting. RandomControl
		// then picks from the rest, given the blocked ids.
		List<int> copiedPossibleSpecialEventIds = new List<int> (playerData.possibleSpecialEventIds);
			List<int> possibleIdSearchList = new List<int>();

			for (int i = 0; i < copiedPossibleSpecialEventIds.Count; i++) {
				if (!playerData.waitingSpecialEventIds.Contains (copiedPossibleSpecialEventIds [i])) {
					possibleIdSearchList.Add (copiedPossibleSpecialEventIds [i]);
				}
			}

			int foundEventId = RandomControl.findPossibleEventId (possibleIdSearchList, playerData.blockedEventIds);

			Event eventFromId = new Event ();
			eventFromId._eventId = foundEventId;
			// The Contains test matches a throwaway Event carrying only the found id, so it
			// depends on Event's Equals.
			if (playerData.unCheckedEvents.Contains (eventFromId)) {
				return RandomControl.getRandomNormalEvent (playerData);
			}
			// When no id could be found, a random normal event is returned instead.
			if (foundEventId == RandomResult.eventIdNoEventFind) {
				return RandomControl.getRandomNormalEvent (playerData);
			}
			return getSpecialEventById (foundEventId, playerData);
	}

	public static Event getSpecialEventById(int eventId, PlayerData playerData){
		// Returns null for an id that is not among the special events.
		return LoadEventJson (eventId, playerData);
	}

	public static Event getFightEventById(int eventId, PlayerData playerData){
		// Returns null for an id that is not among the fight events.
		return LoadFightEventJson (eventId, playerData);
	}

}
