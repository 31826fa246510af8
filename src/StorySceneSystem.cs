/*
 * Story scene UI. It shows the player's silver on Awake, runs a rising, fading floating message as
 * a coroutine, and forwards scene changes to PreloadSceneSetup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StorySceneSystem : MonoBehaviour
{
    public Text silverDisplay;
    public GameObject storyScenePanel;
    public GameObject floatingTextPrefab;
    public GameObject loadingImage;

    void Awake()
    {
        // Awake reads player data without a null check, so it must be set before this scene loads.
        this.silverDisplay.text = string.Empty + UniversalClass.playerData.silver;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void DisplayFloatingText(string message, float delaySeconds)
    {
        // Each call starts its own coroutine, so several messages can float at once.
        StartCoroutine(AddPurcahseFloatingText(message, delaySeconds));
    }

    public IEnumerator AddPurcahseFloatingText(string message, float delaySeconds)
    {
        // Delays of 0.5 seconds or less are skipped: 0.3 shows the message at once, while 1.0
        // waits a full second.
        if(delaySeconds > 0.5f)
        {
            yield return new WaitForSeconds(delaySeconds);
        }
        GameObject floatingTextObject = Instantiate(floatingTextPrefab);
        Text floatingText = floatingTextObject.GetComponentInChildren<Text>();
        Image floatingImage = floatingTextObject.GetComponent<Image>();
        floatingText.text = message;

        floatingTextObject.transform.SetParent(storyScenePanel.transform);
        floatingTextObject.transform.localPosition = new Vector3(0, 200, 0);
        floatingTextObject.transform.localScale = Vector3.one;
        // Over 200 steps the message rises from y 200 to 399 while both alphas drop by 0.005 per
        // step, so a fully opaque message reaches 0 at the last step. WaitForSeconds resumes no
        // earlier than the next frame, so at 60 frames per second the run lasts about 3.3 seconds
        // rather than 0.8.
        for (int i = 0; i < 200; i++)
        {
            floatingTextObject.transform.localPosition = new Vector3(0, i + 200, 0);
            // Fading continues only while both alphas are above zero; once either reaches zero,
            // both stop changing.
            if (floatingText.color.a > 0)
            {
                if (floatingImage.color.a > 0)
                {
                    floatingText.color = new Color(floatingText.color.r, floatingText.color.g, floatingText.color.b, floatingText.color.a - 0.005f);
                    floatingImage.color = new Color(floatingImage.color.r, floatingImage.color.g, floatingImage.color.b, floatingImage.color.a - 0.005f);
                }
            }

            yield return new WaitForSeconds(0.004f);
        }
        // The object is detached before Destroy, which takes effect only at the end of the frame.
        floatingTextObject.transform.SetParent(null);
        Destroy(floatingTextObject);
    }

    /// <summary>
    /// Thin wrappers so that UI buttons can call the static scene loaders.
    /// </summary>
    public void LoadMainScene()
    {
        PreloadSceneSetup.LoadMainScene();
    }

    public void LoadStoryScene()
    {
        PreloadSceneSetup.LoadStoryScene();
    }
    public void LoadPVPScene()
    {
        PreloadSceneSetup.LoadPVPScene();
    }
    public void LoadShopScene()
    {
        PreloadSceneSetup.LoadShopScene();
    }
}
