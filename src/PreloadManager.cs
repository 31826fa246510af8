/*
 * Runs the login screen: it plays login music, writes the built-in version to prefs, and five
 * seconds after start reveals the login prompt. An external call to ConfirmVersion checks the
 * server version, shows an announcement, then AutoLogin tries a stored user id. A player with a
 * name goes through AnimationMoveOut, a two-second loading animation and SaveDataOnServer, which
 * syncs the character if the last save is two minutes old or more, then loads MainScene. Other
 * paths lead to character creation, the login panel or registration, which may first require a
 * ten-character activation code. Panel switches wait on DelayCloseLoadingPanel callbacks.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class PreloadManager : MonoBehaviour
{
	public Button screenButton;
	public GameObject loginPanel;
	public Button loginButton;
	public Button registerButton;
	public Text loadingText;
	public GameObject loadingPanel;
	public InputField passwordInputField;
	public Animator frontImageAnimator;
	public Animator flowerTreeAnimator;
	public Animator circleAnimator;
	public Animator flowerAnimator1;
	public Animator flowerAnimator2;
	public Animator flowerAnimator3;
	public Animator backgroundAnimator;
	public SceneFader sceneFader;
	public GameObject blurPanelObject;

	public Animator LoginTextAnimator;

	public CharCreationControl charCreationControl;

	public GameObject guyWithWave;
	public GameObject guyWithoutWave;

	public GameObject loadingImage;

	public LoginNetwork loginNetwork;
	public GameObject activationPanel;
	public InputField activationCodeInputField;
	public Button activateConfirmButton;
	public Button activateCancelButton;
	public Text activateErrorText;

	public Text versionText;

	/// <summary>
	/// Copied from the server's activationRequired flag in ConfirmVersion; until then it is false,
	/// so registration skips the activation panel.
	/// </summary>
	bool activation_required;

	public GameObject announcementPanel;
	public Text announcementText;
	public Button announcementConfirmButotn;

	/// <summary>
	/// When false, registration skips activation whatever the server says.
	/// </summary>
	bool local_activation_required =true;

	/// <summary>
	/// Seconds left in the current activation lockout, counted down by WaitForActivationLock and
	/// shown on the confirm button.
	/// </summary>
	int activationLockLeft = 10;

	const int activationLockWaitTime = 10;

	bool activationLocked;

	int defaultVersion = 1;
	string defaultVersionName = "";

	/// <summary>
	/// Set only after the server confirms the client is current; until then the screen button's
	/// listener returns without opening the login UI.
	/// </summary>
	bool versionConfirmed;

	/// <summary>
	/// PlayerPrefs key holding the last successful save time as a DateTime.ToBinary value in
	/// decimal text.
	/// </summary>
	static string LAST_SAVE_DATE = "lastSaveDate";

	static string activation_pref_name = "activationCode";
	static string version_name_pref_name = "clientVersionName";
	static string version_code_pref_name = "clientVersionCode";

	// Use this for initialization
	void Start() 
	{
		//background music
		GameObject musicHolder = GameObject.FindWithTag("music_ddol");
		// Assumes an object tagged music_ddol with a BGMController exists; if it is missing, this
		// throws and the rest of Start does not run.
		BGMController musicManager = musicHolder.GetComponent<BGMController>();
		musicManager.PlayLoginMusic();

		//display version
		UpdateLocalVersion (defaultVersion, defaultVersionName);

		// If any of these animators or objects is unassigned, Start ends here and the login text
		// is never shown.
		if (frontImageAnimator == null || 
		    flowerTreeAnimator == null || 
		    circleAnimator == null || 
		    flowerAnimator1 == null || 
		    flowerAnimator2 == null || 
		    flowerAnimator3 == null || 
		    backgroundAnimator == null || 
		    sceneFader == null ||
		    blurPanelObject == null
		    || LoginTextAnimator == null) {
			return;
		}
		StartCoroutine (StartLoginTextCoroutine());

	}

	// Update is called once per frame
	void Update() 
	{

	}

	public IEnumerator StartLoginTextCoroutine(){
		// The login text appears five seconds after the scene starts.
		yield return new WaitForSeconds (5);
		LoginTextAnimator.SetBool ("ShowLoginText", true);
	}

	public IEnumerator StartAutoLoginCoroutine(){
		// Called after a successful login or auto-login. After two seconds the scene animates out
		// and loading begins.
		yield return new WaitForSeconds (2);
		AnimationMoveOut ();
		StartCoroutine (StartLoadingAnimation());
	}

	public void AnimationMoveOut(){
		// Flower and background animators get "End", while the tree and front image get "MoveOut";
		// the animator controllers must define these bool parameters.
		flowerAnimator1.SetBool ("End", true);
		flowerAnimator2.SetBool ("End", true);
		flowerAnimator3.SetBool ("End", true);
		backgroundAnimator.SetBool ("End", true);

		flowerTreeAnimator.SetBool ("MoveOut", true);
		frontImageAnimator.SetBool ("MoveOut", true);

		blurPanelObject.SetActive (false);

	}


	/// <summary>
	/// Stores the device's user id beside the password kept in the prefs (the one sign-up made), then
	/// logs in with them; on success it goes to character creation.
	/// </summary>
	public void ResetLogin(){
		// Used as a fallback when sign-up fails: the device id becomes the stored user id so
		// QuickLogin can log in with it.
		string user  = LoginNetwork.GetUniqueID ();
		string password = PlayerPrefs.GetString (LoginNetwork.passwordPrefName);

		PlayerPrefs.SetString (LoginNetwork.userIdPrefName, user);
		PlayerPrefs.SetString (LoginNetwork.passwordPrefName, password);
		PlayerPrefs.Save ();
		
		
		Debug.Log ("user!!!! " + user);
		// With no device id there is nothing to log in with, so only the buttons are reset.
		if (user != null && !user.Equals (string.Empty)) {
			guyWithoutWave.SetActive (true);
			guyWithWave.SetActive (false);

			loadingPanel.SetActive (true);
			StartCoroutine (loginNetwork.QuickLogin (delegate(int statusCode) {
				Debug.Log ("status " + statusCode);
				if (statusCode == 200) {
					// After a successful fallback login the player always goes to character
					// creation, even if a character may already exist.
					StartCoroutine (DelayCloseLoadingPanel ("<color=#89FD90>连接成功!</color>", 2, delegate () {
						charCreationControl.gameObject.SetActive (true);
						blurPanelObject.SetActive (false);
						charCreationControl.InitCharCreationPanel ();
					}));
					
				} else {
					StartCoroutine (DelayCloseLoadingPanel ("<color=#ff0000>连接失败\n请检查网络</color>", 2, delegate () {
						loginPanel.SetActive (true);
					}));
				}
			}));
		} else {
			InitButtons ();
		}
	}

	public void AutoLogin(){
		// An empty string means no user id was ever stored, which is the first-run case.
		string user  = PlayerPrefs.GetString (LoginNetwork.userIdPrefName);

		Debug.Log ("user!!!! " + user);
		if (user != null && !user.Equals (string.Empty)) {
			guyWithoutWave.SetActive (true);
			guyWithWave.SetActive (false);

			loadingPanel.SetActive (true);
			StartCoroutine (loginNetwork.QuickLogin (delegate(int statusCode) {
				Debug.Log ("status " + statusCode);
				if (statusCode == 200) {
					StartCoroutine (DelayCloseLoadingPanel ("<color=#89FD90>连接成功!</color>", 2, delegate () {
						// A loaded character with a name enters the game directly; otherwise the
						// player must create a character first.
						if(UniversalClass.playerData != null && UniversalClass.playerData.name != string.Empty){
							StartCoroutine (StartAutoLoginCoroutine());
						}else{
							charCreationControl.gameObject.SetActive (true);
							blurPanelObject.SetActive (false);
							charCreationControl.InitCharCreationPanel ();
						}

					}));

				} else {
					// On failure the blur and login panel return and the buttons are rebound, so
					// the player can log in with email and password.
					StartCoroutine (DelayCloseLoadingPanel ("<color=#ff0000>自动登录失败\n请邮箱登录</color>", 2, delegate () {
						blurPanelObject.SetActive (true);
						loginPanel.SetActive (true);
						InitButtons ();
					}));
				}
			}));
		} else {
			InitButtons ();
		}
	}

	public IEnumerator StartLoadingAnimation(){
		yield return new WaitForSeconds (2);
		loadingImage.SetActive (true);
		// SaveDataOnServer decides whether to sync the character or load MainScene directly.
		SaveDataOnServer ();
	}

	/// <summary>
	/// Checks up to five times, one second apart, for loaded player data with a name; if it is
	/// still missing after the fifth check, the main scene loads without a save.
	/// </summary>
	public IEnumerator StartSaveDataThread(){
		
		// Example of the timing: if player data never arrives, checks run at about 2, 3, 4, 5 and
		// 6 seconds, and MainScene loads near 7 seconds.
		yield return new WaitForSeconds (2);
		loadingImage.SetActive (true);
		for(int i =0; i< 5;i++){
			if(UniversalClass.playerData != null && UniversalClass.playerData.name != string.Empty){
				StartSaveDataService();
				yield break;
			}else{
				yield return new WaitForSeconds(1);
			}
		}
		// Reached only when all five checks fail, so the scene loads without a server save.
		sceneFader.LoadScene("MainScene");
	}

	public void InitButtons(){
		if (screenButton != null) {
			screenButton.onClick.RemoveAllListeners ();
			// This listener removes itself on first use, so the screen tap only opens the login
			// view once.
			screenButton.onClick.AddListener (() => {
                if(!versionConfirmed){
                    return;
                }
				blurPanelObject.SetActive (true);
				LoginTextAnimator.SetBool ("ShowLoginText", false);
				LoginTextAnimator.gameObject.SetActive(false);
				screenButton.onClick.RemoveAllListeners ();
			});
		}

		// Typing in the activation field hides any earlier error message.
		activationCodeInputField.onValueChanged.AddListener (delegate (string changedValue) {
			activateErrorText.gameObject.SetActive(false);
		});

		if (loginButton != null) {
			loginButton.onClick.RemoveAllListeners ();
			loginButton.onClick.AddListener (() => {
				guyWithoutWave.SetActive (true);
				guyWithWave.SetActive (false);
				loginPanel.SetActive (false);
				loadingPanel.SetActive (true);
				// Logs in with the typed password; on success it follows the same path into the
				// game as auto-login.
				StartCoroutine (loginNetwork.Login (passwordInputField.text, delegate(int statusCode) {
					Debug.Log ("status " + statusCode);
					if (statusCode == 200) {
						StartCoroutine (DelayCloseLoadingPanel ("<color=#89FD90>登录成功!</color>", 2, delegate () {
							StartCoroutine (StartAutoLoginCoroutine ());
						}));
					} else {
						StartCoroutine (DelayCloseLoadingPanel ("<color=#ff0000>登录失败\n请检查网络</color>", 2, delegate () {
							loginPanel.SetActive (true);
						}));
					}
				}));
			});
		}

		
		if (registerButton != null) {
			registerButton.onClick.RemoveAllListeners ();
			registerButton.onClick.AddListener (() => {
				guyWithoutWave.SetActive (true);
				guyWithWave.SetActive (false);
				loginPanel.SetActive (false);
				string key = PlayerPrefs.GetString (activation_pref_name, string.Empty);
				// Registration goes straight to sign-up if an activation code is stored, the
				// server does not require activation, or local activation is disabled.
				if(key != string.Empty || activation_required == false || local_activation_required == false){
					loadingPanel.SetActive (true);
					StartCoroutine (loginNetwork.SignUp (delegate(int statusCode) {
						Debug.Log ("status " + statusCode);
						if (statusCode == 200) {
							StartCoroutine (DelayCloseLoadingPanel ("<color=#89FD90>注册成功!</color>", 2, delegate () {
								charCreationControl.gameObject.SetActive (true);
								blurPanelObject.SetActive (false);
								charCreationControl.InitCharCreationPanel ();
							}));
							
						} else {
							// A failed sign-up falls back to ResetLogin, which logs in with the
							// device id.
							ResetLogin();
						}
					}));
				}else{
					
					loadingPanel.SetActive(false);
					activationPanel.SetActive(true);
					activateConfirmButton.onClick.RemoveAllListeners();
					activateConfirmButton.onClick.AddListener(() => {
						guyWithoutWave.SetActive (true);
						guyWithWave.SetActive (false);
						activationPanel.SetActive (false);
						activationPanel.SetActive(true);
						// Only the length is checked here. A code of any length other than exactly
						// ten characters shows the error without contacting the server.
						if(activationCodeInputField.text == null || activationCodeInputField.text.Length != 10){
							activateErrorText.gameObject.SetActive(true);
							activateErrorText.text = "激活码有误";
						}else{
							activateErrorText.gameObject.SetActive(false);
							activateErrorText.text = "";
							loadingPanel.SetActive (true);
							loadingText.text = "激活中...";
							StartCoroutine(loginNetwork.Activate(activationCodeInputField.text,delegate(int statusCode) {
								
								Debug.Log("status " + statusCode);
								// Both 200 and 201 count as a successful activation; sign-up then
								// follows after the two-second message.
								if(statusCode == 200 || statusCode == 201){
									activationPanel.SetActive (false);
									StartCoroutine (DelayCloseLoadingPanel ("<color=#89FD90>激活成功!</color>", 2, delegate () {
										StartCoroutine (loginNetwork.SignUp (delegate(int statusCode1) {
											Debug.Log ("status " + statusCode1);
											if (statusCode1 == 200) {
												StartCoroutine (DelayCloseLoadingPanel ("<color=#89FD90>注册成功!</color>", 2, delegate () {
													charCreationControl.gameObject.SetActive (true);
													blurPanelObject.SetActive (false);
													charCreationControl.InitCharCreationPanel ();
												}));
												
											} else {
												ResetLogin();
											}
										}));
										
									}));
								}else{
									// A failed activation disables the confirm button for ten
									// seconds.
									StartCoroutine("WaitForActivationLock");
									StartCoroutine (DelayCloseLoadingPanel ("<color=#ff0000>激活失败</color>", 2, delegate () {
										activationPanel.SetActive(true);
									}));
									
								}
								
							}));
						}
					});
					
				}
			});
		}	
	}

	// delay for change panel
	public IEnumerator DelayCloseLoadingPanel(string changedText, float delay, System.Action callback){
		
		// A null or empty text keeps whatever message the loading panel already shows.
		if (changedText != null && !changedText.Equals (string.Empty)) {
			loadingText.text = changedText;
		}
		yield return new WaitForSeconds (delay);
		loadingPanel.SetActive (false);
		loadingText.text = "载入中...";
		// The callback is always invoked, so callers must pass a delegate; an empty one is
		// allowed.
		callback ();
		
		
	}

	public void StartSaveDataService(){
		// send to server 
		StartCoroutine (loginNetwork.UpdateChar (UniversalClass.playerData, delegate (int statusCode) {
			
			Debug.Log ("SAVE!!!! status " + statusCode);
			if (statusCode == 200) {
				// Records the save time in local time, the same way SaveDataOnServer reads it, so
				// the two-minute window compares like with like.
				PlayerPrefs.SetString(LAST_SAVE_DATE, TimeCheatPrevention.GetDateTimeUTC ().ToLocalTime().ToBinary().ToString ());
				
				// MainScene loads whether or not the save succeeded; only a success updates the
				// stored save time.
				sceneFader.LoadScene("MainScene");
			} else {
				sceneFader.LoadScene("MainScene");		
			}
		}));
		
	}

	
	public void SaveDataOnServer(){
		DateTime localLastLoginUpdateDate = TimeCheatPrevention.GetDateTimeUTC ().ToLocalTime ();
		string localLastSaveDate = PlayerPrefs.GetString (LAST_SAVE_DATE);
		// With no stored date, DateTime.MinValue is used. The difference is then huge, so a save
		// always happens on first run.
		if (localLastSaveDate == null || localLastSaveDate.Equals (string.Empty)) {
			localLastSaveDate = DateTime.MinValue.ToBinary().ToString();
		}
		Int64 lastSaveBinary = System.Convert.ToInt64 (localLastSaveDate);

		DateTime lastSaveTime = System.DateTime.FromBinary (lastSaveBinary);
		TimeSpan dateDifference = localLastLoginUpdateDate.Subtract (lastSaveTime);
		double secondsSinceSave = dateDifference.TotalSeconds;

		// Example: a save 90 seconds ago skips the sync and loads MainScene at once; a save 300
		// seconds ago runs StartSaveDataThread.
		if (secondsSinceSave < 120) {
			sceneFader.LoadScene("MainScene");
		}else{
			StartCoroutine (StartSaveDataThread ());
		}
	}


	/// <summary>
	/// Started by name, so StopCoroutine("WaitForActivationLock") can cancel it.
	/// </summary>
	public IEnumerator WaitForActivationLock(){
		activateConfirmButton.interactable = false;
		Text buttonText = activateConfirmButton.GetComponentsInChildren<Text> ()[0];
		buttonText.text = "等待(" + activationLockWaitTime + ")";
		activationLockLeft = activationLockWaitTime;
		// The button counts down from 10 to 1, one second per step, then shows its normal label
		// and becomes clickable again.
		for (int i = 0; i < activationLockWaitTime; i++) {
			buttonText.text="等待(" + activationLockLeft + ")";
			yield return new WaitForSeconds(1);
			activationLockLeft -- ;
		}
		activationLockLeft = 0;
		activateConfirmButton.interactable = true;
		buttonText.text = "确认";
		
	}
	
	public void ConfirmVersion(){
		loadingPanel.SetActive (true);
		// Because Start has just written defaultVersion under this key, the local code compared
		// here is normally defaultVersion.
		int localVersion = PlayerPrefs.GetInt (version_code_pref_name,defaultVersion);
		StartCoroutine (loginNetwork.CheckVersion (localVersion,delegate (int statusCode, string versionData) {
			Debug.Log ("status " + statusCode);


			if (statusCode == 200) {
				int serverVersionCode = 0;
				bool serverActivationRequired = false;
				string serverVersionName = "0.1";
				string serverDescription = "0.1";

				GameVersionAndroid	myObject = JsonUtility.FromJson<GameVersionAndroid>(versionData);
				serverVersionCode = myObject.versionCode;
				serverActivationRequired = myObject.activationRequired;
				serverVersionName = myObject.versionName;
				serverDescription = myObject.description;

				// Example: a local code of 1 against a server code of 1 passes; against 2 it shows
				// the outdated message for 100 seconds with an empty callback, so login never
				// continues.
				if(localVersion >= serverVersionCode){
					activation_required = serverActivationRequired;
					
					StartCoroutine (DelayCloseLoadingPanel ("<color=#89FD90>已是最新版本</color>", 2, delegate () {
						guyWithoutWave.SetActive (true);
						guyWithWave.SetActive (false);
						versionConfirmed = true;
						versionText.text = "V" + serverVersionName;

						OpenAnnouncementPanel(serverDescription);

					}));
				}else{
					StartCoroutine (DelayCloseLoadingPanel ("<color=#ff0000>客户端不是最新!\n 请下载" + serverVersionName + "版</color>", 100, delegate () {
					}));
				}
			} else {
				// When the server cannot be reached, the error stays for 100 seconds before the
				// login panel reappears.
				StartCoroutine (DelayCloseLoadingPanel ("<color=#ff0000>服务器连接失败\n请重启游戏</color>", 100, delegate () {
					loginPanel.SetActive (true);
				}));
			}
		}));
	}

	void UpdateLocalVersion(int code, string versionName){
		PlayerPrefs.SetInt (version_code_pref_name, code);
		PlayerPrefs.SetString (version_name_pref_name, versionName);
		PlayerPrefs.Save ();
		// The label always shows defaultVersionName, whatever versionName was passed in;
		// ConfirmVersion later replaces it with the server's version name.
		versionText.text = "V" + defaultVersionName;
	}

	public void OpenAnnouncementPanel(string description){
		// Each "=" in the server description becomes a line break, so "a=b" shows as two lines.
		announcementText.text = description.Replace("=","\n");
		announcementPanel.SetActive(true);
		announcementConfirmButotn.onClick.RemoveAllListeners();
		announcementConfirmButotn.onClick.AddListener (() => {
			announcementPanel.SetActive(false);
			// Closing the announcement is what starts auto-login.
			AutoLogin();
		});
	}

	public void UpdateClientVersion(){
		UpdateLocalVersion(defaultVersion, defaultVersionName);
	}
	
}
