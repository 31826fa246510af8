/*
 * Wires a bottom-bar button that either moves forward to a target scene or returns to a recorded
 * scene. It shows a loading image while PreloadSceneSetup loads the scene. Start installs a click
 * handler that plays a button sound, then calls BackScene when fromScene is above 3 and
 * SwitchScene otherwise. SwitchScene stores fromScene in the static UtilsPlayer.currentScene, and
 * BackScene later reads that value to choose where to return. Scene numbers 1 to 5 stand for main,
 * story, pvp, shop and setting.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BottomSceneButton : MonoBehaviour
{
    // Start is called before the first frame update

    public UnityEngine.UI.Button currentButton;
    /// <summary>
    /// Number of the scene this button sits in; values above 3 make the button act as a back
    /// button.
    /// </summary>
    public int fromScene;
    public int toScene;
    public GameObject loadingImage;
    public GameObject neiParent;
    public GameObject qingParent;
    public AudioSource audioSource;

    void Start()
    {
        // Removes listeners previously added from code before adding this handler, so a click runs
        // it once.
        currentButton.onClick.RemoveAllListeners();
        currentButton.onClick.AddListener(delegate
        {
            if (audioSource != null)
            {
                audioSource.PlayOneShot(LoaderSound.LoadButtonSound(false));
            }
            // Example: with fromScene 5 and a stored currentScene of 2, a click reloads the story
            // scene.
            if (fromScene > 3)
            {
                // back scene
                BackScene();
            }
            else
            {
                SwitchScene();
            }
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SwitchScene()
    {
        // Stored before the early returns, so even a press that loads nothing updates where
        // BackScene will go.
        UtilsPlayer.currentScene = fromScene;
        // switch scene
        if(fromScene == 0)
        {
            // char creation scene: no bottom scene button
            return;
        }
        if(fromScene == toScene)
        {
            // same scene
            return;
        }
        // Both panels are optional and are hidden before any load starts.
        if (neiParent != null)
        {
            neiParent.SetActive(false);
        }
        if(qingParent != null)
        {
            qingParent.SetActive(false);
        }
        switch (toScene)
        {
            case 1: // main scene
                loadingImage.SetActive(true);
                PreloadSceneSetup.LoadMainScene();
                break;
            case 2: // story scene
                loadingImage.SetActive(true);
                PreloadSceneSetup.LoadStoryScene();
                break;
            case 3: // pvp scene
                loadingImage.SetActive(true);
                PreloadSceneSetup.LoadPVPScene();
                break;
            case 4: // shop scene
                loadingImage.SetActive(true);
                PreloadSceneSetup.LoadShopScene();
                break;
            case 5: // setting scene
                loadingImage.SetActive(true);
                PreloadSceneSetup.LoadSettingScene();
                break;
            // A toScene of 0 or above 5 loads nothing and leaves the loading image hidden.
            default:
                break;
        }
    }

    public void BackScene()
    {
        // A stored value of 5, or any value outside 1 to 4, loads nothing.
        switch (UtilsPlayer.currentScene)
        {
            case 1: // main scene
                loadingImage.SetActive(true);
                PreloadSceneSetup.LoadMainScene();
                break;
            case 2: // story scene
                loadingImage.SetActive(true);
                PreloadSceneSetup.LoadStoryScene();
                break;
            case 3: // pvp scene
                loadingImage.SetActive(true);
                PreloadSceneSetup.LoadPVPScene();
                break;
            case 4: // shop scene
                loadingImage.SetActive(true);
                PreloadSceneSetup.LoadShopScene();
                break;
            case 5: // setting scene
                // default is setting scene, never back to it
                break;
            default:
                break;
        }
    }

 

}
