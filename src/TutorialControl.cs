/*
 * Hides feature buttons whose tutorial IDs are still listed as pending, and shows tutorial text in
 * a popup panel. Start reads the pending IDs from the shared player data in UniversalClass, hides
 * the objects mapped to those IDs for the scene chosen by sceneType, and wires the confirm button
 * to close the panel. The public OpenTutorial opens the panel, fills its text from
 * DatabaseTutorial for the given ID and plays the panel animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TutorialControl : MonoBehaviour
{
    public int sceneType;
    public GameObject neiQingObj;

    public GameObject yugongButton;
    public GameObject wugongButton;
    public GameObject storageButton;
    public GameObject fastTravelButton;
    public GameObject eventStackButton;
    public GameObject eventStackCancelButton;
    public GameObject jianghuButton;
    public GameObject pvpButton;
    public GameObject shopButton;
    public GameObject subStoryButton;
    public GameObject friendsButton;
    public GameObject duplicateButton;
    public GameObject menpaiButton;
    public GameObject logButton;
    public GameObject tutorialPanel;
    public GameObject tutorialTextParent;
    public Text tutorialText;
    public Button confirmButton;
    public Animator tutorialPanelAnimator;
    public AudioSource audioSource;
    void Start() {
        // 使用HashSet存储尚未完成的引导ID
        HashSet<int> pendingIds = new HashSet<int>();
        // Copying into a set makes each Contains check cheap and collapses duplicate IDs;
        // UniversalClass.playerData must already be loaded before Start runs.
        for (int i = 0; i < UniversalClass.playerData.tutorialLeft.Count; i++) {
            pendingIds.Add(UniversalClass.playerData.tutorialLeft[i]);
        }
        // With no pending IDs nothing below is hidden, but the confirm button is still wired, so a
        // panel opened later can be closed.
        // 隐藏主场景里相关的按钮
        if (sceneType == 1) {
            // Only sceneType 1 and 2 have mappings, so any other value hides nothing; a finished
            // ID leaves its buttons as the scene set them.
            if (pendingIds.Contains(4)) {
                yugongButton.SetActive(false);
            }
            if (pendingIds.Contains(7)) {
                wugongButton.SetActive(false);
                // ID 7 also hides neiQingObj besides the button.
                neiQingObj.SetActive(false);
            }
            if (pendingIds.Contains(12)) {
                storageButton.SetActive(false);
            }
            if (pendingIds.Contains(10)) {
                fastTravelButton.SetActive(false);
            }
            if (pendingIds.Contains(14)) {
                eventStackButton.SetActive(false);
                eventStackCancelButton.SetActive(false);
                jianghuButton.SetActive(false);
            }
            // ID 26 hides pvp and shop in both scene types, so both scenes need these references
            // assigned.
            if (pendingIds.Contains(26)) {
                pvpButton.SetActive(false);
                shopButton.SetActive(false);
            }
        }
        else if (sceneType == 2) {
            if (pendingIds.Contains(17)) {
                subStoryButton.SetActive(false);
            }
            if (pendingIds.Contains(19)) {
                friendsButton.SetActive(false);
            }
            if (pendingIds.Contains(21)) {
                duplicateButton.SetActive(false);
            }
            if (pendingIds.Contains(23)) {
                menpaiButton.SetActive(false);
            }
            // Same ID 26 mapping as the other scene type.
            if (pendingIds.Contains(26)) {
                pvpButton.SetActive(false);
                shopButton.SetActive(false);
            }
            if (pendingIds.Contains(27)) {
                logButton.SetActive(false);
            }
        }
        // Clearing runtime listeners first keeps the close handler registered once on this button.
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(() => {
            // The sound is optional: with no audioSource the click only closes the panel.
            if (audioSource != null) {
                audioSource.PlayOneShot(LoaderSound.LoadButtonSound(true));
            }

            tutorialPanel.SetActive(false);
            return;
        });
    }

    /// <summary>
    /// The panel is activated before the lookup, so an unknown ID still opens it, showing a fixed
    /// placeholder text instead of tutorial content.
    /// </summary>
    public void OpenTutorial(int id) {
        tutorialPanel.SetActive(true);
        Tutorial tutorial = DatabaseTutorial.LoadTutorialbyId(id, UniversalClass.playerData);
        if (tutorial == null) {
            tutorialText.text = "暂无内容";
        } else {
            tutorialText.text = tutorial.displayString;
        }

        // Plays the animation state by name; the Animator needs a state with exactly this name.
        tutorialPanelAnimator.Play("TutorialPanelAnimation");
    }
}
