/*
 * Random helpers for picking events: whether the next event is normal or special, which normal
 * type, and which event id is still allowed. The choices come from UnityEngine.Random, and the
 * events are built by DatabaseEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class RandomControl {
	public RandomControl() {
		

	}

	//Direct random range int, not including endnumber.
	public static int getRandomInt(int start, int notIncludeEnd) {
		return UnityEngine.Random.Range (start, notIncludeEnd);
	}

	//the logic for finding a random event
	public static Event getRandomEvent(PlayerData playerData) {
		Event ev = new Event ();
		int specialEventGenerateType = getRandomEventType ();
		if (specialEventGenerateType == 0) {
			int eventType = getRandomNormalEventType ();
			ev = DatabaseEvent.MakeEvent (0, eventType, playerData);
		} else {
			ev = DatabaseEvent.MakeSpecialEvent (playerData);
		}
		return ev;
	}

	/// <summary>
	/// Until 5 special events are cleared, every pick is special (1). After that a roll of 31 to 99
	/// (69 of 100) is normal and 0 to 30 is special.
	/// </summary>
	public static int getRandomEventType() {
		if (UniversalClass.playerData.clearedSpecialEventList.Count < 5) {
			return 1;
		}

		int randomSeed = UnityEngine.Random.Range (0, 100);
		int eventType = randomSeed > 30 ? 0 : 1;
		return eventType;
	}

	/// <summary>
	/// Moves items into a new list in random order and empties inputList, so callers lose the
	/// contents of the list they pass in.
	/// </summary>
	public static List<int> ShuffleList(List<int> inputList) {
		List<int> randomList = new List<int>();

		int randomIndex = 0;
		while (inputList.Count > 0) {
			randomIndex = UnityEngine.Random.Range(0, inputList.Count); //Choose a random object in the list
			randomList.Add(inputList[randomIndex]); //add it to the new, random list
			inputList.RemoveAt(randomIndex); //remove to avoid duplicates
		}

		return randomList;
	}


	/// <summary>
	/// Shuffles the player's ids, removes the first copy of each blocked id, and returns the first
	/// id left, or the not-found value if none remain. playerEventIdList is empty afterwards.
	/// </summary>
	public static int findPossibleEventId(List<int> playerEventIdList, List<int> blockedEventIdList) {
		string possibleEventsText = string.Empty;

		List<int> realAllEventId = ShuffleList (playerEventIdList);
		for (int i = 0; i < realAllEventId.Count; i++) {
			possibleEventsText = possibleEventsText + realAllEventId [i] + ",";
		}
		Debug.Log("possible events:" + possibleEventsText);

		for (int i = 0; i < blockedEventIdList.Count; i++) {
			if (realAllEventId.Contains(blockedEventIdList[i])) {
				realAllEventId.Remove (blockedEventIdList [i]);
			}
		}

		if (realAllEventId.Count > 0) { // still has that special event to pick
			return realAllEventId[0];
		} else {
			return RandomResult.eventIdNoEventFind;
		}
	}

	/// <summary>
	/// Normal event types are 0 to 4, since the upper bound is excluded.
	/// </summary>
	public static int  getRandomNormalEventType() {
		return UnityEngine.Random.Range(0,5);
	}

	public static Event getSpecialEvent(PlayerData playerData) {
		return DatabaseEvent.MakeSpecialEvent (playerData);
	}

	public static Event getRandomNormalEvent(PlayerData playerData) {
		int eventType = getRandomNormalEventType ();
		return DatabaseEvent.MakeEvent (0, eventType, playerData);
	}

	public static Location getRandomLocation(PlayerData playerData) {
		return DatabaseLocation.getRandomLocation();
	}
}
