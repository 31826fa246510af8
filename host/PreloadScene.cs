using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
	// The title and login screen. GameSetup (the save and the time away) and the music are kept
	// across scenes.
	static void PreloadScene()
	{
		Root("music_ddol", "music_ddol", typeof(BGMController), typeof(DDOL));
		GameObject preload = Root("Preload", typeof(PreloadManager), typeof(LoginNetwork), typeof(SceneFader));
		GameObject creation = Root("CharCreation", typeof(CharCreationControl));
		GameObject setup = Root("GameSetup", typeof(PreloadSceneSetup), typeof(DDOL));
		GameObject ads = Root("Ads", typeof(InitializeAdsScript));

		var manager = preload.GetComponent<PreloadManager>();
		var chars = creation.GetComponent<CharCreationControl>();
		// These arrays must be filled here, because the two loops further down move each of their
		// texts under statusView.
		Array<Text>(chars, "statusValueTexts", 5);
		Array<Text>(chars, "wugongValueTexts", 6);
		Image[] masks = new Image[4], portraits = new Image[4];
		// There are four heads, head0 to head3. masks[i] and portraits[i] both come from head i.
		for (int i = 0; i < 4; i++)
		{
			var head = Child<Button>(creation, "head" + i).gameObject;
			masks[i] = Child<Image>(head, "mask");
			portraits[i] = Child<Image>(head, "portrait");
		}
		chars.headMasks = masks;
		chars.headPortriats = portraits;
		// Both radars are set before Fill, so each keeps a chart of its own.
		chars.statusRadar = Radar(creation, "statusRadar");
		chars.wugongRadar = Radar(creation, "wugongRadar");
		Fill(preload, creation, setup, ads);

		Under(manager, "loginPanel", "loginButton", "registerButton", "passwordInputField");
		Under(manager, "blurPanelObject", "loginPanel");
		Under(manager, "activationPanel", "activationCodeInputField", "activateConfirmButton", "activateCancelButton", "activateErrorText");
		Under(manager, "loadingPanel", "loadingText");
		Under(manager, "announcementPanel", "announcementText", "announcementConfirmButotn");
		Hide(manager, "blurPanelObject", "activationPanel", "loadingPanel", "announcementPanel", "guyWithoutWave");
		// The Inspector's wiring of cancel on the activation panel: back to the login panel.
		manager.activateCancelButton.onClick.AddPersistentListener(() =>
		{
			manager.activationPanel.SetActive(false);
			manager.loginPanel.SetActive(true);
		});

		Under(chars, "charCreationView", "nameInputField", "femalButton", "maleButton", "charCreationViewNextButton",
			"charCreationViewFemaleHighlight", "charCreationViewMaleHighlight", "wrongInputText");
		Under(chars, "statusView", "statusViewPreviousButton", "statusViewDoneButton", "statusViewRandomButton",
			"statusViewFemaleImage", "statusViewMaleImage", "statusViewNameText", "statusRadar", "wugongRadar");
		foreach (Text t in chars.statusValueTexts) t.transform.SetParent(Obj(chars, "statusView").transform, false);
		foreach (Text t in chars.wugongValueTexts) t.transform.SetParent(Obj(chars, "statusView").transform, false);
		Under(chars, "loadingPanel", "loadingText");
		Hide(chars, "loadingPanel", "popupObj");
		// Character creation starts hidden, once all of its wiring above is done.
		creation.SetActive(false);
	}

	// A radar chart of its own (filling alone would share the scene's one chart between both).
	static RadarChartControl Radar(GameObject parent, string name)
	{
		var control = Child<RadarChartControl>(parent, name);
		control.radarChart = control.gameObject.AddComponent<RadarChart>();
		return control;
	}
}
