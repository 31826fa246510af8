/*
 * Wires reset to clear the player name and all saved preferences except the activation code, then
 * reload the preload scene, and shows the saved client version.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingSceneManager : MonoBehaviour
{
	private void Start()
	{
		this.confirmResetButton.onClick.RemoveAllListeners();
		this.confirmResetButton.onClick.AddListener(delegate()
		{
			UniversalClass.playerData.name = string.Empty;
			UniversalClass.playerData.nameGiven = false;
			// The code is read before DeleteAll so it can be written back afterwards.
			string savedCode = PlayerPrefs.GetString("activationCode", string.Empty);
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetString("activationCode", savedCode);
			PreloadSceneSetup.LoadPreloadScene();
		});
		string versionName = PlayerPrefs.GetString("clientVersionName", "0.1");
		this.versionText.text = "游戏版本 V" + versionName;
	}

	private void Update()
	{
	}

	public Button confirmResetButton;

	public Text versionText;
}
