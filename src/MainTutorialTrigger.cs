/*
 * Placed on a Button, it runs its tutorial step when clicked, but only while the player's
 * tutorialLeft list still contains tutorialId. It activates nextEnableObjects, opens the tutorial
 * when displayTutorial is set, and then removes the id, so later clicks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainTutorialTrigger : MonoBehaviour
{
    public int tutorialId;

    public bool displayTutorial;

    public GameObject[] nextEnableObjects;
    private TutorialControl tutorialControl;

    // Start is called before the first frame update
    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(()=>
        {
            CloseAndOpenTutorial();
        });
    }

    public void CloseAndOpenTutorial() {
        if(UniversalClass.playerData.tutorialLeft.Contains(tutorialId)) {
            EnableNextObjects();
            if(displayTutorial) {
                OpenTutorial(tutorialId);
            }
            UniversalClass.playerData.tutorialLeft.Remove(tutorialId);
        }
    }
	
	public void EnableNextObjects() {
		if(nextEnableObjects != null) {
			for(int i = 0; i < nextEnableObjects.Length; i++) {
				nextEnableObjects[i].SetActive(true);
				// A child found under the name NewElementIndicator has its Image enabled to mark
				// the newly shown element.
				Transform newElementIndicator = nextEnableObjects[i].transform.Find("NewElementIndicator");
                if(newElementIndicator != null) 
				{
                    newElementIndicator.gameObject.GetComponent<Image>().enabled = true;
                }
			}
		}
	}

    private void OpenTutorial(int id)
    {
        // TutorialControl is looked up by tag on first use and cached for later calls.
        if(tutorialControl == null) {
            GameObject tutorialObject = GameObject.FindWithTag("tutorial_control");
            tutorialControl = tutorialObject.GetComponent<TutorialControl>();
        }
        // The loaded tutorial is used only for the log line; the control opens the tutorial by id.
        Tutorial currentTutorial = DatabaseTutorial.LoadTutorialbyId(id, UniversalClass.playerData);
        
        Debug.Log("教程:"+currentTutorial.name);
			
        tutorialControl.OpenTutorial(id);
    }
}
