/*
 * Binds a button to a callback supplied through Init.
 */
using UnityEngine;
using UnityEngine.UI;
using TigerForge;
public class ButtonSpecialEvent : MonoBehaviour
{
    public Button button;
    public Text storyName;
    public GameObject clearedObj;

    public int localEventId = 0;
    void Start()
    {
       
    }

    void Update()
    {
       
    }
    public void Init(int eventId, PlayerData playerData, System.Action callback)
    {


        // Clearing first keeps repeated Init calls from stacking several callbacks on one click.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate {

            callback();

        });
    }
}
