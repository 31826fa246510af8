/*
 * Checks a gift code typed into the input field and submits it through PVPNetwork.RedeemGift, with
 * a loading panel shown while the request runs. The network callback picks a colored result
 * message, and DelayCloseLoadingPanel shows it for two seconds before hiding the panel. A failed
 * redemption also runs WaitForActivationLock, which disables the confirm button for ten seconds
 * and counts down in its label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GiftRedeemControl : MonoBehaviour
{
    public PVPSceneSystem pVPSceneSystem;
    public Text rewardText;
	public GameObject loadingPanel;
    public Text loadingText;
	
    public InputField activationCodeInputField;
    public Button activateConfirmButton;
    public Text activateErrorText;
    
    public PVPNetwork pVPNetwork;

    /// <summary>
    /// Seconds left on the lock after a failure; WaitForActivationLock sets it to 10 at the start
    /// and to 0 at the end.
    /// </summary>
    private int activationLockLeft = 10;

    // Start is called before the first frame update
    void Start()
    {
        activateConfirmButton.onClick.RemoveAllListeners();
        activateConfirmButton.onClick.AddListener(
            ()=>
            {
                // Only codes of exactly 16 characters are sent; anything else shows the error text
                // and makes no request.
                if(activationCodeInputField.text == null || activationCodeInputField.text.Length != 16) {
					activateErrorText.gameObject.SetActive(true);
					activateErrorText.text = "礼包码有误";
				} else {
					activateErrorText.gameObject.SetActive(false);
					activateErrorText.text = String.Empty;
					
					loadingPanel.SetActive(true);
                    loadingText.text = "礼包查询中...";
					StartCoroutine(pVPNetwork.RedeemGift(activationCodeInputField.text, (statusCode) =>
					{
						Debug.Log("status " + statusCode);
                        // 200 success
						if(statusCode == 200) {
                            StartCoroutine(DelayCloseLoadingPanel("<color=#89FD90>兑换成功!</color>", 2f, ()=>{}));
						}
						else {
							// Started by name, so it runs alongside the panel-closing coroutine
							// rather than after it.
							StartCoroutine("WaitForActivationLock");
							StartCoroutine(DelayCloseLoadingPanel("<color=#ff0000>兑换失败</color>", 2f, ()=>{}));
						}
					}));
				}
            }
        );
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
	
	public IEnumerator DelayCloseLoadingPanel(string changedText, float delay, Action callback) 
	{
		if(changedText != null && !changedText.Equals(String.Empty)) {
			this.loadingText.text = changedText;
		}
		yield return new WaitForSeconds(delay);
		loadingPanel.SetActive(false);
        loadingText.text = "载入中...";
		// The callback is invoked with no null check, so callers pass an empty lambda.
		callback();
	}
    
    public IEnumerator WaitForActivationLock() {
        activateConfirmButton.interactable = false;
        // The first Text among the button's children is used as its label.
        Text buttonText = activateConfirmButton.GetComponentsInChildren<Text>()[0];
        buttonText.text = "等待("+10+")";
        activationLockLeft = 10;
        // Ten one-second waits: the label shows 10, 9, … 1 before each wait, and then the button
        // is enabled again.
        for(int i = 0; i < 10; i++)
        {
            buttonText.text = "等待("+activationLockLeft+")";
            yield return new WaitForSeconds(1);
            activationLockLeft--;
        }
        activationLockLeft = 0;
        activateConfirmButton.interactable = true;
        buttonText.text = "确认";
    }

}
