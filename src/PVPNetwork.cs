/*
 * Talks to the game server with JSON POSTs that run as coroutines: one fetches a PvP opponent, the
 * other redeems a gift code. Results reach callers as status codes through callbacks. Requests
 * carry the static UserInfo credentials or the device identifier, and give up after networkTimeOut
 * seconds. LoadStrengthBoardCache only reads PlayerPrefs and returns a cached board string while
 * that string is under twelve hours old.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using UnityEngine.Networking;

public class PVPNetwork : MonoBehaviour
{
	//server address
	private static string BASE_URL = "https://game-server.example:8082/";

	private static string TOP_LIST_STRING = "topStrengthList";
	private static string BOARD_TWO_CACHE = "board2cache";
	private static string BOARD2_LAST_SAVE_DATE = "lastSaveDateBoard2";
	private static string GIFT_CODE = "gift_code";
	
	/// <summary>
	/// UnityWebRequest.timeout is in seconds.
	/// </summary>
	private static int networkTimeOut = 15;

	[Serializable]
	public class GetPVPOpponentJson
	{
		public string id;
		public string token;
		public int strength;
		public int enemyIndex;
		public int difficulty;
	}
	
	/// <summary>
	/// Works only when run through StartCoroutine. The callback gets 500 with nulls on any network
	/// or HTTP error, whatever the real status. On 200 it gets the parsed character plus the raw
	/// JSON. On any other code it gets that code with nulls.
	/// </summary>
	public IEnumerator GetPVPOpponent(int myStrength,int difficulty,int enemyIndex, Action<long,GameCharacterJson, string> callback)
	{
		GetPVPOpponentJson request = new GetPVPOpponentJson();
		request.id = UserInfo.userId;
		request.token = UserInfo.token;
		request.strength = myStrength;
		request.difficulty = difficulty;
		request.enemyIndex = enemyIndex;

		string requestJson = JsonUtility.ToJson(request);

		Debug.Log("pvp request strength: " + myStrength);

		UnityWebRequest www = UnityWebRequest.Post(BASE_URL + "rest/char/getRandomOpponent", requestJson, "application/json");
		www.SetRequestHeader("Content-Type", "application/json");
		www.timeout = networkTimeOut;
		yield return www.SendWebRequest();
		
		if (www.isNetworkError || www.isHttpError) {
			Debug.Log(www.error);
			callback.Invoke(500, null, null);
		}
		else {
			if(www.responseCode == 200){
				Debug.Log("pvp id get " + www.downloadHandler.text);
				GameCharacterJson enemyJson = JsonUtility.FromJson<GameCharacterJson>(www.downloadHandler.text);
				callback.Invoke (www.responseCode, enemyJson,www.downloadHandler.text);
			}
			else{
				callback.Invoke (www.responseCode, null, null);
			}
		}
		www.Dispose();

	}
	
	[Serializable]
	public class GiftJson
	{
		public string id;
		public string userId;
		public string rewardId;
	}
	
	
	//utility
	public IEnumerator RedeemGift (string code, Action<int> callback)
	{
		
		GiftJson giftJson = new GiftJson();
		giftJson.id = code;
		// Sends the device identifier, not UserInfo.userId.
		giftJson.userId = GetUniqueID();

		string requestJson = JsonUtility.ToJson(giftJson);
		
		Debug.Log("json: " + requestJson);

		UnityWebRequest www = UnityWebRequest.Post(BASE_URL + "rest/user/redeemGift", requestJson, "application/json");
		www.SetRequestHeader("Content-Type", "application/json");
		www.timeout = networkTimeOut;
		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError) {
			Debug.Log(www.error);
			callback.Invoke (500);
		}
		else {
			NetworkResponse responseClass = JsonUtility.FromJson<NetworkResponse>(www.downloadHandler.text);
			// On success the server's message is the gift id, checked against redeemedGiftIds: 201
			// if it is already listed, otherwise the id is added and 200 is returned. A failure
			// forwards the server's intValue. This requires playerData and its list to exist.
			if(responseClass.success){
				//already redeemed
				if(UniversalClass.playerData.redeemedGiftIds.Contains(responseClass.message)){
					callback.Invoke (201);
				}
				//not redeemed yet
				else{
					UniversalClass.playerData.redeemedGiftIds.Add(responseClass.message);
					callback.Invoke (200);
				}

				Debug.Log("redeem success");
			}
			else{
				Debug.Log("redeem fail: " + responseClass.intValue);
				callback.Invoke (responseClass.intValue);
			}
		}
		www.Dispose();
		
	}
	
	// Use this for initialization
	void Start ()
	{
		
		
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	
	
	public string LoadStrengthBoardCache()
	{
		DateTime currentTime = TimeCheatPrevention.GetDateTimeUTC().ToLocalTime();
		string data = string.Empty;
		string saveTime = PlayerPrefs.GetString(BOARD2_LAST_SAVE_DATE);
		// With no stored time, DateTime.MinValue makes the span enormous, so the cache is not
		// used.
		if(saveTime == null || saveTime.Equals(string.Empty))
		{
			saveTime = DateTime.MinValue.ToBinary().ToString();
		}
		
		long saveTimeBinary = Convert.ToInt64(saveTime);
		DateTime latestSaveTime = DateTime.FromBinary(saveTimeBinary);
		TimeSpan span = currentTime.Subtract(latestSaveTime);
		double hours = span.TotalHours;
		
		// A save 3 hours ago gives 3.0 and returns the cache, while 13 hours gives the empty
		// string. A save time later than now gives a negative span and also returns the cache.
		if(hours <= 12.0){
			//do not retrieve data from DB
			data = PlayerPrefs.GetString(BOARD_TWO_CACHE);
		}
		
		return data;
	}
	

	public static string GetUniqueID() {
		return SystemInfo.deviceUniqueIdentifier;
	}
	
}
