/*
 * Coroutines for account and character requests to the game server: sign-up, login, activation,
 * version check, name check, and character create and update. Each one serializes a small JSON
 * body, posts it with a timeout, parses the reply as a NetworkResponse and reports an int status
 * to its callback. The status is 500 for network or HTTP errors and 200 on success; refusals give
 * 400 or the server's intValue, and CheckVersion gives 404. The account id, password and token
 * live in the static UserInfo and are mirrored to PlayerPrefs, and the character calls send
 * whatever token UserInfo currently holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

public class LoginNetwork : MonoBehaviour
{

    /// <summary>
    /// PlayerPrefs keys under which the account id, password and session token persist between
    /// runs.
    /// </summary>
    public static string userIdPrefName = "USER_ID";
    public static string passwordPrefName = "PASSWORD";
    public static string tokenPrefName = "TOKEN";

    private static string BASE_URL = "https://www.game-server.example:8082/";
    /// <summary>
    /// Seconds, applied as UnityWebRequest.timeout on every request here.
    /// </summary>
    private static int networkTimeOut = 15;

    /// <summary>
    /// Body for sign-up and login; the methods here fill in only id and password.
    /// </summary>
    [Serializable]
    public class LoginJson
    {
        public string id;
        public string email;
        public string password;
        public string token;
    }

    [Serializable]
    public class ActivationJson
    {
        public string activationCode;
        public string id;
    }

    [Serializable]
    public class VersionJson
    {
        public string platform;
        public int clientVersion;
    }

    /// <summary>
    /// Registers this device. The id is the device's unique identifier, so repeated sign-ups from
    /// one device send the same id. On success the returned token and the credentials go into
    /// UserInfo and are saved to PlayerPrefs.
    /// </summary>
    public IEnumerator SignUp(Action<int> callback) {
        LoginJson loginJson = new LoginJson();
        loginJson.id = GetUniqueID();
        // A random password, made once and kept before the request, so a sign-up whose answer is lost can still log in.
        loginJson.password = PlayerPrefs.GetString(passwordPrefName, GenerateRandomString(32));
        PlayerPrefs.SetString(passwordPrefName, loginJson.password);

        string json = JsonUtility.ToJson(loginJson);
        UnityWebRequest www = UnityWebRequest.Post(BASE_URL + "rest/user/signup", json, "application/json");
        www.SetRequestHeader("Content-Type", "application/json");
        www.timeout = networkTimeOut;
        yield return www.SendWebRequest();

        // isHttpError is set for status codes of 400 and above; it and transport failures both map
        // to 500.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            callback(500);
        } else {
            NetworkResponse response = JsonUtility.FromJson<NetworkResponse>(www.downloadHandler.text);
            if(response.success) {
                // The server returns the session token in data.
                UserInfo.token = response.data;
                UserInfo.userId = loginJson.id;
                UserInfo.userPassword = loginJson.password;
                PlayerPrefs.SetString(userIdPrefName, UserInfo.userId);
                PlayerPrefs.SetString(passwordPrefName, UserInfo.userPassword);
                PlayerPrefs.SetString(tokenPrefName, UserInfo.token);
                // Save flushes the prefs to disk now rather than leaving the write to a normal
                // application quit.
                PlayerPrefs.Save();
                Debug.Log("signup success: id " + UserInfo.userId);
                  callback(200);
            } else {
                Debug.Log("signup fail");
                callback(400);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Logs in with whatever id and password LoadUserInfo finds in PlayerPrefs, and stores back
    /// only the refreshed token. If nothing was ever saved, UserInfo keeps the values it already
    /// held.
    /// </summary>
    public IEnumerator QuickLogin(Action<int> callback) {

        LoadUserInfo();
        LoginJson loginJson = new LoginJson();
        loginJson.id = UserInfo.userId;
        loginJson.password = UserInfo.userPassword;

        string json = JsonUtility.ToJson(loginJson);
        UnityWebRequest www = UnityWebRequest.Post(BASE_URL + "rest/user/login", json, "application/json");
        www.SetRequestHeader("Content-Type", "application/json");
        www.timeout = networkTimeOut;
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            callback(500);
        } else {
            NetworkResponse response = JsonUtility.FromJson<NetworkResponse>(www.downloadHandler.text);
            if(response.success) {
                UserInfo.token = response.data;
                PlayerPrefs.SetString(tokenPrefName, UserInfo.token);
                PlayerPrefs.Save();
                callback(200);
                Debug.Log("login success");
            } else {
                Debug.Log("login fail");
              callback(400);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Same as QuickLogin, except that a non-null psw replaces the stored password in the request.
    /// That password is not written to PlayerPrefs or UserInfo.
    /// </summary>
    public IEnumerator Login(string psw, Action<int> callback) {

        LoadUserInfo();
        LoginJson loginJson = new LoginJson();
        loginJson.id = UserInfo.userId;
        loginJson.password = psw == null ? UserInfo.userPassword : psw;

        string json = JsonUtility.ToJson(loginJson);
        UnityWebRequest www = UnityWebRequest.Post(BASE_URL + "rest/user/login", json, "application/json");
        www.SetRequestHeader("Content-Type", "application/json");
        www.timeout = networkTimeOut;
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            callback(500);
        } else {
            NetworkResponse response = JsonUtility.FromJson<NetworkResponse>(www.downloadHandler.text);
            if(response.success) {
                UserInfo.token = response.data;
                PlayerPrefs.SetString(tokenPrefName, UserInfo.token);
                PlayerPrefs.Save();
                callback(200);
                Debug.Log("login success");
            } else {
                Debug.Log("login fail");
              callback(400);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Sends an activation code together with this device's id. Both outcomes pass
    /// response.intValue to the callback, so the caller tells success from failure by that value
    /// alone; 500 still means a transport error. A successful code is kept under the PlayerPrefs
    /// key activationCode.
    /// </summary>
    public IEnumerator Activate(string code, Action<int> callback) {
        ActivationJson activationJson = new ActivationJson();
        activationJson.activationCode = code;
        activationJson.id = GetUniqueID();

        string json = JsonUtility.ToJson(activationJson);
        Debug.Log("json: " + json);
        UnityWebRequest www = UnityWebRequest.Post(BASE_URL + "rest/user/activate", json);
        www.SetRequestHeader("Content-Type", "application/json");
        www.timeout = networkTimeOut;
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            callback(500);
        } else {
            NetworkResponse response = JsonUtility.FromJson<NetworkResponse>(www.downloadHandler.text);
            if(response.success) {
              PlayerPrefs.SetString("activationCode", code);
              callback(response.intValue);
              Debug.Log("activate success");
            } else {
                Debug.Log("activate fail: " + response.intValue);
                callback(response.intValue);
            }
        }
    }

    /// <summary>
    /// Asks the server about localVersion for this platform. The callback gets 200 with the reply's
    /// data string, backslashes removed, or else 404 or 500 with an empty string.
    /// </summary>
    public IEnumerator CheckVersion(int localVersion, Action<int, string> callback) {
      VersionJson versionJson = new VersionJson();
      versionJson.clientVersion = localVersion;
      // Only the iPhone player counts as ios; every other platform, the editor included, reports
      // android.
      versionJson.platform = Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";

      string json = JsonUtility.ToJson(versionJson);
       Debug.Log("json: " + json);
      UnityWebRequest www = UnityWebRequest.Post(BASE_URL + "rest/system/version", json, "application/json");
      www.SetRequestHeader("Content-Type", "application/json");
      www.timeout = networkTimeOut;
      yield return www.SendWebRequest();

      if (www.isNetworkError || www.isHttpError)
      {
          Debug.Log(www.error);
          callback(500, string.Empty);
      } else {
          NetworkResponse response = JsonUtility.FromJson<NetworkResponse>(www.downloadHandler.text);
          if(response.success) {
            callback(200, response.data.Replace("\\", string.Empty));
            Debug.Log("version check success");
          } else {
              Debug.Log("version check fail: ");
              callback(404, string.Empty);
          }
      }
      www.Dispose();
    }

    /// <summary>
    /// Asks the server whether a character name is acceptable, authenticating with the id and token
    /// in UserInfo. Non-success replies pass the server's intValue through.
    /// </summary>
    public IEnumerator CheckName(string name, Action<int> callback) {
      NameCheckRequestJson nameCheckRequest = new NameCheckRequestJson();
      nameCheckRequest.id = UserInfo.userId;
      nameCheckRequest.token = UserInfo.token;
      nameCheckRequest.charName = name; 

      string json = JsonUtility.ToJson(nameCheckRequest);
      UnityWebRequest www = UnityWebRequest.Post(BASE_URL + "rest/char/checkName", json, "application/json");
      www.SetRequestHeader("Content-Type", "application/json");
      www.timeout = networkTimeOut;
      yield return www.SendWebRequest();

      if (www.isNetworkError || www.isHttpError)
      {
          Debug.Log(www.error);
          callback(500);
      } else {
          NetworkResponse response = JsonUtility.FromJson<NetworkResponse>(www.downloadHandler.text);
          if(response.success) {
            callback(200);
          } else {
              callback(response.intValue);
          }
      }
      www.Dispose();
    }

    /// <summary>
    /// Creates the character on the server with overwrite set. Only the name, silver, reputation,
    /// hp, mp and the eleven fields from bili to anqi are copied; headIndex, strength, menpai,
    /// genderF and the equipment fields keep their default values.
    /// </summary>
    public IEnumerator CreateChar(PlayerData playerData, Action<int> callback) {
      CreateCharJson newCharData = new CreateCharJson();
      newCharData.id = UserInfo.userId; 
      newCharData.token = UserInfo.token; 
      newCharData.overwrite = true;

      GameCharacterJson charJson = new GameCharacterJson();
      charJson.charName = playerData.name;
      charJson.silver = playerData.silver;
      charJson.reputation = playerData.reputation;
      charJson.hp = playerData.hp;
      charJson.mp = playerData.mp;

      charJson.bili = playerData.bili;
      charJson.qili = playerData.qili;
      charJson.gengu = playerData.gengu;
      charJson.shenfa = playerData.shenfa;
      charJson.wuxing = playerData.wuxing;

      charJson.quanzhang = playerData.quanzhang;
      charJson.zhitui = playerData.zhitui;
      charJson.daofa = playerData.daofa;
      charJson.jianfa = playerData.jianfa;
      charJson.qimen = playerData.qimen;
      charJson.anqi = playerData.anqi;
      newCharData.gameCharacter = charJson;

      string json = JsonUtility.ToJson(newCharData);
      UnityWebRequest www = UnityWebRequest.Post(BASE_URL + "rest/char/createChar", json, "application/json");
      www.SetRequestHeader("Content-Type", "application/json");
      www.timeout = networkTimeOut;
      yield return www.SendWebRequest();

      if (www.isNetworkError || www.isHttpError)
      {
          Debug.Log(www.error);
          callback(500);
      } else {
          NetworkResponse response = JsonUtility.FromJson<NetworkResponse>(www.downloadHandler.text);
          if(response.success) {
            callback(200);
          } else {
              callback(response.intValue);
          }
      }
      www.Dispose();
    }

    /// <summary>
    /// Sends the full current character. A null player, or a null or empty name, sends nothing:
    /// after a one-second wait the callback gets 404 and the coroutine ends.
    /// </summary>
    public IEnumerator UpdateChar(PlayerData playerData, Action<int> callback) 
    {
        if (playerData == null || playerData.name == null || playerData.name == string.Empty) 
        {
            yield return new WaitForSeconds(1f);
            callback(404);
            yield break;
        } 
      CreateCharJson newCharData = new CreateCharJson();
      newCharData.id = UserInfo.userId; 
      newCharData.token = UserInfo.token; 

      GameCharacterJson charJson = new GameCharacterJson();
      charJson.charName = playerData.name;
      // For women with imageIndex below 5 the index is offset by 4, so 2 is sent as 6; men send
      // imageIndex unchanged.
      if (playerData.genderF)
      {
          if (playerData.imageIndex < 5)
          {
              charJson.headIndex = playerData.imageIndex + 4;
          }
      }
      else
      {
          charJson.headIndex = playerData.imageIndex;
      }
      // Strength is computed fresh from playerData by WugongUtils.GetStrengthScore on each update.
      charJson.strength = WugongUtils.GetStrengthScore(playerData);

      charJson.menpai = playerData.menPaiIndex;
      charJson.silver = playerData.silver;
      charJson.reputation = playerData.reputation;
      charJson.hp = playerData.hp;
      charJson.mp = playerData.mp;

      charJson.bili = playerData.bili;
      charJson.qili = playerData.qili;
      charJson.gengu = playerData.gengu;
      charJson.shenfa = playerData.shenfa;
      charJson.wuxing = playerData.wuxing;

      charJson.quanzhang = playerData.quanzhang;
      charJson.zhitui = playerData.zhitui;
      charJson.daofa = playerData.daofa;
      charJson.jianfa = playerData.jianfa;
      charJson.qimen = playerData.qimen;
      charJson.anqi = playerData.anqi;
      // When a slot has nothing equipped, its id, tier and level are all sent as 0.
      charJson.currentNeiId = playerData.equippedNeigong == null ? 0 : playerData.equippedNeigong.id;
      charJson.currentNeiTier = playerData.equippedNeigong == null ? 0 : playerData.equippedNeigong.tier;
      charJson.currentNeiLevel = playerData.equippedNeigong == null ? 0 : playerData.equippedNeigong.level;
      charJson.currentQingId = playerData.equippedQinggong == null ? 0 : playerData.equippedQinggong.id;
      charJson.currentQingTier = playerData.equippedQinggong == null ? 0 : playerData.equippedQinggong.tier;
      charJson.currentQingLevel = playerData.equippedQinggong == null ? 0 : playerData.equippedQinggong.level;
      // The arrays take the list's length and are filled index by index; when the list is null
      // they are not assigned.
      if(playerData.equippedWugongList != null)
      {
          charJson.equippedSkillIds = new int[playerData.equippedWugongList.Count];
          charJson.equippedSkillTiers = new int[playerData.equippedWugongList.Count];
          charJson.equippedSkillLevels = new int[playerData.equippedWugongList.Count];
          for (int i = 0; i < playerData.equippedWugongList.Count; i++)
          {
              charJson.equippedSkillIds[i] = playerData.equippedWugongList[i].id;
              charJson.equippedSkillTiers[i] = playerData.equippedWugongList[i].tier;
              charJson.equippedSkillLevels[i] = playerData.equippedWugongList[i].level;
          }
      }
      newCharData.gameCharacter = charJson;

      string json = JsonUtility.ToJson(newCharData);
      UnityWebRequest www = UnityWebRequest.Post(BASE_URL + "rest/char/updateChar", json, "application/json");
      www.SetRequestHeader("Content-Type", "application/json");
      www.timeout = networkTimeOut;
      yield return www.SendWebRequest();

      if (www.isNetworkError || www.isHttpError)
      {
          Debug.Log(www.error);
          callback(500);
      } else {
          NetworkResponse response = JsonUtility.FromJson<NetworkResponse>(www.downloadHandler.text);
          if(response.success) {
              callback(200);
          } else {
              callback(response.intValue);
          }
      }
      www.Dispose();
    }

    /// <summary>
    /// Copies each stored value into UserInfo only when its key exists, so a missing key leaves the
    /// current UserInfo value untouched.
    /// </summary>
    public void LoadUserInfo()
    {
      if(PlayerPrefs.HasKey(userIdPrefName)) {
        UserInfo.userId = PlayerPrefs.GetString(userIdPrefName);
      }
      if(PlayerPrefs.HasKey(passwordPrefName)) {
        UserInfo.userPassword = PlayerPrefs.GetString(passwordPrefName);
      }
      if(PlayerPrefs.HasKey(tokenPrefName)) {
        UserInfo.token = PlayerPrefs.GetString(tokenPrefName);
      }

    }

    /// <summary>
    /// Unity's per-device identifier; SignUp and Activate send it as the account id.
    /// </summary>
    public static string GetUniqueID()
    {
        var id = SystemInfo.deviceUniqueIdentifier;
        return id;
    }

    /// <summary>
    /// Builds a string of length characters, each drawn uniformly from 36 lowercase letters and
    /// digits. RandomNumberGenerator.GetInt32 is cryptographic and its bound is exclusive, so every
    /// index stays inside the alphabet.
    /// </summary>
    private string GenerateRandomString(int length)
    {
        string result = string.Empty;
        string allowedChars = "abcdefghijklmnopqrstuvwxyz0123456789";
        for (int i = 0; i < length; i++)
        {
            result += allowedChars[RandomNumberGenerator.GetInt32(allowedChars.Length)];
        }
        return result;
    }
}
