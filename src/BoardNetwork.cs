/*
 * Fetches one leaderboard page from the game server as a coroutine and hands the parsed BoardData
 * to the callback. The server wraps the board as a JSON string inside a NetworkResponse, so the
 * reply is parsed twice. The callback gets null on any network or HTTP error, or when the server
 * reports failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;


public class BoardNetwork : MonoBehaviour
{

    private static string BASE_URL = "https://www.game-server.example:8082/";
 
    [Serializable]
    public class BoardData {
        public BoardCharJson[] topList;
        public int[] rankRangeList;
        public int total;
    }
    public IEnumerator GetBoard(int index, Action<BoardData> callback) {
        UnityWebRequest www = UnityWebRequest.Get(BASE_URL + "rest/board/getBoard/" + index);
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            callback(null);
        } else {
            NetworkResponse response = JsonUtility.FromJson<NetworkResponse>(www.downloadHandler.text);
            if(response.success) {
                // The board JSON arrives as the string field data, and every backslash is stripped
                // from it before the second parse.
                string replacedResponse = response.data.Replace("\\", string.Empty);
                BoardData boardData = JsonUtility.FromJson<BoardData>(replacedResponse);
                callback(boardData);
            } else {
                callback(null);
            }
        }
        www.Dispose();
    }
}
