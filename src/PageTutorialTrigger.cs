/*
 * Shows a page's tutorial once: each time the object is enabled, if tutorialId is still in the
 * player's pending list it is opened through the scene's tutorial control and removed, so later
 * enables do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageTutorialTrigger : MonoBehaviour
{
    public int tutorialId;
    TutorialControl tutorialControl;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        if (UniversalClass.playerData.tutorialLeft.Contains(tutorialId))
        {
            OpenTutorial(tutorialId);
            UniversalClass.playerData.tutorialLeft.Remove(tutorialId);
        }
    }

    void OpenTutorial(int id)
    {
        // Found by tag on first use, then cached.
        if (tutorialControl == null)
        {
            GameObject tutorialObject = GameObject.FindWithTag("tutorial_control");
            tutorialControl = tutorialObject.GetComponent<TutorialControl>();
        }
        Tutorial tutorial = DatabaseTutorial.LoadTutorialbyId(id, UniversalClass.playerData);

        Debug.Log("教程:" +tutorial.name);
        tutorialControl.OpenTutorial(id);
    }
}
