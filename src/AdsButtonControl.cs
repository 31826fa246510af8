/*
 * Plays the rewarded video ad when asked and, only when the player watches it to the end, calls
 * the main scene system's open-button action with true. If ads aren't initialized or the placement
 * isn't ready, the call does nothing, and skipped or failed ads are only logged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AdsButtonControl : MonoBehaviour
{
    public MainSceneSystem mainSceneSystem;


    public void ShowRewardedAd()
    {
        if (Advertisement.isInitialized && Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                mainSceneSystem.ClickOpenButton(true);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
