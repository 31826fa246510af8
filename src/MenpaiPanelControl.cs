/*
 * Chooses the sect screen. With no current sect it shows the pick panel and refreshes the sect
 * list; otherwise it shows the inside panel filled for the player's current sect.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenpaiPanelControl : MonoBehaviour
{
    public GameObject menpaiPickPanelObj;
    public GameObject menpaiInsidePanelObj;

    public LoaderMenpai menpaiLoader;
    public MenpaiInsidePanelControl menpaiInsidePanelControl;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void InitMenpaiPanel()
    {
        if (UniversalClass.playerData.currentMenpai == null)
        {
            menpaiInsidePanelObj.SetActive(false);
            menpaiPickPanelObj.SetActive(true);
            // Starts the spar count and daily action flags fresh while no sect is held.
            menpaiInsidePanelControl.UpdateMenpaiFight(true);
            menpaiLoader.UpdateMenpaiList();
        }
        else
        {
            menpaiPickPanelObj.SetActive(false);
            menpaiInsidePanelObj.SetActive(true);
            menpaiInsidePanelControl.InitMenpaiInsidePanel(UniversalClass.playerData.currentMenpai);
        }
    }
}
